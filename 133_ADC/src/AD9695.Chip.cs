using System;
using System.Numerics;
using DortaTor.Csa.Evaluation.Capture.Enumerations;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Numerics;

/// <summary>
/// Specialized class for AD9695 SPI driver which defines some constant values and threshold values.
/// </summary>
public static class ChipProperties
{
    /// <summary>
    /// Capture length threshold determining for which capture lengths to use streaming capture
    /// </summary>
    public static BigInteger UseStreamingThreshold => (BigInteger) (Math.Pow(2, 20));

    /// <summary>
    /// The default speedgrade to use with the chip device
    /// </summary>
    public static int DefaultSpeedGrade => 1300;
    
    /// <summary>
    /// The data-rate to load on a new chip initialization
    /// </summary>
    public static decimal InitLaneRate => 12.0M*1000000000M;

    /// <summary>
    /// The amount of data-rate to increment the lane rate by when enabling new lanes at runtime
    /// </summary>
    public static decimal IncrementLaneRate => 1*1000000;

    /// <summary>
    /// The minimum lane rate to allow in the SPI controller
    /// </summary>
    public static decimal MinLaneRate { get; set; } = 1526.5M*1000000;

    /// <summary>
    /// The maximum lane rate to allow in the SPI controller
    /// </summary>
    public static decimal MaxLaneRate { get; set; } = 16.0M * 1000000000;
    
    
    /// <summary>
    /// Capture defaults: 65536 samples of 2 bytes each, so one capture holds 131072 bytes, well
    /// under the streaming threshold of 2^20.
    /// </summary>
    public static int Cap_SampleCount => 65536;
    
    public static int Cap_BytesPerSample => 2;
    
    /// <summary>
    /// A 16-bit resolution fills the 2-byte sample exactly, so no padding bits are left over.
    /// </summary>
    public static int Cap_Resolution => 16;
    
    public static CaptureUpdateMode Cap_UpdateMode => CaptureUpdateMode.Refresh;

    public static Units Cap_Units => Units.Codes;

    public static double Cap_DisplayScale => 0.1;

    public static BinaryNumberFormat Cap_Encoding => BinaryNumberFormat.TwosComplement;

    public static bool Cap_UseGlobalCaptureParameters => false;

    public static bool Cap_AutoSequence => true;

    public static bool Cap_Interleaved => true;

    public static bool Cap_UseParallelCapture => true;

    /// <summary>
    /// Four down-converter channels; per-channel parameter names and controllers are indexed from
    /// this count.
    /// </summary>
    public static int TotalDDCs => 4;
    
    /// <summary>
    /// Tuning-word scale of 2^48; for example, a tuning word equal to half this value is half the
    /// sample rate. The cast from double is exact because 2^48 fits a double's mantissa.
    /// </summary>
    public static decimal FtwScale => (decimal) Math.Pow(2, 48);
    
    /// <summary>
    /// For ddc 2 this yields "ChipOperatingModeDDC2powerdown".
    /// </summary>
    public static string DdcPowerdownNameMask(int ddc) => $"ChipOperatingModeDDC{ddc}powerdown";
}
