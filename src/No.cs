/*
 * Holds field identifier strings as compile-time constants, so callers compare against one shared
 * spelling; the F-prefixed names mirror their values, e.g. F460cpr is "460cpr".
 */
namespace Dk.Zentevia.Tax.SAPro
{
    internal static class No
    {
        public const string FlyselskabFieldIndent = "404E";
        public const string F460b = "460b";
        public const string F460belob = "460belob";
        public const string F460cpr = "460cpr";
        public const string F460cvr = "460cvr";
        public const string F460dato = "460dato";
        public const string F460udlejet = "460udlejet";
        public const string F460type = "460type";

        public const string F711 = "711";
        public const string F711knr = "711knr";
        public const string F711ejd = "711ejd";
        /// <summary>
        /// Unlike the F-prefixed constants, this name holds its value only as its final part.
        /// </summary>
        public const string SkatTilNordiskLandOverfoertTilDkUL403K = "UL403K";
    }
}
