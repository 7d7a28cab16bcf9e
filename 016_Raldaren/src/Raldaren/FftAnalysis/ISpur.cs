/*
 * Spur categories and the read-only shape of a spur: its frequency, its centre bin and the
 * inclusive span LeftBin to RightBin, which SpectralAnalysis walks with wraparound.
 */
using System;

namespace Raldaren.FftAnalysis
{
    public enum SpurTypes
    {
        None,
        Fundamental,
        Image,
        Harmonic,
        DC
    }

    public interface ISpur
    {
        double Frequency { get; }
        int CenterBin { get; }
        int LeftBin { get; }
        int RightBin { get; }
        string Label { get; }
        SpurTypes Type { get; }
    }
}
