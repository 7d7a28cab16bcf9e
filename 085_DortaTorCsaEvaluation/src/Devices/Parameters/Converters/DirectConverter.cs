using System;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// Direct conversion that assumes that both parties are the same type
    /// </summary>
    /// <typeparam name="TData">the universal type that will be converted</typeparam>
    public class DirectConverter<TData> : DeviceParameterConverter where TData : IEquatable<TData>
    {
        /// <summary>
        /// Converts data from the provider type to the consumer type
        /// </summary>
        /// <param name="sourceProvider">the source provider we'll be converting from</param>
        /// <param name="targetConsumer">the target consumer we'll be converting to</param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Passes the value through without any cast, so provider and consumer must both work
            // with TData. No rounding, range or culture rule applies.
            targetConsumer.SetFirst(sourceProvider.GetFirst<TData>());
        }

        /// <summary>
        /// Converts data from the consumer type to the provider type
        /// </summary>
        /// <param name="targetProvider">the target provider we'll be converting to</param>
        /// <param name="sourceConsumer">the source consumer we'll be converting from</param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Same pass-through in the reverse direction, so a round trip returns an equal value.
            sourceConsumer.SetFirst(targetProvider.GetFirst<TData>());
        }
    }
}
