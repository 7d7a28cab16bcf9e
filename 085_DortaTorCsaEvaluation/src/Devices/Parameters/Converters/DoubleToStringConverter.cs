/*
 * Converts between a double value and its text, parsing the text back in ConvertFrom and
 * formatting the double in ConvertTo.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public class DoubleToStringConverter : DeviceParameterConverter
    {
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Text that does not parse, such as "abc", sets nothing, so the consumer keeps its
            // earlier value; parsing and ToString both follow the current culture.
            if (double.TryParse(targetProvider.GetFirst<string>(), out double source))
            {
                sourceConsumer.SetFirst(source);
            }
        }

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<double>();
            targetConsumer.SetFirst(source.ToString());
        }
    }
}
