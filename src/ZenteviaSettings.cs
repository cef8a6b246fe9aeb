/*
 * Three settings are copied into fields once, during construction. LogFileViewerPath and
 * FilterCertificatesByNotContainingInIssuer instead search the loaded setting elements on every
 * get. The environment lookup is passed in, so tests can supply any domain.
 */
namespace Dk.Zentevia.Tax.SAPro
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Dk.Zentevia.Tax.Common.Io;

    /// <summary>
    /// Settings come from a config file only when the user DNS domain contains the ZenteviaLocal
    /// marker. Otherwise every string is empty and every flag is false.
    /// </summary>
    internal class ZenteviaSettings : IZenteviaSettings
    {
        internal const string ZenteviaLocal = "zentevia.local";
        internal static ZenteviaSettings Create(IFileSystem fileSystem, Func<string, string> resolveUserDnsDomain)
        {
            return new ZenteviaSettings(fileSystem, resolveUserDnsDomain);
        }
        /// <summary>
        /// Filled only by LoadZenteviaSettings; otherwise it stays empty and every lookup falls
        /// back to an empty string.
        /// </summary>
        readonly List<XElement> _settings = new List<XElement>();
        string _loadR75FromFilePath = "";
        bool _doNotIndberet;
        bool _doNotInvokeR75Backend;

        /// <summary>
        /// For testing purposes
        /// </summary>
        private ZenteviaSettings(IFileSystem fileSystem, Func<string, string> resolveUserDnsDomain)
        {
            if (resolveUserDnsDomain == null) { throw new ArgumentNullException(nameof(resolveUserDnsDomain)); }
            // A missing variable yields null, which is treated as an empty domain and never
            // contains the marker.
            var userDnsDomain = resolveUserDnsDomain("USERDNSDOMAIN") ?? "";

            // Lowercasing first means CORP.ZENTEVIA.LOCAL matches too, as does any longer name
            // that contains the marker.
            bool isZenteviaLocal = userDnsDomain.ToLower().Contains(ZenteviaLocal);
            if (isZenteviaLocal)
            {
                LoadZenteviaSettings(fileSystem);
            }
            void LoadZenteviaSettings(IFileSystem fs)
            {
                const string ConfigFileName = "Zentevia.config";
                const string Setting = "setting";
                // A missing config file leaves every default in place without raising an error.
                if (fs.FileExists(ConfigFileName))
                {
                    // Descendants finds setting elements at any depth, not only directly under the
                    // root.
                    var settings = fs.LoadXDocFromFile(ConfigFileName).Descendants(Setting).ToList();
                    _settings.Clear();
                    _settings.AddRange(settings);
                    {
                        const string DoNotIndberet = nameof(DoNotIndberet);
                        // Values are lowercased before comparing, so True or TRUE turns the flag
                        // on. Any other text, including an absent setting, leaves it false.
                        var value = FindValueOrEmptyString(DoNotIndberet).ToLower();
                        _doNotIndberet = value == Const.TrueLowered;
                    }
                    {
                        const string DoNotInvokeR75Backend = nameof(DoNotInvokeR75Backend);
                        var value = FindValueOrEmptyString(DoNotInvokeR75Backend).ToLower();
                        _doNotInvokeR75Backend = value == Const.TrueLowered;
                    }
                    // The path is kept exactly as written, with no change of case.
                    _loadR75FromFilePath = FindValueOrEmptyString(nameof(LoadR75FromFilePath));

                }
            }

        }
        public ZenteviaSettings(IFileSystem fileSystem) : this(fileSystem, Environment.GetEnvironmentVariable)
        { }

        public string LoadR75FromFilePath => _loadR75FromFilePath;
        public bool DoNotIndberet => _doNotIndberet;
        public bool DoNotInvokeR75Backend => _doNotInvokeR75Backend;
        public string LogFileViewerPath
        {
            get
            {
                const string SettingName = nameof(LogFileViewerPath);

                return FindValueOrEmptyString(SettingName);
            }
        }

        public string FilterCertificatesByNotContainingInIssuer
        {
            get
            {
                const string SettingName = nameof(FilterCertificatesByNotContainingInIssuer);
                return FindValueOrEmptyString(SettingName);
            }
        }

        string FindValueOrEmptyString(string name)
        {
            // Setting names are matched case-sensitively on the name attribute. SingleOrDefault
            // throws if two settings share a name, and during construction that makes the whole
            // object fail. A missing element or value attribute gives an empty string.
            return _settings.SingleOrDefault(x => (string)x.Attribute("name") == name)?.Attribute("value")?.Value ?? "";
        }
    }
}
