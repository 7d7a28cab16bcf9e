/*
 * Holds a noise result: bin count, total noise power and average per bin.
 */
namespace DortaTor.Csa.Analysis
{
    public struct NoiseCalc
    {
        public int NumNoiseBins;
        public double NoisePower;
        public double AvgBinNoise;
    }
}
