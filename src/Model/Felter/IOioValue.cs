/*
 * Declares a value readable as several types. Each accessor except AsString returns a nullable, so
 * callers must handle null.
 */
using System;

namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    internal interface IOioValue
    {
        Boolean HasValue { get; }
        DateTime? AsDateTime();
        Boolean? AsBoolean();
        Int32? AsInteger();
        Decimal? AsDecimal();
        Double? AsDouble();
        String AsString();
    }
}
