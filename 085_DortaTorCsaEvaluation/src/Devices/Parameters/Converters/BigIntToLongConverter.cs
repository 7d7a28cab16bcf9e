/*
 * Converts a parameter value between BigInteger and long. ConvertTo narrows and ConvertFrom
 * widens.
 */
using System;
using BigInteger = System.Numerics.BigInteger;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class BigIntToLongConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // BigInteger's explicit conversion to long throws OverflowException for values outside
            // the long range, whatever the checked setting is.
            targetConsumer.SetFirst((long)sourceProvider.GetFirst<BigInteger>());
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Every long fits in a BigInteger, so this direction cannot overflow.
            sourceConsumer.SetFirst<BigInteger>((BigInteger)targetProvider.GetFirst<Int64>());
        }
    }
}
