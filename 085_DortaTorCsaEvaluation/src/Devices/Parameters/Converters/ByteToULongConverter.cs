/*
 * Carries a byte device parameter into ulong or ushort for the target and narrows it back.
 * ConvertTo relies on implicit widening, so every byte value survives. ConvertFrom casts down, so
 * only target values from 0 to 255 come back unchanged.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class ByteToULongConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            ulong first = sourceProvider.GetFirst<byte>();
            targetConsumer.SetFirst(first);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // In an unchecked context, the cast keeps the low 8 bits, so a stored 300 comes back
            // as 44 without any error.
            byte first = (byte)targetProvider.GetFirst<ulong>();
            sourceConsumer.SetFirst(first);
        }
    }

    public sealed class ByteToUShortConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            ushort first = sourceProvider.GetFirst<byte>();
            targetConsumer.SetFirst(first);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            byte first = (byte)targetProvider.GetFirst<ushort>();
            // The ushort cast truncates the same way: 256 becomes 0, and 511 becomes 255.
            sourceConsumer.SetFirst(first);
        }
    }
}
