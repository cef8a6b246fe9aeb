/*
 * Produces UdenlandskLoenStrukturType entries for the web service request from the taxpayer's
 * UdenlandskLoen forms, using Builders.Convert with this instance as the IConverts implementation.
 * Unlike the neighbouring foreign-income builders, it sets the SletUaendret or OpretRet payload
 * directly on the structure type, with no intermediate wrapper element.
 */
using System;
using System.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;

namespace Dk.Zentevia.Tax.SAPro.Model.Builder
{
    internal class UdenlandskLoenBuilder : ITypeBuilder<UdenlandskLoenStrukturType>,
        IConverts<UdenlandskLoen, UdenlandskLoenStrukturType>
    {
        private readonly ITypeConverter<UdenlandskLoenStrukturTypeUdenlandskLoenOpretRet> _converter;

        public UdenlandskLoenBuilder(ITypeConverter<UdenlandskLoenStrukturTypeUdenlandskLoenOpretRet> converter)
        {
            _converter = converter ?? throw new ArgumentNullException(nameof(converter));
        }

        public UdenlandskLoenStrukturType ConvertSameDelete(UdenlandskLoen skema, SkemaIndberetActionEnum action)
        {
            // Built from the action's enum name and the form's SkatId and NovaId alone; none of
            // the form's values are mapped.
            var sletUaendret = new UdenlandskLoenStrukturTypeUdenlandskLoenSletUaendret
            {
                SagHandlingTypeTekst = action.ToString(),
                UnikIdentifikationskodeIdentifikator = skema.SkatId,
                UdviklerUnikIdentifikationskodeIdentifikator = skema.NovaId
            };
            return new UdenlandskLoenStrukturType
            {
                UdenlandskLoenSletUaendret = sletUaendret
            };
        }

        public UdenlandskLoenStrukturType ConvertCreateUpdate(UdenlandskLoen skema, SkemaIndberetActionEnum action)
        {
            // All field mapping for create and update is delegated to the converter passed to the
            // constructor.
            var opretRet = _converter.Convert(skema);
            return new UdenlandskLoenStrukturType
            {
                UdenlandskLoenOpretRet = opretRet
            };
        }

        public UdenlandskLoenStrukturType[] Build(ISkatKundeModel skatKundeModel)
        {
            return Builders.Convert(skatKundeModel.Skatteyder.UdenlandskLoen, this).ToArray();
        }
    }
}
