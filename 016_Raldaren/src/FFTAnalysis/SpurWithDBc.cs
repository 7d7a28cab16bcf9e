/*
 * A spur that also stores its amplitude relative to the carrier, which the analysis computes from
 * the raw amplitude set by the base constructor.
 */
namespace FFTAnalysis
{
    public class SpurWithDBc : Spur
    {
        public double AmplitudeDBc { get; }
        public SpurWithDBc(ISpur previous, IHasKnownCarrierWave fftAnalysis)
            : base(previous, fftAnalysis)
        {
            this.AmplitudeDBc = fftAnalysis.ConvertRawAmplitudeToDBc(this.AmplitudeRaw);
        }
        public override string ToString()
        {
            // The frequency is shown in MHz rounded to a whole number, so 12.6e6 Hz prints as
            // 13MHz.
            return Label 
                + "  " + System.Math.Round(Frequency / 1e6) + "MHz"
                + " at " + CenterBin 
                + ",  " + AmplitudeDBFS;
        }
    }
}
