using System;

namespace DortaTor.Csa.Analysis.Enumerations
{
    /// <summary>
    /// Specifies the calculations to be performed by PP_PySFDRH.
    /// </summary>
    [Flags]
    public enum StandardCalculations
    {
        /// <summary>
        /// No calculations
        /// </summary>
        None = 0,

        /// <summary>
        /// Compute the signal peak-to-peak amplitude for a linear histogram
        /// </summary>
        ABN = 1,

        /// <summary>
        /// Compute the normal probability histogram for a linear histogram
        /// </summary>
        NPH = 2,

        /// <summary>
        /// Compute the SNR for waveform data
        /// </summary>
        SNR = 4,

        /// <summary>
        /// Compute the SNRFS for linear histogram data
        /// </summary>
        SNRFS = 8,

        /// <summary>
        /// Compute the SFDR for waveform data
        /// </summary>
        SFDR = 16,

        /// <summary>
        /// Compute the THD for waveform data
        /// </summary>
        THD = 32,

        /// <summary>
        /// Compute the SINAD for waveform data
        /// </summary>
        SINAD = 64,

        /// <summary>
        /// Compute the ABN, NPH, SNR, SNRFS, SFDR, THD, SINAD and dynamic range for waveform or histogram data (whichever applies)
        /// </summary>
        AllFFT = SNR | SNRFS | SFDR | THD | SINAD | ABN | NPH | DYNAMICRANGE,

        /// <summary>
        /// Compute the numOfHits histogram characteristic
        /// </summary>
        NUMOFHITS = 128,

        /// <summary>
        /// Compute the avgHitsPerBin histogram characteristic
        /// </summary>
        AVGHITSPERBIN = 256,

        /// <summary>
        /// Compute the numOfZeros histogram characteristic
        /// </summary>
        NUMOFZEROS = 512,

        /// <summary>
        /// Compute the transNoise histogram characteristic
        /// </summary>
        TRANSNOISE = 1024,

        /// <summary>
        /// Compute the histStart histogram characteristic
        /// </summary>
        HISTSTART = 2048,

        /// <summary>
        /// Compute the histStop histogram characteristic
        /// </summary>
        HISTSTOP = 4096,

        /// <summary>
        /// Compute the numOfHits, avgHitsPerBin, numOfZeros, transNoise, histStart and histStop
        /// histogram characteristics
        /// </summary>
        ALLHIST = 8064,

        /// <summary>
        /// Compute the dynamicRange characteristic
        /// </summary>
        DYNAMICRANGE = 8192
    }
}
