/*
 * Maps a decimal on the source side to a bool on the target side, false only for zero, and maps a
 * bool back to 1.0M or 0.0M.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class DecimalToBoolConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            // Decimal equality ignores scale, so 0.00M also gives false, while a value as small as
            // 0.0001M gives true.
            bool tempResult = (sourceProvider.GetFirst<decimal>() != 0M);
            targetConsumer.SetFirst(tempResult);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            bool tempResult = targetProvider.GetFirst<bool>();
            sourceConsumer.SetFirst(tempResult ? 1.0M : 0.0M);
        }
    }
}
