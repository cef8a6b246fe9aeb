/*
 * Copies data from an R75 response into the in-memory taxpayer data. UpdateSkatteyderdata first
 * sets CPR, name and selvangivelse felter straight from the response object. It then serializes
 * the response to XML and loads it into an R75Db, which the five skema collections are matched
 * against: skemas by SkatId, felter by R75Id. Selvangivelse felter are matched by the "SFE"
 * reference text against FeltNummer, and their values come from the "SIB", "SAB" and "KTB" amount
 * codes and the "HFS" marking. All work is static except the entry point, and every method logs
 * through the shared Log.
 */
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    /// <summary>
    /// Merges UI data with data from R75 (if any).
    /// </summary>
    internal class R75DataMerger : IR75DataMerger
    {
        private readonly IR75Db _r75Db;

        private readonly ISaProData _saProData;

        public R75DataMerger(ISaProData saProData, IR75Db r75Db)
        {
            _saProData = saProData ?? throw new ArgumentNullException(nameof(saProData));
            _r75Db = r75Db ?? throw new ArgumentNullException(nameof(r75Db));
        }

        public void UpdateSkatteyderdata(IR75ResponseData responseData)
        {
            var skatteyderData = this._saProData.SkatteyderData;

            UpdateSelvangivelseData(skatteyderData, responseData);
            var responseXml = responseData.AsXml();
            // The parsed response XML backs every entity lookup below, and the result of WithData
            // is used rather than the injected _r75Db.
            var r75Db = this._r75Db.WithData(XElement.Parse(responseXml));

            UpdateEntities(skatteyderData.EjendommeBeliggendeIUdlandet, r75Db);
            UpdateEntities(skatteyderData.UdenlandskLoen, r75Db);
            UpdateEntities(skatteyderData.Ejendomme, r75Db);
            UpdateEntities(skatteyderData.AktieOgInvesteringsbeviser, r75Db);
            UpdateEntities(skatteyderData.RenterOgFormues, r75Db);
        }

        /// <summary>
        /// A skema with an empty SkatId is logged and skipped. Otherwise the db is narrowed to that
        /// entity, and each felt with a non-empty R75Id is looked up. Only a result carrying
        /// FoundByPath overwrites AktuelVaerdiHosSkat, so any other outcome leaves the felt's
        /// existing value in place.
        /// </summary>
        private static void UpdateEntities(IEnumerable<Skema> skemas, IR75Db db)
        {
            foreach (var skema in skemas)
            {
                if (!HasUniqueId(skema))
                {
                    Log.Debug($"Entity: skema had an empty SkatId. Cannot match skema against R75 data");
                    continue;
                }

                Log.Debug($"Entity: skema found by id: {skema.SkatId}, now resolving matching instances of Felt");

                // Filter to a smaller DB based on entity id.
                var dataForEntity = db.FilteredByEntityId(skema.SkatId);

                // ToList takes the filtered felter before any of them is updated.
                foreach (var flt in skema.Felter.Where(x => !string.IsNullOrEmpty(x.R75Id)).ToList())
                {
                    UpdateFelt(flt, dataForEntity);
                }
            }

            void UpdateFelt(Felt flt, IR75Db dataForEntity)
            {
                var r75Query = R75Query.CreateQuery(flt);

                var searchResult = dataForEntity.ValueOrEmpty(r75Query);
                var result = searchResult.Item1;
                var value = searchResult.Item2;

                // HasFlag treats the result as a flags value, so any result that includes the
                // FoundByPath bit counts as a match.
                if (result.HasFlag(R75Db.SearchResultEnum.FoundByPath))
                {
                    flt.AktuelVaerdiHosSkat = value;
                }
            }

            bool HasUniqueId(Skema skema)
            {
                return !string.IsNullOrEmpty(skema.SkatId);
            }
        }

        /// <summary>
        /// CPR and name become null when the response has no KontrolOplysningPersonRapport. Only
        /// the group whose identifier equals R75Client.DanskeIndkomsterOgFradragIdentifikator is
        /// read.
        /// </summary>
        internal static void UpdateSelvangivelseData(ISkatteyderData skatteyderdata, IR75ResponseData responseData)
        {
            var r75Response = responseData.Response;

            var selvangivelse = skatteyderdata.Selvangivelse;

            skatteyderdata.CPR = r75Response.KontrolOplysningPersonRapport?.PersonCivilRegistrationIdentifier;
            skatteyderdata.Navn = r75Response.KontrolOplysningPersonRapport?.PersonName;

            Log.Info("HentR75 OK, skatteyder.CPR: " + skatteyderdata.CPR);
            Log.Info("HentR75 OK, skatteyder.Navn: " + skatteyderdata.Navn);

            // The fallback to an empty array covers both a missing group and a group whose
            // sequence list is null, so the loops below simply do nothing.
            var selvangivelser =
                FindSelvangivelser(r75Response)?.RapportOplysningSekvensListe ??
                Enumerable.Empty<Webservice.PersonKontrolOplysningHent.RapportOplysningSekvensStrukturType>().ToArray();

            // selvangivelser:
            //----------------
            var feltDictionary = selvangivelse.Skemas.SelectMany(x => x.Felter).ToDictionary(x => x.FeltNummer);

            // The lookup dictionary built above is keyed by FeltNummer across all skemas of the
            // selvangivelse, so ToDictionary throws ArgumentException if two felter share a
            // number.
            foreach (var sekvens in selvangivelser)
            {
                foreach (var rapportOplysningStrukturType in sekvens.RapportOplysningStrukturListe)
                {
                    var feltnummer = GetFeltNummerForSelvangivelse(rapportOplysningStrukturType);
                    if (string.IsNullOrWhiteSpace(feltnummer))
                    {
                        Log.Debug("Felt. Feltnummer not resolved in " + rapportOplysningStrukturType.RapportOplysningNavn);
                        continue;
                    }

                    // A feltnummer the selvangivelse doesn't know is logged as an error and
                    // skipped, and processing continues with the next entry.
                    if (feltDictionary.TryGetValue(feltnummer, out var feltForUpdate))
                    {
                        OverfoerStrukturTilFelt(rapportOplysningStrukturType, feltForUpdate);
                    }
                    else
                    {
                        Log.Error("Felt not found by feltNummer: " + feltnummer);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the reference text of the first reference coded "SFE". It returns an empty
        /// string when there is none, which the caller treats as unresolved.
        /// </summary>
        private static string GetFeltNummerForSelvangivelse(Webservice.PersonKontrolOplysningHent.RapportOplysningStrukturType struktur)
        {
            foreach (var rapportOplysningReferenceStrukturType in struktur.ReferenceListe)
            {
                if (rapportOplysningReferenceStrukturType.RapportOplysningReferenceKvalifikatorKode == "SFE")
                {
                    return rapportOplysningReferenceStrukturType.RapportOplysningReferenceTekst;
                }
            }

            return "";
        }

        /// <summary>
        /// Returns the first group with the matching identifier, or null when the report is missing
        /// or no group matches.
        /// </summary>
        private static Webservice.PersonKontrolOplysningHent.RapportOplysningGruppeStrukturType FindSelvangivelser(Webservice.PersonKontrolOplysningHent.PersonKontrolOplysningHent_OType response)
        {
            if (response.KontrolOplysningPersonRapport != null)
            {
                foreach (var rapportOplysningGruppeStrukturType in response.KontrolOplysningPersonRapport.RapportOplysningGruppeStrukturListe)
                {
                    if (rapportOplysningGruppeStrukturType.RapportOplysningGruppeIdentifikator == R75Client.DanskeIndkomsterOgFradragIdentifikator)
                    {
                        return rapportOplysningGruppeStrukturType;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Each "HFS" marking sets the rubrik number, so the last one wins. It sets the text only
        /// while the felt has none. Because a "KTB" amount may set AktuelVaerdiHosSkat only before
        /// any "SAB" has been seen, "SAB" wins in either order. For example, the list KTB 100 then
        /// SAB 200 and the list SAB 200 then KTB 100 both end with 200.
        /// </summary>
        private static void OverfoerStrukturTilFelt(Webservice.PersonKontrolOplysningHent.RapportOplysningStrukturType struktur, Felt flt)
        {
            foreach (var rapportOplysningMarkeringStrukturType in struktur.MarkeringListe)
            {
                if (rapportOplysningMarkeringStrukturType.RapportOplysningMarkeringKvalifikatorKode == "HFS")
                {
                    flt.SetRubrikNummer(rapportOplysningMarkeringStrukturType.RapportOplysningMarkeringKode);
                    if (string.IsNullOrEmpty(flt.Tekst))
                    {
                        flt.SetTekst(rapportOplysningMarkeringStrukturType.RapportOplysningMarkeringTekst);
                    }
                }
            }

            // A "SAB" amount is SKAT's current value even when a "KTB" amount follows it.
            var aktuelVaerdi = false;
            foreach (var rapportOplysningBeloebStrukturType in struktur.BeloebListe)
            {
                if (rapportOplysningBeloebStrukturType.RapportOplysningBeloebKvalifikatorKode == "SIB")
                {
                    // The amount is formatted with the current culture before the Numbers helper
                    // converts it, so the text handed to the helper follows the machine's culture
                    // settings.
                    flt.SidsteAar = Numbers
                        .ConvertCommaSeparatedToDoubleWithZeroDecimalsOrValue(rapportOplysningBeloebStrukturType
                            .RapportOplysningBeloeb.ToString(System.Globalization.CultureInfo.CurrentCulture));

                    // For a currency other than DKK, a space and the currency code are appended,
                    // for example the converted amount followed by " EUR".
                    if (rapportOplysningBeloebStrukturType.ValutaKodeSpecified && rapportOplysningBeloebStrukturType.ValutaKode != Webservice.PersonKontrolOplysningHent.ValutaKodeType.DKK)
                    {
                        flt.SidsteAar += " " + rapportOplysningBeloebStrukturType.ValutaKode.ToString();
                    }
                }

                if (rapportOplysningBeloebStrukturType.RapportOplysningBeloebKvalifikatorKode == "SAB")
                {
                    flt.OplystBeloeb = Numbers
                        .ConvertCommaSeparatedToDoubleWithZeroDecimalsOrValue(rapportOplysningBeloebStrukturType
                            .RapportOplysningBeloeb.ToString(System.Globalization.CultureInfo.CurrentCulture));
                    // AktuelVaerdiHosSkat is copied before the currency suffix is added, so it
                    // holds the bare amount while OplystBeloeb may end in a currency code.
                    flt.AktuelVaerdiHosSkat = flt.OplystBeloeb;
                    aktuelVaerdi = true;
                    if (rapportOplysningBeloebStrukturType.ValutaKodeSpecified && rapportOplysningBeloebStrukturType.ValutaKode != Webservice.PersonKontrolOplysningHent.ValutaKodeType.DKK)
                    {
                        flt.OplystBeloeb += " " + rapportOplysningBeloebStrukturType.ValutaKode.ToString();
                    }
                }

                if (rapportOplysningBeloebStrukturType.RapportOplysningBeloebKvalifikatorKode == "KTB")
                {
                    flt.FortryktBeloeb = Numbers
                        .ConvertCommaSeparatedToDoubleWithZeroDecimalsOrValue(rapportOplysningBeloebStrukturType
                            .RapportOplysningBeloeb.ToString(System.Globalization.CultureInfo.CurrentCulture));
                    if (!aktuelVaerdi)
                    {
                        // As with "SAB", the value is copied before any currency suffix is
                        // appended to FortryktBeloeb.
                        flt.AktuelVaerdiHosSkat = flt.FortryktBeloeb;
                    }

                    if (rapportOplysningBeloebStrukturType.ValutaKodeSpecified && rapportOplysningBeloebStrukturType.ValutaKode != Webservice.PersonKontrolOplysningHent.ValutaKodeType.DKK)
                    {
                        flt.FortryktBeloeb += " " + rapportOplysningBeloebStrukturType.ValutaKode.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// A single static logger is shared by all the static merge methods.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger("R75DataMerger");
    }
}
