/*
 * Writes each writable parameter of a collection as a Parameter child element holding its
 * software-level value formatted in the invariant culture, and reads such elements back.
 * Deserialize parses each saved text to the parameter's DataType in the same invariant culture. It
 * then writes the value through SetData, which it builds by reflection for that data type.
 * Read-only parameters are neither written nor restored.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Saves the software values of a device's parameters into a session element and restores them:
    /// &lt;Parameter UniqueId="gain"&gt;3&lt;/Parameter&gt;.
    /// </summary>
    public static class DeviceParameterCollectionExtensions
    {
        private const string ParameterElementName = "Parameter";

        public static void Serialize(this IDeviceParameterCollection parameters, XElement info)
        {
            parameters.AssertNotNull(nameof(parameters));
            info.AssertNotNull(nameof(info));
            foreach (var parameter in parameters.Where(p => !p.IsReadOnly))
            {
                var data = parameter.GetData(DeviceDataLevel.Software);
                // Invariant formatting makes the text independent of the machine's culture, so a
                // double 1.5 is written "1.5", as Parse expects. A null value becomes an empty
                // element.
                var text = data is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : data?.ToString();
                info.Add(new XElement(ParameterElementName, new XAttribute("UniqueId", parameter.UniqueId), text ?? string.Empty));
            }
        }

        /// <summary>
        /// Sets the parameters named in the element to the values saved there; unknown or unreadable entries are
        /// skipped and traced with the component id.
        /// </summary>
        public static void Deserialize(this IDeviceParameterCollection parameters, string componentId, XElement info)
        {
            parameters.AssertNotNull(nameof(parameters));
            info.AssertNotNull(nameof(info));
            foreach (var element in info.Elements(ParameterElementName))
            {
                var uniqueId = (string)element.Attribute("UniqueId");
                // A missing attribute, an id not found in exact case, or a read-only parameter is
                // skipped without a trace line.
                if (uniqueId == null || !parameters.TryGetParameter(uniqueId, out var parameter) || parameter.IsReadOnly)
                {
                    continue;
                }

                // Only the exception types in the filter below are traced and skipped; any other
                // one ends the loop and leaves the later elements unrestored.
                try
                {
                    var value = Parse(element.Value, parameter.DataType);
                    // SetData is closed over the parameter's DataType so the boxed value reaches
                    // the typed Data property. An exception thrown there arrives wrapped in
                    // TargetInvocationException, which the filter catches.
                    typeof(DeviceParameterCollectionExtensions).GetMethod(nameof(SetData), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                        .MakeGenericMethod(parameter.DataType)
                        .Invoke(null, new[] { parameter, value });
                }
                catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is InvalidCastException || ex is System.Reflection.TargetInvocationException || ex is OverflowException)
                {
                    TraceLogger.WriteLine($"{componentId}: saved value of parameter {uniqueId} not restored: {ex.Message}");
                }
            }
        }

        private static object Parse(string text, Type type)
        {
            if (type == typeof(string))
            {
                // Strings pass through unparsed, so an empty element restores an empty string.
                return text;
            }

            if (type == typeof(BigInteger))
            {
                return BigInteger.Parse(text, CultureInfo.InvariantCulture);
            }

            // Other types go through their TypeConverter reading invariant text; a type whose
            // converter cannot read strings throws NotSupportedException.
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }

        private static void SetData<T>(IDeviceParameter parameter, T value)
        {
            // A parameter that does not implement IDeviceParameter<T> is left unchanged, without
            // an error.
            if (parameter is IDeviceParameter<T> typed)
            {
                typed.Data = value;
            }
        }
    }
}
