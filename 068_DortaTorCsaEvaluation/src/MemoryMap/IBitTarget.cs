using System.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Defines behaviour of an aggregate able to be modified by bit (slice), therefore
    /// has notion of dependency with regards to its slices to fully form its data representation.
    /// </summary>
    /// <example>
    /// Register implements IBitTarget, BitField implements IBitSource,
    /// both are IBitAggregate, but only correlation is an SIBitSliceBinding between a Source and Target
    /// for a given slice.
    /// </example>
    public interface IBitTarget : IBitAggregate
    {
        /// <summary>
        /// Set bit slice data within a associated full register...and notify associated slices
        /// for which data has changed.
        /// </summary>
        /// <param name="highPosition">High bit position within the target.</param>
        /// <param name="lowPosition">Low bit position within the target.</param>
        /// <param name="sliceData">The actual bit slice value..."shifted" to occupy its location.</param>
        bool SetSliceDataBits(int highPosition, int lowPosition, BigInteger sliceData);
    }
}
