/*
 * Strategy for a spur's amplitude and the left and right bins of its cone, found either from a
 * spur or from a bare center bin.
 */
using System;

namespace FFTAnalysis
{
    public interface ISpurAmplitudeCalc<T>
        where T : IFFTAnalysisWrapper
    {
        double CalculateSpurAmplitude(T fftAnalysis, ISpur spur);
        void AmplitudeCone(T fftAnalysis, ISpur spur, out Int32 leftBin, out Int32 rightBin);
        void AmplitudeCone(T fftAnalysis, Int32 centerBin, out Int32 leftBin, out Int32 rightBin);
    }
}
