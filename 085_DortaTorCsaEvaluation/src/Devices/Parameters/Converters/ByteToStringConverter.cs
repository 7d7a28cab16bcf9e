/*
 * Converts between a byte and its decimal text, parsing in ConvertFrom and formatting in
 * ConvertTo.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public class ByteToStringConverter : DeviceParameterConverter
    {
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Byte.TryParse rejects text outside 0..255, such as "256" or "-1", as well as
            // non-numeric text; in those cases SetFirst is not called.
            if (Byte.TryParse(targetProvider.GetFirst<string>(), out Byte result))
            {
                sourceConsumer.SetFirst(result);
            }
        }

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var data = sourceProvider.GetFirst<Byte>();
            // For example, 200 is written as "200".
            targetConsumer.SetFirst(data.ToString());
        }
    }
}
