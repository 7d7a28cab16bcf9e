/*
 * NotReady is 0, so default(JesdState) is NotReady; later members count upward.
 */
namespace Support.PluginExtensions
{
	public enum JesdState
	{
		NotReady = 0,
		UnsupportedChip,
		UnsupportedCapture,
		Supported,
		FsLow,
		FsHigh,
		LaneRateLow,
		LaneRateHigh
	}
}
