/*
 * Converts a float parameter value to ushort for the target, and converts the ushort back to float
 * for the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class FloatToUShortConverter : DeviceParameterConverter
    {
        #region Protected Methods

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // The cast truncates toward zero, so 2.7f becomes 2. In an unchecked context the
            // result is unspecified for NaN and for values that fall outside 0..65535.
            var value = (ushort)sourceProvider.GetFirst<float>();
            targetConsumer.SetFirst(value);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Every ushort fits within the 24-bit significand of a float, so the conversion below
            // is exact.
            var value = targetProvider.GetFirst<ushort>();
            sourceConsumer.SetFirst((float)value);
        }

        #endregion Protected Methods
    }
}
