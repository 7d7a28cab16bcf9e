/*
 * Supplies the bin order and the spectral span; NToneFFTAnalysis forwards both of its overrides
 * here, passing itself.
 */
using System;
using System.Collections.Generic;

namespace DortaTor.Analysis.Fft
{
    public interface ISpectrumIteratorProvider<T> where T : IFFTAnalysisWrapper
    {
        IEnumerable<Int32> GetSpectrumIterator(T fftAnalysis);
        double GetSpectralLengthInHertz(T fftAnalysis);
    }
}
