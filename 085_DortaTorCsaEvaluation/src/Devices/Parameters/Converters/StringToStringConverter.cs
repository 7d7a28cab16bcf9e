/*
 * Passes a string parameter value through unchanged in both directions. Unlike the parsing string
 * converters, it keeps no suffix or parse state, so ConvertFrom does not depend on an earlier
 * ConvertTo.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public sealed class StringToStringConverter : DeviceParameterConverter
    {
        #region Protected Methods

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
            => targetConsumer.SetFirst(sourceProvider.GetFirst<string>());

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
            => sourceConsumer.SetFirst(targetProvider.GetFirst<string>());

        #endregion Protected Methods
    }
}
