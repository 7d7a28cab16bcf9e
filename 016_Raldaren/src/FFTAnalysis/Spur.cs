/*
 * A located spur with its raw amplitude, taken from the analysis's spur amplitude calculation, and
 * that amplitude in dBFS. Build returns the dBc-capable subclass when the analysis implements
 * IHasKnownCarrierWave.
 */
using FFTAnalysis.Singletons;

namespace FFTAnalysis
{
    public class Spur : AmplitudelessSpur
    {
        public double AmplitudeRaw { get; } 
        public double AmplitudeDBFS { get; }

        public Spur(ISpur previous, IFFTAnalysisWrapper fftAnalysis)
            : base(previous)
        {
            this.AmplitudeRaw
                = fftAnalysis.CalculateSpurAmplitude(previous);
            this.AmplitudeDBFS
                = fftAnalysis.ConvertRawAmplitudeToDBFS(this.AmplitudeRaw);
        }

        public Spur(IFFTAnalysisWrapper fftAnalysis, double frequency, string label, SpurTypes type)
            : base (fftAnalysis, frequency, label, type)
        {
            // Passes the spur itself, after the base constructor has set its center bin and cone,
            // so the amplitude calculation can read them.
            this.AmplitudeRaw
                = fftAnalysis.CalculateSpurAmplitude(this);
            this.AmplitudeDBFS
                = fftAnalysis.ConvertRawAmplitudeToDBFS(this.AmplitudeRaw);
        }

        public static Spur Build(ISpur previous, IFFTAnalysisWrapper fftAnalysis)
        {
            if (fftAnalysis is IHasKnownCarrierWave)
                return new SpurWithDBc(previous, fftAnalysis as IHasKnownCarrierWave);
            return new Spur(previous, fftAnalysis);
        }
    }
}
