/*
 * Lists skema indberet actions with explicit values 0 to 4. Unknown is 0 and so the default.
 */
namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    internal enum SkemaIndberetActionEnum
    {
        Unknown = 0,
        C = 1,
        U = 2,
        S = 3,
        D = 4
    }
}
