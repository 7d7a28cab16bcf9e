/*
 * Converts between a decimal value and its text, parsing the text back in ConvertFrom and
 * formatting the decimal in ConvertTo.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public class DecimalToStringConverter : DeviceParameterConverter
    {
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Text that does not parse, such as "abc", sets nothing, so the consumer keeps its
            // earlier value; parsing and ToString both follow the current culture.
            if (decimal.TryParse(targetProvider.GetFirst<string>(), out decimal source))
            {
                sourceConsumer.SetFirst(source);
            }
        }

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<decimal>();
            targetConsumer.SetFirst(source.ToString());
        }
    }
}
