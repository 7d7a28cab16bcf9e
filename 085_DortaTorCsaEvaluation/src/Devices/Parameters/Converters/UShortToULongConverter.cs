/*
 * Widens a ushort parameter value to ulong for the target, and narrows the ulong back to ushort
 * for the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class UShortToULongConverter : DeviceParameterConverter
    {
        #region Protected Methods

        /// <summary>
        /// Every ushort fits in a ulong, so this conversion is exact.
        /// </summary>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((ulong)sourceProvider.GetFirst<ushort>());

        /// <summary>
        /// In an unchecked context only the low 16 bits are kept, so 70000 returns as 4464.
        /// </summary>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst((ushort)targetProvider.GetFirst<ulong>());

        #endregion Protected Methods
    }
}
