/*
 * Contract for downloading DAC vectors from a start address while reporting progress from a start
 * percentage.
 */
using System.Collections.Generic;
using DortaTor.HsxEvalPack.HsxEvalPackCommon;
using DortaTor.Vector.Common;
using DortaTor.Vector.Common.VectorChunker;

namespace DortaTor.HsxEvalPack.Jesd204HwCtrl
{
    public interface IJesd204TxVectorDownloadByChunks
    {
        /// <summary>
        /// Accepts raw vectors, which are split into per-link chunkers first.
        /// </summary>
        void DownloadVector(uint startAddress, IDataVector[] vectors, bool isComplex, IProgressReporter progressReporter, int startPct, double overallProcessPct);
        /// <summary>
        /// Accepts chunkers already grouped, one array per link.
        /// </summary>
        void DownloadVector(uint startAddress, IList<IVectorChunker[]> vectorChunkers, IProgressReporter progressReporter, int startPct, double overallProcessPct);
    }
}
