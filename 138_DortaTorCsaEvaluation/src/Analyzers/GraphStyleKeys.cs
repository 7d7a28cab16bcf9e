namespace DortaTor.Csa.Evaluation.Analyzers
{
    // <summary>
    // Provides keys to style elements in CSA Styles.
    // </summary>
    public static class GraphStyleKeys
    {
        /// <summary>
        /// The key for styling line series.
        /// </summary>
        public const string LineSeriesStyle = "LineSeriesStyle";

        /// <summary>
        /// The key for styling bar series.
        /// </summary>
        public const string BarSeriesStyle = "BarSeriesStyle";

        /// <summary>
        /// The key for styling scatter series.
        /// </summary>
        public const string ScatterSeriesStyle = "PlotterSeriesStyle";

        /// <summary>
        /// The key for styling mountain series.
        /// </summary>
        public const string MountainSeriesStyle = "MountainSeriesStyle";

        /// <summary>
        /// The key for styling a default style for a y axis in a graph
        /// </summary>
        public const string DefaultYAxisStyle = "YAxisStyle";

        /// <summary>
        /// The key for styling a default style for an x axis in a graph
        /// </summary>
        public const string DefaultXAxisStyle = "XAxisStyle";

        /// <summary>
        /// The key for styling a numeric axis in a graph
        /// </summary>
        public const string WaveformAxisStyle = "WaveformNumericAxisStyle";
    }
}
