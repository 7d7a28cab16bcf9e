/*
 * Converts between a long value and its text, parsing the text back in ConvertFrom and formatting
 * the long in ConvertTo.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public class LongToStringConverter : DeviceParameterConverter
    {
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Text that is not a whole number in range, such as "1e3" or "12.5", fails to parse
            // and sets nothing, so the consumer keeps its earlier value.
            if (long.TryParse(targetProvider.GetFirst<string>(), out long source))
            {
                sourceConsumer.SetFirst(source);
            }
        }

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<long>();
            targetConsumer.SetFirst(source.ToString());
        }
    }
}
