/*
 * Converts a decimal parameter value to ulong for the target, and converts the ulong back to
 * decimal for the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class DecimalToULongConverter : DeviceParameterConverter
    {
        #region Protected Methods

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // The cast drops the fraction toward zero, so 12.9m becomes 12, and throws
            // OverflowException when the truncated value is outside the ulong range, such as -1m.
            var value = (ulong)sourceProvider.GetFirst<decimal>();
            targetConsumer.SetFirst(value);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Every ulong fits in a decimal exactly, so this direction loses no digits.
            var value = (decimal)targetProvider.GetFirst<ulong>();
            sourceConsumer.SetFirst(value);
        }

        #endregion Protected Methods
    }
}
