/*
 * Converts between a short value and its text, parsing the text back in ConvertFrom and formatting
 * the short in ConvertTo.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public class ShortToStringConverter : DeviceParameterConverter
    {
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Text such as "40000" is beyond the short range of -32768 to 32767 and fails to
            // parse, so nothing is set and the consumer keeps its earlier value.
            if (short.TryParse(targetProvider.GetFirst<string>(), out short source))
            {
                sourceConsumer.SetFirst(source);
            }
        }

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<short>();
            targetConsumer.SetFirst(source.ToString());
        }
    }
}
