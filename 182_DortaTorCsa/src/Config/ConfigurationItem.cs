using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Config
{
    /// <summary>
    /// Represents a configuration setting.
    /// </summary>
    public class ConfigurationItem : ICloneable
    {
        /// <summary>
        /// Short names written to and read from the Type attribute. GetTargetType adds types it
        /// resolves at run time, so this one table is shared by all instances and grows.
        /// </summary>
        private readonly static Dictionary<string, Type> TypeLookup = new Dictionary<string, Type>
        {
            {"int", typeof(Int32)},
            {"bool", typeof(Boolean)},
            {"string", typeof(String)},
            {"double", typeof(Double)},
            {"decimal", typeof(Decimal)},
            {"guid", typeof(Guid)}
        };

        private string typeStr = String.Empty;
        private Type targetType;
        private object itemValue;
        private string valueStr;

        /// <summary>
        /// Initialize a new default instance of the <see cref="ConfigurationItem"/> class.
        /// </summary>
        public ConfigurationItem()
        {
            IsArrayValue = false;
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="ConfigurationItem"/> class.
        /// </summary>
        /// <param name="name">The name of the item.</param>
        /// <param name="value">The configuration item value.</param>
        /// <param name="targetType">The target type for the value.</param>
        public ConfigurationItem(string name, object value, Type targetType)
        {
            // A null value is rejected here. The two-argument constructor passes value?.GetType(),
            // so a null value reaches this check instead of failing on GetType.
            name.AssertNotNullOrEmpty("name");
            value.AssertNotNull("value");
            targetType.AssertNotNull("targetType");
            Name = name;
            itemValue = value;
            // Arrays keep only their element type and set IsArrayValue, so an int[] value gets the
            // type string "int".
            if (targetType.IsArray)
            {
                IsArrayValue = true;
                this.targetType = targetType.GetElementType();
            }
            else
            {
                this.targetType = targetType;
            }
            // This must follow the assignment above: GetTypeString reads TargetType, which returns
            // the targetType field once it is set.
            typeStr = GetTypeString();
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="ConfigurationItem"/> class.
        /// </summary>
        /// <param name="name">The name of the item.</param>
        /// <param name="value">The configuration item value.</param>
        public ConfigurationItem(string name, object value)
            : this(name, value, value?.GetType())
        {
        }

        /// <summary>
        /// Gets or sets the configuration item name.
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value associated with the configuration item.
        /// </summary>
        [XmlAttribute]
        [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods", Justification = "Value is a really good name for the value")]
        public string Value
        {
            get
            {
                // The text form is built lazily from the typed value and cached until Value is set
                // again.
                if (valueStr == null)
                {
                    valueStr = itemValue is Array array ? string.Join(",", array.Cast<object>().Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))) : itemValue?.ToString();
                }

                return valueStr;
            }

            set
            {
                valueStr = value;
                // Dropping the typed value makes the next GetValue parse the new text.
                itemValue = null;
                // Any comma marks the text as a CSV array, except for the StrokeDashArray item.
                // This setter can set the flag but never clears it.
                IsArrayValue = IsArrayValue || (valueStr != null && valueStr.Contains(',') && !Name.EqualsOrdinal("StrokeDashArray"));
            }
        }

        /// <summary>
        /// Gets or sets the target type
        /// </summary>
        [XmlAttribute]
        public string Type
        {
            get
            {
                return typeStr;
            }

            set
            {
                typeStr = value;
                // Clearing the cached type makes GetTargetType resolve the new string on next use.
                targetType = null;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the value is an array value.
        /// </summary>
        [XmlAttribute]
        public bool IsArrayValue { get; set; }

        /// <summary>
        /// Gets  the target type for the configuration item.
        /// </summary>
        private Type TargetType
        {
            get
            {
                return GetTargetType();
            }
        }

        /// <summary>
        /// Gets the value of the configuration item as the desired type.
        /// </summary>
        /// <typeparam name="T">The type of the return value.</typeparam>
        /// <returns>The value of the object cast or converted to <typeparamref name="T"/>.</returns>
        public T GetValue<T>()
        {
            return (T)GetValue(typeof(T));
        }

        /// <summary>
        /// Gets the actual object associated with the <see cref="ConfigurationItem"/>.
        /// </summary>
        /// <returns>The value associated with the <see cref="ConfigurationItem"/></returns>
        [Obsolete("It is more efficient to pass in the target type")]
        public object GetValue()
        {
            return GetValue(null);
        }

        /// <summary>
        /// Gets the actual object associated with the <see cref="ConfigurationItem"/>.
        /// </summary>
        /// <param name="required">The required target type.</param>
        /// <returns>The value associated with the <see cref="ConfigurationItem"/></returns>
        public object GetValue(Type required)
        {
            required = required ?? TargetType;
            if (itemValue == null)
            {
                // The parsed result is cached, so a later call asking for another type goes
                // through the checks below.
                itemValue = ParseValueString(required);
                return itemValue;
            }

            if (itemValue.GetType() == required)
            {
                return itemValue;
            }

            // A typed value with a declared type is converted directly. A string value is parsed
            // again from Value instead.
            if (!string.IsNullOrEmpty(Type) && !(itemValue is string))
            {
                return Convert.ChangeType(itemValue, required);
            }
            else
            {
                return ParseValueString(required);
            }            
        }

        /// <summary>
        /// Gets the value of the configuration item as the desired type catching exceptions.
        /// </summary>
        /// <typeparam name="T">The type of the return value.</typeparam>
        /// <param name="value">A value to be populated with the result of the get or the default value if there is an exception</param>
        /// <returns>true if the value is retrieved, otherwise false.</returns>
        public bool TryGetValue<T>(out T value)
        {
            return ExceptionExtensions.TryExecute<T>(() => this.GetValue<T>(), out value);
        }

        /// <summary>
        /// Check whether <paramref name="toAssign"/> is assignable from the <see cref="ConfigurationItem.TargetType"/>
        /// </summary>
        /// <param name="toAssign">The type to confirm assignment to.</param>
        /// <returns><see langword="true"/> if <paramref name="toAssign"/> is assignable from <see cref="ConfigurationItem.TargetType"/> otherwise false.</returns>
        /// <remarks>Mostly used for reflection trying to set properties or fields</remarks>
        public bool CheckAssignable(Type toAssign)
        {
            // An array target needs an array item whose element type fits. A scalar target needs a
            // non-array item.
            if (toAssign.IsArray)
            {
                return this.IsArrayValue && toAssign.GetElementType().IsAssignableFrom(this.TargetType);
            }

            return !this.IsArrayValue && toAssign.IsAssignableFrom(this.TargetType);
        }

        /// <summary>
        /// Clone this object.
        /// It will create a new object that is a copy of the current instance. 
        /// </summary>
        /// <returns>A clone of this instance.</returns>
        public ConfigurationItem Clone()
        {
            // This is a shallow copy: both instances share the same value object, including an
            // array value.
            return (ConfigurationItem)MemberwiseClone();
        }

        /// <summary>
        /// Clone this object.
        /// It will create a new object that is a copy of the current instance. 
        /// </summary>
        /// <returns>A clone of this instance.</returns>
        object ICloneable.Clone()
        {
            return MemberwiseClone();
        }

        private string GetTypeString()
        {
            // FirstOrDefault on a dictionary yields a pair with a null key when nothing matches,
            // hence the key check below.
            var pair = TypeLookup.FirstOrDefault(p => p.Value == TargetType);
            if (!string.IsNullOrWhiteSpace(pair.Key))
            {
                return pair.Key;
            }

            return TargetType.AssemblyQualifiedName;
        }

        private Type GetTargetType()
        {
            if (targetType != null)
            {
                return targetType;
            }

            // With no type string, the type is inferred from the value, unwrapping arrays, or
            // falls back to string.
            if (string.IsNullOrWhiteSpace(typeStr))
            {
                if (itemValue != null)
                {
                    targetType = itemValue.GetType();
                    if (targetType.IsArray)
                    {
                        targetType = targetType.GetElementType();
                        this.IsArrayValue = true;
                    }
                }
                else
                {
                    targetType = typeof(string);
                }
            }
            else if (!TypeLookup.TryGetValue(Type, out targetType))
            {
                // An unknown name resolves to null instead of throwing, and the item is then
                // treated as a string.
                targetType = System.Type.GetType(typeStr, false);
                if (targetType != null)
                {
                    TypeLookup[Type] = targetType;
                }
                else
                {
                    targetType = typeof(string);
                }
            }

            return targetType;
        }

        private object ParseValueString(Type targetType)
        {
            if (!IsArrayValue)
            {
                // Guids, integral types and enums need their own parsers. ChangeType handles the
                // rest using the current culture.
                if (targetType == typeof(Guid))
                {
                    return Guid.Parse(Value);
                }

                if (targetType.IsIntegralValueType())
                {
                    return Value.ParseNumber(targetType);
                }
                
                if (targetType.IsEnum)
                {
                    // Enum names are matched case-sensitively, and numeric text is also accepted.
                    return Enum.Parse(targetType, Value);
                }

                return Convert.ChangeType(Value, targetType);
            }

            return Value.ParseCsvArrayV2(targetType);
        }
    }
}
