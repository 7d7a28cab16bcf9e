/*
 * Converts a parameter value between BigInteger and sbyte. ConvertTo narrows to sbyte and
 * ConvertFrom widens back to BigInteger.
 */
using System;
using BigInteger = System.Numerics.BigInteger;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    public sealed class BigIntToSByteConverter : DeviceParameterConverter
    {
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // The BigInteger cast throws OverflowException unless the value lies in -128..127; 200
            // throws, while -5 passes unchanged.
            SByte data = (SByte)sourceProvider.GetFirst<BigInteger>();
            targetConsumer.SetFirst(data);
        }

        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            // Every sbyte fits in a BigInteger, so this cannot overflow.
            BigInteger data = (BigInteger)targetProvider.GetFirst<SByte>();
            sourceConsumer.SetFirst(data);
        }
    }
}
