using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal partial class ResponseToNovaConverter
    {
        /// <summary>
        /// Each id SKAT gives in a successful reply, paired with the developer id beside it; an id
        /// without that sibling cannot be matched to a form and is skipped.
        /// </summary>
        internal static IEnumerable<XData> ResolveResponseData(XElement responseXElement)
        {
            foreach (var unikIdentifikationskodeIdentifikator in responseXElement.Descendants().Where(MatchesUnikIdentifikationskodeIdentifikator))
            {
                var udviklerUnikIdentifikationskodeIdentifikator = unikIdentifikationskodeIdentifikator.Parent?.Elements()
                    .FirstOrDefault(x => x.Name.LocalName.EndsWith(UdviklerUnikIdentifikationskodeIdentifikator));
                if (udviklerUnikIdentifikationskodeIdentifikator == null)
                {
                    Log.Error($"No {UdviklerUnikIdentifikationskodeIdentifikator} beside {unikIdentifikationskodeIdentifikator}");
                    continue;
                }

                yield return new XData(unikIdentifikationskodeIdentifikator, udviklerUnikIdentifikationskodeIdentifikator);
            }
        }
    }
}
