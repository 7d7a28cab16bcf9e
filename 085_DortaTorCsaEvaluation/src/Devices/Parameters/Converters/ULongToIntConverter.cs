/*
 * Narrows a ulong parameter value to int for the target, and converts the int back to ulong for
 * the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class ULongToIntConverter : DeviceParameterConverter
    {
        #region Protected Methods

        /// <summary>
        /// In an unchecked context only the low 32 bits are kept, so 4294967295 becomes -1.
        /// </summary>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((int)sourceProvider.GetFirst<ulong>());

        /// <summary>
        /// A negative int is sign-extended, so -1 returns as ulong.MaxValue.
        /// </summary>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst((ulong)targetProvider.GetFirst<int>());

        #endregion Protected Methods
    }
}
