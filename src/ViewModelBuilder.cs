/*
 * Builds the skema tree under a root view model from the taxpayer XML layout. Each SkemaGruppe
 * element becomes a child of the root, and each Skema element beneath it becomes a child of that
 * group. A skema is flagged PDF-only when none of its fields report to SaPro. A group is flagged
 * PDF-only when all its skemas are.
 */
using System.Linq;
using System.Reflection;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;
using log4net;
using System.Xml.Linq;
using Dk.Zentevia.Tax.SAPro.Model.PreliminaryDataModel;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class ViewModelBuilder : IViewModelBuilder
    {
        private readonly ISaProData _saProData;

        public ViewModelBuilder(ISaProData saProData)
        {
            _saProData = saProData ?? throw new System.ArgumentNullException(nameof(saProData));
        }

        public void BuildSkemaViewModel(SkemaViewModel rootSkemaViewModel)
        {
            BuildSkemaViewModel(_saProData.TaxPayerData.TaxPayerXDocument, rootSkemaViewModel);
        }

        internal static void BuildSkemaViewModel(XContainer taxPayerLayout,
            SkemaViewModel rootSkemaViewModel)
        {
            // Returns true if any Felt lacks NoSAProReporting or has it set to "0". A skema with
            // no Felt elements returns false and so counts as PDF-only.
            bool SkemaContainsFeltWithSaProData(XContainer skema)
            {
                return skema.Descendants("Felt")
                    .Select(felt => felt.Element("NoSAProReporting"))
                    .Any(elem => elem == null || elem.Value == "0");
            }

            SkemaNavn AsSkemaNavn(XElement skema)
            {
                var skemaName = skema.Attribute("name").Value;
                var onlyPdfData = !SkemaContainsFeltWithSaProData(skema);
                
                                    // hent SaProId feltet - dog vær opmærksom på, at det godt kan være der ikke er et
                var saProIdAsString = skema.Attribute("SaProId")?.Value;

                // A missing SaProId throws and aborts the whole build. A malformed value throws
                // from Guid.Parse.
                if (saProIdAsString == null)
                {
                    throw new System.InvalidOperationException("missing sapro id on skema " + skemaName);
                }

                return new SkemaNavn(skemaName, onlyPdfData, System.Guid.Parse(saProIdAsString));
            }

            Log.Debug("Build the view model");
            // Descendants also finds nested SkemaGruppe elements, and a nested group's skemas then
            // appear under both groups.
            foreach (var l in taxPayerLayout.Descendants("SkemaGruppe"))
            {
                var skemaNames = l
                    .Descendants("Skema")
                    .Select(AsSkemaNavn)
                    .ToList();
                // All is true for an empty list, so a group without skemas is marked PDF-only.
                var onlyPdf = skemaNames
                    .All(skemaNavn => skemaNavn.OnlyPdfData);
                // Groups carry no SaPro id and get Guid.Empty.
                var skemaGruppeNavn = new SkemaNavn(l.Attribute("name").Value, onlyPdf, System.Guid.Empty);

                // AddChild returns the new group node, which becomes the parent of its skemas.
                var skemaGruppeViewModel = rootSkemaViewModel.AddChild(skemaGruppeNavn);
                skemaNames.ForEach(skemaNavn => { skemaGruppeViewModel.AddChild(skemaNavn); });
            }
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
