/*
 * Declares a named skema that holds its IXFelt entries.
 */
using System.Collections.Generic;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IXSkema
    {
        string Name { get; }
        IEnumerable<IXFelt> Felter { get; }
    }
}
