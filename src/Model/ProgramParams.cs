/*
 * Parses the command-line arguments once, in the constructor, into trimmed, typed, read-only
 * values. A blank production value defaults to false, aar and person must parse as integers, and
 * the current layout file is placed as layout.xml inside the log path.
 */
using System;
using System.IO;

using Dk.Zentevia.Tax.Common;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>
    /// Additional commandline arguments
    /// </summary>
    internal class ProgramParams : IProgramParams
    {
        private readonly string _cpr;

        private readonly string _currentLayoutFilePath;

        private readonly string _generelLayoutFilePath;

        private readonly string _logPath;

        private readonly int _person;

        private readonly bool _prod;

        private readonly string _resultatXmlFilePath;

        private readonly string _seNr;

        private readonly bool _seNrInCall;

        private readonly int _aar;

        public ProgramParams(ICommandlineArgs args)
        {
            if (args == null)
                throw new ArgumentNullException(nameof(args));

            // Trim is called directly on each indexer result, so a null returned for any key read
            // here would throw.
            _logPath = args["logpath"].Trim();

            var prod = args["production"].Trim();
            // Blank means false; any other text must read true or false, ignoring case, or
            // Convert.ToBoolean throws FormatException.
            if (string.IsNullOrWhiteSpace(prod))
                prod = "false";
            _prod = Convert.ToBoolean(prod);

            _resultatXmlFilePath = args["data"].Trim();
            _generelLayoutFilePath = args["layout"].Trim();
            // Relies on _logPath already being assigned; for example, a logpath of C:\logs gives
            // C:\logs\layout.xml.
            _currentLayoutFilePath = Path.Combine(LogPath, "layout.xml");
            _cpr = args["cpr"].Trim();
            // A non-numeric or empty aar or person value makes Convert.ToInt32 throw
            // FormatException, so construction fails without both.
            _aar = Convert.ToInt32(args["aar"].Trim());
            _person = Convert.ToInt32(args["person"].Trim());
            _seNr = args["se_nummer"].Trim();
            // Compared after trimming, so a whitespace-only se_nummer counts as not supplied.
            _seNrInCall = SeNr != "";
        }

        private string LogPath => _logPath;
        public string ResultatXmlFilePath => _resultatXmlFilePath;
        public string GeneralLayoutFilePath => _generelLayoutFilePath;
        public string CurrentLayoutFilePath => _currentLayoutFilePath;
        public string Cpr => _cpr;
        public int Aar => _aar;
        public int Person => _person;
        public bool Prod => _prod;
        public string SeNr => _seNr;
        public bool SeNrInCall => _seNrInCall;
    }
}
