using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters.Converters
{
    /// <summary>
    /// A file that provides converter for converting number data types from .. to ..
    /// </summary>
    public sealed class BigIntToBoolConverter : DeviceParameterConverter
    {
        /// <summary>
        /// Cast BigInteger to bool
        /// </summary>
        /// <param name="sourceProvider"></param>
        /// <param name="targetConsumer"></param>
        protected override void ConvertTo(IDeviceParameterDataProvider sourceProvider, IDeviceParameterDataConsumer targetConsumer)
        {
            // Compares against zero through the implicit long-to-BigInteger conversion. Any
            // nonzero value, however large or negative, gives true.
            var target = sourceProvider.GetFirst<System.Numerics.BigInteger>() != 0L;
            targetConsumer.SetFirst(target);
        }


        /// <summary>
        /// Cast bool to BigInteger
        /// </summary>
        /// <param name="targetProvider"></param>
        /// <param name="sourceConsumer"></param>
        protected override void ConvertFrom(IDeviceParameterDataProvider targetProvider, IDeviceParameterDataConsumer sourceConsumer)
        {
            var target = targetProvider.GetFirst<bool>();
            // Writes exactly One or Zero, so a round trip maps 1000 to 1.
            var source = target ? System.Numerics.BigInteger.One : System.Numerics.BigInteger.Zero;
            sourceConsumer.SetFirst(source);
        }
    }
}
