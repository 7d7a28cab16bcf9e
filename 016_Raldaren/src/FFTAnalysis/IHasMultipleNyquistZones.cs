/*
 * Adds a count of Nyquist zones to an analysis.
 */
using System;

namespace FFTAnalysis
{
    public interface IHasMultipleNyquistZones : IFFTAnalysisWrapper
    {
        Int32 NyquistZones { get; }
    }
}
