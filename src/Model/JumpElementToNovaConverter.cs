using System;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>
    /// The jump instruction names the field by its layout Felt (IFelt.Xml, with the Nova key in
    /// NovaId, '#' standing for the person) and the current person, e.g.
    /// &lt;Jump person="1"&gt;&lt;Felt&gt;&lt;Id&gt;204&lt;/Id&gt;…&lt;NovaId&gt;INPUTDKINDK:1,1:Felt204_#&lt;/NovaId&gt;…&lt;/Felt&gt;&lt;/Jump&gt;.
    /// </summary>
    internal class JumpElementToNovaConverter : IJumpElementToNovaConverter
    {
        private readonly ICommandlineArgs _args;

        public JumpElementToNovaConverter(ICommandlineArgs args)
        {
            _args = args ?? throw new ArgumentNullException(nameof(args));
        }

        public string ConvertToJumpInstruction(IFeltVm felt) =>
            new XElement(Const.XmlTagJump, new XAttribute(Const.ParamPerson, _args[Const.ParamPerson]), XElement.Parse(felt.Xml)).ToString();
    }
}
