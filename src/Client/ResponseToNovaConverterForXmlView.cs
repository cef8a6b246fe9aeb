/*
 * Fulfils the converter contract for the XML view. It ignores the response it is given and always
 * returns the same fixed Data XML, and it places the response file path under the logpath
 * argument.
 */
using System.Xml.Linq;
using Dk.Zentevia.Tax.Common;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class ResponseToNovaConverterForXmlView : IResponseToNovaConverter
    {
        private static readonly string FakeResponse = @"
<Data status=""fake response to the tax program - do not use in production"" >
  <FORM name=""INPUTUDLINDK:1"">
    <FIELD name=""1:LoenUUIDNova"" value=""{7819137B-98DA-4FF4-9408-4AC8008EE510}"" />
    <FIELD name=""1:UnikIdentifikationskodeIdentifikator"" value=""wMSf5Pvz7zjFuEXm2YeA"" />
  </FORM>
</Data>
".Trim();

        private readonly ICommandlineArgs _args;

        public ResponseToNovaConverterForXmlView(ICommandlineArgs args)
        {
            _args = args;
        }

        public XElement Convert(IResponseData responseData)
        {
            // this is fake and only used for the xml view
            return XElement.Parse(FakeResponse);
        }

        /// <summary>
        /// Joined with a backslash, for example logpath C:\logs gives
        /// C:\logs\FakeResponseFromTax.xml.
        /// </summary>
        public string ResponseFilePath => ($@"{_args["logpath"]}\FakeResponseFromTax.xml");
    }
}
