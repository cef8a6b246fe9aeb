/*
 * Wraps the report structures of a PersonKontrolOplysningHent response and copies values from them
 * into model fields. R75DataResolver walks the response's group list:
 * ResolveRapportOplysningStruktur wraps each group in a RapportOplysningGruppe, which in turn
 * wraps its sequences on demand. ResolveR75Data searches only the group whose identifier equals
 * R75Client.DanskeIndkomsterOgFradragIdentifikator for a structure carrying an "SFE" reference.
 * RapportOplysningStruktur.ResolveFeltData fills one Felt from a single structure, choosing
 * references, markings and amounts by their qualifier codes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;
using Dk.Zentevia.Tax.Webservice;

namespace Dk.Zentevia.Tax.SAPro.Client
{
	#region R75/Informationsstrukturer

	internal class RapportOplysningStruktur
	{
		readonly PersonKontrolOplysningHent.RapportOplysningStrukturType
			_rapportOplysningStruktur;

		public RapportOplysningStruktur(
			PersonKontrolOplysningHent.RapportOplysningStrukturType rapportOplysningStruktur)
		{
			_rapportOplysningStruktur = rapportOplysningStruktur;
		}

		#region Public members

		/// <summary>
		/// FeltNummer and Tekst are reset to "" first, so a reused Felt loses stale values when no
		/// match exists. RubrikNummer and the three amount properties are assigned only on a match
		/// and otherwise keep their previous values. A null list throws when the foreach starts.
		/// </summary>
		internal static void ResolveFeltData(
			PersonKontrolOplysningHent.RapportOplysningStrukturType rapportOplysningStruktur, Felt felt)
		{
			felt.FeltNummer = "";
			// Only the first "SFE" reference is used, because of the break.
			foreach (var rapportOplysningReferenceStrukturType in rapportOplysningStruktur.ReferenceListe)
			{
				if (rapportOplysningReferenceStrukturType.RapportOplysningReferenceKvalifikatorKode == "SFE")
				{
					felt.FeltNummer = rapportOplysningReferenceStrukturType.RapportOplysningReferenceTekst;
					break;
				}
			}

			felt.Tekst = "";
			// The first "HFS" marking supplies both RubrikNummer (its code) and Tekst (its text).
			foreach (var rapportOplysningMarkeringStrukturType in rapportOplysningStruktur.MarkeringListe)
			{
				if (rapportOplysningMarkeringStrukturType.RapportOplysningMarkeringKvalifikatorKode == "HFS")
				{
					felt.RubrikNummer = rapportOplysningMarkeringStrukturType.RapportOplysningMarkeringKode;
					if (string.IsNullOrEmpty(felt.Tekst))
					{
						felt.Tekst = rapportOplysningMarkeringStrukturType.RapportOplysningMarkeringTekst;
					}
					break;
				}
			}

			// There is no break out of this loop, so a later entry with the same qualifier code
			// overwrites an earlier one; codes other than SIB, SAB and KTB are ignored.
			foreach (var rapportOplysningBeloebStrukturType in rapportOplysningStruktur.BeloebListe)
			{
				switch (rapportOplysningBeloebStrukturType.RapportOplysningBeloebKvalifikatorKode)
				{
					case "SIB":
						// The amount is formatted with the current culture before the Numbers
						// helper converts it. The helper's string result can then take a currency
						// suffix.
						felt.SidsteAar = Numbers.ConvertCommaSeparatedToDoubleWithZeroDecimalsOrValue(
							rapportOplysningBeloebStrukturType.RapportOplysningBeloeb.ToString(CultureInfo.CurrentCulture));
						// The suffix is added only when ValutaKodeSpecified is true and the code
						// is not DKK. The enum member's name follows a space, so a helper result R
						// becomes "R " plus the code name.
						if (rapportOplysningBeloebStrukturType.ValutaKodeSpecified && rapportOplysningBeloebStrukturType.ValutaKode != PersonKontrolOplysningHent.ValutaKodeType.DKK)
						{
							felt.SidsteAar = felt.SidsteAar + " " + rapportOplysningBeloebStrukturType.ValutaKode;
						}
						break;
					case "SAB":
						felt.TidligereSelvangivet = Numbers.ConvertCommaSeparatedToDoubleWithZeroDecimalsOrValue(
							rapportOplysningBeloebStrukturType.RapportOplysningBeloeb.ToString(CultureInfo.CurrentCulture));
						if (rapportOplysningBeloebStrukturType.ValutaKodeSpecified && rapportOplysningBeloebStrukturType.ValutaKode != PersonKontrolOplysningHent.ValutaKodeType.DKK)
						{
							felt.TidligereSelvangivet = felt.TidligereSelvangivet + " " + rapportOplysningBeloebStrukturType.ValutaKode;
						}
						break;
					case "KTB":
						felt.Konteret = Numbers.ConvertCommaSeparatedToDoubleWithZeroDecimalsOrValue(
							rapportOplysningBeloebStrukturType.RapportOplysningBeloeb.ToString(CultureInfo.CurrentCulture));
						if (rapportOplysningBeloebStrukturType.ValutaKodeSpecified && rapportOplysningBeloebStrukturType.ValutaKode != PersonKontrolOplysningHent.ValutaKodeType.DKK)
						{
							felt.Konteret = felt.Konteret + " " + rapportOplysningBeloebStrukturType.ValutaKode;
						}
						break;
				}
			}
		}

		#endregion Public members
	}

	internal class RapportOplysningGruppe
	{
		private readonly PersonKontrolOplysningHent.RapportOplysningGruppeStrukturType _r75GruppeStruktur;

		public RapportOplysningGruppe(PersonKontrolOplysningHent.RapportOplysningGruppeStrukturType r75GruppeStruktur)
		{
			// Null is rejected here, so the properties below can dereference the structure without
			// checks.
			_r75GruppeStruktur = r75GruppeStruktur ?? throw new ArgumentNullException(nameof(r75GruppeStruktur));
		}

		#region Public members

		public IEnumerable<RapportOplysningSekvens> RapportOplysningSekvenser
		{
			get
			{
				// Select runs lazily, so each enumeration builds new wrappers. If the sequence
				// list is null, reading this property throws ArgumentNullException.
				return _r75GruppeStruktur.RapportOplysningSekvensListe.Select(x => new RapportOplysningSekvens(x));
			}
		}
		public string Navn
		{
			get
			{
				// A null name comes back as "", never null.
				return _r75GruppeStruktur.RapportOplysningGruppeNavn ?? "";
			}
		}
		public string Identifikator
		{
			get
			{
				return _r75GruppeStruktur.RapportOplysningGruppeIdentifikator ?? "";
			}
		}

		public override string ToString()
		{
			// God praksis for ToString metoder: http://msdn.microsoft.com/library/b1yfkh5e.aspx
			return string.Format("{0}{1}, {2}{3}", "Navn: ", Navn, "Identifikator: ", Identifikator);
		}
		#endregion Public members
	}

	internal class R75DataResolver
	{

		/// <summary>
		/// This is an iterator, so nothing runs until enumeration begins. A null
		/// KontrolOplysningPersonRapport fails only then, not at the call.
		/// </summary>
		internal static IEnumerable<RapportOplysningGruppe> ResolveRapportOplysningStruktur(PersonKontrolOplysningHent.PersonKontrolOplysningHent_OType response)
		{
			foreach (var rapportOplysningGruppeStrukturType in response.KontrolOplysningPersonRapport.RapportOplysningGruppeStrukturListe)
			{
				yield return new RapportOplysningGruppe(rapportOplysningGruppeStrukturType);
			}
		}

		internal static ISkatData ResolveR75Data(PersonKontrolOplysningHent.PersonKontrolOplysningHent_OType response)
		{
			// The exception names the response parameter, although it is the report inside it that
			// is null.
			if (response.KontrolOplysningPersonRapport == null)
			{
				throw new ArgumentNullException(nameof(response));
			}
			foreach (
				var rapportOplysningGruppeStrukturType in response.KontrolOplysningPersonRapport.RapportOplysningGruppeStrukturListe)
			{
				// Every group with this identifier is scanned in list order; all other groups are
				// skipped.
				if (rapportOplysningGruppeStrukturType.RapportOplysningGruppeIdentifikator == R75Client.DanskeIndkomsterOgFradragIdentifikator)
				{
					foreach (
						var rapportOplysningStrukturType in
						(rapportOplysningGruppeStrukturType.RapportOplysningSekvensListe?.SelectMany(x => x.RapportOplysningStrukturListe)
						 ?? Enumerable.Empty<PersonKontrolOplysningHent.RapportOplysningStrukturType>()))
					{
						foreach (
							var rapportOplysningReferenceStrukturType in
							rapportOplysningStrukturType.ReferenceListe)
						{
							if (rapportOplysningReferenceStrukturType.
								RapportOplysningReferenceKvalifikatorKode ==
								"SFE")
							{
								// The method returns at the first "SFE" reference found. The cast
								// gives null the type Selvangivelse for R75Data's constructor
								// overload resolution.
								return new R75Data((Selvangivelse)null);
							}
						}
					}
				}
			}
			// Null is returned when no matching group holds an "SFE" reference.
			return null;
		}
	}
	#endregion R75Strukturer
}
