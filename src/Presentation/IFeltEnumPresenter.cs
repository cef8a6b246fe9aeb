/*
 * Declares adding and removing a FeltEnum choice, each identified by a check box name.
 */
namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal interface IFeltEnumPresenter
    {
        void AppendFeltEnum(string checkBoxName);
        void RemoveFeltEnum(string checkBoxName);
    }
}
