namespace DortaTor.Csa.Analysis
{
    /// <summary>
    /// The object represents a single FFT point which may be comprised of multiple bins
    /// due to coherence and window induced spectral leakage. The bin location should
    /// be at the spectral peak.
    /// </summary>
    public struct BinGroup
    {
       /// <summary>
       /// This represents the bin location of the spectral leakage peak 
       /// </summary>
        public int BinLoc;
        /// <summary>
        /// This is the lower bound of the bins associated with the peak spectral leakage bin.</summary>
        public int LowBin;
        /// <summary>
        /// This is the upper bound of the bins associated with the peak spectral leakage bin.
        /// </summary>
        public int HighBin;
        /// <summary>
        /// This is the frequency of the associated spectral leakage bin.
        /// </summary>
        public double Frequency;
        /// <summary>
        /// This is the power of the associated spectral leakage bin.
        /// </summary>
        public double Power;
    }
}
