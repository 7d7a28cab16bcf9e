/*
 * Widens a byte to an int in ConvertTo and casts an int back to a byte in ConvertFrom. Both calls
 * pass their type arguments explicitly.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class ByteToIntConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            targetConsumer.SetFirst<int>(sourceProvider.GetFirst<byte>());
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            // In an unchecked context the cast keeps the low 8 bits, so 300 becomes 44 and -1
            // becomes 255.
            sourceConsumer.SetFirst<byte>((byte)(targetProvider.GetFirst<int>()));
        }
    }
}
