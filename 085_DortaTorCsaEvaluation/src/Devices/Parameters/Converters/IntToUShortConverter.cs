/*
 * Converts an int parameter value to ushort for the target, and converts the ushort back to int
 * for the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class IntToUShortConverter : DeviceParameterConverter
    {
        #region Protected Methods

        /// <summary>
        /// In an unchecked context only the low 16 bits are kept, so -1 becomes 65535 and 70000
        /// becomes 4464.
        /// </summary>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((ushort)sourceProvider.GetFirst<int>());

        /// <summary>
        /// Every ushort fits in an int, so this widening conversion is exact.
        /// </summary>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst((int)targetProvider.GetFirst<ushort>());

        #endregion Protected Methods
    }
}
