namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Defines the format types for range registers.
    /// </summary>
    public enum RangeDataFormatType
    {
        /// <summary>
        /// Represents data in the RangeConverter as straight binary with no sign bit.
        /// </summary>
        StraightBinary = 0,

        /// <summary>
        /// Represents data in the RangeConverter using a sign magnitude representation, where the sign is stored in the MSB.
        /// </summary>
        SignMagnitude = 1,

        /// <summary>
        /// Represents data in the RangeConverter using a twos complement representation.
        /// </summary>
        TwosComplement = 2,
    }
}
