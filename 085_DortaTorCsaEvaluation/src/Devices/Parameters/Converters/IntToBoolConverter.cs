/*
 * Maps an int on the source side to a bool on the target side, false only for 0, and maps a bool
 * back to 1 or 0.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class IntToBoolConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            bool tempResult = (sourceProvider.GetFirst<int>() != 0);
            targetConsumer.SetFirst(tempResult);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            bool tempResult = targetProvider.GetFirst<bool>();
            // A round trip does not keep the original int: 42 becomes true and then 1, and -3 also
            // returns as 1.
            sourceConsumer.SetFirst(tempResult ? 1 : 0);
        }
    }
}
