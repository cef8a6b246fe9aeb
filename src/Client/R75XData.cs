/*
 * Exposes mapping settings taken from command-line arguments: the mapping file's contents, read
 * from the path under "mappingfilepath", and the raw "vpmappingtype" and "taxmappingtype" values.
 */
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class R75XData : IR75XData
    {
        private readonly IFileSystem _fileSystem;
        private readonly ICommandlineArgs _args;

        public R75XData(IFileSystem fileSystem, ICommandlineArgs args)
        {
            this._fileSystem = fileSystem;
            this._args = args;
        }

        /// <summary>
        /// The file is read again on every access to the property, with no caching.
        /// </summary>
        public string RawMappingXDocument => this._fileSystem.ReadAllText(this._args["mappingfilepath"]);

        public string VaerdipapirType => _args["vpmappingtype"];

        public string SelvangivelseType => _args["taxmappingtype"];
    }
}
