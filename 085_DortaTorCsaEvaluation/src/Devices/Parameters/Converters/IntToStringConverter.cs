/*
 * Converts between an int value and its text, parsing the text back in ConvertFrom and formatting
 * the int in ConvertTo.
 */
namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public class IntToStringConverter : DeviceParameterConverter
    {
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Text such as "12.5" or "3000000000" (beyond the int range) fails to parse and sets
            // nothing, so the consumer keeps its earlier value.
            if (int.TryParse(targetProvider.GetFirst<string>(), out int source))
            {
                sourceConsumer.SetFirst(source);
            }
        }

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var source = sourceProvider.GetFirst<int>();
            targetConsumer.SetFirst(source.ToString());
        }
    }
}
