/*
 * Maps the person command-line value to 2 when it trims to "2"; null or any other value gives 1.
 */
using Dk.Zentevia.Tax.Common;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class SaproUtil
    {
        public static int PersonFromParameter(ICommandlineArgs args) => PersonFromParameter(args["person"]);

        public static int PersonFromParameter(string person) => (person ?? "").Trim() == "2" ? 2 : 1;
    }
}
