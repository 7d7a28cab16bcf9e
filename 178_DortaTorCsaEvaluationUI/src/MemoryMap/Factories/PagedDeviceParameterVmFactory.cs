/*
 * Builds the paged view model for a device parameter by picking a closed
 * PagedDeviceParameterViewModel<T> that matches the parameter's runtime DataType. The create
 * method checks its arguments, then tests DataType against fourteen known types in order and
 * constructs the matching closed type directly. Any other DataType is handed to the
 * reflection-based method, which closes the open generic type over that DataType at run time.
 * Every result gets the parent device, the parameter, the memory map view model and that view
 * model's Mediator.
 */
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Objects;
using System;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.Factories
{
    public static class PagedDeviceParameterVmFactory
    {
          /// <summary>
          /// Returns the view model typed to parameter.DataType; for example, a parameter whose
          /// DataType is typeof(int) matches the int case and yields
          /// PagedDeviceParameterViewModel&lt;int&gt;.
          /// </summary>
          public static DeviceParameterViewModel CreatePagedDeviceParameterViewModel(IDevice parentDevice, IDeviceParameter parameter, MemoryMapViewModel memoryMapViewModel)
        {
            parentDevice.AssertNotNull(nameof(parentDevice));
            parameter.AssertNotNull(nameof(parameter));

            // Checked here because every branch below, the reflection fallback included, reads
            // memoryMapViewModel.Mediator.
            memoryMapViewModel.AssertNotNull(nameof(memoryMapViewModel));

            // Each case uses a type pattern with a when guard, so the first guard whose type
            // equals DataType wins. Each cast to IDeviceParameter<T> throws InvalidCastException
            // if the parameter does not implement the interface for its own DataType.
            switch (parameter.DataType)
            {
                case Type _ when parameter.DataType == typeof(string):
                    return new PagedDeviceParameterViewModel<string>(parentDevice, (IDeviceParameter<string>)parameter, memoryMapViewModel, memoryMapViewModel.Mediator);
                case Type _ when parameter.DataType == typeof(bool):
                    return new PagedDeviceParameterViewModel<bool>(parentDevice, (IDeviceParameter<bool>)parameter, memoryMapViewModel, memoryMapViewModel.Mediator);
                case Type _ when parameter.DataType == typeof(byte):
                    return new PagedDeviceParameterViewModel<byte>(parentDevice, (IDeviceParameter<byte>)parameter, memoryMapViewModel, memoryMapViewModel.Mediator);
                case Type _ when parameter.DataType == typeof(int):
                    return new PagedDeviceParameterViewModel<int>(parentDevice, (IDeviceParameter<int>)parameter, memoryMapViewModel, memoryMapViewModel.Mediator);
                case Type _ when parameter.DataType == typeof(short):
                    return new PagedDeviceParameterViewModel<short>(parentDevice, (IDeviceParameter<short>)parameter, memoryMapViewModel, memoryMapViewModel.Mediator);
                case Type _ when parameter.DataType == typeof(long):
                    return new PagedDeviceParameterViewModel<long>(parentDevice, (IDeviceParameter<long>)parameter, memoryMapViewModel, memoryMapViewModel.Mediator);
                case Type _ when parameter.DataType == typeof(double):
                    return new PagedDeviceParameterViewModel<double>(parentDevice, (IDeviceParameter<double>)parameter, memoryMapViewModel, memoryMapViewModel.Mediator);
                case Type _ when parameter.DataType == typeof(decimal):
                    return new PagedDeviceParameterViewModel<decimal>(parentDevice, (IDeviceParameter<decimal>)parameter, memoryMapViewModel, memoryMapViewModel.Mediator);
                case Type _ when parameter.DataType == typeof(float):
                    return new PagedDeviceParameterViewModel<float>(parentDevice, (IDeviceParameter<float>)parameter, memoryMapViewModel, memoryMapViewModel.Mediator);
                case Type _ when parameter.DataType == typeof(sbyte):
                    return new PagedDeviceParameterViewModel<sbyte>(parentDevice, (IDeviceParameter<sbyte>)parameter, memoryMapViewModel, memoryMapViewModel.Mediator);
                case Type _ when parameter.DataType == typeof(ushort):
                    return new PagedDeviceParameterViewModel<ushort>(parentDevice, (IDeviceParameter<ushort>)parameter, memoryMapViewModel, memoryMapViewModel.Mediator);
                case Type _ when parameter.DataType == typeof(uint):
                    return new PagedDeviceParameterViewModel<uint>(parentDevice, (IDeviceParameter<uint>)parameter, memoryMapViewModel, memoryMapViewModel.Mediator);
                case Type _ when parameter.DataType == typeof(ulong):
                    return new PagedDeviceParameterViewModel<ulong>(parentDevice, (IDeviceParameter<ulong>)parameter, memoryMapViewModel, memoryMapViewModel.Mediator);
                // BigInteger is listed explicitly alongside the built-in numeric types, so it
                // takes the direct path rather than the reflection path.
                case Type _ when parameter.DataType == typeof(BigInteger):
                    return new PagedDeviceParameterViewModel<BigInteger>(parentDevice, (IDeviceParameter<BigInteger>)parameter, memoryMapViewModel, memoryMapViewModel.Mediator);
                // Any type not listed above, such as an enum, is built through reflection rather
                // than a direct constructor call.
                default:
                    return MakeGenericPagedDeviceParameterViewModel(parentDevice, parameter, memoryMapViewModel);
            }
        }
/// <summary>
/// Makes the generic parameter view model.
/// </summary>
/// <param name="parentNode">The parent node.</param>
/// <param name="parameter">The parameter.</param>
/// <param name="memoryMapViewModel">The memory map view model.</param>
/// <returns>DeviceParameterViewModel.</returns>
/// <exception cref="Csa.Exceptions.ArgumentNullException">Thrown when one or more required arguments or their members are null.</exception>
public static DeviceParameterViewModel MakeGenericPagedDeviceParameterViewModel(IObjectNode parentNode, IDeviceParameter parameter, MemoryMapViewModel memoryMapViewModel)
{
    // Unlike the create method, this method does not check memoryMapViewModel, so direct callers
    // must pass a non-null one because its Mediator is read below.
    ExceptionHelpers.AssertParameterNotNull(parentNode, nameof(parentNode));
    ExceptionHelpers.AssertParameterNotNull(parameter, nameof(parameter));

    // The open generic type is closed over parameter.DataType at run time. The cast requires the
    // constructed type to derive from DeviceParameterViewModel, and it throws if it does not.
    return (DeviceParameterViewModel)typeof(PagedDeviceParameterViewModel<>).CreateGenericInstance(parameter.DataType, parentNode, parameter, memoryMapViewModel, memoryMapViewModel.Mediator);
}
    }
}
