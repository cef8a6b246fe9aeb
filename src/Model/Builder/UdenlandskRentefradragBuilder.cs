/*
 * Creates UdenlandskRentefradragStrukturType entries for the web service request from the
 * taxpayer's RenterOgFormue forms. Build passes RenterOgFormues and this instance, as its
 * IConverts implementation, to Builders.Convert and returns the results as an array. Each result
 * wraps a single payload in UdenlandskRentefradrag. The payload is either a SletUaendret node
 * naming the action and the form's ids, or an OpretRet node mapped by the injected converter.
 */
using System;
using System.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;

namespace Dk.Zentevia.Tax.SAPro.Model.Builder
{
    internal class UdenlandskRentefradragBuilder: ITypeBuilder<UdenlandskRentefradragStrukturType>, IConverts<RenterOgFormue, UdenlandskRentefradragStrukturType>
    {
        private readonly ITypeConverter<UdenlandskRentefradragStrukturTypeUdenlandskRentefradragUdenlandskRentefradragOpretRet> _converter;

        public UdenlandskRentefradragBuilder(ITypeConverter<UdenlandskRentefradragStrukturTypeUdenlandskRentefradragUdenlandskRentefradragOpretRet> converter)
        {
            // The null check makes a missing converter fail when the builder is created instead of
            // during the first ConvertCreateUpdate call.
            _converter = converter ?? throw new ArgumentNullException(nameof(converter));
        }

        public UdenlandskRentefradragStrukturType ConvertSameDelete(RenterOgFormue skema, SkemaIndberetActionEnum action)
        {
            var sletUaendret = new UdenlandskRentefradragStrukturTypeUdenlandskRentefradragUdenlandskRentefradragSletUaendret
            {
                SagHandlingTypeTekst = action.ToString(),
                UnikIdentifikationskodeIdentifikator = skema.SkatId,
                UdviklerUnikIdentifikationskodeIdentifikator = skema.NovaId
            };
            // Only the SletUaendret property is set, so the OpretRet sibling in the wrapper keeps
            // its default for this entry.
            return new UdenlandskRentefradragStrukturType
            {
                UdenlandskRentefradrag = new UdenlandskRentefradragStrukturTypeUdenlandskRentefradrag
                {
                    UdenlandskRentefradragSletUaendret = sletUaendret
                }
            };
        }

        public UdenlandskRentefradragStrukturType ConvertCreateUpdate(RenterOgFormue skema, SkemaIndberetActionEnum action)
        {
            var opretRet = _converter.Convert(skema);
            return new UdenlandskRentefradragStrukturType
            {
                UdenlandskRentefradrag = new UdenlandskRentefradragStrukturTypeUdenlandskRentefradrag
                {
                    UdenlandskRentefradragOpretRet = opretRet
                }
            };
        }

        public UdenlandskRentefradragStrukturType[] Build(ISkatKundeModel skatKundeModel)
        {
            return Builders.Convert(skatKundeModel.Skatteyder.RenterOgFormues, this).ToArray();
        }
    }
}
