/*
 * Lets a parameter's data be set at a chosen data level, with an AutoSync switch.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    public interface IVirtualParameter<TData> : IDeviceParameter<TData>
    {
        bool AutoSync { get; set; }
        void SetData(DeviceDataLevel level, TData data);
    }
}
