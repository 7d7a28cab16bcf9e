/*
 * Holds a spur's frequency, label, type and bin range, with no amplitude. The first constructor
 * turns the frequency into a center bin through the analysis wrapper and asks the wrapper for the
 * cone of bins around that center. The second constructor copies every field from an existing
 * spur, so a subclass can add amplitudes to a spur that is already located.
 */
namespace FFTAnalysis
{
    public class AmplitudelessSpur : ISpur
    {
        public double Frequency { get; }
        public int CenterBin { get;}
        public int LeftBin { get; }
        public int RightBin { get; }
        public string Label { get; }
        public SpurTypes Type { get; }

        public AmplitudelessSpur(IFFTAnalysisWrapper fftAnalysis, double frequency, string label, SpurTypes type)
        {
            this.Frequency = frequency;
            this.CenterBin = fftAnalysis.FrequencyToBinLocation(frequency);
            int left, right;
            fftAnalysis.CalculateSpurAmplitudeCone(this.CenterBin, out left, out right);
            this.LeftBin = left;
            this.RightBin = right;
            this.Label = label;
            this.Type = type;
        }

        public AmplitudelessSpur(ISpur previous)
        {
            this.Frequency = previous.Frequency;
            this.CenterBin = previous.CenterBin;
            this.LeftBin = previous.LeftBin; 
            this.RightBin = previous.RightBin; 
            this.Label = previous.Label;
            this.Type = previous.Type;
        }
    }
}
