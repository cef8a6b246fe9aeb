/*
 * Wraps another IIndberetter so that after a submission the response is scanned for pairs of Skat
 * and Nova identifiers. Each pair is written back as the Skat id onto the skema whose Nova id
 * matches. The caller still receives the decoratee's result unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class IndberetterDataUpdaterDecorator : IIndberetter
    {
        readonly IIndberetter _decoratee;
        readonly IResponseToNovaConverter _responseToNovaConverter;
        private readonly ISkemaFactory _skemaFactory;

        public IndberetterDataUpdaterDecorator(IIndberetter decoratee, IResponseToNovaConverter responseToNovaConverter, ISkemaFactory skemaFactory) {
            _decoratee = decoratee ?? throw new ArgumentNullException(nameof(decoratee));
            _responseToNovaConverter = responseToNovaConverter ?? throw new ArgumentNullException(nameof(responseToNovaConverter));
            _skemaFactory = skemaFactory ?? throw new ArgumentNullException(nameof(skemaFactory));
        }

        /// <summary>
        /// Lazily yields (Skat id, Nova id) pairs, one per FORM at most. A FORM is skipped when it
        /// lacks exactly one FIELD whose name ends in "UUIDSkat" and exactly one ending in
        /// "UUIDNova", since Single then throws. It is also skipped when either value is empty or
        /// whitespace. For example, fields "xUUIDSkat"=A and "xUUIDNova"=B yield (A, B).
        /// </summary>
        internal static IEnumerable<KeyValuePair<string, string>> NovaSkatIds(XContainer responseFromSkatElement) {
            foreach (var formElement in responseFromSkatElement.Descendants("FORM")) {
                var fieldElements = formElement.Elements("FIELD").ToArray();
                string skatId = null, novaId = null;
                try {
                    skatId = fieldElements.Single(x => (x.Attribute("name")?.Value?.EndsWith("UUIDSkat")).GetValueOrDefault()).Attribute("value")?.Value;
                    novaId = fieldElements.Single(x => (x.Attribute("name")?.Value?.EndsWith("UUIDNova")).GetValueOrDefault()).Attribute("value")?.Value;
                }
                catch (Exception)
                {
                    continue;
                }
                if (!string.IsNullOrWhiteSpace(skatId) && !string.IsNullOrWhiteSpace(novaId)) yield return new KeyValuePair<string, string>(skatId, novaId);
            }
        }

        public IResponseData Indberet(IRequestData requestData) {
            // The skatteyder data is fetched before the request is sent, so the skemaer updated
            // below are those held before submission.
            var skatteyderData = _skemaFactory.GetOrCreateSkatteyderData();
            var result = _decoratee.Indberet(requestData);
            var responseSkatElement = _responseToNovaConverter.Convert(result);
            // ToList runs the lazy scan once, over the converted response.
            var skatIdNovaRelations = NovaSkatIds(responseSkatElement).ToList();

            // Skemaer with an empty Nova id are left out, so they never match a pair.
            var skemaer = skatteyderData.AllSkemaer.Where(x => x.NovaId.Length > 0).ToArray();
            foreach (var kv in skatIdNovaRelations) {
                // If several skemaer share a Nova id, only the first is updated, and a pair with
                // no matching skema is ignored.
                var skema = skemaer.FirstOrDefault(x => x.NovaId == kv.Value);
                skema?.SetSkatId(kv.Key);
            }

            return result;
        }
    }
}
