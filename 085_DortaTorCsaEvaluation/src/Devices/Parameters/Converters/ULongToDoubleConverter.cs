/*
 * Converts a ulong parameter value to double for the target, and converts the double back to ulong
 * for the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class ULongToDoubleConverter : DeviceParameterConverter
    {
        #region Protected Methods

        /// <summary>
        /// Values above 2^53 can round, so 9007199254740993 becomes 9007199254740992.
        /// </summary>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((double)sourceProvider.GetFirst<ulong>());

        /// <summary>
        /// The cast truncates toward zero. In an unchecked context the result is unspecified for
        /// NaN and for out-of-range values.
        /// </summary>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst((ulong)targetProvider.GetFirst<double>());

        #endregion Protected Methods
    }
}
