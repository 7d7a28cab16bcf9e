using DortaTor.Csa.Evaluation.Capture.Enumerations;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using System;
using System.Numerics;
using ADC.Helpers;

public static class ChipProperties
{
	/// <summary>
	/// Math.Pow returns a double; 2^20 = 1048576 converts to BigInteger exactly.
	/// </summary>
	public static BigInteger UseStreamingThreshold => (BigInteger)Math.Pow( 2, 20 );

	public static int DefaultSpeedGrade => 3000;

	/// <summary>
	/// Lane rates are in the same unit as these literals, e.g. 12000000000 for the initial rate,
	/// stepped by 1000000.
	/// </summary>
	public static decimal MinLaneRate { get; set; } = 1687500000;

	public static decimal MaxLaneRate { get; set; } = 16000000000;

	public static decimal InitLaneRate => 12000000000m;

	public static decimal IncrementLaneRate => 1000000;

	/// <summary>
	/// Number of samples per capture.
	/// </summary>
	public static int Cap_SampleCount
	{
		// 65536 samples of 2 bytes each make a 131072-byte capture.
		get { return 65536; }
	}

	/// <summary>
	/// The byte width of each sample in the capture.
	/// </summary>
	public static int Cap_BytesPerSample
	{
		get { return 2; }
	}

	/// <summary>
	/// The resolution of a sample in the capture, ie the number
	/// of bits the capture system should "ADC" the data into.
	/// </summary>
	public static int Cap_Resolution
	{
		get { return 16; }
	}

	/// <summary>
	/// The source of the data in capture buffer
	/// </summary>
	public static CaptureUpdateMode Cap_UpdateMode
	{
		get { return CaptureUpdateMode.Refresh; }
	}

	public static Units Cap_Units
	{
		get { return Units.Codes; }
	}

	public static double Cap_DisplayScale
	{
		get { return 0.1; }
	}

	public static BinaryNumberFormat Cap_Encoding
	{
		get { return BinaryNumberFormat.Signed; }
	}

	public static bool Cap_UseGlobalCaptureParameters
	{
		get { return ( false ); }
	}

	public static bool Cap_AutoSequence
	{
		get { return true; }
	}

	public static bool Cap_Interleaved
	{
		get { return true; }
	}

	public static bool Cap_UseParallelCapture
	{
		get { return true; }
	}

	public static int TotalDDCs => 4;

	/// <summary>
	/// 2^48 = 281474976710656 is exact in a double, so the decimal cast loses nothing.
	/// </summary>
	public static decimal FtwScale => (decimal)Math.Pow( 2, 48 );

	/// <summary>
	/// Builds the power-down name for DDC index ddc, e.g. 2 gives "ChipOperatingModeDDC2powerdown".
	/// </summary>
	public static string DdcPowerdownNameMask( int ddc ) => $"ChipOperatingModeDDC{ddc}powerdown";
}
