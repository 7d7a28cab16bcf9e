/*
 * Widens an int to a double for the target side, exactly for every int, and narrows a double back
 * to an int for the source side.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
   public sealed class IntToDoubleConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            double tempResult = sourceProvider.GetFirst<int>();
            targetConsumer.SetFirst(tempResult);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            // Truncates toward zero, so 3.99 gives 3. NaN and doubles beyond the int range follow
            // the runtime's cast rules.
            int tempResult = (int)targetProvider.GetFirst<double>();
            sourceConsumer.SetFirst(tempResult);
        }
    }
}
