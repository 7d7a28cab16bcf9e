namespace DortaTor.Csa.Evaluation.Devices
{
    /// <summary>
    /// A binding to a device parameter that holds a value of its own while unbound, and shows an
    /// enumeration parameter's values through lookup values.
    /// </summary>
    public interface IDeviceParameterBinding<TData> : IDeviceParameterBinding, IExtendedDataProvider<TData>, IUnboundDataProvider<TData>
    {
    }
}
