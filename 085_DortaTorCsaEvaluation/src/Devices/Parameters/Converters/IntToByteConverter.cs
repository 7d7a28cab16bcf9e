/*
 * Narrows an int to a byte for the target side and widens a byte back to an int, exactly, for the
 * source side.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class IntToByteConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            // In an unchecked context the cast keeps the low 8 bits, so 256 gives 0, 300 gives 44
            // and -1 gives 255.
            byte tempResult = (byte)sourceProvider.GetFirst<int>();
            targetConsumer.SetFirst(tempResult);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            int tempResult = targetProvider.GetFirst<byte>();
            sourceConsumer.SetFirst(tempResult);
        }
    }
}
