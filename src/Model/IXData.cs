/*
 * Top of the hierarchy IXData → IXSkemaGruppe → IXSkema → IXFelt.
 */
using System.Collections.Generic;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IXData
    {
        IEnumerable<IXSkemaGruppe> SkemaGrupper { get; }
    }
}
