namespace DortaTor.Csa.Evaluation.Capture.Enumerations
{
    /// <summary>
    /// Says how a capture request updates the chart and whether it blocks the calling thread.
    /// </summary>
    public enum CaptureUpdateMode
    {
        /// <summary>
        /// Update the chart, overriding any previously captured data.
        /// </summary>
        Refresh,

        /// <summary>
        /// Queue the update, but do not immediately capture data.
        /// </summary>
        Enqueue,

        /// <summary>
        /// Capture data and block the current thread.
        /// </summary>
        Blocking,

        /// <summary>
        /// Appends captured data to the end of the chart.
        /// </summary>
        Append,

        /// <summary>
        /// Captures again and again, each capture refreshing the chart.
        /// </summary>
        Continuous
    }
}
