/*
 * Extends a device parameter to hold separate data on each page, which is read and written by page
 * index.
 */
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    public interface IPagedDeviceParameter<TData> : IPagedDeviceParameter,
        IDeviceParameter<TData>
    {
        IIndexedDeviceParameterCollection<TData> Wrappers { get; }
        TData GetData(int pageIndex, DeviceDataLevel level);
        /// <summary>
        /// Returns whether the data was set; the validation outcome comes back in result.
        /// </summary>
        bool TrySetData(int pageIndex, TData data, out ValidationResult result);
    }
}
