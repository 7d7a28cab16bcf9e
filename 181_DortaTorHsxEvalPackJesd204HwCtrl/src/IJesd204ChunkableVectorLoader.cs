using DortaTor.HsxEvalPack.Jesd204Lib;
using System;
using System.Collections.Generic;

namespace DortaTor.HsxEvalPack.Jesd204HwCtrl
{
    /// <summary>
    /// Jesd204 supporting vector downloading on a chunk by chunk basis.  This allow the HSX-CU to download a vector by
    /// allocating a start and ending address, then stream the vector in chucks so not to explode the HSX-CU memory especially
    /// for large vector transfers.
    /// </summary>
    public interface IJesd204ChunkableVectorLoader
    {
        /// <summary>
        /// The pattern length in bits must be a multiple of this value, and it sets the required
        /// sample-length granularity.
        /// </summary>
        uint PatternBitLenMultiple { set; get; }

        uint NumLinks { set; get; }
        IJesd204LinkParams LinkParams0 { get; set; }
        IJesd204LinkParams LinkParams1 { get; set; }

        /// <summary>
        /// Must be called before the DownloadVector calls, and patternByteLen is the total byte
        /// length of all the chunks that follow.
        /// </summary>
        void DownloadVectorInit(uint startByteAddress, uint patternByteLen);
        /// <summary>
        /// Each array holds one channel's samples for the current chunk, converted to 16-bit values
        /// by sampleConvert.
        /// </summary>
        void DownloadVector<T>(IEnumerable<T[]> link0, Func<T, UInt16> sampleConvert);
        void DownloadVector<T>(IEnumerable<T[]> link0, IEnumerable<T[]> link1, Func<T, UInt16> sampleConvert);
    }
}
