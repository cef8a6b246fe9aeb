/*
 * A single PDF creation step with no inputs and no return value.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface IPdf
    {
        void CreatePdf();
    }
}
