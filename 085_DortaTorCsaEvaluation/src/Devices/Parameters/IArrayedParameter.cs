using DortaTor.Csa.ThreadSafe;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Where a value is read or written: default, software copy or device.
    /// </summary>
    public enum DeviceDataLevel
    {
        Default,
        Software,
        Device,

        // Other names the memory map and the plug-ins use for the same three levels.
        Map = Default,
        FactoryDefault = Default,
        UserDefault = Default,
        SoftwareData = Software,
        User = Software,
        Pending = Software,
        Any = Software,
        Current = Software,
        Active = Software,
        Standard = Software,
        Value = Software,
        Gui = Software,
        Output = Software,
        BitElement = Software,
        Cache = Device,
        Cached = Device,
        Actual = Device,
        Hardware = Device,
        HardwareData = Device,
        HardwareCache = Device,
        FromDevice = Device,
        ReadCache = Device,
        Raw = Device,
        Shadow = Device,
        ACE_Device = Device
    }

    /// <summary>
    /// Defines a parameter for which multiple "arrayed values" may be obtained/set
    /// </summary>
    public interface IArrayedParameter : IDeviceParameter, IEnumerable<IDeviceParameter>
    {
        /// <summary>
        /// Number of sub-parameters this parameter holds.
        /// </summary>
        int ParameterCount { get; }
    }

    /// <summary>
    /// Describes the requirements of a device parameter that is comprised of an
    /// array of individual parameters that will be used to populate a data element at the
    /// communication level.
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    public interface IArrayedParameter<TData> : IArrayedParameter
    {
        /// <summary>
        /// Returns all elements at the given level; the SetData overloads write the whole value or
        /// one element at an index.
        /// </summary>
        TData[] GetArrayedData(DeviceDataLevel level);
        void SetData(DeviceDataLevel level, TData data);
        void SetData(DeviceDataLevel level, int index, TData data);
    }
}
