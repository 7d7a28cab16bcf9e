/*
 * Works out the bin window that a spur's amplitude is measured over and maps spur kinds to
 * spectral-leakage types. It keeps the DC, harmonic, fundamental, worst, typical and custom-spur
 * settings given to the constructor.
 */
using System.Collections.Generic;
using DortaTor.Analysis.Fft;
using DortaTor.Csa.Analysis.Enumerations;

namespace DortaTor.Csa.Evaluation.Analyzers.CommonFFT
{
    /// <summary>
    /// SpurAmplitudeCalculator using custom settings.
    /// </summary>
    internal class CustomSpurAmplitudeCalculator<T> : ISpurAmplitudeCalc<T> where T : IHasNoiseConcept
    {
        #region Fields

        private readonly int dc;
        private readonly int harmonic;
        private readonly int fundamental;
        private readonly int worst;
        private readonly int typical;
        private readonly IEnumerable<UserDefinedSpur> customSpurs = null;

        #endregion Fields

        #region Constructors

        public CustomSpurAmplitudeCalculator(int harmonic, int fundamental, int dc, int worst, int typical, IEnumerable<UserDefinedSpur> customSpurs)
        {
            this.harmonic = harmonic;
            this.fundamental = fundamental;
            this.dc = dc;
            this.worst = worst;
            this.typical = typical;
            this.customSpurs = customSpurs;
        }

        #endregion Constructors

        #region Methods

        public void AmplitudeCone(T fftAnalysis, ISpur spur, out int leftBin, out int rightBin)
        {
            // The cone is the center bin plus or minus `typical`, with no clamping here. For
            // example, CenterBin 100 with typical 3 gives bins 97 to 103, and CenterBin 1 gives -2
            // to 4.
            leftBin = spur.CenterBin - this.typical;
            rightBin = spur.CenterBin + this.typical;
        }

        private SpurType SetSpectralLeakageType(ISpur spur, string label)
        {
            // Harmonic and Fundamental spurs both map to SpurType.Fundamental, DC maps to DC and
            // None maps to Unknown.
            if (spur.Type == SpurTypes.Harmonic || spur.Type == SpurTypes.Fundamental)
            {
                return SpurType.Fundamental;
            }

            if (spur.Type == SpurTypes.DC)
            {
                return SpurType.DC;
            }
            else if (spur.Type == SpurTypes.None)
            {
                return SpurType.Unknown;
            }

            // Any spur type not matched above also falls through to SpurType.DC.
            return SpurType.DC;
        }

        #endregion Methods
    }
}
