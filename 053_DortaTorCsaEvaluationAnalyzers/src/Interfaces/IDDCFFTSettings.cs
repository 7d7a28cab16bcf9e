/*
 * Adds clock, NCO frequency, decimation ratio and two on/off flags to the FFT settings, and every
 * use of the type is flagged obsolete.
 */
using System;

using DortaTor.Csa.Settings;

namespace DortaTor.Csa.Evaluation.Analyzers.Interfaces
{
    [Obsolete("The contents of this class are no longer used")]
    public interface IDDCFFTSettings : IFFTSettings, ISettingsProviderDetails
    {
        double AdcClockFrequency { get; set; }
        double NcoFrequency { get; set; }
        int ChipDecimationRatio { get; set; }

        bool IsComplexToReal { get; set; }
        bool IsDDCOn { get; set; }
    }
}
