/*
 * Converts an int parameter value to ulong for the target, and converts the ulong back to int for
 * the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class IntToULongConverter : DeviceParameterConverter
    {
        #region Protected Methods

        /// <summary>
        /// A negative int is sign-extended in an unchecked context, so -1 becomes
        /// 18446744073709551615.
        /// </summary>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((ulong)sourceProvider.GetFirst<int>());

        /// <summary>
        /// Only the low 32 bits are kept, so 18446744073709551615 returns as -1 and 4294967296
        /// returns as 0.
        /// </summary>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)

            => sourceConsumer.SetFirst((int)targetProvider.GetFirst<ulong>());

        #endregion Protected Methods
    }
}
