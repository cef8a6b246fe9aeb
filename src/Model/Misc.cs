/*
 * Culture-aware helpers that turn text into dates, durations and numbers and back, so that results
 * never depend on the machine's current culture. Dates relies on the CultureInfo instances held by
 * Numbers. Most methods signal failure by returning null, zero or the trimmed input instead of
 * throwing. The exact date parsers and ConvertToInt's overflow are the exceptions, and they throw.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using JetBrains.Annotations;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class Dates
    {
        internal const string DefaultDateFormat = "yyyy-MM-dd";

        [PublicAPI]
        public static DateTime ParseExact(string dateTime, string dateFormat)
        {
            // A one-element format array means only that exact pattern is accepted, read with
            // Danish culture and with no whitespace allowed around it.
            string[] formats = {dateFormat};
            return DateTime.ParseExact(dateTime, formats, Numbers.DanishCultureInfo, DateTimeStyles.None);
        }

        [PublicAPI]
        public static bool TryParseExact(string dateTime, string dateFormat, out DateTime value)
        {
            string[] formats = {dateFormat};
            return DateTime.TryParseExact(dateTime, formats, Numbers.DanishCultureInfo, DateTimeStyles.None, out value);
        }

        internal static DateTime ToDateWithZeroTimeParts(string dateTime)
        {
            // The "yyyy-MM-dd" pattern reads no time, so the result always falls at midnight; any
            // other layout throws FormatException.
            return ParseExact(dateTime, DefaultDateFormat);
        }

        internal static string NowAsPathElement()
        {
            // Local time as 14 digits running from year down to seconds, so names built from it
            // sort in time order and contain no separators.
            return DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        internal static DateTime? ToLocalDateTimeOrNull(string dateTime)
        {
            DateTime localDateTime;
            // US culture reads month-first text, and AdjustToUniversal brings a value with an
            // offset or Z to UTC. ToLocalTime then shifts it into the machine's zone.
            var parsed = DateTime.TryParse(dateTime, Numbers.UsCultureInfo, DateTimeStyles.AdjustToUniversal, out localDateTime);
            if (!parsed) return null;
            return localDateTime.ToLocalTime();
        }

        internal static DateTime? DateTimeOrNull(string dateTime)
        {
            DateTime localDateTime;
            // Unlike ToLocalDateTimeOrNull, this reads with Danish culture (day before month) and
            // makes no time-zone adjustment.
            var parsed = DateTime.TryParse(dateTime, Numbers.DanishCultureInfo, DateTimeStyles.None, out localDateTime);
            if (!parsed) return null;
            return localDateTime;
        }

        /// <summary>
        /// Each part of the duration is optional and limited in range: months 1–11, days 1–31,
        /// hours 1–23, and minutes and seconds 0–59. A part outside its range is not captured and
        /// so counts as zero.
        /// </summary>
        private static readonly Regex DurationRegex =
            new Regex(@"(?<sign>-)?P(?<year>[0-9]+Y)?(?<month>([1-9]|1[0-1])M)?(?<day>([1-9]|[1-2][0-9]|3[0-1])D)?(T(?<hour>([1-9]|1[0-9]|2[0-3])H)?(?<minute>([1-5]?[0-9])M)?(?<second>(([1-5]?[0-9](\.[0-9]+)?))S)?)?");

        internal static TimeSpan? TimeSpanOrNull(string value)
        {
            if (value == null) return null;
            // The pattern is not anchored, so the first match anywhere in the text is used.
            var match = DurationRegex.Match(value);
            if (!match.Success) return null;
            int years = 0;
            int months = 0;
            int days = 0;
            int hours = 0;
            int minutes = 0;
            int seconds = 0;
            years = match.Groups["year"].Success ? int.Parse(match.Groups["year"].Value.TrimEnd('Y')) : 0;
            months = match.Groups["month"].Success ? int.Parse(match.Groups["month"].Value.TrimEnd('M')) : 0;
            days = match.Groups["day"].Success ? int.Parse(match.Groups["day"].Value.TrimEnd('D')) : 0;
            hours = match.Groups["hour"].Success ? int.Parse(match.Groups["hour"].Value.TrimEnd('H')) : 0;
            minutes = match.Groups["minute"].Success ? int.Parse(match.Groups["minute"].Value.TrimEnd('M')) : 0;
            // Seconds may carry a fraction, read with a US decimal point and then truncated, so
            // 6.7S gives 6 seconds.
            seconds = match.Groups["second"].Success ? (int) double.Parse(match.Groups["second"].Value.TrimEnd('S'), NumberStyles.Number, Numbers.UsCultureInfo) : 0;
            if (match.Groups["sign"].Success && match.Groups["sign"].Value == "-")
            {
                // A leading minus negates every part. Years count as 365 days and months as 30, so
                // -P1Y2M3D gives -(365+60+3) = -428 days.
                return new TimeSpan(365*-years + 30*-months + -days, -hours, -minutes, -seconds);
            }

            return new TimeSpan(365*years + 30*months + days, hours, minutes, seconds);
        }

        internal static string FormatDkDateTimeOrEmpty(DateTime? date)
        {
            // Passing the DateTimeFormatInfo makes ToString use the Danish general pattern; null
            // gives an empty string.
            return date?.ToString(Numbers.DanishCultureInfo.DateTimeFormat) ?? "";
        }
    }

    internal class Numbers
    {
        internal static readonly CultureInfo DanishCultureInfo = new CultureInfo("da-DK");
        internal static readonly CultureInfo UsCultureInfo = new CultureInfo("en-US");

        private static CultureInfo DkFormatProvider => DanishCultureInfo;

        public static decimal AsDecimalOrZeroAssumingDk(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return decimal.Zero;
            // Commas are dropped as thousands separators and the point becomes the Danish decimal
            // comma. So "1,234.56" becomes "1234,56" and parses to 1234.56, while text that still
            // won't parse gives zero.
            text = text.Replace(",", "")
                       .Replace(".", DanishCultureInfo.NumberFormat.NumberDecimalSeparator);

            decimal numericValue;
            if (!TryParseDecimal(text, out numericValue)) return decimal.Zero;
            return numericValue;
        }

        [PublicAPI]
        public static bool TryParseUsDecimal(string text, out decimal value)
        {
            return decimal.TryParse(text, NumberStyles.Number, UsCultureInfo, out value);
        }

        [PublicAPI]
        public static bool TryParseUsDouble(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Number, UsCultureInfo, out value);
        }

        [PublicAPI]
        public static bool TryParseDecimal(string text, out decimal value)
        {
            return decimal.TryParse(text, NumberStyles.Number, DanishCultureInfo, out value);
        }

        [PublicAPI]
        public static bool TryParseDouble(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Number, DanishCultureInfo, out value);
        }

        public static bool IsZero(string text)
        {
            // Only these three literal spellings count as zero; "0,00" or " 0" do not.
            return text == "0" || text == "0.0" || text == "0.00";
        }

        [PublicAPI]
        public static string FormatDecimalDk(decimal value, int zeroOrTwoDigits)
        {
            // Any digit count other than 0 yields two decimals. Danish format groups with points
            // and uses a decimal comma, so 1234.56 becomes "1.234,56".
            return string.Format(DkFormatProvider, zeroOrTwoDigits == 0 ? "{0:N0}" : "{0:N2}", value);
        }

        [PublicAPI]
        public static string FormatDk(double value, int zeroOrTwoDigits)
        {
            return string.Format(DkFormatProvider, zeroOrTwoDigits == 0 ? "{0:N0}" : "{0:N2}", value);
        }

        internal static string ConvertDoubleToDkOrValue(string value, int zeroOrTwoDigits)
        {
            try
            {
                double dbl;
                var success = double.TryParse(value, NumberStyles.Number, UsCultureInfo.NumberFormat,
                    out dbl);
                // Text that isn't a US number comes back trimmed, and null becomes an empty
                // string. For example, "1234.5" with two digits becomes "1.234,50".
                if (!success) return value?.Trim() ?? "";
                return FormatDk(dbl, zeroOrTwoDigits);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Værdien [" + value + "] kunne ikke behandles i ConvertDoubleToDkOrValue", ex);
            }
        }

        [PublicAPI]
        public static string ConvertCommaSeparatedToDoubleOrValue(string value, int zeroOrTwoDigits)
        {
            try
            {
                double dbl;
                // Same as ConvertDoubleToDkOrValue, except the input is read as Danish, so
                // "1234,5" becomes "1.234,50".
                var success = double.TryParse(value, NumberStyles.Number, DkFormatProvider,
                    out dbl);
                if (!success) return value?.Trim() ?? "";
                return FormatDk(dbl, zeroOrTwoDigits);
            }
            catch (Exception e)
            {
                throw new Exception(value + " kan ikke behandles i DecimalSeparator (Exception: " + e + ")");
            }
        }

        public static string ConvertUsToDkWithTwoDecimalsOrValue(string value)
        {
            return ConvertDoubleToDkOrValue(value, 2);
        }

        public static string ConvertUsToDkWithZeroDecimalsOrValue(string value)
        {
            return ConvertDoubleToDkOrValue(value, 0);
        }

        public static string ConvertCommaSeparatedToDoubleWithZeroDecimalsOrValue(string value)
        {
            return ConvertCommaSeparatedToDoubleOrValue(value, 0);
        }

        public static string ConvertCommaSeparatedToDecimalWithTwoDecimalsOrValue(string value)
        {
            return ConvertCommaSeparatedToDoubleOrValue(value, 2);
        }

        public static int? ConvertToInt(string value)
        {
            double dbl;
            if (TryParseDouble(value, out dbl))
                return Convert.ToInt32(dbl);
            return null;
        }
    }
}
