using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Base of every binding converter: turns the data of the source parameters into the data of the target parameters
    /// (ConvertTo) and, for two-way bindings, back (ConvertFrom).
    /// </summary>
    public abstract class DeviceParameterConverter
    {
        /// <summary>
        /// Gets or sets a free value that the binding hands to the converter.
        /// </summary>
        public object ConverterParameter { get; set; }

        public void Convert(IEnumerable<IDeviceParameter> sources, IEnumerable<IDeviceParameter> targets)
        {
            ExceptionHelpers.AssertParameterNotNull(sources, nameof(sources));
            ExceptionHelpers.AssertParameterNotNull(targets, nameof(targets));
            this.ConvertTo(new ParameterData(sources), new ParameterData(targets));
        }

        public void ConvertBack(IEnumerable<IDeviceParameter> targets, IEnumerable<IDeviceParameter> sources)
        {
            ExceptionHelpers.AssertParameterNotNull(targets, nameof(targets));
            ExceptionHelpers.AssertParameterNotNull(sources, nameof(sources));
            this.ConvertFrom(new ParameterData(targets), new ParameterData(sources));
        }

        protected abstract void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer);

        protected abstract void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer);

        /// <summary>
        /// Reads and writes the data of a set of parameters, by unique id or the first one.
        /// </summary>
        private sealed class ParameterData : IDeviceParameterDataProvider, IDeviceParameterDataConsumer
        {
            private readonly IDeviceParameter[] parameters;

            public ParameterData(IEnumerable<IDeviceParameter> parameters)
            {
                this.parameters = parameters.ToArray();
            }

            public IEnumerable<IDeviceParameter> DeviceParameters => this.parameters;

            public TData GetData<TData>(string parameterName) where TData : IEquatable<TData> => Read<TData>(this.Find(parameterName));

            public TData GetFirst<TData>() where TData : IEquatable<TData> => Read<TData>(this.First(typeof(TData)));

            public void SetData<TData>(string parameterName, TData data) where TData : IEquatable<TData> => Write(this.Find(parameterName), data);

            public void SetFirst<TData>(TData data) where TData : IEquatable<TData> => Write(this.First(typeof(TData)), data);

            /// <summary>
            /// The first parameter that holds data of the given type (a binding of several sources reads each by its
            /// type), else the first parameter.
            /// </summary>
            private IDeviceParameter First(Type dataType)
            {
                if (this.parameters.Length == 0)
                {
                    throw new InvalidOperationException("The binding holds no parameter");
                }

                return this.parameters.FirstOrDefault(p => p.DataType == dataType) ?? this.parameters[0];
            }

            private IDeviceParameter Find(string uniqueId)
            {
                var parameter = this.parameters.FirstOrDefault(p => p.UniqueId == uniqueId)
                                ?? this.parameters.FirstOrDefault(p => string.Equals(p.UniqueId, uniqueId, StringComparison.OrdinalIgnoreCase));
                if (parameter == null)
                {
                    throw new KeyNotFoundException("The binding holds no parameter " + uniqueId);
                }

                return parameter;
            }

            private static TData Read<TData>(IDeviceParameter parameter)
            {
                if (parameter is IDeviceParameter<TData> typed)
                {
                    return typed.Data;
                }

                return (TData)ChangeType(parameter.Data, typeof(TData));
            }

            private static void Write<TData>(IDeviceParameter parameter, TData data)
            {
                if (parameter is IDeviceParameter<TData> typed)
                {
                    typed.Data = data;
                    return;
                }

                // A parameter of another data type (a bit field holds a BigInteger) takes the value converted to its type.
                var property = typeof(IDeviceParameter<>).MakeGenericType(parameter.DataType).GetProperty(nameof(IDeviceParameter.Data));
                try
                {
                    property.SetValue(parameter, ChangeType(data, parameter.DataType));
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
                {
                    throw new InvalidCastException("Parameter " + parameter.UniqueId + " does not hold " + typeof(TData).Name + " data", ex);
                }
            }

            /// <summary>
            /// Converts between the numeric, boolean and string data of parameters; a BigInteger, which is not
            /// IConvertible, goes through decimal.
            /// </summary>
            private static object ChangeType(object value, Type type)
            {
                var culture = System.Globalization.CultureInfo.InvariantCulture;
                if (value is System.Numerics.BigInteger big)
                {
                    value = (decimal)big;
                }

                return type == typeof(System.Numerics.BigInteger)
                    ? new System.Numerics.BigInteger(System.Convert.ToDecimal(value, culture))
                    : System.Convert.ChangeType(value, type, culture);
            }
        }
    }
}
