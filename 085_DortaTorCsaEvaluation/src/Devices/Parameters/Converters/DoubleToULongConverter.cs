/*
 * Converts a double parameter value to ulong for the target, and converts the ulong back to double
 * for the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class DoubleToULongConverter : DeviceParameterConverter
    {
        #region Protected Methods

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // The cast truncates toward zero, so 3.9 becomes 3. In an unchecked context the
            // language leaves the result unspecified for NaN and for values that fall outside the
            // ulong range.
            var value = (ulong)sourceProvider.GetFirst<double>();
            targetConsumer.SetFirst(value);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // A double keeps 53 significant bits, so large values round: 9007199254740993 becomes
            // 9007199254740992.
            var value = (double)targetProvider.GetFirst<ulong>();
            sourceConsumer.SetFirst(value);
        }

        #endregion Protected Methods
    }
}
