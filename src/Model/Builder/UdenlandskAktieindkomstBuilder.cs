/*
 * Turns the taxpayer's AktieOgInvesteringsbevis forms into UdenlandskAktieindkomstStrukturType
 * entries for the self-assessment web service request. Build passes the form collection and this
 * instance, as its IConverts implementation, to Builders.Convert and copies the result into an
 * array. Each entry holds one of two payloads inside the UdenlandskAktieindkomst wrapper. One is a
 * SletUaendret node that only identifies an existing form; the other is an OpretRet node whose
 * fields come from the injected converter.
 */
using System;
using System.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;

namespace Dk.Zentevia.Tax.SAPro.Model.Builder
{
    internal class UdenlandskAktieindkomstBuilder : ITypeBuilder<UdenlandskAktieindkomstStrukturType>,
        IConverts<AktieOgInvesteringsbevis, UdenlandskAktieindkomstStrukturType>
    {
        /// <summary>
        /// Maps a whole form to the OpretRet payload and is used by ConvertCreateUpdate only.
        /// </summary>
        private readonly ITypeConverter<UdenlandskAktieindkomstStrukturTypeUdenlandskAktieindkomstUdenlandskAktieindkomstOpretRet>
            _converter;

        public UdenlandskAktieindkomstBuilder(ITypeConverter<UdenlandskAktieindkomstStrukturTypeUdenlandskAktieindkomstUdenlandskAktieindkomstOpretRet
                > converter)
        {
            _converter = converter ?? throw new ArgumentNullException(nameof(converter));
        }

        public UdenlandskAktieindkomstStrukturType[] Build(ISkatKundeModel skatKundeModel)
        {
            return Builders.Convert(skatKundeModel.Skatteyder.AktieOgInvesteringsbeviser, this).ToArray();
        }

        public UdenlandskAktieindkomstStrukturType ConvertSameDelete(AktieOgInvesteringsbevis skema,
            SkemaIndberetActionEnum action)
        {
            // This node carries no form fields, only the action's enum name as text and the two
            // ids, so the enum value Unknown is sent as "Unknown".
            var sletUaendret = new UdenlandskAktieindkomstStrukturTypeUdenlandskAktieindkomstUdenlandskAktieindkomstSletUaendret
            {
                SagHandlingTypeTekst = action.ToString(),
                UnikIdentifikationskodeIdentifikator = skema.SkatId,
                UdviklerUnikIdentifikationskodeIdentifikator = skema.NovaId
            };
            return new UdenlandskAktieindkomstStrukturType
            {
                UdenlandskAktieindkomst = new UdenlandskAktieindkomstStrukturTypeUdenlandskAktieindkomst
                {
                    UdenlandskAktieindkomstSletUaendret = sletUaendret
                }
            };
        }

        public UdenlandskAktieindkomstStrukturType ConvertCreateUpdate(AktieOgInvesteringsbevis skema,
            SkemaIndberetActionEnum action)
        {
            var opretRet = _converter.Convert(skema);
            return new UdenlandskAktieindkomstStrukturType
            {
                UdenlandskAktieindkomst = new UdenlandskAktieindkomstStrukturTypeUdenlandskAktieindkomst
                {
                    UdenlandskAktieindkomstOpretRet = opretRet
                }
            };
        }
    }
}
