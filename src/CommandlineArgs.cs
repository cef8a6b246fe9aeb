/*
 * Parses command-line arguments given as alternating "-name value" pairs into a lookup keyed by
 * lowercase name. ParseArgs must run before the indexer, ToDictionary or StartUpParametersAreValid
 * give meaningful results. The first malformed pair stops parsing and its message is kept in
 * ParseError. Pairs read before that point stay stored.
 */
using System;
using System.Collections.Generic;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro
{
    /// <summary>
    /// Håndterer parsing af commandline args
    /// </summary>
    /// <remarks>
    /// Altså hvad der sendes til SaPro med -startpage, -titel mv.
    /// </remarks>
    internal class CommandlineArgs : ICommandlineArgs
    {
        private bool _startUpParametersAreValid;
        /// <summary>
        /// Keys are stored lowercased, so lookups through the indexer ignore case.
        /// </summary>
        private readonly Dictionary<string, string> _properties;
        private String _commandLine;
        private String _parseError;

        public bool StartUpParametersAreValid => _startUpParametersAreValid;
        public String CommandLine => _commandLine;
        public String ParseError => _parseError;

        public CommandlineArgs()
        {
            _properties = new Dictionary<String, String>();
        }

        public void ParseArgs(String[] args)
        {
            // The raw line is recorded before parsing, so it is available even when parsing fails.
            _commandLine = String.Join(" ", args);
            try
            {
                int i = 0;
                // Args are read two at a time. With an odd count the last arg is dropped:
                // ["-titel","Foo","-startpage"] stores only titel=Foo.
                while (i < args.Length-1)
                {
                    var arg = args[i++];
                    var value = args[i++];

                    ParseArg(arg, value);
                }

                // This is reached only when every pair parsed, so any exception leaves the flag
                // false.
                _startUpParametersAreValid = true;
            }
            catch (Exception ex)
            {
                _parseError = ex.Message;
            }
        }

        /// <summary>
        /// Return value for given key (case insensitive), returns empty string if args does not contain key
        /// </summary>
        public String this[String key] => _properties.TryGetValue(key.ToLower(), out var v) ? v : "";

        /// <summary>
        /// Only the name position is checked for a leading "-". A value such as "-x" is accepted as
        /// given.
        /// </summary>
        private void ParseArg(String arg, String val)
        {
            if (arg.StartsWith("-"))
            {
                var name = arg.Substring(1);

                if (string.IsNullOrWhiteSpace(name))
                {
                    throw new InvalidOperationException("Empty parameter found in command line args, cannot continue..");
                }

                // Bemærk vi bruger også lowercase her
                _properties[name.ToLower()] = (val ?? "").Trim();
            }
            else
            {
                // A pair whose name lacks "-" ends the whole parse through the catch in ParseArgs.
                throw new ArgumentException("Argument navn skal starte med - : " + arg);
            }
        }

        public IDictionary<string, string> ToDictionary()
        {
            // Returns a copy, so callers cannot change the parsed properties through it.
            return new Dictionary<string, string>(_properties);
        }
    }
}
