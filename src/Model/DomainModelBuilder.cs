/*
 * Builds the tax-payer domain model by walking the Skema elements of a layout template and
 * choosing a build action for each one by its name attribute. The "Danske indkomster og fradrag"
 * group is handed to the domain model service as a whole. Every other Skema is looked up in a
 * name-to-action dictionary that the constructor fills. Most actions give the schema processor the
 * template Skema, a list of tax elements and a callback; the callback creates a numbered Skema
 * from the template for one tax element and registers it with the service. A few actions only
 * remove their Skema from the template. When all Skemas are handled, empty groups are removed, the
 * service's AfterAdd runs, and the service's SkatteyderData is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using log4net;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class DomainModelBuilder : IDomainModelBuilder
    {
        /// <summary>
        /// Keyed by the exact Skema name attribute from the template, using the default
        /// case-sensitive comparer, so a name differing only in case or spacing finds no action.
        /// </summary>
        private readonly IDictionary<string, Action<XElement, INovaXml, int>> _domainModelActions;
        private readonly IDomainModelService _domainModelService;
        private readonly ILog _log;
        /// <summary>
        /// Comes from SaproUtil.PersonFromParameter(args) and is passed as the third argument to
        /// every build action.
        /// </summary>
        private readonly int _person;
        private readonly ISkemaProcessor _skemaProcessor;

        public DomainModelBuilder(ICommandlineArgs args, ISkemaProcessor skemaProcessor, IDomainModelService domainModelService, ILog log)
        {
            if (args == null)
                throw new ArgumentNullException("args");
            _skemaProcessor = skemaProcessor ?? throw new ArgumentNullException("skemaProcessor");
            _domainModelService = domainModelService ?? throw new ArgumentNullException("domainModelService");
            _log = log ?? throw new ArgumentNullException("log");
            // Filled in the constructor because the entries bind instance methods, and it must be
            // ready before BuildDomainModel runs.
            _domainModelActions = BuildDictionary();
            _person = SaproUtil.PersonFromParameter(args);
        }


        /// <summary>
        /// Changes templateLayout in place: actions may remove Skema elements, and empty groups are
        /// removed at the end, so the caller's document is altered by the build.
        /// </summary>
        public ISkatteyderData BuildDomainModel(XDocument templateLayout, INovaXml novaXml)
        {
            XElement SkemaGruppeByName(XContainer container, string name)
            {
                // Single throws if no group has this name or if more than one does. A group
                // without a name attribute compares as null and never matches.
                return container.Descendants("SkemaGruppe").Single(x => x.Attribute("name")?.Value == name);
            }

            IEnumerable<XElement> SkemaerDefinedOutsideDanskeIndkomsterOgFradrag(XContainer container)
            {
                // A group with no name attribute also passes this filter, because null differs
                // from the string. Descendants also picks up Skemas nested at any depth inside a
                // group.
                return container.Descendants("SkemaGruppe")
                    .Where(x => x.Attribute("name")?.Value != "Danske indkomster og fradrag")
                    .SelectMany(x => x.Descendants("Skema"));
            }

            // The Danish group is handed over before any other Skema is built.
            BuildDanskeIndkomsterOgFradrag(SkemaGruppeByName(templateLayout, "Danske indkomster og fradrag"), novaXml, _person);
            // ToList takes a snapshot first because actions call Remove on Skema elements; a live
            // Descendants query would be disturbed by those removals during the loop.
            foreach (var skema in SkemaerDefinedOutsideDanskeIndkomsterOgFradrag(templateLayout).ToList())
            {
                var skemaName = skema.Attribute("name")?.Value;
                // A Skema without a name stops the whole build, since no action could be chosen
                // for it.
                if (skemaName == null) throw new InvalidOperationException($"Skema without name found: {skema}");

                if (_domainModelActions.TryGetValue(skemaName, out var buildSkemaFunk))
                {
                    _log.Debug($"Building Skema for {skemaName}");
                    buildSkemaFunk.Invoke(skema, novaXml, _person);
                }
                else
                {
                    // An unknown name is only logged. The Skema stays in the template unchanged,
                    // and the loop goes on to the next Skema.
                    _log.Error($"A skema named [{skemaName}] was found but there is no build action defined for the skema");
                }
            }
            // Runs after every action, so it sees the template as it stands after the Remove
            // calls.
            _skemaProcessor.RemoveEmptySkemaGrupper(templateLayout);
            // Called once, after all Add calls on the service, before the result is read.
            _domainModelService.AfterAdd();
            return _domainModelService.SkatteyderData;
        }


        /// <summary>
        /// The dictionary has 14 entries. Adding a key twice would throw ArgumentException when the
        /// object is constructed.
        /// </summary>
        private IDictionary<string, Action<XElement, INovaXml, int>> BuildDictionary()
        {
            return new Dictionary<string, Action<XElement, INovaXml, int>>
                {
                    { "Virksomhed", BuildVirksomhed },
                    { "Udenlandsk indkomst og fradrag", BuildUdenlandskIndkomstOgFradrag },
                    { "Udenlandsk virksomhed", BuildUdenlandskVirksomhed },
                    { "Ejendom", BuildEjendom },
                    { "Servicefradrag", BuildServicefradrag },
                    { "Renteudgift", BuildRenteudgift },
                    { "Bidrag", BuildBidrag },
                    { "Udenlandsk løn", BuildUdenlandskLoen },
                    { "Renter og formue", BuildRenterOgFormue },
                    { "Aktier og investeringsbeviser", BuildAktierOgInvesteringsbeviser },
                    { "Udenlandsk pension", BuildUdenlandskPension },
                    { "International organisation", BuildInternationalOrganisation },
                    { "Anden udenlandsk indkomst", BuildAndenUdenlandskIndkomst },
                    { "Ejendom i udlandet", BuildEjendomIUdlandet },
                };
        }

        private void BuildDanskeIndkomsterOgFradrag(XElement skemaGruppe, INovaXml novaXml, int person)
        {
            _domainModelService.AddDanskeIndkomsterOgFradrag(skemaGruppe);
        }

        /// <summary>
        /// Removes this Skema from the template, so no form of this kind is built and its group may
        /// be left empty for RemoveEmptySkemaGrupper.
        /// </summary>
        private void BuildAndenUdenlandskIndkomst(XElement skemaByName, INovaXml novaXml, int person)
        {
            skemaByName.Remove();
        }

        private void BuildInternationalOrganisation(XElement skemaByName, INovaXml novaXml, int person)
        {
            skemaByName.Remove();
        }

        private void BuildRenterOgFormue(XElement skemaByName, INovaXml novaXml, int person)
        {
            var list = novaXml.RenterOgFormue.ToList();
            _skemaProcessor.ProcessSkema(
                templateSkema: skemaByName,
                taxElements: list,
                skemaBuilder: (skemaTemplate, taxElement, nextId) =>
                {
                    // The copy's name gets nextId appended. For example, the name "Renter og
                    // formue" with nextId 2 becomes "Renter og formue 2". Field ids are updated
                    // with nextId and an empty third argument.
                    var skema = Skemas.CreateSkemaFromTemplate(skemaTemplate,
                        skma => Skemas.UpdateSkemaName(skma, name => $"{name} {nextId}"),
                        felt => Skemas.UpdateId(felt, nextId, ""));

                    // Registers the new Skema together with the tax element it was made from, so
                    // the model and the form stay paired.
                    _domainModelService.AddRenterOgFormue(skema, taxElement);

                    return skema;
                });
        }

        private void BuildAktierOgInvesteringsbeviser(XElement skemaByName, INovaXml novaXml, int person)
        {
            var list = novaXml.AktierOgInvesteringsbeviser.ToList();
             _skemaProcessor.ProcessSkema(
                templateSkema: skemaByName,
                taxElements: list,
                skemaBuilder: (skemaTemplate, taxElement, nextId) =>
                {
                    var skema = Skemas.CreateSkemaFromTemplate(skemaTemplate,
                        skma => Skemas.UpdateSkemaName(skma, name => $"{name} {nextId}"),
                        felt => Skemas.UpdateId(felt, nextId, ""));

                    _domainModelService.AddAktieOgInvesteringsbevis(skema, taxElement);
                    return skema;
                });


        }



        /// <summary>
        /// Removes the Skema from the template in the same way as BuildAndenUdenlandskIndkomst.
        /// </summary>
        private void BuildUdenlandskPension(XElement skemaByName, INovaXml novaXml, int person)
        {
            skemaByName.Remove();
        }

        private void BuildUdenlandskLoen(XElement loenSkema, INovaXml novaXml, int person)
        {
            var list = novaXml.UdenlandskeLoenindkomster;
            _skemaProcessor.ProcessSkema(
                templateSkema: loenSkema,
                taxElements: list,
                skemaBuilder: (skemaTemplate, taxElement, nextId) =>
                {
                    var skema = Skemas.CreateSkemaFromTemplate(skemaTemplate,
                        skma => Skemas.UpdateSkemaName(skma, name => $"{name} {nextId}"),
                        felt => Skemas.UpdateId(felt, nextId, ""));

                    _domainModelService.AddUdenlandskLoenindkomst(skema, taxElement);
                    return skema;
                });
        }


        private void BuildEjendomIUdlandet(XElement ejendomIUdlandetSkema, INovaXml novaXml, int person)
        {
            var taxElements = novaXml.EjendomIUdlandet;
            _skemaProcessor.ProcessSkema(
                templateSkema: ejendomIUdlandetSkema,
                taxElements: taxElements,
                skemaBuilder: (skemaTemplate, taxElement, nextId) =>
                {
                    // EjendomsNr is required. If the attribute is missing, the exception ends the
                    // whole BuildDomainModel call.
                    var ejdNr = taxElement.Attribute("EjendomsNr")?.Value ??
                                throw new InvalidOperationException("Could not resolve EjendomsNr");

                    // The name carries both the counter and the property number. For example, with
                    // nextId 1 and EjendomsNr 123 the name becomes "Ejendom i udlandet 1 (nr.:
                    // 123)". ejdNr is also passed to UpdateId instead of the empty string the
                    // other actions use.
                    var skema = Skemas.CreateSkemaFromTemplate(skemaTemplate,
                        skma => Skemas.UpdateSkemaName(skma, name => $"{name} {nextId} (nr.: {ejdNr})"),
                        felt => Skemas.UpdateId(felt, nextId, ejdNr));

                    _domainModelService.AddEjendomBeliggendeIUdlandet(skema, taxElement);
                    return skema;
                });
        }

        private void BuildUdenlandskVirksomhed(XElement udenlandskVirksomhedSkema, INovaXml novaXml, int person)
        {
            var list = novaXml.UdenlandskIndkomstOgFradrag.ToList();
            _skemaProcessor.ProcessSkema(
                templateSkema: udenlandskVirksomhedSkema,
                taxElements: list,
                skemaBuilder: (skemaTemplate, taxElement, nextId) =>
                {
                    var skema = Skemas.CreateSkemaFromTemplate(skemaTemplate,
                        skma => Skemas.UpdateSkemaName(skma, name => $"{name} {nextId}"),
                        felt => Skemas.UpdateId(felt, nextId, "")
                        );

                    _domainModelService.AddUdenlandskVirksomhed(skema, taxElement);
                    return skema;
                });
        }

        private void BuildUdenlandskIndkomstOgFradrag(XElement udenlandskIndkomstOgFradragSkema, INovaXml novaXml, int person)
        {
            var list = novaXml.UdenlandskIndkomstOgFradrag.ToList();
            _skemaProcessor.ProcessSkema(
                templateSkema: udenlandskIndkomstOgFradragSkema,
                taxElements: list,
                skemaBuilder: (skemaTemplate, taxElement, nextId) =>
                {
                    var skema = Skemas.CreateSkemaFromTemplate(skemaTemplate,
                        skma => Skemas.UpdateSkemaName(skma, name => $"{name} {nextId}"),
                        felt => Skemas.UpdateId(felt, nextId, "")
                        );

                    _domainModelService.AddUdenlandskIndkomstFradrag(skema, taxElement);
                    return skema;
                });
        }

       
        private void BuildVirksomhed(XElement virksomhedSkema, INovaXml novaXml, int person)
        {
            var taxElements = novaXml.Virksomhed;
            _skemaProcessor.ProcessSkema(
                templateSkema: virksomhedSkema,
                taxElements: taxElements,
                skemaBuilder: (skemaTemplate, taxElement, nextId) =>
                {
                    // A missing CvrNummer gives "", so the name becomes, for example, "Virksomhed
                    // 1 (SE nr.: )" and UpdateId receives an empty string.
                    var virkSeNr = taxElement.Attribute("CvrNummer")?.Value ?? "";
                    _log.Info("ParseData virksomhed: " + virkSeNr);
                    var skema = Skemas.CreateSkemaFromTemplate(
                        skemaTemplate,
                        x => Skemas.UpdateSkemaName(x, name => $"{name} {nextId} (SE nr.: {virkSeNr})"),
                        felt => Skemas.UpdateId(felt, nextId, virkSeNr));

                    _domainModelService.AddVirksomhedernesRegnskabsoplysninger(skema, taxElement);
                    return skema;
                });
        }


        private void BuildServicefradrag(XElement servicefradragSkema, INovaXml novaXml, int person)
        {
            var taxElements = novaXml.Servicefradrag;
            _skemaProcessor.ProcessSkema(
                templateSkema: servicefradragSkema,
                taxElements: taxElements,
                skemaBuilder: (skemaTemplate, taxElement, nextId) =>
                {
                    var skema = Skemas.CreateSkemaFromTemplate(skemaTemplate,
                        skma => Skemas.UpdateSkemaName(skma, name => $"{name} {nextId}"),
                        felt => Skemas.UpdateId(felt, nextId, ""));

                    _domainModelService.AddServicefradrag(skema, taxElement);
                    return skema;
                });
        }
        
        private void BuildRenteudgift(XElement renteudgiftSkema, INovaXml novaXml, int person)
        {
            var taxElements = novaXml.RenteudgifterAfAndenGaeld;
            _skemaProcessor.ProcessSkema(
                templateSkema: renteudgiftSkema,
                taxElements: taxElements,
                skemaBuilder: (skemaTemplate, taxElement, nextId) =>
                {
                    var skema = Skemas.CreateSkemaFromTemplate(skemaTemplate,
                        skma => Skemas.UpdateSkemaName(skma, name => $"{name} {nextId}"),
                        felt => Skemas.UpdateId(felt, nextId, ""));

                    _domainModelService.AddRenteudgifterAfAndenGaeld(skema, taxElement);
                    return skema;
                });
        }
        
        private void BuildBidrag(XElement bidragSkema, INovaXml novaXml, int person)
        {
            var taxElements = novaXml.Underholdsbidrag;
            _skemaProcessor.ProcessSkema(
                templateSkema: bidragSkema,
                taxElements: taxElements,
                skemaBuilder: (skemaTemplate, taxElement, nextId) =>
                {
                    var skema = Skemas.CreateSkemaFromTemplate(skemaTemplate,
                        skma => Skemas.UpdateSkemaName(skma, name => $"{name} {nextId}"),
                        felt => Skemas.UpdateId(felt, nextId, ""));

                    _domainModelService.AddUnderholdsbidrag(skema, taxElement);
                    return skema;
                });
        }


        internal void BuildEjendom(XElement ejendomSkema, INovaXml novaXml, int person)
        {
            var ejendom = novaXml.Ejendom.ToList();
            _skemaProcessor.ProcessSkema(
                templateSkema: ejendomSkema,
                taxElements: ejendom,
                skemaBuilder: (skemaTemplate, taxElement, nextId) =>
                {
                    // Same rule as in BuildEjendomIUdlandet: a missing EjendomsNr throws and ends
                    // the build.
                    var ejdNr = taxElement.Attribute("EjendomsNr")?.Value ??
                                throw new InvalidOperationException("Could not resolve EjendomsNr");

                    // The name gets the counter and the property number, and field ids get ejdNr
                    // as the third argument.
                    var skema = Skemas.CreateSkemaFromTemplate(skemaTemplate,
                        skma => Skemas.UpdateSkemaName(skma, name => $"{name} {nextId} (nr.: {ejdNr})"),
                        felt => Skemas.UpdateId(felt, nextId, ejdNr));

                    _domainModelService.AddEjendom(skema, taxElement);
                    return skema;
                });
        }
    }
}
