/*
 * Maps a bool device parameter onto an unsigned integer of one of three widths and back. ConvertTo
 * writes 1 for true and 0 for false. ConvertFrom treats any nonzero value as true. Booleans
 * therefore round-trip exactly, but integers collapse to 0 or 1 after a round trip.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class BoolToULongConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            bool first = sourceProvider.GetFirst<bool>();
            // The cast on the 1 makes the conditional's type ulong, and the literal 0 then
            // converts implicitly.
            targetConsumer.SetFirst(first ? (ulong)1 : 0);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            ulong first = targetProvider.GetFirst<ulong>();
            // Nonzero means true, so a stored 5 reads back as true, and converting that again
            // writes 1, not 5.
            sourceConsumer.SetFirst(first != 0);
        }
    }

    public sealed class BoolToUShortConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            bool first = sourceProvider.GetFirst<bool>();
            targetConsumer.SetFirst(first ? (ushort)1 : (ushort)0);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            ushort first = targetProvider.GetFirst<ushort>();
            // The same nonzero rule applies: 0x8000 reads as true, and only 0 gives false.
            sourceConsumer.SetFirst(first != 0);
        }
    }

    public sealed class BoolToUIntConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            bool first = sourceProvider.GetFirst<bool>();
            targetConsumer.SetFirst(first ? (uint)1 : 0);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            uint first = targetProvider.GetFirst<uint>();
            // Any of the 32 bits being set gives true, so uint.MaxValue and 1 both map to true.
            sourceConsumer.SetFirst(first != 0);
        }
    }
}
