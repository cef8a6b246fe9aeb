using System;
using System.Linq;
using System.Xml.Linq;
using Dk.Zentevia.Tax.Common.Io;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>
    /// Saves the fields' comments to IPathBuilder.FeltDataFilePath, one Felt element per
    /// commented field keyed by skema name and FeltNummer; CommentMerger reads them back.
    /// </summary>
    internal class DomainModelPersister : IDomainModelPersister
    {
        internal const string FeltData = "FeltData";

        private readonly ISaProData _saProData;
        private readonly IPathBuilder _pathBuilder;
        private readonly IFileSystem _fileSystem;

        public DomainModelPersister(ISaProData saProData, IPathBuilder pathBuilder, IFileSystem fileSystem)
        {
            _saProData = saProData ?? throw new ArgumentNullException(nameof(saProData));
            _pathBuilder = pathBuilder ?? throw new ArgumentNullException(nameof(pathBuilder));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        }

        public void Save()
        {
            var felter = _saProData.SkatteyderData.AllSkemaer
                .SelectMany(skema => skema.Felter
                    .Where(x => !string.IsNullOrWhiteSpace(x.Comment))
                    .Select(x => new XElement(Const.Felt, new XAttribute(Const.Skema, skema.Name), new XAttribute(Const.Id, x.FeltNummer), x.Comment)))
                .ToList();
            var path = _pathBuilder.FeltDataFilePath;
            // Without comments an earlier file is emptied; none is made.
            if (!felter.Any() && !_fileSystem.FileExists(path)) return;
            _fileSystem.EnsureDirectoryFor(path);
            _fileSystem.WriteAllText(path, new XElement(FeltData, felter).ToString());
        }
    }
}
