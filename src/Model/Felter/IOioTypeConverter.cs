/*
 * Declares conversion of a Felt into an IOioValue. There is one general Convert and one method per
 * target type: double, integer, bool, date and decimal.
 */
using System;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    internal interface IOioTypeConverter
    {
        IOioValue Convert(Felt felt);
        IOioValue ConvertDouble(Felt felt);
        IOioValue ConvertInteger(Felt felt);
        IOioValue ConvertBool(Felt felt);
        IOioValue ConvertDate(Felt felt);
        IOioValue ConvertDecimal(Felt felt);
    }
}
