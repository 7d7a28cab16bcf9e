/*
 * Converts a float parameter value to ulong for the target, and converts the ulong back to float
 * for the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class FloatToULongConverter : DeviceParameterConverter
    {
        #region Protected Methods

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // The cast truncates toward zero, so 2.7f becomes 2. In an unchecked context the
            // result is unspecified for NaN and for values that fall outside the ulong range.
            var value = (ulong)sourceProvider.GetFirst<float>();
            targetConsumer.SetFirst(value);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // A float keeps 24 significant bits, so large values round: 16777217 becomes 16777216.
            var value = (float)targetProvider.GetFirst<ulong>();
            sourceConsumer.SetFirst(value);
        }

        #endregion Protected Methods
    }
}
