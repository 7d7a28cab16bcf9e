/*
 * Narrows a double to an int for the target side and widens an int back to a double, exactly, for
 * the source side.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class DoubleToIntConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            // Truncates toward zero, so -2.7 gives -2. No range check precedes the cast, so NaN or
            // values beyond the int range follow the runtime's conversion rules.
            int tempResult = (int)sourceProvider.GetFirst<double>();
            targetConsumer.SetFirst(tempResult);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            double tempResult = targetProvider.GetFirst<int>();
            sourceConsumer.SetFirst(tempResult);
        }
    }
}
