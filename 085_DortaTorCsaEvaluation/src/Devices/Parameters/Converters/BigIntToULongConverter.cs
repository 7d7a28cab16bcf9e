/*
 * Three converters move a device parameter's first value between BigInteger and an unsigned
 * integer type: ulong, ushort or uint. Each ConvertTo reads a BigInteger from the source provider
 * and narrows it for the target consumer. Each ConvertFrom reads the unsigned value from the
 * target provider and widens it back to BigInteger, which never loses data. Only the narrowing
 * direction can fail, and it fails by throwing rather than by wrapping.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class BigIntToULongConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // A negative value or one above ulong.MaxValue makes this explicit BigInteger cast
            // throw OverflowException instead of wrapping.
            targetConsumer.SetFirst((ulong)sourceProvider.GetFirst<BigInteger>());
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            sourceConsumer.SetFirst((BigInteger)targetProvider.GetFirst<ulong>());
        }
    }

    public sealed class BigIntToUShortConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Only 0 to 65535 fit; 65536 or -1 throws OverflowException here.
            targetConsumer.SetFirst((ushort)sourceProvider.GetFirst<BigInteger>());
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            sourceConsumer.SetFirst((BigInteger)targetProvider.GetFirst<ushort>());
        }
    }

    public sealed class BigIntToUIntConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Accepts 0 to 4294967295; anything outside that range throws OverflowException.
            targetConsumer.SetFirst((uint)sourceProvider.GetFirst<BigInteger>());
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            sourceConsumer.SetFirst((BigInteger)targetProvider.GetFirst<uint>());
        }
    }
}
