using System;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro.Command
{
    /// <summary>
    /// Writes the jump instruction for the field to the file the calling program reads back
    /// (-filepath). Nothing is written without a field that can be jumped to.
    /// </summary>
    internal class JumpToFeltInNovaCommand : IJumpToFeltInNovaCommand
    {
        private readonly IJumpElementToNovaConverter _converter;
        private readonly IPathBuilder _pathBuilder;
        private readonly IFileSystem _fileSystem;

        public JumpToFeltInNovaCommand(IJumpElementToNovaConverter converter, IPathBuilder pathBuilder, IFileSystem fileSystem)
        {
            _converter = converter ?? throw new ArgumentNullException(nameof(converter));
            _pathBuilder = pathBuilder ?? throw new ArgumentNullException(nameof(pathBuilder));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        }

        public void Execute(IFeltVm felt)
        {
            if (felt == null || !felt.CanJump) return;
            _fileSystem.WriteAllText(_pathBuilder.JumpToFeltFilePath, _converter.ConvertToJumpInstruction(felt));
        }
    }
}
