/*
 * Reads the saved Felt elements into a lookup keyed by skema name and field id, then walks every
 * field of every skema and sets the field's comment when the lookup holds one for it.
 */
using System;
using System.Linq;
using Dk.Zentevia.Tax.Common.Io;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>
    /// Puts the comments DomainModelPersister saved back on the fields with the same skema name
    /// and FeltNummer; without the file there is nothing to merge.
    /// </summary>
    internal class CommentMerger : ICommentMerger
    {
        private readonly IPathBuilder _pathBuilder;
        private readonly IFileSystem _fileSystem;

        public CommentMerger(IPathBuilder pathBuilder, IFileSystem fileSystem)
        {
            _pathBuilder = pathBuilder ?? throw new ArgumentNullException(nameof(pathBuilder));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        }

        public void Merge(ISkatteyderData skatteyderData)
        {
            if (skatteyderData == null) throw new ArgumentNullException(nameof(skatteyderData));
            var path = _pathBuilder.FeltDataFilePath;
            if (!_fileSystem.FileWithContentExists(path)) return;

            // A lookup accepts repeated keys and missing attributes, whereas a dictionary would
            // throw on a repeated key.
            var comments = _fileSystem.LoadXDocFromFile(path).Descendants(Const.Felt)
                .ToLookup(x => (x.Attribute(Const.Skema)?.Value, x.Attribute(Const.Id)?.Value), x => x.Value);
            foreach (var skema in skatteyderData.AllSkemaer)
            {
                foreach (var felt in skema.Felter)
                {
                    // When a key appears twice the last element in the file wins. A field with no
                    // saved comment keeps its current comment rather than having it cleared.
                    var comment = comments[(skema.Name, felt.FeltNummer)].LastOrDefault();
                    if (comment != null) felt.Comment = comment;
                }
            }
        }
    }
}
