/*
 * Creates endpoint behaviors and client message inspectors. It keeps the settings adapter and file
 * system it was given and passes them to each new inspector. Each behavior it creates receives
 * this factory itself.
 */
using System;
using Dk.Zentevia.Tax.Common.Io;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class EndPointFactory : IEndPointFactory
    {
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly IFileSystem _fileSystem;

        public EndPointFactory(ISettingsAdapter settingsAdapter, IFileSystem fileSystem)
        {
            // Both dependencies are required: a null argument fails here at construction, not
            // later when an inspector is created.
            _settingsAdapter = settingsAdapter ?? throw new ArgumentNullException(nameof(settingsAdapter));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        }

        public INamedEndpointBehavior CreateEndpointBehavior()
        {
            return new MyEndpointBehavior(this);
        }

        public INamedClientMessageInspector CreateClientMessageInspector()
        {
            return new MyClientMessageInspector(_settingsAdapter, _fileSystem);
        }
    }
}
