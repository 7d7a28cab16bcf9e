using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.Interfaces
{
    /// <summary>
    /// Provides the ability for an <see cref="Device"/> object to expose internal parameter configuration functionality.
    /// </summary>
    internal interface IBuildableDeviceV2 : IBuildableDevice
    {
        /// <summary>
        /// Removes an <see cref="IDeviceParameter"/> from a devices internal list of parameter references.
        /// </summary>
        /// <param name="parameter">The target <see cref="IDeviceParameter"/> to be removed.</param>
        void RemoveFromInternalParameters(IDeviceParameter parameter);
    }
}
