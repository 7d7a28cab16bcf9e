/*
 * Holds a channel name, a start index and a maximum sample count as an ICaptureRange<int>. The
 * constructor checks its arguments before setting them, and all three properties stay settable
 * afterwards.
 */
using DortaTor.Csa.Evaluation.Analyzers.Settings;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    public class UserDefinedRange : ICaptureRange<int>
    {
        public UserDefinedRange(string channelName, int startIndex, int maxSampleCount)
        {
            channelName.AssertNotNull(nameof(channelName));
            startIndex.AssertNotNull(nameof(startIndex));
            maxSampleCount.AssertNotNull(nameof(maxSampleCount));
            ChannelName = channelName;
            StartIndex = startIndex;
            MaxSampleCount = maxSampleCount;
        }
        public int StartIndex { get; set; }
        public int MaxSampleCount { get; set; }
        public string ChannelName { get; set; }
    }
}
