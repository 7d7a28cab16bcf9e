using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using System;
using System.ComponentModel;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Used to create virtual parameter instances.
    /// </summary>
    public static class VirtualParameterFactory
    {
        /// <summary>
        /// Creates a virtual parameter that wraps the specified data type.
        /// </summary>
        /// <param name="dataType">The parameter data type to create.</param>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="uniqueId">Unique Identifier generated to keep track of the parameter.</param>
        /// <param name="defaultValue">The default value for the parameter.</param>
        /// <param name="validator">The parameter validator.</param>
        /// <param name="widgets">The widgets used for the parameter UI representation.</param>
        /// <returns>The virtual parameter instance.</returns>
        public static IDeviceParameter CreateVirtualParameter(Type dataType, string name, string uniqueId, dynamic defaultValue, IValidator validator, Widgets widgets = Widgets.None)
        {
            // BigInteger is parsed directly instead of going through a type converter. Because
            // defaultValue is dynamic, the Parse overload is picked at run time, so the value must
            // be a string here; other kinds fail at run time, not at compile time.
            if (dataType == typeof(BigInteger))
            {
                // The validator cast throws InvalidCastException unless it implements
                // IValidator<BigInteger>.
                return new VirtualParameter<BigInteger>(name, uniqueId, BigInteger.Parse(defaultValue), (IValidator<BigInteger>)validator, widgets);
            }

            // Every type other than BigInteger gets its default value through its component model
            // converter.
            var converter = TypeDescriptor.GetConverter(dataType);

            // The default should arrive as text. Converters generally reject a null value or a
            // source type they do not support by throwing NotSupportedException, and text the
            // converter cannot parse also throws.
            var defaultValueOfType = converter.ConvertFrom(defaultValue);

            // The converter yields a boxed value of dataType, so each unboxing cast matches its
            // branch exactly. In each branch the validator must implement IValidator of that same
            // type, or the cast throws. Types not listed fall through to the reflection path.
            return dataType == typeof(string) ? new VirtualParameter<string>(name, uniqueId, (string)defaultValueOfType, (IValidator<string>)validator, widgets) :
                   dataType == typeof(bool) ? new VirtualParameter<bool>(name, uniqueId, (bool)defaultValueOfType, (IValidator<bool>)validator, widgets) :
                   dataType == typeof(byte) ? new VirtualParameter<byte>(name, uniqueId, (byte)defaultValueOfType, (IValidator<byte>)validator, widgets) :
                   dataType == typeof(int) ? new VirtualParameter<int>(name, uniqueId, (int)defaultValueOfType, (IValidator<int>)validator, widgets) :
                   dataType == typeof(short) ? new VirtualParameter<short>(name, uniqueId, (short)defaultValueOfType, (IValidator<short>)validator, widgets) :
                   dataType == typeof(long) ? new VirtualParameter<long>(name, uniqueId, (long)defaultValueOfType, (IValidator<long>)validator, widgets) :
                   dataType == typeof(double) ? new VirtualParameter<double>(name, uniqueId, (double)defaultValueOfType, (IValidator<double>)validator, widgets) :
                   dataType == typeof(decimal) ? new VirtualParameter<decimal>(name, uniqueId, (decimal)defaultValueOfType, (IValidator<decimal>)validator, widgets) :
                   dataType == typeof(float) ? new VirtualParameter<float>(name, uniqueId, (float)defaultValueOfType, (IValidator<float>)validator, widgets) :
                   dataType == typeof(sbyte) ? new VirtualParameter<sbyte>(name, uniqueId, (sbyte)defaultValueOfType, (IValidator<sbyte>)validator, widgets) :
                   dataType == typeof(ushort) ? new VirtualParameter<ushort>(name, uniqueId, (ushort)defaultValueOfType, (IValidator<ushort>)validator, widgets) :
                   dataType == typeof(uint) ? new VirtualParameter<uint>(name, uniqueId, (uint)defaultValueOfType, (IValidator<uint>)validator, widgets) :
                   dataType == typeof(ulong) ? new VirtualParameter<ulong>(name, uniqueId, (ulong)defaultValueOfType, (IValidator<ulong>)validator, widgets) :
                   CreateGenericVirtualParameter(dataType, name, uniqueId, defaultValueOfType, validator, widgets);
        }

        /// <summary>
        /// Creates a virtual parameter that wraps the specified data type, and has a size of one.
        /// </summary>
        /// <param name="dataType">The parameter data type to create.</param>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="uniqueId">Unique Identifier generated to keep track of the parameter.</param>
        /// <param name="defaultValue">The default value for the parameter.</param>
        /// <param name="widgets">The widgets used for the parameter UI representation.</param>
        /// <returns>The virtual parameter instance.</returns>
        public static IDeviceParameter CreateVirtualParameter(Type dataType, string name, string uniqueId, dynamic defaultValue, Widgets widgets = Widgets.None)
        {
            // Overload for parameters without a check rule; it supplies an EmptyValidator of the
            // parameter data type and defers everything else to the full overload.
            var validator = (IValidator)Activator.CreateInstance(typeof(EmptyValidator<>).MakeGenericType(dataType));
            return CreateVirtualParameter(dataType, name, uniqueId, defaultValue, validator, widgets);
        }

        /// <summary>
        /// Creates an arrayed virtual parameter that wraps the specified data type.
        /// </summary>
        /// <param name="dataType">The parameter data type to create.</param>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="defaultValue">The default value for the parameter.</param>
        /// <param name="parameterCount">The number of parameters in the arrayed parameter.</param>
        /// <param name="validator">The parameter validator.</param>
        /// <param name="widgets">The widgets used for the parameter UI representation.</param>
        /// <returns>The virtual parameter instance.</returns>
        public static IDeviceParameter CreateArrayedVirtualParameter(Type dataType, string name, dynamic defaultValue, int parameterCount,
            IValidator validator, Widgets widgets = Widgets.None)
        {
            // Same BigInteger rule as the single-value overload: the default must be a string at
            // run time so the Parse overload can bind.
            if (dataType == typeof(BigInteger))
            {
                // Creates parameterCount entries, all seeded with the same parsed default.
                return new ArrayedVirtualParameter<BigInteger>(name, BigInteger.Parse(defaultValue), parameterCount,
                    (IValidator<BigInteger>)validator, widgets);
            }

            // Conversion and casting follow the same rules as the single-value overload.
            var converter = TypeDescriptor.GetConverter(dataType);

            var defaultValueOfType = converter.ConvertFrom(defaultValue);

            // Each branch passes parameterCount through unchanged, and the validator must match
            // the element type. Types not listed are built by reflection.
            return dataType == typeof(string) ? new ArrayedVirtualParameter<string>(name, (string)defaultValueOfType, parameterCount, (IValidator<string>)validator, widgets) :
                   dataType == typeof(bool) ? new ArrayedVirtualParameter<bool>(name, (bool)defaultValueOfType, parameterCount, (IValidator<bool>)validator, widgets) :
                   dataType == typeof(byte) ? new ArrayedVirtualParameter<byte>(name, (byte)defaultValueOfType, parameterCount, (IValidator<byte>)validator, widgets) :
                   dataType == typeof(int) ? new ArrayedVirtualParameter<int>(name, (int)defaultValueOfType, parameterCount, (IValidator<int>)validator, widgets) :
                   dataType == typeof(short) ? new ArrayedVirtualParameter<short>(name, (short)defaultValueOfType, parameterCount, (IValidator<short>)validator, widgets) :
                   dataType == typeof(long) ? new ArrayedVirtualParameter<long>(name, (long)defaultValueOfType, parameterCount, (IValidator<long>)validator, widgets) :
                   dataType == typeof(double) ? new ArrayedVirtualParameter<double>(name, (double)defaultValueOfType, parameterCount, (IValidator<double>)validator, widgets) :
                   dataType == typeof(decimal) ? new ArrayedVirtualParameter<decimal>(name, (decimal)defaultValueOfType, parameterCount, (IValidator<decimal>)validator, widgets) :
                   dataType == typeof(float) ? new ArrayedVirtualParameter<float>(name, (float)defaultValueOfType, parameterCount, (IValidator<float>)validator, widgets) :
                   dataType == typeof(sbyte) ? new ArrayedVirtualParameter<sbyte>(name, (sbyte)defaultValueOfType, parameterCount, (IValidator<sbyte>)validator, widgets) :
                   dataType == typeof(ushort) ? new ArrayedVirtualParameter<ushort>(name, (ushort)defaultValueOfType, parameterCount, (IValidator<ushort>)validator, widgets) :
                   dataType == typeof(uint) ? new ArrayedVirtualParameter<uint>(name, (uint)defaultValueOfType, parameterCount, (IValidator<uint>)validator, widgets) :
                   dataType == typeof(ulong) ? new ArrayedVirtualParameter<ulong>(name, (ulong)defaultValueOfType, parameterCount, (IValidator<ulong>)validator, widgets) :
                   dataType == typeof(BigInteger) ? new ArrayedVirtualParameter<BigInteger>(name, (BigInteger)defaultValueOfType, parameterCount, (IValidator<BigInteger>)validator, widgets) :
                   CreateGenericArrayedVirtualParameter(dataType, name, defaultValueOfType, parameterCount, validator, widgets);
        }

        /// <summary>
        /// Fallback for types without a dedicated branch. The converted default is turned back into
        /// text and parsed again by CommonExtensions.ConvertFromString, so the type's string form
        /// must round-trip. The argument array is matched to the VirtualParameter&lt;T&gt;
        /// constructor, so its order (name, uniqueId, value, validator, widgets) must follow that
        /// constructor's signature.
        /// </summary>
        private static IDeviceParameter CreateGenericVirtualParameter(Type dataType, string name, string uniqueId, object defaultValue, IValidator validator, Widgets widgets)
        {
            var stringValue = Convert.ToString(defaultValue);
            var dynamicValue = CommonExtensions.ConvertFromString(dataType, stringValue);
            return (IDeviceParameter)CommonExtensions.CreateGenericInstance(typeof(VirtualParameter<>), dataType, new object[] { name, uniqueId, dynamicValue, validator, widgets });
        }

        /// <summary>
        /// Arrayed counterpart of the fallback. Its argument order (name, value, count, validator,
        /// widgets) must follow the ArrayedVirtualParameter&lt;T&gt; constructor, which takes no
        /// uniqueId.
        /// </summary>
        private static IDeviceParameter CreateGenericArrayedVirtualParameter(Type dataType, string name, object defaultValue, int parameterCount,
            IValidator validator, Widgets widgets)
        {
            // Same text round-trip as the single-value fallback; a null default becomes an empty
            // string before parsing.
            var stringValue = Convert.ToString(defaultValue);
            var dynamicValue = CommonExtensions.ConvertFromString(dataType, stringValue);
            return (IDeviceParameter)CommonExtensions.CreateGenericInstance(typeof(ArrayedVirtualParameter<>), dataType, new object[] { name, dynamicValue, parameterCount, validator, widgets });
        }
    }
}
