using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Config
{
    /// <summary>
    /// Extends item to provide helper methods for managing IConfigurable objects.
    /// </summary>
    internal static class ConfigurableExtensions
    {
        /// <summary>
        /// Tries the configure the specified item..
        /// </summary>
        /// <param name="toConfigure">To configure.</param>
        /// <param name="item">The item.</param>
        /// <param name="error">The items error.</param>
        /// <returns><c>true</c> if the object was successfully configured; <c>false</c> otherwise.</returns>
        public static bool TryConfigure(this IConfigurable toConfigure, ConfigurationItem item, out ValidationResult error)
        {
            // error is set on every path; on an unknown property name nothing is assigned to the
            // target.
            error = null;
            PropertyInfo pInfo;
            if (!toConfigure.TryGetProperty(item.Name, out pInfo))
            {
                error = new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.UnknownProperty,
                    $"Specified property '{item.Name}' was not found.");
                return false;
            }
            // ValidateItemValue returns ValidationResult.Success or a failure; a coerced result
            // still assigns its CoercedValue.
            error = toConfigure.ValidateItemValue(item);
            if (error == ValidationResult.Success)
            {
                pInfo.SetValue(toConfigure, item.GetValue(pInfo.PropertyType), null);
            }
            else if (error is CoercedValidationResult cr)
            {
                pInfo.SetValue(toConfigure, cr.CoercedValue, null);
            }
            // A coerced value counts as failure even though it was applied, so the caller sees
            // false with the property changed.
            return (error == ValidationResult.Success);
        }

        /// <summary>
        /// Gets the configurable properties.
        /// </summary>
        /// <param name="target">Target object.</param>
        /// <returns>Dictionary&lt;System.String, PropertyInfo&gt;.</returns>
        public static Dictionary<string, PropertyInfo> GetConfigurableProperties(this IConfigurable target)
        {
            return target.GetType().GetConfigurableProperties();
        }
        /// <summary>
        /// Gets the configurable properties.
        /// </summary>
        /// <param name="type">The instance.</param>
        /// <returns>Dictionary&lt;System.String, PropertyInfo&gt;.</returns>
        /// <exception cref="ArgumentNullException"> instance </exception>
        /// <exception cref="ArgumentException">Specified type does not support the IConfigurable interface.;type</exception>
        public static Dictionary<string, PropertyInfo> GetConfigurableProperties(this Type type)
        {
            type.AssertNotNull(nameof(type));
            // Proxy types are stripped so properties come from the real type.
            type = type.StripProxyTypes();
            if (!type.GetInterfaces().Any(t => typeof(IConfigurable).IsAssignableFrom(t)))
            {
                throw new ArgumentException("Specified type does not support the IConfigurable interface.", nameof(type));
            }
            // Readable and writable properties declared on IConfigurable interfaces are always
            // included, ConfigIgnore or not.
            var csProperties = from t in type.GetInterfaces().Where(t => typeof(IConfigurable).IsAssignableFrom(t))
                               from p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                               where p.CanRead && p.CanWrite
                               select p;
            var properties = new Dictionary<string, PropertyInfo>();
            foreach (var c in csProperties)
            {
                // Later entries with the same name overwrite earlier ones, so duplicates never
                // throw.
                properties[c.Name] = c;
            }
            // Class properties added second replace same-named interface properties; those marked
            // ConfigIgnore are skipped.
            var type2Properties = from p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy)
                                  where p.CanRead && p.CanWrite && !p.DeclaringType.IsInterface && !Attribute.GetCustomAttributes(p, true).OfType<ConfigIgnoreAttribute>().Any()
                                  select p;
            foreach (var c in type2Properties)
            {
                properties[c.Name] = c;
            }
            return properties;
        }
    }
}
