using DortaTor.Csa.Evaluation.Capture.Interfaces;
using System;

namespace DortaTor.Csa.Evaluation.Capture.Standard
{
    /// <summary>
    /// Class that defines common parameter names for the specialized capture
    /// IP interface
    /// </summary>
    public static class CaptureParameter
    {
        /// <summary>
        /// Defines the variable sample frequency (return variable
        /// frequency from GetValue())
        /// </summary>
        [Obsolete("Use SampleData.VariableSampleFrequency instead!")]
        public const double VariableSampleFrequency = -1;

        /// <summary>
        /// Gets the identifier used for the boolean IsEnabled setting
        /// </summary>
        public const string IsEnabledId = "isenabled";

        /// <summary>
        /// Gets the identifier used for the Resolution setting
        /// </summary>
        public const string ResolutionId = "resolution";

        /// <summary>
        /// Gets the identifier used for the BitOffset setting
        /// </summary>
        public const string BitOffsetId = "bitoffset";

        /// <summary>
        /// Gets the identifier used for the BytesPerSample setting
        /// </summary>
        public const string BytesPerSampleId = "bytespersample";

        /// <summary>
        /// Gets the identifier used for the Sample Frequency setting
        /// </summary>
        public const string SampleFreqId = "samplefreq";

        /// <summary>
        /// Gets the identifier used for the SampleCount setting
        /// </summary>
        public const string SampleCountId = "samplecount";

        /// <summary>
        /// Gets the identifier used for the Encoding setting
        /// </summary>
        public const string EncodingId = "encoding";

        /// <summary>
        /// Gets the identifier used for the UpdateMode setting
        /// </summary>
        public const string UpdateModeId = "updatemode";

        /// <summary>
        /// Gets the identifier used for the CaptureInterval setting
        /// </summary>
        public const string CaptureIntervalId = "captureinterval";

        /// <summary>
        /// Gets the identifier used for the DisplayUnits setting
        /// </summary>
        public const string DisplayUnits = "displayunits";

        /// <summary>
        /// Gets the identifier used for the UnitsPrefix setting
        /// </summary>
        public const string UnitsPrefix = "unitsprefix";

        /// <summary>
        /// Gets the identifier used for the DisplayScale setting
        /// </summary>
        public const string DisplayScale = "displayscale";

        /// <summary>
        /// Gets the identifier used for the DisplayOffset setting
        /// </summary>
        public const string DisplayOffset = "displayoffset";

        /// <summary>
        /// Gets the identifier used for the Tag property
        /// </summary>
        public const string TagId = "tag";

        /// <summary>
        /// Gets the identifier used for the IsComplex property
        /// </summary>
        public const string IsComplex = "iscomplex";

        /// <summary>
        /// Gets the identifier used for the Timeout property
        /// </summary>
        public const string Timeout = "timeout";

        /// <summary>
        /// Gets the identifier used for the time offset property
        /// </summary>
        public const string TimeOffset = "timeoffset";

        /// <summary>
        /// Gets the identifier used for the enable refresh limit property
        /// </summary>
        public const string EnableContinuousCaptureLimit
                    = "enablecontinuouscapturelimit";

        /// <summary>
        /// Gets the identifier used for the refresh limit property
        /// </summary>
        public const string ContinuousCaptureLimit = "continuouscapturelimit";

        /// <summary>
        /// Gets the identifier used for the stroke thickness property
        /// </summary>
        public const string StrokeThickness = "strokethickness";

        /// <summary>
        /// Gets the identifier used for the stroke dash array property
        /// </summary>
        public const string StrokeDashArray = "strokedasharray";

        /// <summary>
        /// Gets the identifier used for the point marker property
        /// </summary>
        public const string PointMarker = "pointmarker";

        /// <summary>
        /// Gets the identifier used for the decimal places property
        /// </summary>
        public const string DecimalPlaces = "decimalplaces";
    }

    /// <summary>
    /// Static class defining parameters for the HS IP
    /// </summary>
    public static class HSCaptureParameter
    {
        /// <summary>
        /// Gets the identifier for the Window settings parameter
        /// </summary>
        public const string WindowId = "Window";

        /// <summary>
        /// Gets the identifier for the fundamental provider parameter
        /// </summary>
        public const string FundamentalProviderId = "FundamentalProvider";

        /// <summary>
        /// Gets the identifier for the UseCustomBandCalculation parameter
        /// </summary>
        public const string UseCustomBandCalculationId
                    = "UseCustomBandCalculation";

        /// <summary>
        /// Gets the identifier for the PresetId parameter
        /// </summary>
        public const string PresetId = "Preset";

        /// <summary>
        /// Gets the identifier for the NumberOfHarmonics parameter
        /// </summary>
        public const string NumberOfHarmonicsId = "NumberOfHarmonics";

        /// <summary>
        /// Gets the identifier for the PreferFullScalePower parameter
        /// </summary>
        public const string PreferFullScalePowerId = "PreferFullScalePower";

        /// <summary>
        /// Gets the identifier for the PreferFullScaleThd parameter
        /// </summary>
        public const string PreferFullScaleThdId = "PreferFullScaleThd";

        /// <summary>
        /// Gets the identifier for the HideDynamicRange parameter
        /// </summary>
        public const string HideDynamicRangeId = "HideDynamicRange";

        /// <summary>
        /// Gets the identifier for the Normalize parameter
        /// </summary>
        public const string NormalizeId = "Normalize";

        /// <summary>
        /// Gets the identifier for the UseScaledWindowing parameter
        /// </summary>
        public const string UseScaledWindowingId = "UseScaledWindowing";

        /// <summary>
        /// Gets the identifier for the UseDCOffsetCorrection parameter
        /// </summary>
        public const string UseDCOffsetCorrectionId = "UseDCOffsetCorrection";

        /// <summary>
        /// Gets the identifier for the AveragingIterations parameter
        /// </summary>
        public const string AveragingIterationsId = "AveragingIterations";

        /// <summary>
        /// Gets the identifier for the NcoFrequency parameter
        /// </summary>
        public const string NcoFrequencyId = "NcoFrequency";

        /// <summary>
        /// Gets the identifier for the AdcSampleFrequency parameter
        /// </summary>
        public const string AdcSampleFrequencyId = "AdcSampleFrequency";

        /// <summary>
        /// Gets the identifier for the ChipDecimationRatio parameter
        /// </summary>
        public const string ChipDecimationRatioId = "ChipDecimationRatio";

        /// <summary>
        /// Gets the identifier for the IsComplexToRealConversionEnabled parameter
        /// </summary>
        public const string IsComplexToRealConversionEnabledId
                        = "IsComplexToRealConversionEnabled";

        /// <summary>
        /// Gets the identifier for the IsDDCOn parameter
        /// </summary>
        public const string IsDDCOnId = "IsDDCOn";

        /// <summary>
        /// Gets the identifier for the MinUpperInterModFreqMHz parameter
        /// </summary>
        public const string MinUpperInterModFreqMHzId
                        = "MinUpperInterModFreqMHz";

        /// <summary>
        /// Gets the identifier for the MaxUpperInterModFreqMHz parameter
        /// </summary>
        public const string MaxUpperInterModFreqMHzId
                        = "MaxUpperInterModFreqMHz";

        /// <summary>
        /// Gets the identifier for the MinLowerInterModFreqMHz parameter
        /// </summary>
        public const string MinLowerInterModFreqMHzId
                        = "MinLowerInterModFreqMHz";

        /// <summary>
        /// Gets the identifier for the MaxLowerInterModFreqMHz parameter
        /// </summary>
        public const string MaxLowerInterModFreqMHzId
                        = "MaxLowerInterModFreqMHz";

        /// <summary>
        /// Gets the identifier for the MaxInterModLevel parameter
        /// </summary>
        public const string MaxInterModLevelId = "MaxInterModLevel";

        /// <summary>
        /// Gets the identifier for the MinInterModPower parameter
        /// </summary>
        public const string MinInterModPowerId = "MinInterModPower";

        /// <summary>
        /// Gets the identifier for the MinInterModPercent parameter
        /// </summary>
        public const string MinInterModPercentId = "MinInterModPercent";

        /// <summary>
        /// Gets the identifier for the MaxInterModPercent parameter
        /// </summary>
        public const string MaxInterModPercentId = "MaxInterModPercent";

        /// <summary>
        /// Gets the identifier for the UsePercent parameter
        /// </summary>
        public const string UsePercentId = "UsePercent";

        /// <summary>
        /// Gets the identifier for the OpenFrequencyBoundaries parameter
        /// </summary>
        public const string OpenFrequencyBoundariesId
                        = "OpenFrequencyBoundaries";

        /// <summary>
        /// Gets the identifier for the OverrideWorstOtherLabel parameter
        /// </summary>
        public const string OverrideWorstOtherLabelId
                        = "OverrideWorstOtherLabel";

        /// <summary>
        /// Gets the identifier for the ClearFundamentals parameter
        /// </summary>
        public const string ClearFundamentalsId = "ClearFundamentals";

        /// <summary>
        /// Gets the identifier for the ClearFundamental parameter
        /// </summary>
        public const string ClearFundamentalId = "ClearFundamental";

        /// <summary>
        /// Gets the identifier for the UserInputFund1SglToneMHz parameter
        /// </summary>
        public const string UserInputFund1SglToneMHzId
                        = "UserInputFund1SglToneMHz";

        /// <summary>
        /// Gets the identifier for the UserInputFund1MHz parameter
        /// </summary>
        public const string UserInputFund1MHzId = "UserInputFund1MHz";

        /// <summary>
        /// Gets the identifier for the UserInputFund2MHz parameter
        /// </summary>
        public const string UserInputFund2MHzId = "UserInputFund2MHz";

        /// <summary>
        /// Gets the identifier for the IsTwoTone parameter
        /// </summary>
        public const string IsTwoToneId = "IsTwoTone";

        /// <summary>
        /// Gets the identifier for the Fund1Image parameter
        /// </summary>
        public const string Fund1ImageId = "Fund 1 (Image)";

        /// <summary>
        /// Gets the identifier for the Fund2Image parameter
        /// </summary>
        public const string Fund2ImageId = "Fund 2 (Image)";

        /// <summary>
        /// Gets the identifier for the FundSearchSSB parameter
        /// </summary>
        public const string FundSearchSSBId = "FundSearchSSB";

        /// <summary>
        /// Gets the identifier for the FundamentalBins parameter
        /// </summary>
        public const string FundamentalBinsId = "FundamentalBins";

        /// <summary>
        /// Gets the identifier for the DcBins parameter
        /// </summary>
        public const string DcBinsId = "DcBins";

        /// <summary>
        /// Gets the identifier for the HarmonicBins parameter
        /// </summary>
        public const string HarmonicBinsId = "HarmonicBins";

        /// <summary>
        /// Gets the identifier for the WorstOtherBins parameter
        /// </summary>
        public const string WorstOtherBinsId = "WorstOtherBins";

        /// <summary>
        /// Gets the identifier for the UserDefinedSpurs parameter
        /// </summary>
        public const string UserDefinedSpursId = "UserDefinedSpurs";

        /// <summary>
        /// Gets the identifier for the UseDigitalLine parameter
        /// </summary>
        public const string UseDigitalLine = "UseDigitalLine";

        /// <summary>
        /// Gets the identifier for the spectrum left bound
        /// as a fraction in [0, 1] of the total span
        /// </summary>
        public const string SpectrumLeftBoundFraction = "SpectrumLeftBoundFraction";

        /// <summary>
        /// Gets the identifier for the spectrum right bound
        /// as a fraction in [0, 1] of the total span
        /// </summary>
        public const string SpectrumRightBoundFraction = "SpectrumRightBoundFraction";
    }

    /// <summary>
    /// Static class defining parameters for the
    /// Jesd204BDevice device
    /// </summary>
    public static class Jesd204BParameter
    {
        /// <summary>
        /// Gets the identifier for the Device ID setting
        /// </summary>
        public const string BID = "bid";

        /// <summary>
        /// Gets the identifier for the # Conversion per
        /// Frame setting
        /// </summary>
        public const string CF = "cf";

        /// <summary>
        /// Gets the identifier for the # Conversion per
        /// Sample setting
        /// </summary>
        public const string CS = "cs";

        /// <summary>
        /// Gets the identifier for the DeviceId setting
        /// </summary>
        public const string DID = "did";

        /// <summary>
        /// Gets the identifier for the # Octets per
        /// Frame setting
        /// </summary>
        public const string F = "f";

        /// <summary>
        /// Gets the identifier for the High Density
        /// setting
        /// </summary>
        public const string HD = "hd";

        /// <summary>
        /// Gets the identifier for the JESD version
        /// setting
        /// </summary>
        public const string JESDV = "jesdv";

        /// <summary>
        /// Gets the identifier for the # Frame per
        /// Multiframe setting
        /// </summary>
        public const string K = "k";

        /// <summary>
        /// Gets the identifier for the # Lane setting
        /// </summary>
        public const string L = "l";

        /// <summary>
        /// Gets the identifier for the Lane ID setting
        /// </summary>
        public const string LID = "lid";

        /// <summary>
        /// Gets the identifier for the # Converters
        /// setting
        /// </summary>
        public const string M = "m";

        /// <summary>
        /// Gets the identifier for the Resolution setting
        /// </summary>
        public const string N = "n";

        /// <summary>
        /// Gets the identifier for the Bits per Sample
        /// setting
        /// </summary>
        public const string NP = "np";

        /// <summary>
        /// Gets the identifier for the # Samples per
        /// Conversion setting
        /// </summary>
        public const string S = "s";

        /// <summary>
        /// Gets the identifier for the Scrambling
        /// setting
        /// </summary>
        public const string SCR = "scr";

        /// <summary>
        /// Gets the identifier for the Subclass setting
        /// </summary>
        public const string SUBCLASSV = "subclassv";

        /// <summary>
        /// Gets the identifier for the Checksum setting
        /// </summary>
        public const string CHKSUM = "chksum";

        /// <summary>
        /// Gets the identifier for the IsByRegister setting
        /// </summary>
        public const string IsByRegister = "isbyregister";

        /// <summary>
        /// Gets the identifier for the Control 3 setting
        /// </summary>
        public const string ADJCNT = "adjcnt";

        /// <summary>
        /// Gets the identifier for the Control 2  setting
        /// </summary>
        public const string ADJDIR = "adjdir";

        /// <summary>
        /// Gets the identifier for the Control 0 setting
        /// </summary>
        public const string PHADJ = "phadj";

        /// <summary>
        /// Gets the identifier for the Reserved Field 1
        /// setting
        /// </summary>
        public const string RES1 = "res1";

        /// <summary>
        /// Gets the identifier for the Reserved Field 2
        /// setting
        /// </summary>
        public const string RES2 = "res2";

        /// <summary>
        /// Gets the identifier for the Sample Clock
        /// setting.
        /// </summary>
        public const string SampleClock = "sampleclock";

        /// <summary>
        /// Gets the identifier for the Lane Line Rate
        /// setting.
        /// </summary>
        public const string LaneLineRate = "lanelinerate";
    }

    /// <summary>
    /// Static class for Jesd204CParameter parameters.
    /// </summary>
    public static class Jesd204CParameter
    {
        /// <summary>
        /// The M for the Jesd204C device. The number of converters.
        /// </summary>
        public const string M = "m";
        /// <summary>
        /// The bits per sample for the Jesd204C device.
        /// </summary>
        public const string BkW = "bkw";
    }

    /// <summary>
    /// Enumeration defining the possible values for the
    /// <c>Jesd204BParameter.JESDV</c>
    /// </summary>
    public enum JesdVersion
    {
        /// <summary>
        /// JESD v 204A
        /// </summary>
        JESD204 = 0,

        /// <summary>
        /// JESD v 204B
        /// </summary>
        JESD204B = 1,
    }

    /// <summary>
    /// Enumeration defining the possible values
    /// for the <c>Jesd204BParameter.SUBCLASSV</c> setting
    /// </summary>
    public enum SubclassV
    {
        /// <summary>
        /// Subclass 0
        /// </summary>
        Subclass0 = 0,

        /// <summary>
        /// Subclass 1
        /// </summary>
        Subclass1 = 1,

        /// <summary>
        /// Subclass 2
        /// </summary>
        Subclass2 = 2
    }

}
