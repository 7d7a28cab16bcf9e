/*
 * Narrows a ulong parameter value to ushort for the target, and widens the ushort back to ulong
 * for the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class ULongToUShortConverter : DeviceParameterConverter
    {
        #region Protected Methods

        /// <summary>
        /// In an unchecked context only the low 16 bits are kept, so 70000 becomes 4464.
        /// </summary>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((ushort)sourceProvider.GetFirst<ulong>());

        /// <summary>
        /// Every ushort fits in a ulong, so this direction is exact.
        /// </summary>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst((ulong)targetProvider.GetFirst<ushort>());

        #endregion Protected Methods
    }
}
