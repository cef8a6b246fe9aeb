/*
 * Holds a lookup as four values (R75Id, OioType, FeltNummer, RubrikNummer), builds it from a Felt
 * XML element or a Felt object, and writes it back as a one-line Felt element. AsXml uses the same
 * element names that ToQueryFromFeltElement reads, so a line it writes parses back through
 * FromLineWithFeltElement. Equality and hashing cover all four values, so separately built queries
 * with the same contents compare equal.
 */
using System;
using System.Xml.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class R75Query : IR75Query
    {
        public string R75Id { get; set; }

        public OioTypeEnum OioType { get; set; }

        public string FeltNummer { get; set; }

        public string RubrikNummer { get; set; }


        internal static R75Query FromLineWithFeltElement(string line)
        {
            var feltElement = XElement.Parse(line);
            return ToQueryFromFeltElement(feltElement);
        }

        internal static R75Query ToQueryFromFeltElement(XElement feltElement)
        {
            // Only Id is required; a missing Rubrik or R75Id becomes an empty string and a missing
            // OIOType becomes the text Unknown.
            string feltnummer = feltElement.Element("Id")?.Value;
            if (feltnummer == null)
            {
                throw new InvalidOperationException("Id");
            }
            string rubriknummer = feltElement.Element("Rubrik")?.Value ?? "";
            string oioType = feltElement.Element("OIOType")?.Value ?? "Unknown";
            string r75Id = feltElement.Element("R75Id")?.Value ?? "";
            return CreateQuery(r75Id, oioType, feltnummer, rubriknummer);
        }

        internal static R75Query CreateQuery(string r75Id, string enumType, string feltNummer, string rubrikNummer)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException when enumType names
            // no OioTypeEnum member, and that includes the Unknown default.
            return new R75Query()
            {
                OioType = (OioTypeEnum)Enum.Parse(typeof(OioTypeEnum), enumType),
                R75Id = r75Id,
                FeltNummer = feltNummer,
                RubrikNummer = rubrikNummer
            };
        }

        internal static R75Query CreateQuery(Felt felt)
        {
            return CreateQuery(felt.R75Id, felt.OioType.ToString(), felt.FeltNummer, felt.RubrikNummer);
        }


        protected bool Equals(R75Query other)
        {
            return 
                   R75Id == other.R75Id
                && OioType == other.OioType 
                && FeltNummer == other.FeltNummer 
                && RubrikNummer == other.RubrikNummer;
        }


        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Comparing exact runtime types keeps equality symmetric, so an instance of a derived
            // type never equals a plain R75Query.
            if (obj.GetType() != GetType()) return false;
            return Equals((R75Query)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-by-397 and XOR mixing wrap on overflow instead of
            // throwing, and null strings contribute 0.
            unchecked
            {
                return ((((R75Id != null ? R75Id.GetHashCode() : 0) * 397) ^ (int)OioType) * 397
                        ^ (FeltNummer != null ? FeltNummer.GetHashCode() : 0)) * 397
                        ^ (RubrikNummer != null ? RubrikNummer.GetHashCode() : 0);
            }
        }

        public static bool operator ==(R75Query left, R75Query right)
        {
            // object.Equals returns true for two nulls and false when only one side is null;
            // otherwise it calls the Equals override.
            return Equals(left, right);
        }

        public static bool operator !=(R75Query left, R75Query right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return $"{nameof(R75Id)}: {R75Id}, {nameof(OioType)}: {OioType}, {nameof(FeltNummer)}: {FeltNummer}, {nameof(RubrikNummer)}: {RubrikNummer}";
        }

        public string AsXml()
        {
            // DisableFormatting keeps the element on one line, the form that
            // FromLineWithFeltElement parses.
            return new XElement("Felt",
                   new XElement("Id", FeltNummer),
                   new XElement("Rubrik", RubrikNummer),
                   new XElement("OIOType", OioType),
                   new XElement("R75Id", R75Id)
                ).ToString(SaveOptions.DisableFormatting);
        }
    }
}
