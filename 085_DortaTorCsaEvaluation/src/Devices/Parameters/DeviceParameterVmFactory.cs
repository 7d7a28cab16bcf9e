/*
 * Builds the view model for a device parameter by choosing a closed generic view-model type from
 * the parameter's runtime data type. CreateDeviceParameterViewModel sends InputRange<T> parameters
 * to CreateInputRangeDeviceParameterViewModel, which chooses by the range's element type. Other
 * parameters are compared against a fixed set of built-in types, and a match constructs
 * DeviceParameterViewModel<T> directly. Any type missing from either set falls through to
 * MakeGenericDeviceParameterViewModel, which closes the open view-model type over the needed type
 * argument through CommonExtensions.CreateGenericInstance. The class keeps no state, so its
 * methods can be called in any order.
 */
using System;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    using Events;

    /// <summary>
    /// Creates DeviceParameterViewModel from general and specified parameters.
    /// </summary>
    public static class DeviceParameterVmFactory
    {
        /// <summary>
        /// Create a new DeviceParameterViewModel by detecting the type of parameter.
        /// 
        /// If the parameter is a known type the the right implementation will be returned.
        /// Otherwise a generic view model will be constructed for the parameter's data type.
        /// </summary>
        /// <param name="parentDevice">the parent device</param>
        /// <param name="parameter">the parameter the view model will represent</param>
        /// <param name="mediator">the event mediator</param>
        /// <returns>a DeviceParameterViewModel instance</returns>
        public static DeviceParameterViewModel CreateDeviceParameterViewModel(IObjectNode parentDevice, IDeviceParameter parameter, EventMediator mediator)
        {
            // All three arguments are checked first, so a null argument fails here, before any
            // type test reads parameter.DataType.
            parentDevice.AssertNotNull("parentDevice");
            parameter.AssertNotNull("parameter");
            mediator.AssertNotNull("mediator");
            
            // DataType is the declared data type of the parameter, and it drives every branch
            // below.
            var type = parameter.DataType;
            // Comparing the generic type definition matches any closed InputRange<T>, such as
            // InputRange<int> or InputRange<string>; a non-generic type skips this block.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(InputRange<>))
            {
                // The range path reads its element type from the current Data value as IRange. A
                // parameter declared as InputRange<T> whose Data is null or not an IRange is
                // therefore rejected here.
                if (!(parameter.Data is IRange))
                {
                    throw new NotSupportedException("Could not resolve parameter data as IRange object!");
                }

                return CreateInputRangeDeviceParameterViewModel(parentDevice, parameter, mediator);
            }

            // Matching uses exact type equality. A type such as int? or an enum hits none of these
            // branches and reaches the generic fallback at the end. Each cast assumes the
            // parameter implements IDeviceParameter<T> for the same T as its DataType; if it does
            // not, the cast throws InvalidCastException.
            if (type == typeof(string))
            {
                return new DeviceParameterViewModel<string>(parentDevice, (IDeviceParameter<string>)parameter, mediator);
            }

            if (type == typeof(bool))
            {
                return new DeviceParameterViewModel<bool>(parentDevice, (IDeviceParameter<bool>)parameter, mediator);
            }

            if (type == typeof(byte))
            {
                return new DeviceParameterViewModel<byte>(parentDevice, (IDeviceParameter<byte>)parameter, mediator);
            }
            
            if (type == typeof(int))
            {
                return new DeviceParameterViewModel<int>(parentDevice, (IDeviceParameter<int>)parameter, mediator);
            }

            if (type == typeof(short))
            {
                return new DeviceParameterViewModel<short>(parentDevice, (IDeviceParameter<short>)parameter, mediator);
            }

            if (type == typeof(long))
            {
                return new DeviceParameterViewModel<long>(parentDevice, (IDeviceParameter<long>)parameter, mediator);
            }

            if (type == typeof(double))
            {
                // Example: a parameter whose DataType is double reaches this branch and gets a
                // DeviceParameterViewModel<double> wrapping that same parameter instance.
                return new DeviceParameterViewModel<double>(parentDevice, (IDeviceParameter<double>)parameter, mediator);
            }

            if (type == typeof(decimal))
            {
                return new DeviceParameterViewModel<decimal>(parentDevice, (IDeviceParameter<decimal>)parameter, mediator);
            }

            if (type == typeof(float))
            {
                return new DeviceParameterViewModel<float>(parentDevice, (IDeviceParameter<float>)parameter, mediator);
            }

            if (type == typeof(sbyte))
            {
                return new DeviceParameterViewModel<sbyte>(parentDevice, (IDeviceParameter<sbyte>)parameter, mediator);
            }

            if (type == typeof(ushort))
            {
                return new DeviceParameterViewModel<ushort>(parentDevice, (IDeviceParameter<ushort>)parameter, mediator);
            }

            if (type == typeof(uint))
            {
                return new DeviceParameterViewModel<uint>(parentDevice, (IDeviceParameter<uint>)parameter, mediator);
            }

            if (type == typeof(ulong))
            {
                return new DeviceParameterViewModel<ulong>(parentDevice, (IDeviceParameter<ulong>)parameter, mediator);
            }

            if (type == typeof(BigInteger))
            {
                return new DeviceParameterViewModel<BigInteger>(parentDevice, (IDeviceParameter<BigInteger>)parameter, mediator);
            }

            // Every data type not listed above ends here and is built by reflection instead of by
            // a direct constructor call.
            return MakeGenericDeviceParameterViewModel(parentDevice, parameter, mediator);
        }

        /// <summary>
        /// Create a new DeviceParameterViewModel specialized for its parameter.
        /// 
        /// This will dynamically construct a new type from the type given in the device parameter.
        /// </summary>
        /// <param name="parentNode">the device the parameter belongs to</param>
        /// <param name="parameter">the parameter to make a viewmodel for</param>
        /// <param name="mediator">the event mediator</param>
        /// <returns>a viewmodel specialized for the parameter</returns>
        public static DeviceParameterViewModel MakeGenericDeviceParameterViewModel(IObjectNode parentNode, IDeviceParameter parameter, EventMediator mediator)
        {
            // Only the node and the parameter are checked; the mediator is passed as given to the
            // constructed view model.
            ExceptionHelpers.AssertParameterNotNull(parentNode, "parentNode");
            ExceptionHelpers.AssertParameterNotNull(parameter, "parameter");

            var dataType = parameter.DataType;
            // This is the same InputRange<> test as in CreateDeviceParameterViewModel, so a range
            // parameter passed straight to this public method still gets the range view model.
            if (dataType.IsGenericType && dataType.GetGenericTypeDefinition() == typeof(InputRange<>))
            {
                // The as cast yields null when Data is not an IRange.
                // CreateDeviceParameterViewModel rejects that case before its call chain reaches
                // this line.
                var range = parameter.Data as IRange;
                // The view model is closed over the range's element type, not over InputRange<T>.
                // For an InputRange<float> parameter the range reports float, and the created type
                // is InputRangeDeviceParameterViewModel<float>.
                return (DeviceParameterViewModel)CommonExtensions.CreateGenericInstance(typeof(InputRangeDeviceParameterViewModel<>), range.DataType, parentNode, parameter, mediator);
            }

            // Other parameters get DeviceParameterViewModel<> closed over DataType itself, with
            // the node, parameter and mediator as constructor arguments. The result is returned as
            // the non-generic base type.
            return (DeviceParameterViewModel)CommonExtensions.CreateGenericInstance(typeof(DeviceParameterViewModel<>), parameter.DataType, parentNode, parameter, mediator);
        }

        /// <summary>
        /// Create a new DeviceParameterViewModel by detecting the type of parameter.
        /// This method is used when the CreateDeviceParameterViewModel method has detected that
        /// is handling an InputRange.
        /// </summary>
        /// <param name="parentDevice">the parent device</param>
        /// <param name="parameter">the parameter the view model will represent</param>
        /// <param name="mediator">the event mediator</param>
        /// <returns>a DeviceParameterViewModel instance</returns>
        private static DeviceParameterViewModel CreateInputRangeDeviceParameterViewModel(IObjectNode parentDevice, IDeviceParameter parameter, EventMediator mediator)
        {
            parentDevice.AssertNotNull("parentDevice");
            parameter.AssertNotNull("parameter");
            mediator.AssertNotNull("mediator");
            
            // The null-conditional operator sets type to null when Data is not an IRange. Null
            // matches none of the branches below, so such a parameter goes to the generic
            // fallback.
            var type = (parameter.Data as IRange)?.DataType;

            // Each cast assumes the parameter implements IDeviceParameter<InputRange<T>> for the
            // range's element type T. DataType and the element type reported by Data must
            // therefore agree, or the cast throws InvalidCastException.
            if (type == typeof(string))
            {
                return new InputRangeDeviceParameterViewModel<string>(parentDevice, (IDeviceParameter<InputRange<string>>)parameter, mediator);
            }

            if (type == typeof(bool))
            {
                return new InputRangeDeviceParameterViewModel<bool>(parentDevice, (IDeviceParameter<InputRange<bool>>)parameter, mediator);
            }

            if (type == typeof(byte))
            {
                return new InputRangeDeviceParameterViewModel<byte>(parentDevice, (IDeviceParameter<InputRange<byte>>)parameter, mediator);
            }

            if (type == typeof(int))
            {
                return new InputRangeDeviceParameterViewModel<int>(parentDevice, (IDeviceParameter<InputRange<int>>)parameter, mediator);
            }

            if (type == typeof(short))
            {
                return new InputRangeDeviceParameterViewModel<short>(parentDevice, (IDeviceParameter<InputRange<short>>)parameter, mediator);
            }

            if (type == typeof(long))
            {
                return new InputRangeDeviceParameterViewModel<long>(parentDevice, (IDeviceParameter<InputRange<long>>)parameter, mediator);
            }

            if (type == typeof(double))
            {
                // Example: a parameter declared as InputRange<double> whose Data reports double
                // gets an InputRangeDeviceParameterViewModel<double>.
                return new InputRangeDeviceParameterViewModel<double>(parentDevice, (IDeviceParameter<InputRange<double>>)parameter, mediator);
            }

            if (type == typeof(decimal))
            {
                return new InputRangeDeviceParameterViewModel<decimal>(parentDevice, (IDeviceParameter<InputRange<decimal>>)parameter, mediator);
            }

            if (type == typeof(float))
            {
                return new InputRangeDeviceParameterViewModel<float>(parentDevice, (IDeviceParameter<InputRange<float>>)parameter, mediator);
            }

            if (type == typeof(sbyte))
            {
                return new InputRangeDeviceParameterViewModel<sbyte>(parentDevice, (IDeviceParameter<InputRange<sbyte>>)parameter, mediator);
            }

            if (type == typeof(ushort))
            {
                return new InputRangeDeviceParameterViewModel<ushort>(parentDevice, (IDeviceParameter<InputRange<ushort>>)parameter, mediator);
            }

            if (type == typeof(uint))
            {
                return new InputRangeDeviceParameterViewModel<uint>(parentDevice, (IDeviceParameter<InputRange<uint>>)parameter, mediator);
            }

            if (type == typeof(ulong))
            {
                return new InputRangeDeviceParameterViewModel<ulong>(parentDevice, (IDeviceParameter<InputRange<ulong>>)parameter, mediator);
            }

            if (type == typeof(BigInteger))
            {
                return new InputRangeDeviceParameterViewModel<BigInteger>(parentDevice, (IDeviceParameter<InputRange<BigInteger>>)parameter, mediator);
            }           

            // Element types outside this list, such as char, go to the reflective path. There the
            // InputRange<> test matches again, and the view model is closed over range.DataType.
            return MakeGenericDeviceParameterViewModel(parentDevice, parameter, mediator);
        }
    }
}
