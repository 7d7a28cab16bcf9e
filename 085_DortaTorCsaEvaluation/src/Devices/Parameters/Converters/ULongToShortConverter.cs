/*
 * Narrows a ulong parameter value to short for the target, and converts the short back to ulong
 * for the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class ULongToShortConverter : DeviceParameterConverter
    {
        #region Protected Methods

        /// <summary>
        /// In an unchecked context only the low 16 bits are kept, so 40000 becomes -25536.
        /// </summary>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((short)sourceProvider.GetFirst<ulong>());

        /// <summary>
        /// A negative short is sign-extended, so -1 returns as ulong.MaxValue.
        /// </summary>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst((ulong)targetProvider.GetFirst<short>());

        #endregion Protected Methods
    }
}
