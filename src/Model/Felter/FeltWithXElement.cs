using System;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    internal class FeltWithXElement : IFeltWithXElement
    {
        private readonly XElement _element;
        private readonly Felt _felt;

        public FeltWithXElement(Felt felt, XElement element)
        {
            _felt = felt ?? throw new ArgumentNullException(nameof(felt));
            _element = element ?? throw new ArgumentNullException(nameof(element));
        }
        /// <summary>
        /// A missing OIONavn or NovaId element gives an empty string, never null.
        /// </summary>
        public string OioNavn => _element.Element("OIONavn")?.Value ?? "";
        public string Rettet => _felt.Rettet;
        public Felt Felt => _felt;
        public string NovaId => _element.Element("NovaId")?.Value ?? "";
    }
}
