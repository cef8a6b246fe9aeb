/*
 * Turns one field view-model into a jump instruction string.
 */
namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IJumpElementToNovaConverter
    {
        string ConvertToJumpInstruction(IFeltVm felt);
    }
}
