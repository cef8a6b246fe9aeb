/*
 * Turns XML skema elements and their matching tax data elements into domain skema objects, and
 * collects them in one shared taxpayer data object. Each Add method creates an object through the
 * skema factory and gives it and its XML element a new GUID and names. It then fills the object's
 * fields through the field builder, using a lookup function that finds the tax data element for a
 * key, and registers the object with the taxpayer data. The lookup differs per kind: by company
 * element, by form name and person, by an index put into the key, or by a comma-separated key.
 * AfterAdd runs once all Add calls are done, checks the result, and sets locked and default report
 * flags.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro.Model
{
	internal class DomainModelService : IDomainModelService
	{
		private readonly IFeltBuilder _feltBuilder;
		private readonly INovaXml _novaXml;
		/// <summary>
		/// Person number read once from the command line arguments and passed to every form lookup
		/// that reads by name.
		/// </summary>
		private readonly int _person;
		/// <summary>
		/// Fetched once in the constructor, so every Add method writes into the same taxpayer data
		/// object that SkatteyderData returns.
		/// </summary>
		private readonly ISkatteyderData _skatteyderData;
		private readonly ISkemaFactory _skemaFactory;

		public DomainModelService(ICommandlineArgs args, INovaXml novaXml, IFeltBuilder feltBuilder, ISkemaFactory skemaFactory)
		{
			// args is needed only to read the person below, so it is checked but not stored.
			_ = args ?? throw new ArgumentNullException(nameof(args));
			_novaXml = novaXml ?? throw new ArgumentNullException(nameof(novaXml));
			_feltBuilder = feltBuilder ?? throw new ArgumentNullException(nameof(feltBuilder));
			_skemaFactory = skemaFactory ?? throw new ArgumentNullException(nameof(skemaFactory));
			_person = SaproUtil.PersonFromParameter(args);
			_skatteyderData = _skemaFactory.GetOrCreateSkatteyderData();
		}

		public void AddVirksomhedernesRegnskabsoplysninger(XElement skema, XElement taxElement)
		{
			var virksomhed = _skemaFactory.CreateVirksomhed();
			SetUniqueSaProIdAndNames(skema, virksomhed);
			var id = ResolveIdFromSkema(skema);
			// A missing CvrNummer attribute gives an empty string, so SeNummer then ends in a bare
			// comma after the id.
			var cvr = taxElement.Attribute("CvrNummer")?.Value ?? "";
			virksomhed.SeNummer = $"{id},{cvr}";
			// Company fields are looked up within taxElement by key alone, without the person.
			AddFelterForSkema(virksomhed, skema, taxKey => _novaXml.GetVirksomhedsFelt(taxElement, taxKey));
			_skatteyderData.AddVirksomhed(virksomhed);
		}

		public void AddEjendom(XElement skema, XElement taxElement)
		{
			var ejendom = _skemaFactory.CreateEjendom();
			// A missing EjendomsNr attribute leaves the number empty instead of failing.
			ejendom.Nummer = taxElement.Attribute("EjendomsNr")?.Value ?? "";
			ejendom.Dansk = true;
			ejendom.Id = ResolveIdFromSkema(skema);
			SetUniqueSaProIdAndNames(skema, ejendom);
			AddFelterForSkema(ejendom, skema, taxKey => _novaXml.FormFeltByName(taxElement, taxKey, _person));
			_skatteyderData.AddEjendom(ejendom);
		}

		public void AddServicefradrag(XElement skema, XElement taxElement)
		{
			var id = ResolveIdFromSkema(skema);
			var servicefradrag = _skemaFactory.CreateServicefradrag();
			SetUniqueSaProIdAndNames(skema, servicefradrag);
			servicefradrag.ServicefradragNummer = Convert.ToString(id);
			// The Index attribute picks which numbered block of tax data this entry reads, and no
			// key can be formed without it. When this throws, the XML element already carries its
			// new SaProId attribute.
			var indexString = taxElement.Attribute("Index")?.Value;
			if (indexString is null)
			{
				throw new InvalidOperationException("Element missing attribute Index");
			}
			// Convert.ToInt32 throws FormatException for non-numeric text such as "x".
			var index = Convert.ToInt32(indexString);
			// Each key has its '#' replaced by the index before the lookup among taxElement's
			// direct children, so with Index 3 a key "A#B" is looked up as the resolved form of
			// "A3B".
			AddFelterForSkema(servicefradrag, skema, taxKey => _novaXml.GetFelt(taxElement.Elements(), AsTaxKey(taxKey, index)));
			_skatteyderData.AddServicefradrag(servicefradrag);
		}

		public void AddRenteudgifterAfAndenGaeld(XElement skema, XElement taxElement)
		{
			var renteudgift = _skemaFactory.CreateRenteudgift();
			SetUniqueSaProIdAndNames(skema, renteudgift);
			var id = ResolveIdFromSkema(skema);
			renteudgift.RenteudgiftNummer = Convert.ToString(id);
			var indexString = taxElement.Attribute("Index")?.Value;
			if (indexString is null)
			{
				throw new InvalidOperationException("Element missing attribute Index");
			}
			var index = Convert.ToInt32(indexString);
			// Same index-substituted lookup as in AddServicefradrag.
			AddFelterForSkema(renteudgift, skema, taxKey => _novaXml.GetFelt(taxElement.Elements(), AsTaxKey(taxKey, index)));
			_skatteyderData.AddRenteudgift(renteudgift);
		}

		public void AddUnderholdsbidrag(XElement skema, XElement taxElement)
		{
			var id = ResolveIdFromSkema(skema);
			var underholdsbidrag = _skemaFactory.CreateUnderholdsbidrag();
			SetUniqueSaProIdAndNames(skema, underholdsbidrag);
			underholdsbidrag.UnderholdsbidragsNummer = Convert.ToString(id);
			var indexString = taxElement.Attribute("Index")?.Value;
			if (indexString is null)
			{
				throw new InvalidOperationException("Element missing attribute Index");
			}
			var index = Convert.ToInt32(indexString);
			// Same index-substituted lookup as in AddServicefradrag.
			AddFelterForSkema(underholdsbidrag, skema, taxKey => _novaXml.GetFelt(taxElement.Elements(), AsTaxKey(taxKey, index)));
			_skatteyderData.AddUnderholdsbidrag(underholdsbidrag);
		}

		public void AddUdenlandskIndkomstFradrag(XElement skema, XElement taxElement)
		{
			var id = ResolveIdFromSkema(skema);
			var fradrag = _skemaFactory.CreateUdenlandskIndkomstFradrag();
			SetUniqueSaProIdAndNames(skema, fradrag);
			fradrag.UdenlandskIndkomstFradragNummer = id.ToString();
			AddFelterForSkema(fradrag, skema, taxKey => _novaXml.FormFeltByName(taxElement, taxKey, _person));
			_skatteyderData.AddUdenlandskIndkomstFradrag(fradrag);
		}

		public void AddUdenlandskIndkomstFradragNy(XElement skema, XElement taxElement)
		{
			var id = ResolveIdFromSkema(skema);
			var fradrag = _skemaFactory.CreateUdenlandskIndkomstFradrag();
			SetUniqueSaProIdAndNames(skema, fradrag);
			fradrag.UdenlandskIndkomstFradragNummer = id.ToString();
			AddFelterForSkema(fradrag, skema, taxKey => _novaXml.FormFeltByName(taxElement, taxKey, _person));
			_skatteyderData.AddUdenlandskIndkomstFradrag(fradrag);
		}

		public void AddUdenlandskVirksomhed(XElement skema, XElement taxElement)
		{
			var id = ResolveIdFromSkema(skema);
			var virksomhed = _skemaFactory.CreateUdenlandskVirksomhed();
			SetUniqueSaProIdAndNames(skema, virksomhed);
			virksomhed.UdenlandskVirksomhedNummer = id.ToString();
			AddFelterForSkema(virksomhed, skema, taxKey => _novaXml.FormFeltByName(taxElement, taxKey, _person));
			_skatteyderData.AddUdenlandskVirksomhed(virksomhed);
		}

		public void AddUdenlandskLoenindkomst(XElement skema, XElement taxElement)
		{
			// Foreign wage entries get no number, only the GUID and names set by the helper.
			var loen = _skemaFactory.CreateUdenlandskLoen();
			SetUniqueSaProIdAndNames(skema, loen);
			AddFelterForSkema(loen, skema, taxKey => _novaXml.FormFeltByName(taxElement, taxKey, _person));
			_skatteyderData.AddUdenlandskLoen(loen);
		}

		public void AddEjendomBeliggendeIUdlandet(XElement skema, XElement taxElement)
		{
			var id = ResolveIdFromSkema(skema);
			var ejendom = _skemaFactory.CreateEjendomBeliggendeIUdlandet();
			SetUniqueSaProIdAndNames(skema, ejendom);
			ejendom.Id = id;
			AddFelterForSkema(ejendom, skema, taxKey => _novaXml.FormFeltByName(taxElement, taxKey, _person));
			_skatteyderData.AddEjendomBeliggendeIUdlandet(ejendom);
		}

		public void AddAktieOgInvesteringsbevis(XElement skema, XElement taxElement)
		{
			var id = ResolveIdFromSkema(skema);
			var fradrag = _skemaFactory.CreateAktieOgInvesteringsbevis();
			SetUniqueSaProIdAndNames(skema, fradrag);
			fradrag.Id = id;
			AddFelterForSkema(fradrag, skema, taxKey => _novaXml.FormFeltByName(taxElement, taxKey, _person));
			_skatteyderData.AddAktieOgInvesteringsbevis(fradrag);
		}

		public void AddRenterOgFormue(XElement skema, XElement taxElement)
		{
			var id = ResolveIdFromSkema(skema);
			var renterOgFormue = _skemaFactory.CreateRenterOgFormue();
			SetUniqueSaProIdAndNames(skema, renterOgFormue);
			renterOgFormue.Id = id;
			AddFelterForSkema(renterOgFormue, skema, taxKey => _novaXml.FormFeltByName(taxElement, taxKey, _person));
			_skatteyderData.AddRenterOgFormue(renterOgFormue);
		}

		public void AddDanskeIndkomsterOgFradrag(XElement skemaGruppe)
		{
			// The taxpayer data's single selvangivelse takes the group's GUID and names, and each
			// nested skema below is added to it.
			var selvangivelse = _skatteyderData.Selvangivelse;
			SetUniqueSaProIdAndNames(skemaGruppe, selvangivelse);
			// Descendants finds Skema elements at any depth, not only direct children. The list is
			// built before the loop adds SaProId attributes to those elements.
			var list = skemaGruppe.Descendants("Skema").ToList();
			foreach (var skemaOrSkemaGruppe in list)
			{
				var xSkema = new XSkema(skemaOrSkemaGruppe);
				var selvangivelseSkema = new SelvangivelseSkema();
				selvangivelseSkema.SetName(xSkema.Name);
				SetUniqueSaProIdAndNames(skemaOrSkemaGruppe, selvangivelseSkema);
				// The helper has just set the parent name from the element's SkemaGruppe
				// attribute, so the fixed parent name is set after it to take effect.
				selvangivelseSkema.SetParentName("Danske indkomster og fradrag");
				// These fields are looked up by key and person only, not inside a particular tax
				// data element.
				AddFelterForSkema(selvangivelseSkema, skemaOrSkemaGruppe, taxKey => _novaXml.FormFeltByNameCommaSeparated(taxKey, _person.ToString()));
				selvangivelse.AddSkema(selvangivelseSkema);
			}
		}

		public void AfterAdd()
		{
			// Checks every skema collected so far; an empty collection passes both checks.
			var skemas = _skatteyderData.AllSkemaer.ToList();
			if (skemas.Any(x => string.IsNullOrWhiteSpace(x.SaProId)))
			{
				throw new InvalidOperationException("skatteyderData.AllSkemaer.Any(x=>string.IsNullOrEmpty(x.SaProId))");
			}
			var felters = skemas.SelectMany(x => x.Felter).ToList();
			// Every field must have received a parent id when it was added to its skema, and a
			// single one without it aborts the whole run.
			if (felters.Any(x => string.IsNullOrWhiteSpace(x.ParentId)))
			{
				throw new InvalidOperationException("Felt without parent id found: x => string.IsNullOrWhiteSpace(x.ParentId))");
			}
			// Locked fields and default report flags are set only after validation, on the
			// complete data.
			_skatteyderData.Selvangivelse.SetFeltlaastFelter();
			_skatteyderData.SetDefaultIndberet();
		}
		public ISkatteyderData SkatteyderData => _skatteyderData;

		internal static int ResolveIdFromSkema(XElement skema)
		{
			return -1;
		}
		
		/// <summary>
		/// Writes a new GUID onto the XML element as a SaProId attribute and gives the object the
		/// same GUID, so the object and its source element can be matched. The attribute is added
		/// before the name check, so a missing name attribute throws with the element already
		/// changed. XElement.Add throws if a SaProId attribute is already there, so each element
		/// can pass through here once. A missing SkemaGruppe attribute gives an empty parent name.
		/// </summary>
		internal static void SetUniqueSaProIdAndNames(XElement skemaOrSkemaGruppe, ISkema skema)
		{
			var guid = System.Guid.NewGuid();
			skemaOrSkemaGruppe.Add(new XAttribute("SaProId", guid));
			var xmlAttributName = skemaOrSkemaGruppe.Attribute("name")?.Value ?? throw new InvalidOperationException("XmlAttributName");
			var gruppe = skemaOrSkemaGruppe.Attribute("SkemaGruppe")?.Value ?? "";
			skema.SetParentName(gruppe);
			skema.SetId(guid);
			skema.SetName(xmlAttributName);
		}

		internal void AddFelterForSkema(ISkema skema, XElement xSkema, Func<string, XElement> singleTaxElementByKey)
		{
			// All built fields are listed before any is added, and they are added in the order the
			// builder returns them.
			_feltBuilder.Build(new XSkema(xSkema), singleTaxElementByKey).ToList().ForEach(skema.AddFelt);
		}

		private static string AsTaxKey(string taxKey, int index)
		{
			// Replaces every '#' in the key with the decimal index and then resolves the result
			// through FormFieldResolver; with index 12, "A#" becomes "A12".
			return FormFieldResolver.FieldFromCompleteNovaId(taxKey.Replace("#", Convert.ToString(index)));
		}
	}
}
