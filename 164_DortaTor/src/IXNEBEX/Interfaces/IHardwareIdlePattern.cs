namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// This interface allows for control over a IXNEBEX hardware device's idle pattern.
    /// </summary>
    public interface IHardwareIdlePattern
    {
        /// <summary>
        /// Whether or not the IdlePattern generator on the IXNEBEX Device is enabled (i.e. used) or not.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// The IdlePattern to use.  A 2D array is done (with the first dimension being channel and the second being sample) even if the DAC
        /// knows about interleaving.  This allows the implementation to choose the best way to use the IdlePattern.  If this must be used
        /// as an interleaved signal, the implementation will take channelA and B and interleave (basically copying each value twice).  Likewise,
        /// if the DAC interleaves, then the pattern can be assigned on each channel.  In this manner, equivalent patterns can be constructed
        /// either way (interleaved, or non-interleaved) and will apply to the most appropriate version.
        /// </summary>
        uint[] Pattern { get; set; }

        /// <summary>
        /// Creates an int 2D array from a 1D array by using the first n values for A (0, m-1 where m is the length of the 1D array),
        /// then using the next n values for B (n, 2m-1).  If the pattern requested is len(1D) pts           A does [0, n)             and         B does [n, 2n)         
        /// where n = desired pattern length / len(1D) (so it will allow for oscillations if these need repeating or changed).  In this way,
        /// a 1D array of length 26250 could have values 0, 26249 used for A and 26250, 52499 used for B for two pulses that are repeated
        /// to be 128K long (each).
        /// </summary>
        /// <param name="pattern">The 1D int pattern to use for A (0, len-1) and B (len, 2*len-1) where len is the number of values</param>
        void SetPatternInt1D(int[] pattern);

        /// <summary>
        /// Creates an int 2D array from a 2D array by using the first n values for A (0, X-1 where X is the value of element 0,0 channel I)
        /// then using the next n values from channel Q (X, 2X-1).  If the pattern requested is len(1D) pts           A does [0, n)             and         B does [n, 2n)         
        /// where n = desired pattern length / len(1D) (so it will allow for oscillations if these need repeating or changed).  In this way,
        /// a 1D array of length 26250 could have values 0, 26249 used for A and 26250, 52499 used for B for two pulses that are repeated
        /// to be 128K long (each).  (Not sure why someone would allow this in a 2D array, but it is permissable).
        /// </summary>
        /// <param name="pattern"></param>
        void SetPatternInt2D(int[,] pattern);
    }
}
