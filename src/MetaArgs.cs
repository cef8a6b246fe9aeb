/*
 * Decorates command-line arguments by merging them with settings read from a data file. ParseMeta
 * copies the wrapped arguments into a dictionary keyed in lower case. It then overlays the
 * attributes of the file's single Meta element, then those of the selected person element. The
 * other person's attributes are added under a prefix. Finally it redirects the log path to a
 * per-CPR subfolder, creating that folder if needed. The indexer and ToDictionary see only the
 * arguments copied in before they are called, so ParseMeta must run first. Calling ParseMeta a
 * second time throws, because Add rejects keys that are already present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;
using log4net;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class MetaArgs : ICommandlineArgs
    {
        static readonly ILog Log = LogManager.GetLogger("MetaArgs");
        readonly ICommandlineArgs _decorateeArgs;
        readonly IFileSystem       _fileSystem;
        /// <summary>
        /// Keys copied from the decoratee or taken from XML attributes are stored lower-cased.
        /// </summary>
        readonly Dictionary<string, string> _properties;

        public MetaArgs(ICommandlineArgs decoratee, IFileSystem fileSystem)
        {
            _decorateeArgs = decoratee ?? throw new ArgumentNullException(nameof(decoratee));
            _fileSystem    = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            _properties    = new Dictionary<string, string>();
        }

        /// <summary>
        /// Lower-cases the key, matching how entries are stored, and returns an empty string rather
        /// than null when the key is absent.
        /// </summary>
        public string this[string key] => (_properties.TryGetValue(key.ToLower(), out var kv)) ? kv : "";

        /// <summary>
        /// Returns a copy, so callers cannot change the merged arguments.
        /// </summary>
        public IDictionary<string, string> ToDictionary() => new Dictionary<string, string>(_properties);

        /// <summary>
        /// Throws if two attributes share the same lower-cased local name.
        /// </summary>
        internal static IDictionary<string, string> ToDictionaryWithLowerKeys(System.Xml.Linq.XElement xElement) =>
            xElement.Attributes().ToDictionary(xAttribute => xAttribute.Name.LocalName.ToLower(), xAttribute => xAttribute.Value);

        /// <summary>
        /// Merges the entries: an existing key is overwritten only when the new value is not blank,
        /// while new keys are added even when empty. Example: with existing {data:"a"}, the new
        /// entries {data:"", x:""} keep data as "a" and add x as "".
        /// </summary>
        internal static void AppendOrUpdateProperties(IDictionary<string, string> properties, IDictionary<string, string> xProperties) {
            foreach (var x in xProperties) {
                var key = x.Key;
                var xValue = x.Value;
                if (properties.TryGetValue(key, out var currentValue)) {
                    if (!string.IsNullOrWhiteSpace(xValue)) {
                        Log.Debug("Arg " + key + " found with current value " + currentValue + ", new value " + xValue);
                        properties[key] = xValue;
                    }
                }
                else properties.Add(key, xValue);
            }
        }

        internal void ParseMeta() {
            foreach (var kv in _decorateeArgs.ToDictionary()) {
                var key = kv.Key.ToLower();
                // Add throws if two decoratee keys differ only in case.
                _properties.Add(key, kv.Value);
            }

            // The XML test window ("Vis XML") is started without a data file.
            if (this[Const.ParamTestRequest] == Const.TrueLowered) return;

            var dataFilePath = this[Const.ParamData];
            if (string.IsNullOrWhiteSpace(dataFilePath) || !_fileSystem.FileExists(dataFilePath)) throw new InvalidOperationException("ParamData not found. This parameter should point to an existing file path");

            // Meta en og samme
            var meta = _fileSystem.LoadXDocFromFile(dataFilePath).Descendants(Const.XmlTagMeta).Single();
            var xProperties = ToDictionaryWithLowerKeys(meta);
            AppendOrUpdateProperties(_properties, xProperties);

            if (!_properties.TryGetValue(Const.ParamPerson, out var personString))
                return;

            var person1Element = meta.Descendants(Const.XmlTagPerson1).SingleOrDefault();
            var person2Element = meta.Descendants(Const.XmlTagPerson2).SingleOrDefault();

            System.Xml.Linq.XElement person;
            System.Xml.Linq.XElement other;

            // Any value other than "1" selects the second person.
            if (personString == "1") {
                person = person1Element; other = person2Element;
            }
            else {
                person = person2Element; other = person1Element;
            }

            // Without the selected person element, the log path is left unchanged.
            if (person == null) return;

            AppendOrUpdateProperties(_properties, ToDictionaryWithLowerKeys(person));

            if (other != null) {
                // The prefix keeps the other person's attributes from overwriting the selected
                // person's values of the same name.
                var otherDict = ToDictionaryWithLowerKeys(other).ToDictionary(kv => Const.OtherPersonPrefix + kv.Key, x => x.Value);     // Expose other "interessenter"
                AppendOrUpdateProperties(_properties, otherDict);
            }

            if (!_properties.TryGetValue(Const.ParamLogpath, out var logFolder)) return;

            if (!_properties.TryGetValue(Const.ParamCpr, out var cprString)) return;

            // For example, log folder "C:\logs" and CPR "123" give "C:\logs\123".
            var personLogFolder = logFolder + '\\' + cprString;

            if (!_fileSystem.DirectoryExists(personLogFolder))
                _fileSystem.CreateDirectory(personLogFolder);

            // Replaces the log path so later readers get the per-person folder.
            _properties[Const.ParamLogpath] = personLogFolder;
        }
    }
}
