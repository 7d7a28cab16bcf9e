/*
 * Narrows a ulong parameter value to byte for the target, and widens the byte back to ulong for
 * the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class ULongToByteConverter : DeviceParameterConverter
    {
        #region Protected Methods

        /// <summary>
        /// In an unchecked context only the low 8 bits are kept, so 300 becomes 44.
        /// </summary>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((byte)sourceProvider.GetFirst<ulong>());

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst((ulong)targetProvider.GetFirst<byte>());

        #endregion Protected Methods
    }
}
