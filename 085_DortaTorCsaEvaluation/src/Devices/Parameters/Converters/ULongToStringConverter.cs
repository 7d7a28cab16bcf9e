/*
 * Formats a ulong as decimal text for the target, and parses that text back into a ulong for the
 * source.
 */
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
	public class ULongToStringConverter : DeviceParameterConverter
    {
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // ulong.TryParse accepts surrounding whitespace, so " 42 " gives 42. Text such as
            // "-1", "1e3" or a number above ulong.MaxValue fails, and then the source is left
            // unwritten.
            if (ulong.TryParse(targetProvider.GetFirst<string>(), out var value))
            {
                sourceConsumer.SetFirst(value);
            }
        }

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var value = sourceProvider.GetFirst<ulong>();
            targetConsumer.SetFirst(value.ToString());
        }
    }
}
