/*
 * Presents one IArgs view over three sources. The indexer and ToDictionary read the command-line
 * arguments, most properties read or write the settings adapter, and DateFormat and
 * ResponseFilePath come from the tax parameters. The setters only pass values on to the adapter,
 * and Save asks the adapter to store them.
 */
using System.Collections.Generic;
using Dk.Zentevia.Tax.SAPro.Properties;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class Args : IArgs
    {
        private readonly ICommandlineArgs _args;
        private readonly ISettingsAdapter _settings;
        private readonly ITaxParameters _taxParameters;

        public Args(ICommandlineArgs args, ISettingsAdapter settings, ITaxParameters taxParameters)
        {
            _args = args ?? throw new System.ArgumentNullException(nameof(args));
            _settings = settings ?? throw new System.ArgumentNullException(nameof(settings));
            _taxParameters = taxParameters ?? throw new System.ArgumentNullException(nameof(taxParameters));
        }

        /// <summary>
        /// Goes straight to the command line; what a missing key returns is decided by
        /// ICommandlineArgs.
        /// </summary>
        public string this[string key] => _args[key];

        public IDictionary<string, string> ToDictionary() => _args.ToDictionary();

        public bool DoNotIndberet => _settings.DoNotIndberet;
        public IEnumerable<string> AllowedDuplicateEntries => _settings.AllowedDuplicateEntries;

        public string FilterCertificatesByNotContainingInIssuer => _settings.FilterCertificatesByNotContainingInIssuer;

        /// <summary>
        /// Reads and writes go directly to the adapter, so this class keeps no copy that could
        /// drift from it.
        /// </summary>
        public string CVRSE
        {
            get => _settings.CVRSE;
            set => _settings.CVRSE = value;
        }

        public string LastUsedCertificate
        {
            get => _settings.LastUsedCertificate;
            set => _settings.LastUsedCertificate = value;
        }

        public string WebServiceLogDir
        {
            get => _settings.WebServiceLogDir;
            set => _settings.WebServiceLogDir = value;
        }

        public bool ShowKonteret => _settings.ShowKonteret;

        public bool ShowTidligereSelvangivet => _settings.ShowTidligereSelvangivet;

        public string FromApp => _settings.FromApp;

        public string LogFileViewerPath => _settings.LogFileViewerPath;

        /// <summary>
        /// Storing is left entirely to the adapter; no property setter here triggers it.
        /// </summary>
        public void Save()
        {
            _settings.Save();
        }

        /// <summary>
        /// These two come from the tax parameters, not the settings, and cannot be set through this
        /// class.
        /// </summary>
        public string DateFormat => _taxParameters.DateFormat;
        public string ResponseFilePath => _taxParameters.ResponseFilePath;
    }
}
