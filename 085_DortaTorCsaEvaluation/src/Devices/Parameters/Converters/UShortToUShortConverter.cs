/*
 * Passes a ushort through unchanged in both directions. ConvertTo copies from the source provider
 * to the target consumer, and ConvertFrom copies from the target provider back to the source
 * consumer.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class UShortToUShortConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            targetConsumer.SetFirst(sourceProvider.GetFirst<UInt16>());
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            sourceConsumer.SetFirst(targetProvider.GetFirst<UInt16>());
        }
    }
}
