/*
 * Maps a BinaryNumberFormat onto the matching RangeDataFormatType: signed becomes a 32-bit signed
 * integer type and unsigned a 32-bit unsigned one.
 */
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.MemoryMap;

namespace DortaTor.Csa.Evaluation.Data
{
    public static class DataFormatExtensions
    {
        public static RangeDataFormatType ToYodaDataFormat(this BinaryNumberFormat format)
        {
            switch (format)
            {
                case BinaryNumberFormat.Signed:
                    return RangeDataFormatType.Int32;

                case BinaryNumberFormat.Unsigned:
                    return RangeDataFormatType.Uint32;

                // Any other format falls through to the enum's default, which is its member with
                // numeric value zero.
                default:
                    return default(RangeDataFormatType);
            }
        }
    }
}
