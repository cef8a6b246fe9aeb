using System;
using System.Linq;
using System.Reflection;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    using log4net;

    /// <summary>
    /// Wrapping PropertyInfo and including logic to set values, read values.
    /// </summary>
    internal interface IObjectInfo
    {

        /// <summary>
        /// Sets empty value.
        /// </summary>
        void Delete();
        /// <summary>
        /// Set the props value.
        /// </summary>
        /// <param name="instance">The class wrapped in this instance of propertyinfo</param>
        /// <param name="value">The value to set</param>
        void SetValue(object instance, object value);
        /// <summary>
        /// Set the props value if the propertyInfo is for a simple type.
        /// </summary>
        /// <param name="instance">The class wrapped in this instance of propertyinfo</param>
        /// <param name="value">The value to set</param>
        void SetSimpleValue(object instance, object value);
        /// <summary>
        /// False if a simple value is set.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// The path to the props
        /// </summary>
        string Path { get; }
        /// <summary>
        /// True if it is marked as a simple type
        /// </summary>
        bool HasSimpleValue { get; }
        /// <summary>
        /// True if the CLR type is one of the simple types
        /// </summary>
        bool IsSimpleType { get; }
        /// <summary>
        /// CLR propertyinfo name
        /// </summary>
        string Name { get; }
        /// <summary>
        /// CLR propertyinfo type
        /// </summary>
        Type PropertyType { get; }
        /// <summary>
        /// CLR type as string
        /// </summary>
        string FullName { get; }
    }

    /// <summary>
    /// Wraps one reflected property. It binds to the first instance it is given and then refuses
    /// any other.
    /// </summary>
    internal class ObjectInfo : IObjectInfo
    {
        internal const string SystemString = "System.String";
        internal const string SystemDecimal = "System.Decimal";
        internal const string SystemBoolean = "System.Boolean";
        internal const string SystemDateTime = "System.DateTime";
        internal const string SystemDouble = "System.Double";
        internal const string SystemInt32 = "System.Int32";

        /// <summary>
        /// Exact full names only; nullable forms such as Nullable of Decimal are not counted as
        /// simple.
        /// </summary>
        internal static readonly string[] TypeNames =
        {
            SystemString,
            SystemDecimal,
            SystemBoolean,
            SystemDateTime,
            SystemDouble,
            SystemInt32
        };


        private object _instance;
        private readonly PropertyInfo _propertyInfo;
        private readonly string _parentName;
        private bool _hasSimpleValue;
        private bool _hasValue;
        /// <summary>
        /// Logger named after the declaring type, found through reflection at type initialization.
        /// </summary>
        private static readonly ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        public ObjectInfo(PropertyInfo propertyInfo, string parentName = null)
        {
            _propertyInfo = propertyInfo ?? throw new ArgumentNullException(nameof(propertyInfo));
            _parentName = parentName;
        }

        /// <summary>
        /// The path to the props
        /// </summary>
        public string Path
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_parentName))
                {
                    return _parentName + "/" + Name;
                }
     
                return Name;
            }
        }

        public bool HasSimpleValue
        {
            get
            {
                return _hasSimpleValue;
            }
        }

        public string Name
        {
            get
            {
                return _propertyInfo.Name;
            }
        }

        public Type PropertyType
        {
            get
            {
                return _propertyInfo.PropertyType;
            }
        }

        public string FullName
        {
            get
            {
                return _propertyInfo.PropertyType.FullName;
            }
        }

        /// <summary>
        /// Sets the value on the cls in this instance of PropertyInfo
        /// </summary>
        /// <param name="instance">The class in this instance of PropertyInfo</param>
        /// <param name="value">The value to set</param>
        public void SetValue(object instance, object value)
        {
            // Binding rule: once an instance is set, a different (non-Equal) instance throws. The
            // same instance may be set again.
            if (_instance != null && !_instance.Equals(instance))
            {
                throw new InvalidOperationException("_instance != null");
            }
            _instance = instance;

            // Assignment happens before _hasValue is updated, so if the reflected setter throws
            // the flags keep their old values.
            _propertyInfo.SetValue(_instance, value);
            // Any non-null value counts, including an empty string or zero.
            _hasValue = value != null;


        }

        /// <summary>
        /// Sets the simpletype value on the cls in this instance of PropertyInfo
        /// </summary>
        /// <param name="instance">The class in this instance of PropertyInfo</param>
        /// <param name="value">The value to set</param>
        public void SetSimpleValue(object instance, object value)
        {
            SetValue(instance, value);
            // Stays true only while the last simple value set was non-null.
            _hasSimpleValue = _hasValue;
        }

        /// <summary>
        /// Sets empty value. If is simpletype empty(ish) or class null.
        /// </summary>
        public void Delete()
        {
            // Uses the bound instance; before any SetValue this passes null to the reflected
            // setter.
            if (this.HasSimpleValue)
            {
                // Setting null via SetSimpleValue also clears HasSimpleValue, so Delete on a
                // simple value leaves both flags false.
                SetSimpleValue(_instance, null);
                return;
            }
            SetValue(_instance, null);
        }

        public bool IsSimpleType
        {
            get
            {
                return GetIsSimpleType(_propertyInfo.PropertyType);
            }
        }

        public bool IsEmpty
        {
            get
            {
                return !_hasValue;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}, {2}: {3}, {4}: {5},  {6}: {7}, {8}: {9}", nameof(Name), Name, nameof(FullName), FullName, nameof(HasSimpleValue), HasSimpleValue, nameof(IsSimpleType), IsSimpleType, nameof(IsEmpty), IsEmpty);
        }

        /// <summary>
        /// Decided purely by the type's full name against TypeNames; e.g. System.Int64 is not
        /// simple.
        /// </summary>
        internal static bool GetIsSimpleType(Type propertyType)
        {
            var fullName = propertyType.FullName;
            if (TypeNames.Contains(fullName))
            {
                return true;
            }
            return false;
        }
    }
}
