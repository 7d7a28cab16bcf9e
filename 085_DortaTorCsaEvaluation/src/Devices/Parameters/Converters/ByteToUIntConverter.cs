/*
 * Widens a byte parameter value to uint for the target, and narrows it back to byte for the
 * source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class ByteToUIntConverter : DeviceParameterConverter
    {
        #region Protected Methods

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((uint)sourceProvider.GetFirst<byte>());

        /// <summary>
        /// In an unchecked context the narrowing cast keeps only the low 8 bits, so a target value
        /// of 300 comes back as 44.
        /// </summary>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst((byte)targetProvider.GetFirst<uint>());

        #endregion Protected Methods
    }
}
