/*
 * Widens an int to a decimal for the target side, exactly for every int, and narrows a decimal
 * back to an int for the source side.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
   public sealed class IntToDecimalConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            decimal tempResult = sourceProvider.GetFirst<int>();
            targetConsumer.SetFirst(tempResult);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            // Truncates toward zero, so 7.9M gives 7. It throws OverflowException for decimals
            // beyond the int range.
            int tempResult = (int)targetProvider.GetFirst<Decimal>();
            sourceConsumer.SetFirst(tempResult);
        }
    }
}
