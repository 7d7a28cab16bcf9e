using DortaTor.Csa.ThreadSafe;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Defines a peculiar interface for a device parameter used to support <see cref="IPagedDeviceParameter"/>.
    /// </summary>
    public interface IIndexedDeviceParameterCollection
    {
        /// <summary>
        /// Gets the device parameter for the specified page index
        /// </summary>
        IDeviceParameter this[int pageIndex] { get; }
    }

    /// <summary>
    /// Definesa a version of <see cref="IIndexedDeviceParameterCollection"/> that is
    /// typed versus loosely typed
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    public interface IIndexedDeviceParameterCollection<TData> : IIndexedDeviceParameterCollection
    {
        /// <summary>
        /// Gets the property parameter for the specified page index
        /// </summary>
        new IDeviceParameter<TData> this[int pageIndex] { get; }
    }
}
