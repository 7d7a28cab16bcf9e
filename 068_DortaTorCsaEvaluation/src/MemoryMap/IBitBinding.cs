namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Defines binding between a bitboard slice and a full bit element.
    /// </summary>
    public interface IBitBinding<out TElement> where TElement : IBitElement
    {
        /// <summary>
        /// Gets associated <see cref="IBitElement"/> binding.
        /// </summary>
        TElement Element { get; }
        
        /// <summary>
        /// Gets the low bit position within associated element.
        /// </summary>
        int LowBitPosition { get; }
    }
}
