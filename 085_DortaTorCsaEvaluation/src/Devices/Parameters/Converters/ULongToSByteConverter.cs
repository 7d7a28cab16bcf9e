/*
 * Narrows a ulong parameter value to sbyte for the target, and converts the sbyte back to ulong
 * for the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class ULongToSByteConverter : DeviceParameterConverter
    {
        #region Protected Methods

        /// <summary>
        /// In an unchecked context only the low 8 bits are kept, so 200 becomes -56.
        /// </summary>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((sbyte)sourceProvider.GetFirst<ulong>());

        /// <summary>
        /// A negative sbyte is sign-extended, so -1 returns as ulong.MaxValue.
        /// </summary>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst((ulong)targetProvider.GetFirst<sbyte>());

        #endregion Protected Methods
    }
}
