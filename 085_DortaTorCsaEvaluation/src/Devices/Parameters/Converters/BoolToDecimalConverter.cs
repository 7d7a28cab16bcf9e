/*
 * Maps a bool to a decimal, writing 1.0M for true and 0.0M for false, and maps a decimal back to a
 * bool.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class BoolToDecimalConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            bool sourceValue = sourceProvider.GetFirst<bool>();
            targetConsumer.SetFirst(sourceValue ? 1.0M : 0.0M);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            decimal sourceValue = targetProvider.GetFirst<decimal>();
            // Every nonzero decimal, including fractions such as 0.5M, gives true. Decimal
            // equality ignores scale, so 0.00M gives false.
            sourceConsumer.SetFirst(sourceValue != 0M);
        }
    }
}
