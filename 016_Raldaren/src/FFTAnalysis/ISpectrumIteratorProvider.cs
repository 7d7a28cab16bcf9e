/*
 * Strategy that supplies the bin indices to iterate for an analysis, along with its spectral
 * length in hertz.
 */
using System;
using System.Collections.Generic;

namespace FFTAnalysis
{
    public interface ISpectrumIteratorProvider<T>
        where T : IFFTAnalysisWrapper
    {
        IEnumerable<Int32> GetSpectrumIterator(T fftAnalysis);
        double GetSpectralLengthInHertz(T fftAnalysis);
    }
}
