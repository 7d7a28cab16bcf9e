/*
 * Converts a ulong parameter value to float for the target, and converts the float back to ulong
 * for the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class ULongToFloatConverter : DeviceParameterConverter
    {
        #region Protected Methods

        /// <summary>
        /// A float keeps 24 significant bits, so 16777217 becomes 16777216.
        /// </summary>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((float)sourceProvider.GetFirst<ulong>());

        /// <summary>
        /// The cast truncates toward zero, so 2.7f becomes 2.
        /// </summary>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst((ulong)targetProvider.GetFirst<float>());

        #endregion Protected Methods
    }
}
