/*
 * Converts a parameter value between BigInteger and float. ConvertTo reads a BigInteger and writes
 * a float, and ConvertFrom reads a float and writes a BigInteger.
 */
using BigInteger = System.Numerics.BigInteger;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class BigIntToFloatConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Float keeps a 24-bit significand, so large integers round; 16777217 becomes
            // 16777216.
            var data = (float)sourceProvider.GetFirst<BigInteger>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // The fraction is truncated toward zero, so 2.7f becomes 2. NaN or infinity throws
            // OverflowException.
            BigInteger data = (BigInteger)targetProvider.GetFirst<float>();
            sourceConsumer.SetFirst(data);
        }
    }
}
