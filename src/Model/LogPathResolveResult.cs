using System;
using System.Collections.Generic;
using System.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>
    /// Resultat af at finde logpath. Hvis der er fejlbeskeder så findes der en resolve error
    /// </summary>
    public class LogPathResolveResult
    {
        /// <summary>
        /// All three arguments are required; pass an empty array when resolution had no errors.
        /// </summary>
        public LogPathResolveResult(string logPath, string resolvedFrom, string[] messages)
        {
            LogPath = logPath ?? throw new ArgumentNullException(nameof(logPath));
            ResolvedFrom = resolvedFrom ?? throw new ArgumentNullException(nameof(resolvedFrom));
            ErrorMessages = messages ?? throw new ArgumentNullException(nameof(messages));
        }
        public string LogPath { get; }
        public string ResolvedFrom { get; }
        public IEnumerable<string> ErrorMessages { get; }
        /// <summary>
        /// Errors are signalled only by a non-empty message list, not by the path value.
        /// </summary>
        public bool IsErrorsInResolve => ErrorMessages.Any();
    }
}
