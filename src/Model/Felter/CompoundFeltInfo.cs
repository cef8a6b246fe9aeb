/*
 * Binds one Felt to the web service property it fills. SetInfo gives the target property, and
 * SetSpecified gives that property's ...Specified flag when the type has one. UpdateSimpleValue
 * converts Felt.Rettet by the target property's TypeCode through the injected converter, writes
 * the result to the given instance and records the outcome in FeltStatusEnum. SetInfo has to come
 * before UpdateSimpleValue, because UpdateSimpleValue reads ObjectInfo.PropertyType with no null
 * check.
 */
using System;

namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    /// <summary>
    /// A field bound to the property of the web service type it fills (and that property's
    /// ...Specified flag, if any).
    /// </summary>
    internal class CompoundFeltInfo : ICompoundFeltInfo
    {
        private readonly IOioTypeConverter _converter;
        /// <summary>
        /// Optional; it stays null when SetSpecified is never called, and UpdateSimpleValue then
        /// writes no flag.
        /// </summary>
        private IObjectInfo _specified;

        public CompoundFeltInfo(Felt felt, IOioTypeConverter converter)
        {
            Felt = felt ?? throw new ArgumentNullException(nameof(felt));
            _converter = converter ?? throw new ArgumentNullException(nameof(converter));
        }

        public Felt Felt { get; }
        public string OioNavn => Felt.OioNavn;
        public string Rettet => Felt.Rettet;
        public string NovaId => Felt.NovaId;
        public FeltStatusEnum FeltStatusEnum { get; private set; }
        public IObjectInfo ObjectInfo { get; private set; }
        public string DebugInfo => $"{OioNavn}={Rettet}, {ObjectInfo?.Path}, {FeltStatusEnum}";

        public void SetFeltStatus(FeltStatusEnum feltStatusEnum) => FeltStatusEnum = feltStatusEnum;
        public void SetSpecified(IObjectInfo info) => _specified = info ?? throw new ArgumentNullException(nameof(info));
        public void SetInfo(IObjectInfo info) => ObjectInfo = info ?? throw new ArgumentNullException(nameof(info));

        /// <summary>
        /// Writes the value converted to the property's type; a value that does not convert is
        /// left unset and the field marked ValueNotSpecified.
        /// </summary>
        public void UpdateSimpleValue(object instance)
        {
            var value = ConvertTo(ObjectInfo.PropertyType);
            if (value == null)
            {
                SetFeltStatus(FeltStatusEnum.ValueNotSpecified);
                return;
            }
            ObjectInfo.SetSimpleValue(instance, value);
            // The flag is set only after a value was written, so a property that got no converted
            // value is left unspecified.
            _specified?.SetSimpleValue(instance, true);
            SetFeltStatus(FeltStatusEnum.ValueSet);
        }

        private object ConvertTo(Type type)
        {
            // Each branch returns null when the Felt's text does not read as that type, e.g.
            // Rettet "abc" on an Int32 property. Any type without its own case, such as string,
            // takes the Rettet text, or null when that text is blank.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.DateTime: return _converter.ConvertDate(Felt).AsDateTime();
                case TypeCode.Boolean: return _converter.ConvertBool(Felt).AsBoolean();
                case TypeCode.Int32: return _converter.ConvertInteger(Felt).AsInteger();
                case TypeCode.Decimal: return _converter.ConvertDecimal(Felt).AsDecimal();
                case TypeCode.Double: return _converter.ConvertDouble(Felt).AsDouble();
                default: return _converter.Convert(Felt).AsString();
            }
        }
    }
}
