/*
 * Converts a ulong parameter value to decimal for the target, and converts the decimal back to
 * ulong for the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class ULongToDecimalConverter : DeviceParameterConverter
    {
        #region Protected Methods

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((decimal)sourceProvider.GetFirst<ulong>());

        /// <summary>
        /// The cast drops the fraction, so 7.9m becomes 7, and throws OverflowException when the
        /// truncated value is outside the ulong range, such as -1m.
        /// </summary>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst((ulong)targetProvider.GetFirst<decimal>());

        #endregion Protected Methods
    }
}
