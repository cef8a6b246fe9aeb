using System;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    /// <summary>
    /// A SkemaGruppe of the layout, by name.
    /// </summary>
    public class SkemaGruppe : SkemaNavn
    {
        public SkemaGruppe(string navn, Guid guid) : base(navn, false, guid)
        {
        }
    }
}
