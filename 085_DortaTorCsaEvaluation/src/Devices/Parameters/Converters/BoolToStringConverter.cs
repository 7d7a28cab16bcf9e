/*
 * Converts between bool and its text form. ConvertFrom parses text into a bool and ConvertTo
 * formats a bool as text.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public class BoolToStringConverter : DeviceParameterConverter
    {
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            // Boolean.TryParse accepts "true" or "false" in any letter case, with surrounding
            // whitespace allowed. Other text, such as "1" or "yes", leaves SetFirst uncalled.
            if (Boolean.TryParse(targetProvider.GetFirst<string>(), out Boolean result))
            {
                sourceConsumer.SetFirst(result);
            }
        }

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            Boolean data = sourceProvider.GetFirst<Boolean>();

            // Boolean.ToString yields "True" or "False", which the parse in ConvertFrom accepts.
            targetConsumer.SetFirst(data.ToString());
        }
    }
}
