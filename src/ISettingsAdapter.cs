/*
 * Combines registry access with IZenteviaSettings and adds what the app reads and writes: allowed
 * duplicate entries, a read-write CVRSE value, two display toggles and an explicit Save.
 */
using System.Collections.Generic;
using Dk.Zentevia.Tax.Common.Registry;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro
{
    /// <summary>
    /// Registry-backed settings combined with the Zentevia settings.
    /// </summary>
    internal interface ISettingsAdapter :IRegistry, IZenteviaSettings
    {
        IEnumerable<string> AllowedDuplicateEntries { get; }
        /// <summary>
        /// CVRSE is the only settable member declared here, and Save is the only explicit persist
        /// step.
        /// </summary>
        string CVRSE { get; set; }
        bool ShowFortryktBeloeb { get; }
        bool ShowOplystBeloeb { get; }
        void Save();
    }
}
