/*
 * Combines command-line arguments and user settings behind one ICommonArgs object. Indexed lookups
 * and ToDictionary go to the command-line arguments, and every other member reads or writes the
 * settings adapter. Only CVRSE and LastUsedCertificate can be assigned, and Save forwards to the
 * adapter's own Save.
 */
using System;
using System.Collections.Generic;
using Dk.Zentevia.Tax.Common;

namespace Dk.Zentevia.Tax.SAPro
{
    /// <summary>
    /// Common arguments, application arguments + user settings.
    /// </summary>
    internal class CommonArgs : ICommonArgs
    {
        private readonly ICommandlineArgs _args;
        private readonly ISettingsAdapter _settings;

        public CommonArgs(ICommandlineArgs args, ISettingsAdapter settings)
        {
            // Both sources are required, so a null one fails here at construction rather than at
            // first use.
            _args = args ?? throw new ArgumentNullException(nameof(args));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public string this[string key] => _args[key];
        public IDictionary<string, string> ToDictionary() => _args.ToDictionary();

        public string LoadR75FromFilePath => _settings.LoadR75FromFilePath;
        public bool DoNotIndberet => _settings.DoNotIndberet;
        public bool DoNotInvokeR75Backend => _settings.DoNotInvokeR75Backend;

        public string LogFileViewerPath => _settings.LogFileViewerPath;
        public string FilterCertificatesByNotContainingInIssuer => _settings.FilterCertificatesByNotContainingInIssuer;
        public IEnumerable<string> AllowedDuplicateEntries => _settings.AllowedDuplicateEntries;

        public string CVRSE
        {
            get => _settings.CVRSE;
            // This only assigns the value on the adapter; writing it out is left to a later call
            // to Save.
            set => _settings.CVRSE = value;
        }

        public string LastUsedCertificate
        {
            get => _settings.LastUsedCertificate;
            set => _settings.LastUsedCertificate = value;
        }

        public bool ShowFortryktBeloeb => _settings.ShowFortryktBeloeb;
        public bool ShowOplystBeloeb => _settings.ShowOplystBeloeb;

        public void Save() => _settings.Save();
    }
}
