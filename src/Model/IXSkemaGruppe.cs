/*
 * Declares a group that holds the IXSkema entries of an IXData.
 */
using System.Collections.Generic;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IXSkemaGruppe
    {
        IEnumerable<IXSkema> Skemaer { get; }
    }
}
