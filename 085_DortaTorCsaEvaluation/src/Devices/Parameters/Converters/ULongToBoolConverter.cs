/*
 * Maps a ulong parameter value to a bool for the target, and maps the bool back to 1 or 0 for the
 * source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class ULongToBoolConverter : DeviceParameterConverter
    {
        #region Protected Methods

        /// <summary>
        /// Any nonzero value counts as true, so 5 becomes true. On the way back it returns as 1,
        /// not 5.
        /// </summary>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
       => targetConsumer.SetFirst(sourceProvider.GetFirst<ulong>() != 0);

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst(targetProvider.GetFirst<bool>() ? 1ul : 0ul);

        #endregion Protected Methods
    }
}
