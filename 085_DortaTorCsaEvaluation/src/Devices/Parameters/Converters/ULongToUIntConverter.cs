/*
 * Narrows a ulong parameter value to uint for the target, and widens the uint back to ulong for
 * the source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class ULongToUIntConverter : DeviceParameterConverter
    {
        #region Protected Methods

        /// <summary>
        /// In an unchecked context only the low 32 bits are kept, so 4294967301 becomes 5.
        /// </summary>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst((uint)sourceProvider.GetFirst<ulong>());

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
         => sourceConsumer.SetFirst((ulong)targetProvider.GetFirst<uint>());

        #endregion Protected Methods
    }
}
