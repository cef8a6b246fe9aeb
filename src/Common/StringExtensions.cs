using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.Common
{
    public static class StringExtensions
    {
        /// <summary>
        /// Null when the text does not convert (see Numbers.ConvertToInt).
        /// </summary>
        public static int? ConvertToInt(this string value) => Numbers.ConvertToInt(value);
    }
}
