using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.MemoryMap.Paged
{
    /// <summary>
    /// Defines the general behaviour for a bit-slice, the atomic level of memory mapping.
    /// </summary>
    public interface IPagedBitSlice : IBitSlice, IPagedBitElement
    {
        /// <summary>
        /// Applies new source data to one page only. The result reports whether the data was
        /// applied, which mirrors the page-less overload.
        /// </summary>
        bool ApplyNewSourceData(int pageIndex, BigInteger sourceData);

        /// <summary>
        /// Inserts data into existing target bits for a specified page index.  The resulting full bits data is cached.
        /// </summary>
        /// <param name="pageIndex">The page index.</param>
        /// <param name="level">The level to operate at.</param>
        /// <param name="sourceData">The data to insert at the appropriate location.</param>
        BigInteger InsertSliceData(int pageIndex, DeviceDataLevel level, BigInteger sourceData);
    }
}
