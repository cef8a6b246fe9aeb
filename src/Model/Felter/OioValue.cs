using System;

namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    /// <summary>
    /// A converted field value; each As method gives null unless the value has that type.
    /// </summary>
    internal class OioValue : IOioValue
    {
        private readonly object _value;

        public OioValue(object value)
        {
            _value = value;
        }

        public bool HasValue => _value != null;
        public DateTime? AsDateTime() => _value as DateTime?;
        public bool? AsBoolean() => _value as bool?;
        public int? AsInteger() => _value as int?;
        public decimal? AsDecimal() => _value as decimal?;
        public double? AsDouble() => _value as double?;
        public string AsString() => _value as string;
    }
}
