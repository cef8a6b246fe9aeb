/*
 * Lists Or, And and Not. Or has value 0, so it is the default.
 */
namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal enum AndOrNotEnum
    {
        Or,
        And,
        Not
    }
}
