/*
 * Turns each field definition in a schema into a Felt by looking up that definition's NovaId
 * through the supplied function. Build is a lazy iterator that yields exactly one Felt per
 * definition, in schema order. A blank key or a missing element gives a felt created with
 * validForApp false. BuildFelt reads the element's "value" attribute. It converts that value first
 * by a fixed set of field ids and otherwise by the felt's OioType, storing the result with
 * SetRettet. An exception from the lookup is logged and rethrown while the caller is enumerating.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using log4net;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Properties;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>
    /// Class that based on a IXSkema xml representation, creates a collection of Felt's
    /// </summary>
    internal interface IFeltBuilder
    {
        /// <summary>
        /// Builds a felt for each felt in the skema.
        /// </summary>
        /// <param name="skema">The skema holding the felter.</param>
        /// <param name="singleTaxElementByKeyFunc">Returns the single tax element for a key, or null if none.</param>
        /// <returns>The built felter.</returns>
        IEnumerable<Felt> Build(IXSkema skema, Func<string, XElement> singleTaxElementByKeyFunc);
    }

    internal class FeltBuilder : IFeltBuilder
    {
        /// <summary>
        /// The logger is named by the class name string, so log output is grouped under
        /// "FeltBuilder".
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(nameof(FeltBuilder));

        /// <summary>
        /// Nothing runs until the result is enumerated. If the lookup throws for one definition,
        /// enumeration stops there, and only the felts already yielded reach the caller.
        /// </summary>
        public IEnumerable<Felt> Build(IXSkema skema, Func<string, XElement> singleTaxElementByKeyFunc)
        {

            foreach (var xFelt in skema.Felter)
            {
                var key = xFelt.NovaId;

                //Empty key? -> null felt(s)
                if (string.IsNullOrWhiteSpace(key))
                {
                    // Only the blank-key case is logged. A key that finds no element is not
                    // logged.
                    var msg = "Matching tax id not found for felt " + xFelt.Id + ". NovaId was empty";
                    Log.Error(msg);
                    yield return BuildNullFelt(xFelt);
                    continue;
                }

                // This is declared outside the try so it is still in scope after the catch, which
                // always rethrows.
                XElement xFieldFromTax = null;
                try
                {
                    //Get a valid field by the felt's novaId
                    xFieldFromTax = singleTaxElementByKeyFunc.Invoke(key);
                }
                catch (Exception ex)
                {
                    // The same message text, with the resource string appended, is written to the
                    // log and used for the thrown exception, so both show the same text.
                    var msg = "Der er opstået en fejl fordi (xml) dataene ikke er unik vedr. felt: " + key + Environment.NewLine + Properties.Resources.strKontaktMI;
                    Log.Error(String.Format("{0}{1} (Exception ved parsning af xml datafil: {2})", msg, Environment.NewLine, ex));
                    // The lookup exception is kept as the inner exception. Callers see a plain
                    // Exception, not the original type.
                    throw new Exception(msg, ex);
                }

                //Missing field? -> null felt(s)
                if (xFieldFromTax == null)
                {
                    // A key with no element gives the same null felt as a blank key, but without a
                    // log entry.
                    yield return BuildNullFelt(xFelt);
                    continue;
                }

                //Return a valid / not null felt(s)
                yield return BuildFelt(xFelt, xFieldFromTax);
            }
        }

        /// <summary>
        /// The element must not be null. Build only calls this after its null check, so the
        /// exception here only guards direct internal callers.
        /// </summary>
        internal Felt BuildFelt(IXFelt xFelt, XElement xFieldFromTax)
        {
            if (xFieldFromTax == null)
                throw new InvalidOperationException("singleFieldOrNull == null");

            // The felt starts from the definition's own settings. Every branch below only adds
            // state or sets the Rettet value.
            var felt = Felt.CreateAndInitializeFeltFromXFelt(xFelt);

            var xFeltId = xFelt.Id;
            var feltAttribute = xFieldFromTax.Attribute("value");
            // A missing attribute and a whitespace-only value both become "". For example, value="
            // 12 " becomes "12".
            var feltValue = feltAttribute?.Value.Trim() ?? "";

            if (string.IsNullOrEmpty(feltValue))
            {
                // An empty value returns the felt without HasNovaValue and without a Rettet value.
                return felt;
            }

            felt.AppendState(FeltEnum.HasNovaValue);
            // These field ids take priority over the OioType mapping in the default branch. For
            // example, "134" is stored raw whatever its OioType.
            switch (xFeltId)
            {
                case "A":
                case "B":
                case "C":
                case No.F711knr:
                case No.F711ejd:
                    // For example, "true" is stored as "Ja", "False" as "Nej", and "x" stays "x".
                    SetRettetFromBoolValueOrDefault(felt, feltValue);
                    return felt;
                case "134":
                    felt.SetRettet(feltValue);
                    return felt;
                case "131":
                    SetRettetForFelt131(felt, feltValue);
                    return felt;
                case "737":
                case "744":
                    // Only these two ids use the two-decimal conversion. Belob and Kvantitet
                    // fields use the zero-decimal conversion instead.
                    felt.SetRettet(Numbers.ConvertCommaSeparatedToDecimalWithTwoDecimalsOrValue(feltValue));
                    return felt;
                case No.SkatTilNordiskLandOverfoertTilDkUL403K:
                    // For example, "a" or "A" is stored as "Ja", "b" as "Nej", and anything else
                    // unchanged.
                    felt.SetRettet(ConvertAbToJaNejOrDefault(feltValue));
                    return felt;
                default:
                    // Identifikator is converted like Indikator. An OioType not listed here
                    // throws, and because that happens outside Build's try, the exception ends the
                    // enumeration.
                    switch (felt.OioType)
                    {
                        case OioTypeEnum.Kode:
                            felt.SetRettet(feltValue);
                            return felt;
                        case OioTypeEnum.Tekst:
                            felt.SetRettet(feltValue);
                            return felt;
                        case OioTypeEnum.Indikator:
                            SetRettetFromBoolValueOrDefault(felt, feltValue);
                            return felt;
                        case OioTypeEnum.Landekode:
                            SetRettetFromLandekodeOrDefault(felt, feltValue);
                            return felt;
                        case OioTypeEnum.Tal:
                            felt.SetRettet(feltValue);
                            return felt;
                        case OioTypeEnum.Identifikator:
                            SetRettetFromBoolValueOrDefault(felt, feltValue);
                            return felt;
                        case OioTypeEnum.Belob:
                            felt.SetRettet(Numbers.ConvertCommaSeparatedToDoubleWithZeroDecimalsOrValue(feltValue));
                            return felt;
                        case OioTypeEnum.Procent:
                            felt.SetRettet(feltValue);
                            return felt;
                        case OioTypeEnum.Dato:
                            felt.SetRettet(feltValue);
                            return felt;
                        case OioTypeEnum.Kvantitet:
                            felt.SetRettet(Numbers.ConvertCommaSeparatedToDoubleWithZeroDecimalsOrValue(feltValue));
                            return felt;
                        default:
                            throw new InvalidOperationException($"Could not resolve Felt value from {nameof(OioTypeEnum)}: {felt.OioType}, Id: {xFeltId}");
                    }
            }

        }

        /// <summary>
        /// Null felts carry the skema's definition but are created with validForApp false.
        /// </summary>
        internal static Felt BuildNullFelt(IXFelt xFelt)
        {
            // No tax value is read, so the felt carries only the definition's settings.
            return Felt.CreateAndInitializeFeltFromXFelt(xFelt, validForApp: false);
        }

        private void SetRettetFromLandekodeOrDefault(Felt felt, string feltValue)
        {
            // Values shorter than two characters are stored unchanged.
            if (string.IsNullOrEmpty(feltValue) || feltValue.Length < 2)
            {
                felt.SetRettet(feltValue);
                return;
            }
            //Convert to upper 
            var chars = feltValue.ToCharArray();
            chars[0] = Char.ToUpper(chars[0]);
            chars[1] = Char.ToUpper(chars[1]);
            // Only the first two characters are kept, uppercased with the current culture. For
            // example, "dk" becomes "DK" and "dnk" becomes "DN".
            felt.SetRettet(chars[0].ToString() + chars[1].ToString());
        }

        private void SetRettetForFelt131(Felt felt, string feltValue)
        {
            // Anything but empty, false or 0 = Ja, otherwise Nej
            if (feltValue != "" && (feltValue.ToLower() != "false" && feltValue != "0"))
            {
                felt.SetRettet("Ja");
                return;
            }
            felt.SetRettet("Nej");
        }

        private void SetRettetFromBoolValueOrDefault(Felt felt, string feltValue)
        {
            // true = Ja, false = Nej, otherwise the value as it is
            switch (feltValue)
            {
                case "True":
                case "true":
                    felt.SetRettet("Ja");
                    break;
                case "false":
                case "False":
                    felt.SetRettet("Nej");
                    break;
                default:
                    felt.SetRettet(feltValue);
                    break;
            }
        }

        private string ConvertAbToJaNejOrDefault(string feltValue)
        {
            // Null is compared as "" but returned as null. Uppercasing is culture-invariant.
            var abValue = feltValue?.ToUpperInvariant() ?? "";
            if (abValue == "A")
            {
                return "Ja";
            }
            if (abValue == "B")
            {
                return "Nej";
            }
            return feltValue;
        }

    }
}
