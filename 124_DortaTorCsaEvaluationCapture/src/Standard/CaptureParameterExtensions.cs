/*
 * Extension helpers for capture parameter collections. BindToGlobal looks up a parameter by id and
 * calls the generic BindToGlobal<T> according to the parameter's runtime DataType. It covers int,
 * decimal, BigInteger, double, byte, bool and string, and throws for any other type.
 * SetDefaultValue stores a typed value at both the factory default and the software data levels,
 * converting enums and an int samplecount before the typed write.
 */
using System;
using System.Numerics;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Parameters;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation.Capture.Standard
{
    public static class CaptureParameterExtensions
    {
        /// <summary>
        /// A null collection does nothing here; otherwise the call goes through the
        /// StandardParametersBase overload.
        /// </summary>
        public static void BindToGlobal(this StandardCaptureParameters parameters, IDataCaptureDevice parent, DeviceParameterBindingCollection bindings, string id)
        {
            if (parameters != null)
            {
                BindToGlobal(((StandardParametersBase)parameters), parent, bindings, id);
            }
        }

        public static void BindToGlobal(this StandardParametersBase parameters, IDataCaptureDevice parent, DeviceParameterBindingCollection bindings, string id)
        {
            BindToGlobal(parameters, (IDevice)parent, bindings, id);
        }

        /// <summary>
        /// A branch is chosen only on an exact DataType match, so a type such as int? falls through
        /// to the exception and needs the generic overload called directly.
        /// </summary>
        public static void BindToGlobal(this StandardParametersBase parameters, IDevice parent, DeviceParameterBindingCollection bindings, string id)
        {
            var parameter = parameters[id];

            if (parameter.DataType == typeof(int))
            {
                parameters.BindToGlobal<int>(parent, bindings, id);
                return;
            }

            if (parameter.DataType == typeof(decimal))
            {
                parameters.BindToGlobal<decimal>(parent, bindings, id);
                return;
            }

            if (parameter.DataType == typeof(BigInteger))
            {
                parameters.BindToGlobal<BigInteger>(parent, bindings, id);
                return;
            }

            if (parameter.DataType == typeof(double))
            {
                parameters.BindToGlobal<double>(parent, bindings, id);
                return;
            }

            if (parameter.DataType == typeof(byte))
            {
                parameters.BindToGlobal<byte>(parent, bindings, id);
                return;
            }

            if (parameter.DataType == typeof(bool))
            {
                parameters.BindToGlobal<bool>(parent, bindings, id);
                return;
            }

            if (parameter.DataType == typeof(string))
            {
                parameters.BindToGlobal<string>(parent, bindings, id);
                return;
            }

            throw new InvalidOperationException("Parameter id={0} is not supported use BindToGlobal<T>(...) instead.".FormatCurrent(id));
        }

        public static void SetDefaultValue<T>(this StandardCaptureParameters parameters, string uniqueId, T data)
        {
            SetDefaultValue<T>((IDeviceParameterCollection)parameters, uniqueId, data);
        }

        /// <summary>
        /// Writes the value to the default level and makes it the parameter's value, as a parameter
        /// created with that default has it. The parameter must be an IVirtualParameter of T after
        /// the enum and samplecount conversions below.
        /// </summary>
        public static void SetDefaultValue<T>(this IDeviceParameterCollection parameters, string uniqueId, T data)
        {
            // Both checks run before any conversion, so a null collection or an empty id fails
            // here even for enum or samplecount values.
            ExceptionHelpers.AssertParameterNotNull(parameters, nameof(parameters));
            ExceptionHelpers.AssertStringNotNullOrEmpty(uniqueId, nameof(uniqueId));

            var type = typeof(T);

            // Unboxing to int works only for enums whose underlying type is int; any other
            // underlying type throws InvalidCastException. The recursive call then runs with T =
            // int, so an enum given for samplecount is converted again below.
            if (type.IsEnum)
            {
                // Bugfix: Since enums use int's underlying type, silently convert to int and hope for the best.
                SetDefaultValue(parameters, uniqueId, (int)(object)data);
                return;
            }
            

            // The id is matched exactly and case-sensitively. For example,
            // SetDefaultValue("samplecount", 1024) recurses as SetDefaultValue<BigInteger> with
            // 1024, so the type check below sees BigInteger.
            if (uniqueId == "samplecount" && type == typeof(int))
            {
                // Bugfix, BigInteger is really the type not int, convert to priviledge cast bug.
                SetDefaultValue(parameters, uniqueId,new BigInteger((int)(object)data));
                return;
            }

            var currentParameter = parameters[uniqueId];

            // If the cast fails, the stored parameter is not typed as T, and nothing is written;
            // the error reports both the given type and the parameter's type.
            var current = currentParameter as IVirtualParameter<T>;// make sure the type is right.

            if (current == null)
            {
                throw new ArgumentException("Invalid Data Type {0}.\nThe parameter {1} is of type {2}.".FormatCurrent(type.ToString(), uniqueId, currentParameter.DataType.ToString()), nameof(data));
            }

            // The value is written to FactoryDefault first and then to Software, so the parameter
            // both reports it as its default and holds it as its software level value.
            current.SetData(DeviceDataLevel.FactoryDefault, data);
            current.SetData(DeviceDataLevel.Software, data);
        }
    }
}
