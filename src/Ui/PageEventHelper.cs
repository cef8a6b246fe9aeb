/*
 * Adds a grey "Side N af M" footer to each PDF page. Each page gets its number right away, plus a
 * shared template where the total will go. The total is written into that template when the
 * document closes, so every page shows it.
 */
using System;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Dk.Zentevia.Tax.SAPro
{
    [CLSCompliant(false)]
    public class PageEventHelper : PdfPageEventHelper
    {
        readonly Font _bodyFont = FontFactory.GetFont("Calibri", 10);
        PdfContentByte _pdfContentByte;
        PdfTemplate _template;
        
        public override void OnOpenDocument(PdfWriter writer, Document document)
        {
            _pdfContentByte = writer.DirectContent;
            // One 50 by 50 template is shared by all pages and is filled only at close.
            _template = _pdfContentByte.CreateTemplate(50, 50);
        }

        public override void OnEndPage(PdfWriter writer, Document document)
        {
            base.OnEndPage(writer, document);
            var pageN = writer.PageNumber;
            var text = $"Side {pageN} af ";
            // The text width places the template just after the centred text. For example, on a
            // page 595 points wide with text 40 points wide, the text spans 277.5 to 317.5, so the
            // template sits at 317.5.
            var len = _bodyFont.GetCalculatedBaseFont(false).GetWidthPoint(text, _bodyFont.Size);
            var pageSize = document.PageSize;
            _pdfContentByte.SetRgbColorFill(100, 100, 100);
            _pdfContentByte.BeginText();
            _pdfContentByte.SetFontAndSize(_bodyFont.GetCalculatedBaseFont(false), _bodyFont.Size);
            _pdfContentByte.SetTextMatrix(document.LeftMargin, pageSize.GetBottom(document.BottomMargin));
            _pdfContentByte.ShowTextAligned(PdfContentByte.ALIGN_CENTER, text, pageSize.Width / 2, pageSize.GetBottom(document.BottomMargin - 10), 0);
            _pdfContentByte.EndText();
            _pdfContentByte.AddTemplate(_template, pageSize.Width / 2 + len / 2, pageSize.GetBottom(document.BottomMargin - 10));
        }

        public override void OnCloseDocument(PdfWriter writer, Document document)
        {
            base.OnCloseDocument(writer, document);
            _template.BeginText();
            _template.SetFontAndSize(_bodyFont.GetCalculatedBaseFont(false), _bodyFont.Size);
            _template.SetTextMatrix(0, 0);
            // Subtracts one from the writer's page number at close; for example, a value of 11
            // prints 10.
            _template.ShowText((writer.PageNumber - 1).ToString());
            _template.EndText();
        }
    }
}
