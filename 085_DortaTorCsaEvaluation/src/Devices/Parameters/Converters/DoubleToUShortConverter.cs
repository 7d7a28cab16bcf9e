/*
 * Converts a double parameter value to ushort for the target, and converts the ushort back to
 * double for the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class DoubleToUShortConverter : DeviceParameterConverter
    {
        #region Protected Methods

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // The cast truncates toward zero, so 65535.9 becomes 65535. In an unchecked context
            // the result is unspecified for NaN and for values whose truncation lies outside
            // 0..65535.
            var value = (ushort)sourceProvider.GetFirst<double>();
            targetConsumer.SetFirst(value);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Every ushort is exactly representable as a double, so this direction is lossless.
            var value = (double)targetProvider.GetFirst<ushort>();
            sourceConsumer.SetFirst(value);
        }

        #endregion Protected Methods
    }
}
