using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// BitElement whose data is the aggregation of BitSlice
    /// bit data.
    /// </summary>
    public interface IBitAggregate : IBitElement
    {
        /// <summary>
        /// Gets the collection of bit slices associated with the aggregate...assumes
        /// slices are ordered from Msb to Lsb but does not enforce proper bit coverage
        /// per slice.
        /// </summary>
        IEnumerable<IBitSlice> Slices { get; }
    }
}
