/*
 * Builds the UdenlandskEjendomStrukturType entries of the web service request from the taxpayer's
 * foreign property forms. Build hands the EjendommeBeliggendeIUdlandet collection and this
 * instance, as its IConverts implementation, to Builders.Convert and turns the result into an
 * array. Each method returns a new structure whose UdenlandskEjendomAngivelse wrapper carries one
 * payload. That payload is either a SletUaendret node built here from the action and ids, or an
 * OpretRet node produced by the injected converter.
 */
using System;
using System.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;

namespace Dk.Zentevia.Tax.SAPro.Model.Builder
{
    internal class UdenlandskEjendomBuilder : ITypeBuilder<UdenlandskEjendomStrukturType>,
        IConverts<EjendomBeliggendeIUdlandet, UdenlandskEjendomStrukturType>
    {
        private readonly ITypeConverter<UdenlandskEjendomStrukturTypeUdenlandskEjendomAngivelseUdenlandskEjendomAngivelseOpretRet>
            _converter;

        public UdenlandskEjendomBuilder(
            ITypeConverter<UdenlandskEjendomStrukturTypeUdenlandskEjendomAngivelseUdenlandskEjendomAngivelseOpretRet>
                converter)
        {
            // The null check makes a missing converter fail when the builder is constructed rather
            // than at the first create or update conversion.
            _converter = converter ?? throw new ArgumentNullException(nameof(converter));
        }

        public UdenlandskEjendomStrukturType[] Build(ISkatKundeModel model)
        {
            return Builders.Convert(model.Skatteyder.EjendommeBeliggendeIUdlandet, this).ToArray();
        }

        public UdenlandskEjendomStrukturType ConvertSameDelete(EjendomBeliggendeIUdlandet ejendomBeliggendeIUdlandet,
            SkemaIndberetActionEnum action)
        {
            // Only identification goes into this node: SkatId as the unique code, NovaId as the
            // developer code, and the action's enum name as the handling text.
            var sletUaendret = new UdenlandskEjendomStrukturTypeUdenlandskEjendomAngivelseUdenlandskEjendomAngivelseSletUaendret
            {
                SagHandlingTypeTekst = action.ToString(),
                UnikIdentifikationskodeIdentifikator = ejendomBeliggendeIUdlandet.SkatId,
                UdviklerUnikIdentifikationskodeIdentifikator = ejendomBeliggendeIUdlandet.NovaId
            };
            return new UdenlandskEjendomStrukturType
            {
                UdenlandskEjendomAngivelse = new UdenlandskEjendomStrukturTypeUdenlandskEjendomAngivelse
                {
                    UdenlandskEjendomAngivelseSletUaendret = sletUaendret
                }
            };
        }

        public UdenlandskEjendomStrukturType ConvertCreateUpdate(
            EjendomBeliggendeIUdlandet ejendomBeliggendeIUdlandet,
            SkemaIndberetActionEnum action)
        {
            var opretRet = _converter.Convert(ejendomBeliggendeIUdlandet);

            return new UdenlandskEjendomStrukturType
            {
                UdenlandskEjendomAngivelse = new UdenlandskEjendomStrukturTypeUdenlandskEjendomAngivelse
                {
                    UdenlandskEjendomAngivelseOpretRet = opretRet
                }
            };
        }
    }
}
