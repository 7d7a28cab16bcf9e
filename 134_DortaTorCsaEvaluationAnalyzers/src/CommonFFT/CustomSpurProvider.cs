using System.Collections.Generic;
using System.Linq;
using DortaTor.Analysis.Fft;

namespace DortaTor.Csa.Evaluation.Analyzers.CommonFFT
{
    /// <summary>
    /// This spur provider will add custom spurs to our list (that are on a frequency
    /// dependent on fundamental frequency) that will apear on every FFT for every channel and thus we can avoid calculating them.
    /// </summary>
    internal class CustomSpurProvider<T> : HarmonicSpurProvider<T> where T : IHasSpurs
    {
        #region Fields

        private readonly IEnumerable<UserDefinedSpur> spurs;

        #endregion Fields

        #region Constructors

        public CustomSpurProvider(int maxSpurOrder, IEnumerable<UserDefinedSpur> spurs)
            : base(maxSpurOrder)
        {
            this.spurs = spurs;
        }

        #endregion Constructors

        #region Methods

        public override ISpur[] GetBands(T fftAnalysis)
        {
            var spurList = new List<ISpur>();

            //We need these spur bands to calculate SNR, since SNR uses harmonics.
            spurList.AddRange(base.GetBands(fftAnalysis));

            // Only spurs that are enabled and excluded from noise are added; others are ignored
            // here.
            foreach (var spur in this.spurs.Where(s => s.IsEnabled && s.IsExcludedFromNoise))
            {
                // The frequency is evaluated against the bands collected so far, so it may depend
                // on the harmonic bands added above or on custom spurs added earlier in this loop.
                double freq = SpurVariableEvaluator.EvaluateFrequency(spurList, spur.Freq);
                // The evaluated frequency may lie above Nyquist, so it is folded back into the
                // analysed band before the spur is placed.
                freq = fftAnalysis.Alias(freq);
                spurList.Add(new AmplitudelessSpur(fftAnalysis, freq, spur.Name, SpurTypes.None));
            }

            return spurList.ToArray();
        }

        #endregion Methods
    }
}
