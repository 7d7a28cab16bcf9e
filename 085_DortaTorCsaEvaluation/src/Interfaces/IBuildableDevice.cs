using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.Interfaces
{
    /// <summary>
    /// Provides the ability for an <see cref="IDevice"/> object to expose internal parameter configuration functionality.
    /// </summary>
    internal interface IBuildableDevice : IBuildableObject
    {
        /// <summary>
        /// Adds an <see cref="IDeviceParameter"/> to a devices internal list of parameter references.
        /// </summary>
        /// <param name="parameter">The target <see cref="IDeviceParameter"/> to be added.</param>
        void AddToInternalParameters(IDeviceParameter parameter);

        /// <summary>
        /// Gets the current internal list of <see cref="DeviceParameterBinding" /> objects as a <see cref="DeviceParameterBindingCollection"/>.
        /// </summary>
        /// <returns>The current internal list of <see cref="DeviceParameterBinding" /> objects as a <see cref="DeviceParameterBindingCollection"/>.</returns>
        DeviceParameterBindingCollection GetInternalParameterBindingsCollection();
    }
}
