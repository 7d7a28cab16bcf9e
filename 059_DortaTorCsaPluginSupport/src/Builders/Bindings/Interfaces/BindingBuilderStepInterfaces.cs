using System;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.PluginSupport.Builders.Bindings.Interfaces
{
    /// <summary>
    /// First step of a binding across devices: the device that owns the sources.
    /// </summary>
    public interface ISetSourceDeviceStep
    {
        ISetSourceParameterStep SetSourceDevice(IDevice sourceDevice);
    }

    /// <summary>
    /// The parameters whose data the binding converts.
    /// </summary>
    public interface ISetSourceParameterStep
    {
        ISetTargetParameterStep SetSourceParameter(params IDeviceParameter[] sources);
    }

    /// <summary>
    /// The parameters of the building device that follow the sources.
    /// </summary>
    public interface ISetTargetParameterStep
    {
        ISetConverterStep SetTargetParameter(params IDeviceParameter[] targets);
    }

    /// <summary>
    /// Last step: the conversion, which creates the binding in the device's binding collection.
    /// </summary>
    public interface ISetConverterStep
    {
        DeviceParameterBinding SetConverter(DeviceParameterConverter converter);

        DeviceParameterBinding SetConverter(
            Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> convertTo,
            Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> convertFrom);
    }
}
