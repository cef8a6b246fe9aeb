/*
 * Declares two public classes that have only empty constructors and no other members.
 */
namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    public class Virksomheder
    {
        public Virksomheder()
        {

        }
    }

    public class VirksomhedsIdentifikation
    {
        public VirksomhedsIdentifikation()
        {

        }
    }
}
