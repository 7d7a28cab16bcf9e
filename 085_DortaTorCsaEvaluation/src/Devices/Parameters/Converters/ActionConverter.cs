/*
 * Turns a pair of delegates into a device parameter converter, where each direction runs its
 * delegate with the provider and consumer it is given.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class ActionConverter : DeviceParameterConverter
    {
        private readonly Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> convertTo;
        private readonly Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> convertFrom;

        /// <summary>
        /// A one-way converter: the target follows the sources, nothing goes back.
        /// </summary>
        public ActionConverter(Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> convertTo)
            : this(convertTo, null)
        {
        }

        /// <summary>
        /// Either delegate may be null; neither is checked here.
        /// </summary>
        public ActionConverter(
            Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> convertTo,
            Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> convertFrom)
        {
            this.convertTo = convertTo;
            this.convertFrom = convertFrom;
        }

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // A null delegate makes this direction do nothing instead of throwing.
            convertTo?.Invoke(sourceProvider, targetConsumer);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // This is null when the one-argument constructor was used, so nothing is written back
            // to the sources.
            convertFrom?.Invoke(targetProvider, sourceConsumer);
        }
    }
}
