/*
 * Converts between a float value and its text, parsing the text back in ConvertFrom and formatting
 * the float in ConvertTo.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public class FloatToStringConverter : DeviceParameterConverter
    {
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Text that does not parse, such as "abc", sets nothing, so the consumer keeps its
            // earlier value; parsing and ToString both follow the current culture.
            if (float.TryParse(targetProvider.GetFirst<string>(), out float source))
            {
                sourceConsumer.SetFirst(source);
            }
        }

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<float>();
            targetConsumer.SetFirst(source.ToString());
        }
    }
}
