/*
 * Supplies a sequence of SkemaGruppe objects to consumers.
 */
using System.Collections.Generic;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    internal interface ISkemaGrupper
    {
        IEnumerable<SkemaGruppe> Grupper { get; }
    }
}
