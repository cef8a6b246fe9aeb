/*
 * Declares one operation that shows a test window.
 */
namespace Dk.Zentevia.Tax.SAPro.Ui
{
    internal interface ITestUi
    {
        void ShowTestWindow();
    }
}
