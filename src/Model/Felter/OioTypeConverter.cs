using System;

namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    /// <summary>
    /// Reads a field's Rettet as the value type of the web service: amounts in Danish format,
    /// dates in the -dateformat of the calling program, Ja/Nej as booleans. An empty or
    /// unreadable value gives an OioValue without value.
    /// </summary>
    internal class OioTypeConverter : IOioTypeConverter
    {
        private readonly ICommandlineArgs _args;

        public OioTypeConverter(ICommandlineArgs args)
        {
            _args = args ?? throw new ArgumentNullException(nameof(args));
        }

        /// <summary>
        /// Year and day lower case, month upper case, so "DD-mm-YYYY" reads as "dd-MM-yyyy".
        /// </summary>
        private string DateFormat => _args[Const.ParamDateFormat]?.Replace("Y", "y").Replace("D", "d").Replace("m", "M");

        public IOioValue Convert(Felt felt) => new OioValue(string.IsNullOrWhiteSpace(felt.Rettet) ? null : felt.Rettet);

        public IOioValue ConvertDouble(Felt felt) => new OioValue(Numbers.TryParseDouble(felt.Rettet, out var value) ? value : (double?)null);

        public IOioValue ConvertInteger(Felt felt) => new OioValue(Numbers.ConvertToInt(felt.Rettet));

        public IOioValue ConvertDecimal(Felt felt) => new OioValue(Numbers.TryParseDecimal(felt.Rettet, out var value) ? value : (decimal?)null);

        public IOioValue ConvertDate(Felt felt) => new OioValue(Dates.TryParseExact(felt.Rettet, DateFormat, out var value) ? value : (DateTime?)null);

        public IOioValue ConvertBool(Felt felt)
        {
            switch (felt.Rettet)
            {
                case Const.StrJa:
                    return new OioValue(true);
                case Const.StrNej:
                    return new OioValue(false);
                default:
                    return new OioValue(bool.TryParse(felt.Rettet, out var value) ? value : (bool?)null);
            }
        }
    }
}
