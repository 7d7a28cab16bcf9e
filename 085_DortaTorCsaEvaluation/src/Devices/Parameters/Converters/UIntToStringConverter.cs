/*
 * Converts between a uint and its decimal text, parsing in ConvertFrom and formatting in
 * ConvertTo.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public class UIntToStringConverter : DeviceParameterConverter
    {
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // UInt32.TryParse rejects negative text such as "-5", values above 4294967295 such as
            // "4294967296", and non-numeric text; in those cases SetFirst is not called.
            if (UInt32.TryParse(targetProvider.GetFirst<string>(), out UInt32 result))
            {
                sourceConsumer.SetFirst(result);
            }
        }

        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            var data = sourceProvider.GetFirst<UInt32>();
            // For example, 4294967295 is written as "4294967295".
            targetConsumer.SetFirst(data.ToString());
        }
    }
}
