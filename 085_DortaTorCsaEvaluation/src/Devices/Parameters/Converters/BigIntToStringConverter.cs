/*
 * Converts between a BigInteger and its decimal text. ConvertFrom parses text and ConvertTo
 * formats the number.
 */
using BigInteger = System.Numerics.BigInteger;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public class BigIntToStringConverter : DeviceParameterConverter
    {
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // If the text does not parse, for example null, empty or "12a", SetFirst is not called
            // at all.
            if (BigInteger.TryParse(targetProvider.GetFirst<string>(), out BigInteger result))
            {
                sourceConsumer.SetFirst(result);
            }
        }

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var data = sourceProvider.GetFirst<BigInteger>();
            // For example, 12345 is written as "12345", which ConvertFrom parses back to 12345.
            targetConsumer.SetFirst(data.ToString());
        }
    }
}
