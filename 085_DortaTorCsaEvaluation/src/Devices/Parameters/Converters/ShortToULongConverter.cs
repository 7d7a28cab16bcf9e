/*
 * Converts a short parameter value to ulong for the target, and converts the ulong back to short
 * for the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class ShortToULongConverter : DeviceParameterConverter
    {
        #region Protected Methods

        /// <summary>
        /// A negative short is sign-extended in an unchecked context, so -1 becomes ulong.MaxValue.
        /// </summary>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((ulong)sourceProvider.GetFirst<short>());

        /// <summary>
        /// Only the low 16 bits are kept, so 40000 returns as -25536.
        /// </summary>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst((short)targetProvider.GetFirst<ulong>());

        #endregion Protected Methods
    }
}
