/*
 * Converts between a ushort and its decimal text, parsing in ConvertFrom and formatting in
 * ConvertTo.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public class UShortToStringConverter : DeviceParameterConverter
    {
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // UInt16.TryParse rejects "-1", values above 65535 such as "65536", and non-numeric
            // text; in those cases SetFirst is not called.
            if (UInt16.TryParse(targetProvider.GetFirst<string>(), out UInt16 result))
            {
                sourceConsumer.SetFirst(result);
            }
        }

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var data = sourceProvider.GetFirst<UInt16>();
            // For example, 65535 is written as "65535".
            targetConsumer.SetFirst(data.ToString());
        }
    }
}
