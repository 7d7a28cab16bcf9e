/*
 * Converts a long parameter value to ulong for the target, and converts the ulong back to long for
 * the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class LongToULongConverter : DeviceParameterConverter
    {
        #region Protected Methods

        /// <summary>
        /// In an unchecked context the cast keeps the same 64 bits, so -1 becomes
        /// 18446744073709551615 and the reverse cast below restores -1.
        /// </summary>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((ulong)sourceProvider.GetFirst<long>());

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst((long)targetProvider.GetFirst<ulong>());

        #endregion Protected Methods
    }
}
