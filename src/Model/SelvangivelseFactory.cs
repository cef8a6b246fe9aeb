/*
 * Assembles one PersonSelvangivelseOpret_IType request per call from the taxpayer model and the
 * command line arguments. Danish fields are taken from every SelvangivelseSkema of the
 * Selvangivelse and filtered to those with Indberet set. OioVaerdi then rewrites each value to XML
 * form through the shared OioTypeConverter. The four foreign lists come from the injected
 * builders, and each builder is handed the whole model.
 */
using System;
using System.Linq;
using System.Xml;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>
    /// Builds the request from the taxpayer's data: the Danish felter chosen for reporting and the
    /// foreign entries from the four builders.
    /// </summary>
    internal class SelvangivelseFactory : ISelvangivelseFactory
    {
        private readonly ISkatKundeModel _skatKundeModel;
        private readonly ICommandlineArgs _args;
        private readonly IOioTypeConverter _oioTypeConverter;
        private readonly ITypeBuilder<UdenlandskEjendomStrukturType> _ejendomBuilder;
        private readonly ITypeBuilder<UdenlandskLoenStrukturType> _loenBuilder;
        private readonly ITypeBuilder<UdenlandskAktieindkomstStrukturType> _aktieindkomstBuilder;
        private readonly ITypeBuilder<UdenlandskRentefradragStrukturType> _rentefradragBuilder;

        /// <summary>
        /// Every dependency is required, so a null one fails at construction rather than when a
        /// request is built.
        /// </summary>
        public SelvangivelseFactory(ISkatKundeModel skatKundeModel, ICommandlineArgs args, IOioTypeConverter oioTypeConverter,
            ITypeBuilder<UdenlandskEjendomStrukturType> ejendomBuilder,
            ITypeBuilder<UdenlandskLoenStrukturType> loenBuilder,
            ITypeBuilder<UdenlandskAktieindkomstStrukturType> aktieindkomstBuilder,
            ITypeBuilder<UdenlandskRentefradragStrukturType> rentefradragBuilder)
        {
            _skatKundeModel = skatKundeModel ?? throw new ArgumentNullException(nameof(skatKundeModel));
            _args = args ?? throw new ArgumentNullException(nameof(args));
            _oioTypeConverter = oioTypeConverter ?? throw new ArgumentNullException(nameof(oioTypeConverter));
            _ejendomBuilder = ejendomBuilder ?? throw new ArgumentNullException(nameof(ejendomBuilder));
            _loenBuilder = loenBuilder ?? throw new ArgumentNullException(nameof(loenBuilder));
            _aktieindkomstBuilder = aktieindkomstBuilder ?? throw new ArgumentNullException(nameof(aktieindkomstBuilder));
            _rentefradragBuilder = rentefradragBuilder ?? throw new ArgumentNullException(nameof(rentefradragBuilder));
        }

        public PersonSelvangivelseOpret_IType CreatePersonSelvangivelseOpretIType(string cvrse)
        {
            // An exact string comparison: only the value of Const.TrueLowered picks the production
            // developer SE number, and anything else picks the development one.
            var udviklerSeNummer = _args["production"] == Const.TrueLowered
                ? Const.UdviklerSENummerProduction
                : Const.UdviklerSENummerDevelopment;
            // Lazy, and enumerated once by ToArray below. Indberet alone decides inclusion; Rettet
            // is not checked here.
            var felter = _skatKundeModel.Skatteyder.Selvangivelse.Skemas.SelectMany(x => x.Felter).Where(x => x.Indberet);

            // A new GUID and the UTC time are taken on each call, so two requests built for the
            // same taxpayer never share a transaction id. The fields keep the order of their skema
            // and of their adding.
            return new PersonSelvangivelseOpret_IType
            {
                HovedOplysninger = new HovedOplysningerType
                {
                    TransaktionIdentifikator = Guid.NewGuid().ToString(),
                    TransaktionTid = DateTime.UtcNow
                },
                Angiver = new PersonSelvangivelseOpret_ITypeAngiver { PersonCivilRegistrationIdentifier = _skatKundeModel.Cpr },
                AarIdentifikator = _skatKundeModel.Aar,
                Indberetter = new PersonSelvangivelseOpret_ITypeIndberetter
                {
                    VirksomhedSENummerIdentifikator = cvrse,
                    UdviklerSENummerIdentifikator = udviklerSeNummer
                },
                SelvangivelseFeltListe = felter.Select(x => new SelvangivelseFeltStrukturType
                {
                    SelvangivelseFeltNummerIdentifikator = x.FeltNummer,
                    SelvangivelseFeltVaerdi = OioVaerdi(x)
                }).ToArray(),
                UdenlandskEjendomListe = _ejendomBuilder.Build(_skatKundeModel),
                UdenlandskLoenListe = _loenBuilder.Build(_skatKundeModel),
                UdenlandskAktieindkomstListe = _aktieindkomstBuilder.Build(_skatKundeModel),
                UdenlandskRentefradragListe = _rentefradragBuilder.Build(_skatKundeModel)
            };
        }

        /// <summary>
        /// Rettet holds the value as Nova shows it (e.g. "350.000", "Ja", a date in -dateformat);
        /// the service takes it in XML form, like the typed values of the foreign entries. A value
        /// that does not convert is sent as it is.
        /// </summary>
        private string OioVaerdi(Felt felt)
        {
            // Amount, percentage and quantity fields go through decimal, dates through the
            // -dateformat reading and indicators through the Ja/Nej reading. Every other OioType,
            // and every value that does not convert, passes Rettet on unchanged, null included.
            switch (felt.OioType)
            {
                case OioTypeEnum.Belob:
                case OioTypeEnum.Procent:
                case OioTypeEnum.Kvantitet:
                    var beloeb = _oioTypeConverter.ConvertDecimal(felt).AsDecimal();
                    // XmlConvert writes the invariant form. If Rettet "350.000" reads as 350000,
                    // the service gets "350000", and 1234.5 gives "1234.5" with a point.
                    return beloeb.HasValue ? XmlConvert.ToString(beloeb.Value) : felt.Rettet;
                case OioTypeEnum.Dato:
                    var dato = _oioTypeConverter.ConvertDate(felt).AsDateTime();
                    // The date is written as yyyy-MM-dd whatever -dateformat was used to read it.
                    return dato.HasValue ? XmlConvert.ToString(dato.Value, "yyyy-MM-dd") : felt.Rettet;
                case OioTypeEnum.Indikator:
                    var indikator = _oioTypeConverter.ConvertBool(felt).AsBoolean();
                    // XmlConvert gives lower case "true" or "false", so a Ja value goes out as
                    // "true".
                    return indikator.HasValue ? XmlConvert.ToString(indikator.Value) : felt.Rettet;
                default:
                    return felt.Rettet;
            }
        }
    }
}
