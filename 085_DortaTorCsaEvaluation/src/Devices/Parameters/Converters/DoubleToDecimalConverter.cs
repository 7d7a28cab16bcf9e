/*
 * Converts a double on the source side to a decimal on the target side, and a decimal back to a
 * double, which can lose digits.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class DoubleToDecimalConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            // The cast throws OverflowException for NaN, infinities and magnitudes above decimal's
            // range. It yields 0 for magnitudes too small for decimal to hold.
            decimal tempResult = (decimal)sourceProvider.GetFirst<double>();
            targetConsumer.SetFirst(tempResult);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            double tempResult = (double)(targetProvider.GetFirst<decimal>());
            sourceConsumer.SetFirst(tempResult);
        }
    }
}
