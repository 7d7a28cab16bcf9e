/*
 * Converts a parameter value between BigInteger and short. ConvertTo narrows and ConvertFrom
 * widens.
 */
using System;
using BigInteger = System.Numerics.BigInteger;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class BigIntToShortConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // The BigInteger cast throws OverflowException outside -32768..32767; 40000 throws,
            // while -300 passes unchanged.
            targetConsumer.SetFirst((Int16)sourceProvider.GetFirst<BigInteger>());
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Every short fits in a BigInteger.
            sourceConsumer.SetFirst((BigInteger)targetProvider.GetFirst<Int16>());
        }
    }
}
