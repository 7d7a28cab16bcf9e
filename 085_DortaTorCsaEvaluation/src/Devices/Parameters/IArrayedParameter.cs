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
        Device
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
