/*
 * Declares UI entry points. Only ShowAfstemningWindowAsDialog takes an owner Window.
 */
namespace Dk.Zentevia.Tax.SAPro.Ui
{
    public interface IUi
    {
        void ShowLogView();
        void ShowXmlView();
        void RestartWithOtherPerson();
        void ShowAfstemningWindowAsDialog(System.Windows.Window owner);
    }
}
