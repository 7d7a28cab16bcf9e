/*
 * Adds to the harmonic band list the images of each fundamental tone in the higher Nyquist zones.
 * For each zone above the first and for each fundamental, it adds one amplitudeless spur at the
 * fundamental plus the zone offset and one at its negative plus that offset. Both frequencies pass
 * through the analysis's frequency transform before they are located.
 */
using System.Collections.Generic;

namespace FFTAnalysis
{
    public class DACHarmonicBandProvider<T> : HarmonicBandProvider<T> where T : IHasMultipleNyquistZones, IHasSpurs
    {
        public DACHarmonicBandProvider(int maxSpurOrder) 
        : base(maxSpurOrder)
        {
        }

        public override ISpur[] GetBands(T fftAnalysis)
        {
            double[] fundamental = fftAnalysis.UntransformedFundamentalTones;
            int nyquistZones = fftAnalysis.NyquistZones;

            List<ISpur> temp
                = new List<ISpur>(base.GetBands(fftAnalysis));
            for(int zone = 1; zone < nyquistZones; ++zone)
            {
                for(int index = 0; index < fundamental.Length; ++index)
                {
                    // The offset is zone * SampleRate / NyquistZones: with SampleRate 100, two
                    // zones and a fundamental of 10, zone 1 gives 60 ("F1, Nyq 2") and 40 ("-F1,
                    // Nyq 2").
                    temp.Add(new AmplitudelessSpur(
                        fftAnalysis,
                        fftAnalysis.TransformFrequency(fundamental[index] 
                            + zone * fftAnalysis.SampleRate / fftAnalysis.NyquistZones),
                        "F" + (1 + index) + ", Nyq " + (1 + zone),
                        SpurTypes.None)
                        );
                    temp.Add(new AmplitudelessSpur(
                        fftAnalysis,
                        fftAnalysis.TransformFrequency(-fundamental[index] 
                            + zone * fftAnalysis.SampleRate / fftAnalysis.NyquistZones),
                        "-F" + (1 + index) + ", Nyq " + (1 + zone),
                        SpurTypes.None)
                        );
                }
            }

            return temp.ToArray();
        }
    }
}
