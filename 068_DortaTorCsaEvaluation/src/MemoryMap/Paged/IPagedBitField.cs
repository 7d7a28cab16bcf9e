using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    /// <summary>
    /// Defines a bit field that supports the paged memorymap.
    /// </summary>
    public interface IPagedBitField : IBitField, IPagedBitElement
    {
        /// <summary>
        /// Gets the collection of slices
        /// </summary>
        new IEnumerable<IPagedBitSlice> Slices { get; }

        /// <summary>
        /// Adds a paged slice to the field. Only IPagedBitSlice instances are accepted, which keeps
        /// the paged Slices collection consistent.
        /// </summary>
        void AddSlice(IPagedBitSlice slice);
    }
}
