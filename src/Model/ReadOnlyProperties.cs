/*
 * Exposes named command-line arguments as typed settings. Each property reads and trims the raw
 * value on every access instead of caching it.
 */
using System;
using Dk.Zentevia.Tax.Common;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class ReadOnlyProperties: IReadOnlyProperties, IFilePaths
    {
        private readonly ICommandlineArgs _args;

        public ReadOnlyProperties(ICommandlineArgs args)
        {
            _args = args ?? throw new ArgumentNullException(nameof(args));
        }

        /// <summary>
        /// True only for the text "true" in any letter case, so " TRUE " counts while "1" and "yes"
        /// do not.
        /// </summary>
        private bool IsProductionEnvironment => _args["production"].Trim().ToLower() == "true";
        public string GeneralLayoutFilePath => _args["layout"].Trim();
        public string Cpr => _args["cpr"].Trim();
        public int Aar => Convert.ToInt32(_args["aar"].Trim());
        public int Person => Convert.ToInt32(_args["person"].Trim());
        public bool Prod => IsProductionEnvironment;

        public string SeNr => _args["se_nummer"].Trim();
    }
}
