namespace DortaTor.Csa.Analysis.Enumerations
{
    /// <summary>
    /// Specifies the number format of the binary fractional representation
    /// </summary>
    public enum NumberFormat
    {
        /// <summary>
        /// Signed decimal (peak to peak value is exactly two)
        /// </summary>
        Signed,
        /// <summary>
        /// Offset Binary. Binary fraction starts at zero (all zeros) and peak to peak value is
        /// slightly less than one. Offset binary is often used for D/A converters.
        /// </summary>
        OffsetBinary,
        /// <summary>
        /// Two's complement. Binary fraction starts at -0.5 (MSB = 1, all other bits zero) and MSB is sign
        /// bit. Peak to peak value is exactly one. Two's complement is often used for A/D converters.
        /// </summary>
        TwosComplement,
        /// <summary>
        /// Gray Code only the positive numbers as a Gray Code. Both Unipolar number system.
        /// </summary>
        GrayCode
    }
}
