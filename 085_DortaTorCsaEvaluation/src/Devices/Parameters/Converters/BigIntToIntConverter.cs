/*
 * Converts a device parameter's first value between BigInteger and int. ConvertTo narrows the
 * source BigInteger for the target consumer, and ConvertFrom widens the target's int back.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class BigIntToIntConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            // The explicit BigInteger-to-int cast throws OverflowException for values outside
            // int's range, such as 3000000000.
            targetConsumer.SetFirst((int)(sourceProvider.GetFirst<System.Numerics.BigInteger>()));
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            sourceConsumer.SetFirst((System.Numerics.BigInteger)(targetProvider.GetFirst<int>()));
        }
    }
}
