/*
 * Widens a uint parameter value to ulong for the target, and narrows the ulong back to uint for
 * the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class UIntToULongConverter : DeviceParameterConverter
    {
        #region Protected Methods

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((ulong)sourceProvider.GetFirst<uint>());

        /// <summary>
        /// In an unchecked context only the low 32 bits are kept, so 4294967301 returns as 5.
        /// </summary>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst((uint)targetProvider.GetFirst<ulong>());

        #endregion Protected Methods
    }
}
