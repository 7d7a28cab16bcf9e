/*
 * Converts a decimal on the source side to a double on the target side, and a double back to a
 * decimal.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class DecimalToDoubleConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider,
            IDeviceParameterDataConsumer targetConsumer)
        {
            // Precision can drop, because double keeps about 15 to 17 significant digits against
            // decimal's 28 or 29.
            double tempResult = (double)(sourceProvider.GetFirst<Decimal>());
            targetConsumer.SetFirst(tempResult);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider,
            IDeviceParameterDataConsumer sourceConsumer)
        {
            // The cast throws OverflowException for NaN, infinities and magnitudes beyond
            // decimal's range.
            Decimal tempResult = (Decimal)(targetProvider.GetFirst<double>());
            sourceConsumer.SetFirst(tempResult);
        }
    }
}
