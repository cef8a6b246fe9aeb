/*
 * Declares keyed lookup of command-line arguments with a dictionary form, and the two visibility
 * modes.
 */
using System.Collections.Generic;

namespace Dk.Zentevia.Tax.SAPro
{
    public interface ICommandlineArgs
    {
        string this[string key] { get; }
        IDictionary<string, string> ToDictionary();
    }

    public enum ShowVisibility
    { 
        All,
        OnlySaProData
    }
}
