/*
 * Narrows a decimal to an int for the target side and widens an int back to a decimal, exactly,
 * for the source side.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class DecimalToIntConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            // Truncates toward zero, so -3.9M gives -3. It throws OverflowException for values
            // beyond the int range.
            int tempResult = (int)(sourceProvider.GetFirst<decimal>());
            targetConsumer.SetFirst(tempResult);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            decimal tempResult = targetProvider.GetFirst<int>();
            sourceConsumer.SetFirst(tempResult);
        }
    }
}
