/*
 * Converts a decimal parameter value to ushort for the target, and converts the ushort back to
 * decimal for the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class DecimalToUShortConverter : DeviceParameterConverter
    {
        #region Protected Methods

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // The cast drops the fraction toward zero, so 12.9m becomes 12, and throws
            // OverflowException when the truncated value is outside 0..65535, such as 65536m or
            // -1m.
            var value = (ushort)sourceProvider.GetFirst<decimal>();
            targetConsumer.SetFirst(value);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Every ushort fits in a decimal exactly, so this direction is lossless.
            var value = (decimal)targetProvider.GetFirst<ushort>();
            sourceConsumer.SetFirst(value);
        }

        #endregion Protected Methods
    }
}
