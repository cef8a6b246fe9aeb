/*
 * Renders the taxpayer's skema fields into an A4 PDF report in a temporary file and then starts
 * that file through IExecuteProcess. CreatePdf writes a title and a list of contents, then one
 * section per RapportTypeHeaders entry. For each section, PrintRapportType asks the filter
 * resolver which skemaer and fields belong there and calls AddTable for each visible skema. The
 * document, its writer and the group-heading counts are instance state that CreatePdf sets up and
 * the private printing methods use, so those methods only work during a CreatePdf run. The static
 * cell helpers build table cells with a chosen alignment and chosen border widths.
 */
namespace Dk.Zentevia.Tax.SAPro
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dk.Zentevia.Tax.Common.Io;
    using Dk.Zentevia.Tax.SAPro.Io;
    using Dk.Zentevia.Tax.SAPro.Model;
    using Dk.Zentevia.Tax.SAPro.Model.Felter;
    using Dk.Zentevia.Tax.SAPro.Model.Skemaer;
    using Dk.Zentevia.Tax.SAPro.Presentation;
    using Dk.Zentevia.Tax.SAPro.Presentation.Pdf;
    using iTextSharp.text;
    using iTextSharp.text.pdf;
    using System.IO;

    internal class Pdf : IPdf
    {
        private readonly IExecuteProcess _executeProcess;
        private readonly IFileSystem _fileSystem;
        private readonly IReadOnlyProperties _info;
        private readonly ISkemaFeltFilterResolver _skemaFeltFilterResolver;
        private readonly ISaProData _saProData;
        private readonly IWinMessages _winMessages;

        /// <summary>
        /// Both are replaced on every CreatePdf call and are read by AddTable and PrintRapportType
        /// while that call runs.
        /// </summary>
        private Document _pdfdoc;
        private PdfWriter _pdfWriter;

        internal const string Calibri = "Calibri";

        /// <summary>
        /// Section headings; their leading numbers 1 to 4 match the order of the entries in
        /// RapportTypeHeaders.
        /// </summary>
        private const string OplysningerIndberettesElektronisk1 = "1. Oplysninger, der indberettes elektronisk";
        private const string SupplerendeOplysninger2 = "2. Supplerende oplysninger, der evt. KAN indberettes";
        private const string LaasteOplysninger3 = "3. Oplysninger, der IKKE KAN indberettes elektronisk, fordi de er 'feltlåste'";
        private const string IkkeOmfattetSaPro4 = "4. Oplysninger, der IKKE KAN indberettes elektronisk, fordi de pt. ikke er omfattet af SA Pro-løsningen (Disse må indberettes via TastSelv eller på papirblanket)";

        /// <summary>
        /// Sizes are in points; every font uses the Calibri family, and the headings differ only in
        /// size and in bold or underline style.
        /// </summary>
        private readonly Font _bodyFont = FontFactory.GetFont(Calibri, 10);
        private readonly Font _h1Font = FontFactory.GetFont(Calibri, 14, Font.BOLD | Font.UNDERLINE);
        private readonly Font _h2Font = FontFactory.GetFont(Calibri, 12, Font.BOLD | Font.UNDERLINE);

        private readonly Font _h2FontNotUnderlined = FontFactory.GetFont(Calibri, 12, Font.BOLD);

        private readonly Font _h3Font = FontFactory.GetFont(Calibri, 10, Font.BOLD);

        /// <summary>
        /// Throws ArgumentNullException naming the parameter when any dependency is null.
        /// </summary>
        public Pdf(ISaProData saProData, IWinMessages winMessages, IFileSystem fileSystem, IReadOnlyProperties info, IExecuteProcess executeProcess, ISkemaFeltFilterResolver skemaFeltFilterResolver)
        {
            _saProData = saProData ?? throw new ArgumentNullException("saProData");
            _winMessages = winMessages ?? throw new ArgumentNullException("winMessages");
            _fileSystem = fileSystem ?? throw new ArgumentNullException("fileSystem");
            _info = info ?? throw new ArgumentNullException("info");
            _executeProcess = executeProcess ?? throw new ArgumentNullException("executeProcess");
            _skemaFeltFilterResolver = skemaFeltFilterResolver ?? throw new ArgumentNullException("skemaFeltFilterResolver");
        }

        /// <summary>
        /// Read from ISaProData on each access; PrintRapportType takes the skema groups from it.
        /// </summary>
        private ISkatData Data => _saProData.SkatteyderData;

        /// <summary>
        /// Writes the whole report and then opens it. Exceptions raised while building the document
        /// are shown in an error dialog rather than thrown. The document is closed in finally, and
        /// the file is then started whenever it exists on disk, whether or not an exception
        /// occurred.
        /// </summary>
        public void CreatePdf()
        {
            // A new Guid on each call gives each report its own file name in the temp folder.
            var tempFilePath = BuildTempFilePath();
            // Without this, a second call on the same instance would skip every group heading that
            // the first call had already counted.
            _tableHeadersAdded.Clear();

            _pdfdoc = new Document(PageSize.A4);

            try
            {
                // FileMode.Create overwrites any file at the path, and the PdfWriter writes the
                // document into this stream.
                var fileStream = new FileStream(tempFilePath, FileMode.Create);
                _pdfWriter = PdfWriter.GetInstance(_pdfdoc, fileStream);
                var eventHelper = new PageEventHelper();
                _pdfWriter.PageEvent = eventHelper;

                // The document must be opened before any Add call.
                _pdfdoc.Open();

                _pdfdoc.Add(new Paragraph($"Indberetningsoverblik for CPR. {_info.Cpr} (indberetter CVR: {_info.SeNr})", _h1Font));
                // The generation time, in the current culture's default format.
                _pdfdoc.Add(new Paragraph($"{DateTime.Now}", _h3Font));
                _pdfdoc.Add(Chunk.Newline);
                _pdfdoc.Add(new Paragraph("Indhold i dette dokument", _h2Font));

                // The list of contents uses the same headings, in the same order, as the sections
                // written below.
                foreach (var rapportTypeHeader in RapportTypeHeaders.Values)
                {
                    _pdfdoc.Add(new Paragraph($"- {rapportTypeHeader}", _h3Font));
                }

                foreach (var keyValuePair in RapportTypeHeaders)
                {
                    var rapportType = keyValuePair.Key;
                    var overskrift = keyValuePair.Value;
                    PrintRapportType(rapportType, overskrift);
                    // Each section ends with a page break, so the next one starts on a new page.
                    _pdfdoc.Add(Chunk.Nextpage);
                }
            }
            catch (Exception ex)
            {
                _winMessages.ShowError(ex.Message, "Fejl ved oprettelse af PDF");
            }
            finally
            {
                _pdfdoc.Close();
            }

            if (_fileSystem.FileExists(tempFilePath))
            {
                _executeProcess.Start(tempFilePath);
            }
        }

        /// <summary>
        /// Sets all four borders to 0 and then sets only the top and bottom, so cells never get
        /// side borders; widths are in points.
        /// </summary>
        internal static PdfPCell CreateCell(string text, Font font, int horizontalAlignment, int topBorderWidth, int bottomBorderWidth)
        {
            var cell = new PdfPCell(new Phrase(text, font)) { HorizontalAlignment = horizontalAlignment };
            cell.BorderWidth = 0;
            cell.BorderWidthBottom = bottomBorderWidth;
            cell.BorderWidthTop = topBorderWidth;
            return cell;
        }

        /// <summary>
        /// The bottom border defaults to 1, so every row built through this overload is underlined;
        /// for example, topBorderWidth 2 gives a top line of width 2 and a bottom line of width 1.
        /// </summary>
        internal static PdfPCell CreateCell(string text, Font font, int horizontalAlignment, int topBorderWidth)
        {
            return CreateCell(text, font, horizontalAlignment, topBorderWidth, 1);
        }

        /// <summary>
        /// Path.GetTempPath ends with a directory separator, so plain concatenation yields a name
        /// like sapropdf followed by the Guid and .pdf inside the temp folder.
        /// </summary>
        private string BuildTempFilePath() => $"{Path.GetTempPath()}sapropdf{Guid.NewGuid()}.pdf";

        /// <summary>
        /// Both the top and bottom borders are 0 here, so the cell has no lines at all.
        /// </summary>
        internal static PdfPCell CreateLeftAlignedCellWithoutBorders(string text, Font font)
        {
            return CreateCell(text, font, Element.ALIGN_LEFT, 0, 0);
        }

        internal static PdfPCell CreateRightAlignedCellWithoutBorders(string text, Font font)
        {
            return CreateCell(text, font, Element.ALIGN_RIGHT, 0, 0);
        }

        internal static PdfPCell CreateLeftAlignedCell(string text, Font font, int topBorder)
        {
            return CreateCell(text, font, Element.ALIGN_LEFT, topBorder);
        }

        internal static PdfPCell CreateRightAlignedCell(string text, Font font, int topBorder)
        {
            return CreateCell(text, font, Element.ALIGN_RIGHT, topBorder);
        }

        /// <summary>
        /// True gives a top line of width 2 and false gives none; the bottom line of width 1 comes
        /// from the four-argument overload either way. AddTable passes true only for the first row,
        /// which draws a heavier line above each table.
        /// </summary>
        private static PdfPCell CreateLeftAlignedCell(string text, Font font, bool withTopBorder)
        {
            return CreateCell(text, font, Element.ALIGN_LEFT, withTopBorder ? 2 : 0);
        }

        private static PdfPCell CreateRightAlignedCell(string text, Font font, bool withTopBorder)
        {
            return CreateCell(text, font, Element.ALIGN_RIGHT, withTopBorder ? 2 : 0);
        }

        /// <summary>
        /// Renteudgift, Servicefradrag and Underholdsbidrag skemaer, and subclasses too since this
        /// is a type pattern, return false, and AddTable then prints blank field-number and rubrik
        /// cells for them. Every other skema returns true.
        /// </summary>
        internal static bool PrintVisibleFeltNummerAndRubrikNummer(ISkema skema)
        {
            bool PrintFeltNummer(ISkema baseSkema)
            {
                switch (baseSkema)
                {
                    case Renteudgift _:
                    case Servicefradrag _:
                    case Underholdsbidrag _:
                        return false;
                    default:
                        return true;
                }
            }

            return PrintFeltNummer(skema);
        }

        /// <summary>
        /// Its entry order fixes both the list of contents and the order of the sections in
        /// CreatePdf.
        /// </summary>
        private static readonly Dictionary<RapportType, string> RapportTypeHeaders = new Dictionary<RapportType, string>
        {
            { RapportType.KanIndberettesTilvalgt, OplysningerIndberettesElektronisk1 },
            { RapportType.KanIndberettesFravalgt, SupplerendeOplysninger2 },
            { RapportType.FeltLaast, LaasteOplysninger3 },
            { RapportType.KanIkkeIndberettes, IkkeOmfattetSaPro4 }
        };

        /// <summary>
        /// Counts how many tables were printed under each skema group heading, keyed by the heading
        /// text. It lives for one CreatePdf run, so a group heading already printed in an earlier
        /// section is not printed again in later sections.
        /// </summary>
        private readonly Dictionary<string, int> _tableHeadersAdded = new Dictionary<string, int>();

        /// <summary>
        /// Prints one skema as a four-column table of its visible fields, preceded by the skema
        /// name. The first time a group heading text is seen in this run, that heading is printed
        /// before the skema name. A skema with no visible fields adds nothing, not even the group
        /// heading.
        /// </summary>
        private void AddTable(ISkemaFeltVisibility skemaFeltVisibility, ISkema skema, Paragraph skemaGruppeHeaderElement)
        {
            var isFirstFelt = true;

            // Relative widths 6:6:68:20 across the full text width, for the field number, rubrik
            // number, Tekst and Rettet.
            var pdfPTable = new PdfPTable(4) { WidthPercentage = 100 };
            pdfPTable.SetWidths(new float[] { 6, 6, 68, 20 });

            var rowCount = 0;

            var felter = skema.Felter
                .Where(skemaFeltVisibility.IsFeltVisible);

            foreach (var felt in felter)
            {
                rowCount++;

                if (PrintVisibleFeltNummerAndRubrikNummer(skema))
                {
                    // A null VisibleFeltNummer prints as an empty cell.
                    pdfPTable.AddCell(CreateLeftAlignedCell(felt.VisibleFeltNummer ?? "", _bodyFont, isFirstFelt));
                    pdfPTable.AddCell(CreateLeftAlignedCell(felt.RubrikNummer, _bodyFont, isFirstFelt));
                }
                else
                {
                    pdfPTable.AddCell(CreateLeftAlignedCell("", _bodyFont, isFirstFelt));
                    pdfPTable.AddCell(CreateLeftAlignedCell("", _bodyFont, isFirstFelt));
                }


                pdfPTable.AddCell(CreateLeftAlignedCell(felt.Tekst, _bodyFont, isFirstFelt));
                pdfPTable.AddCell(CreateRightAlignedCell(felt.Rettet, _bodyFont, isFirstFelt));

                // Only the first row gets the top border of width 2.
                isFirstFelt = false;
            }


            if (rowCount > 0)
            {
                // Group headings are matched by their text, so two groups with the same name share
                // one heading and one count.
                var gruppeKey = skemaGruppeHeaderElement.Content;
                if (_tableHeadersAdded.TryGetValue(gruppeKey, out var antalAddede))
                {
                    _tableHeadersAdded[gruppeKey] = antalAddede + 1;
                }
                else
                {
                    _tableHeadersAdded.Add(gruppeKey, 1);
                    _pdfdoc.Add(skemaGruppeHeaderElement);
                }

                // When the current vertical position is less than 100 points above the page
                // bottom, a new page is started before the skema name and its table are written.
                if (_pdfWriter.GetVerticalPosition(false) < 100)
                {
                    _pdfdoc.NewPage();
                }

                var skemaOverskrift = skema.Name;
                _pdfdoc.Add(new Paragraph(skemaOverskrift, _h3Font));

                // Spacing in points above and below the table.
                pdfPTable.SpacingBefore = 3;
                pdfPTable.SpacingAfter = 10;

                _pdfdoc.Add(pdfPTable);
            }
        }

        /// <summary>
        /// Writes one section: a full-width gray banner holding the section heading, then a table
        /// for each skema that the section's filter shows, grouped under the skema group names from
        /// the taxpayer data.
        /// </summary>
        private void PrintRapportType(RapportType rapportType, string overskrift)
        {
            _pdfdoc.Add(Chunk.Newline);

            // A one-column table at 100 percent width lets the gray background span the whole
            // line.
            var header = new PdfPTable(1) { WidthPercentage = 100 };
            header.SetWidths(new float[] { 100 });

            var headerCell = new PdfPCell(new Phrase(overskrift, _h2FontNotUnderlined)) { HorizontalAlignment = Element.ALIGN_LEFT };
            headerCell.BorderWidth = 0;
            headerCell.BackgroundColor = new GrayColor(150); // 0=Black, 255=White
            header.AddCell(headerCell);

            _pdfdoc.Add(header);

            _pdfdoc.Add(Chunk.Newline);

            // The same filter decides both which skemaer are visible and which fields within them
            // are printed.
            var skemaFeltVisibility = _skemaFeltFilterResolver.FilterFor(rapportType);

            foreach (var keyValuePair in Data.SkemaGrupperWithSkemaer())
            {
                var skemaGruppeNavn = keyValuePair.Key;
                var skemaer = keyValuePair.Value
                    .Where(skemaFeltVisibility.IsSkemaVisible);

                // One heading paragraph is shared by every skema in the group. AddTable prints it
                // at most once per run, before the first skema in the group that has visible
                // fields.
                var headingParagraph = new Paragraph(skemaGruppeNavn, _h2FontNotUnderlined);

                foreach (var skema in skemaer)
                    AddTable(skemaFeltVisibility, skema, headingParagraph);
            }
        }
    }
}
