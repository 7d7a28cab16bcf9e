namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// This spur provider compares the gain at +ift and -ift, returning the bigger one of those as the "fundamental tone".
    /// </summary>
    public class MirrorImageFundamentalTonesProvider : IFundamentalTonesProvider
    {
        private double[] fundamentalTones { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="fundamentalTones">The desired fundamental tones for which you want to compare the positive and negative values, and let the highest reigning one be the one respresented in the spurs.</param>
        public MirrorImageFundamentalTonesProvider(double[] fundamentalTones)
        {
            this.fundamentalTones = fundamentalTones;
        }

        /// <summary>
        /// Takes each fundamentalTone supplied and figures out if the dBc of the bin at the fundamentalTone 
        /// supplied is bigger than the dBc of the bin at the negative of that tone supplied. If the dBc of the
        /// positive one is bigger, the positive tone is taken as a fundamental; if the negative one is bigger,
        /// then the negative tone is taken as a fundamental.
        /// </summary>
        /// <param name="fftAnalysis">The fft analysis to work on.</param>
        /// <returns>The FundamentalTones which are taken from the mirror image constructor</returns>
        public double[] GetFundamentalTones(IFFTAnalysisWrapper fftAnalysis)
        {
            // Works on a copy, so the stored tones keep their original signs across calls.
            double[] fundamentalTones = this.fundamentalTones.Clone() as double[];

            for (int i = 0; i < fundamentalTones.Length; i++)
            {
                double positiveFundamentalTone = fundamentalTones[i];

                // Both signs go through TransformFrequency and then a bin lookup, so the
                // comparison happens in the output spectrum.
                double fasToBinPositive = fftAnalysis.GetBinValue(
                    fftAnalysis.FrequencyToBinLocation(
                        fftAnalysis.TransformFrequency(
                        positiveFundamentalTone)));

                double fasToBinNegative = fftAnalysis.GetBinValue(
                    fftAnalysis.FrequencyToBinLocation(
                        fftAnalysis.TransformFrequency(
                        -positiveFundamentalTone)));

                // A tie keeps the positive tone; only a strictly larger negative-side bin flips
                // the sign.
                if (fasToBinNegative > fasToBinPositive)
                {
                    fundamentalTones[i] = -positiveFundamentalTone;
                }
            }

            return fundamentalTones;
        }
    }
}
