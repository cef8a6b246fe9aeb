/*
 * Renders fields, grouped by form, into an A4 PDF with iTextSharp, writes it under the log path
 * and opens it with an external viewer. The header lines come first as a two-column table,
 * followed by one column header row. Next comes one section per form whose SaProId matches a field
 * group's ParentId, and finally a table of every field that carries a comment. The layout helpers
 * are local functions that share the fonts and column width tables. Exceptions while building are
 * shown to the user, and the document is closed in every case.
 */
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Io;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class FeltPrinter : IFeltPrinter
    {
        private const string Calibri = "Calibri";     

        /// <summary>
        /// Relative widths 3, 3, 25, 4, 4 and 4 sum to 43, so the text column gets about 58% of the
        /// page width. The form tables reuse these values, so their columns line up under the
        /// header row.
        /// </summary>
        internal static readonly IDictionary<string, int> ColumnHeadersWithRelativeWidths = new Dictionary<string, int>()
        {
            { Properties.Resources.columnFeltHeader, 3 }, 
            { Properties.Resources.columnRubrikHeader, 3 }, 
            { Properties.Resources.columnTextHeader, 25 }, 
            { Properties.Resources.columnVaerdiISkatNovaHeader, 4 }, 
            { Properties.Resources.columnAktuelVaerdiHosSkatHeader, 4 }, 
            { Properties.Resources.columnDifferenceHeader, 4 }
        };

        /// <summary>
        /// Widths 2, 5 and 10 sum to 17, giving the comment column roughly 59% of the width.
        /// </summary>
        internal static readonly IDictionary<string, int> ColumnHeadersForCommentsWithRelativeWidths = new Dictionary<string, int>()
        {
            { Properties.Resources.columnFeltHeader, 2 },
            { Properties.Resources.columnTextHeader, 5 },
            { Properties.Resources.columnComment, 10 }
        };

        private const int TableSpacingBefore = 3;
        private const int TableSpacingAfter = 5;
        private const int BodyFontSize = 8;

        private readonly ICommandlineArgs _args;
        private readonly IExecuteProcess _executeProcess;
        private readonly IFileSystem _fileSystem;
        private readonly IWinMessages _winMessages;
        private readonly Font _bodyFont = FontFactory.GetFont(Calibri, BodyFontSize);
        private readonly Font _h3Font = FontFactory.GetFont(Calibri, BodyFontSize, Font.BOLD);

        public FeltPrinter(IWinMessages winMessages, IExecuteProcess executeProcess, IFileSystem fileSystem, ICommandlineArgs args)
        {
            _winMessages = winMessages ?? throw new ArgumentNullException(nameof(winMessages));
            _executeProcess = executeProcess ?? throw new ArgumentNullException(nameof(executeProcess));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            _args = args ?? throw new ArgumentNullException(nameof(args));
        }

        public void Print(IEnumerable<string> headerInfo, IEnumerable<ISkema> skemas, IEnumerable<IFelt> felts)
        {
            WritePdfToFileSystemAndExecuteUserPdfViewer(headerInfo, skemas, felts);
        }

        private void WritePdfToFileSystemAndExecuteUserPdfViewer(IEnumerable<string> headerInfo, IEnumerable<ISkema> skemas, IEnumerable<IFelt> felts)
        {
            // Columns with index 3 to 5, the three value columns, are right-aligned; the first
            // three are left-aligned.
            static bool IsRightAligned(int columIdx) => columIdx > 2;
            // SaProId must be unique across the forms, since ToDictionary throws on a duplicate
            // key, and this runs before the try block.
            var skemaMapping = skemas.ToDictionary(x => x.SaProId);

            PdfPTable CreateHeaderTable(List<string> infoLines)
            {
                var table = new PdfPTable(2) { WidthPercentage = 100 };
                foreach (var line in infoLines)
                {
                    // A line "a;b" puts a on the left and b on the right. With more separators
                    // only the first two parts are used, and a line without one gets an empty
                    // right cell.
                    if (line.Contains(';'))
                    {
                        var splitted = line.Split(';');
                        table.AddCell(Pdf.CreateLeftAlignedCellWithoutBorders(splitted[0], _h3Font));
                        table.AddCell(Pdf.CreateRightAlignedCellWithoutBorders(splitted[1], _h3Font));
                    }
                    else
                    {
                        table.AddCell(Pdf.CreateLeftAlignedCellWithoutBorders(line, _h3Font));
                        table.AddCell(Pdf.CreateRightAlignedCellWithoutBorders("", _h3Font));
                    }

                    table.CompleteRow();
                }

                table.SpacingAfter = TableSpacingAfter;
                return table;
            }

            PdfPTable CreateColumnHeaderTable()
            {
                var tableColumnHeaders = new PdfPTable(ColumnHeadersWithRelativeWidths.Count) { WidthPercentage = 100 };

                var relativeWidths = ColumnHeadersWithRelativeWidths.Values.ToArray();
                tableColumnHeaders.SetWidths(relativeWidths);
                var idx = 0;
                foreach (var columnHeader in ColumnHeadersWithRelativeWidths.Keys)
                {
                    tableColumnHeaders.AddCell(IsRightAligned(idx)
                        ? Pdf.CreateRightAlignedCell(columnHeader ?? "", _bodyFont, 2)
                        : Pdf.CreateLeftAlignedCell(columnHeader ?? "", _bodyFont, 2));

                    idx++;
                }

                tableColumnHeaders.CompleteRow();
                tableColumnHeaders.SpacingBefore = TableSpacingBefore;
                tableColumnHeaders.SpacingAfter = TableSpacingAfter;
                return tableColumnHeaders;
            }

            void AddSkemaTable(ISkema skema, IEnumerable<IFelt> skemaFelter, IDocListener pdfDocument, PdfWriter pdfWriter)
            {
                var paragraph = new Paragraph(skema.Name ?? "", _h3Font);

                var table = new PdfPTable(ColumnHeadersWithRelativeWidths.Count) { WidthPercentage = 100 };
                var relativeWidths = ColumnHeadersWithRelativeWidths.Values.ToArray();
                table.SetWidths(relativeWidths);
                // Only the first row of each form table gets top border value 1; the rows after
                // it, including comment rows, get 0.
                var topBorder = 1;
                foreach (var felt in skemaFelter)
                {
                    table.AddCell(Pdf.CreateLeftAlignedCell(felt.VisibleFeltNummer ?? "", _bodyFont, topBorder));
                    table.AddCell(Pdf.CreateLeftAlignedCell(felt.RubrikNummer, _bodyFont, topBorder));
                    table.AddCell(Pdf.CreateLeftAlignedCell(felt.Tekst, _bodyFont, topBorder));
                    table.AddCell(Pdf.CreateRightAlignedCell(felt.Rettet, _bodyFont, topBorder));
                    table.AddCell(Pdf.CreateRightAlignedCell(felt.AktuelVaerdiHosSkat, _bodyFont, topBorder));
                    table.AddCell(Pdf.CreateRightAlignedCell(felt.Difference, _bodyFont, topBorder));
                    table.CompleteRow();
                    topBorder = 0;

                    // A comment row spans all six columns in the bold font under its field. It
                    // reads "Kommentar 12: text" when the visible field number is 12, or
                    // "Kommentar: text" when that number is blank.
                    if (!string.IsNullOrWhiteSpace(felt.Comment))
                    {
                        var prefix = string.IsNullOrWhiteSpace(felt.VisibleFeltNummer) ? "" : $" {felt.VisibleFeltNummer}";
                        var cellWithComment = Pdf.CreateLeftAlignedCell($"Kommentar{prefix}: {felt.Comment}", _h3Font, topBorder);
                        cellWithComment.Colspan = ColumnHeadersWithRelativeWidths.Count;
                        table.AddCell(cellWithComment);
                        table.CompleteRow();
                    }
                }

                if (pdfWriter.GetVerticalPosition(false) < 100) //100: just a guess, so a hanging "Favoriseret indkomst" is avoided
                {
                    pdfDocument.NewPage();
                }

                pdfDocument.Add(paragraph);
                table.SpacingBefore = TableSpacingBefore;
                table.SpacingAfter = TableSpacingAfter;
                pdfDocument.Add(table);
            }

            // Each call gets a new file name, so earlier PDFs stay in place. The folder step comes
            // before the FileStream opens, because FileMode.Create creates the file but not
            // missing folders.
            var pdfFilePath = BuildTempPdfFilePath();
            _fileSystem.EnsureDirectoryFor(pdfFilePath);

            var pdfDocument = new Document(PageSize.A4);
            try
            {
                var fileStream = new FileStream(pdfFilePath, FileMode.Create);
                var pdfWriter = PdfWriter.GetInstance(pdfDocument, fileStream);
                var pageEventHelper = new PageEventHelper();
                // The page event helper is attached before Open so it also sees the first page.
                pdfWriter.PageEvent = pageEventHelper;
                pdfDocument.Open();

                var tableWithHeaderInformation = CreateHeaderTable(headerInfo.ToList());
                pdfDocument.Add(tableWithHeaderInformation);

                //Tilføj rum mellem stamdata headeren og possible skemaer
                pdfDocument.Add(Chunk.Newline);

                // When there are no fields, returning here leaves a PDF holding only the header,
                // which is closed in finally. The viewer is not started, because the return leaves
                // the whole method.
                var feltGroupings = felts.GroupBy(x => x.ParentId).ToList();
                if (!feltGroupings.Any()) return;

                var columnHeaders = CreateColumnHeaderTable();
                pdfDocument.Add(columnHeaders);

                foreach (var grouping in feltGroupings)
                {
                    // Groups whose ParentId matches no form get no section.
                    if (skemaMapping.TryGetValue(grouping.Key, out var skema))
                    {
                        AddSkemaTable(skema, grouping, pdfDocument, pdfWriter);
                    }
                }

                // The comment table draws on all fields, so comments from groups skipped above
                // still appear here, as well as under their own rows.
                var comments = felts.Where(x => !string.IsNullOrWhiteSpace(x.Comment)).ToList();
                AddComments(pdfDocument, pdfWriter, comments);
            }
            catch (Exception e)
            {
                // Failures are shown to the user through IWinMessages and not rethrown. Because
                // finally still closes the document, a partly written file can exist and be opened
                // below.
                _winMessages.ShowError(e.Message, "Fejl ved oprettelse af PDF");
            }
            finally
            {
                pdfDocument.Close();
            }

            // The viewer starts only when the file exists, which can be after a normal run or
            // after a caught failure.
            if (_fileSystem.FileExists(pdfFilePath))
            {
                _executeProcess.Start(pdfFilePath);
            }
        }

        /// <summary>
        /// Adds the comments heading and a three-column table of field number, text and comment; it
        /// does not check whether the list is empty.
        /// </summary>
        private void AddComments(IDocListener pdfDocument, PdfWriter pdfWriter, IEnumerable<IFelt> comments)
        {
            var paragraph = new Paragraph(Properties.Resources.commentsText ?? "", _h3Font);
            pdfDocument.Add(paragraph);

            var table = new PdfPTable(ColumnHeadersForCommentsWithRelativeWidths.Count) { WidthPercentage = 100 };
            var relativeWidths = ColumnHeadersForCommentsWithRelativeWidths.Values.ToArray();
            table.SetWidths(relativeWidths);
            var topBorder = 0;
            foreach (var comment in comments)
            {
                table.AddCell(Pdf.CreateLeftAlignedCell(comment.VisibleFeltNummer ?? "", _bodyFont, topBorder));
                table.AddCell(Pdf.CreateLeftAlignedCell(comment.Tekst ?? "", _bodyFont, topBorder));
                table.AddCell(Pdf.CreateRightAlignedCell(comment.Comment, _bodyFont, topBorder));
                table.CompleteRow();
                topBorder = 0;
            }

            pdfDocument.Add(table);
        }

        /// <summary>
        /// Builds a unique file name from a new Guid under the logpath argument.
        /// </summary>
        private string BuildTempPdfFilePath() => $@"{_args["logpath"]}\\{Guid.NewGuid()}.pdf";
    }
}
