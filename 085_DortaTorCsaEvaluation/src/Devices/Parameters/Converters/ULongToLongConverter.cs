/*
 * Reinterprets a ulong parameter value as long for the target, and reinterprets the long back as
 * ulong for the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class ULongToLongConverter : DeviceParameterConverter
    {
        #region Protected Methods

        /// <summary>
        /// In an unchecked context the 64 bits are kept, so ulong.MaxValue becomes -1 and the
        /// reverse cast restores it.
        /// </summary>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((long)sourceProvider.GetFirst<ulong>());

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst((ulong)targetProvider.GetFirst<long>());

        #endregion Protected Methods
    }
}
