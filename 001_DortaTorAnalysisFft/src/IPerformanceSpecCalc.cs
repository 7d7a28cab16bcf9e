/*
 * One labelled figure computed from an analysis; NToneFFTAnalysis uses these for carrier
 * amplitude, THD and inconstant error.
 */
using System;

namespace DortaTor.Analysis.Fft
{
    public interface IPerformanceSpecCalc<T> where T : IFFTAnalysisWrapper
    {
        double Calculate(T fftAnalysis);

        String Label { get; }
    }
}
