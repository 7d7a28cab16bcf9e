namespace DortaTor.Csa.Evaluation.Data.Analysis.Enumerations
{
    /// <summary>
    /// Enumerates the reason the analysis failed
    /// </summary>
    public enum AnalysisError
    {
        /// <summary>
        /// The dataset could not be found
        /// </summary>
        DataSetNotFound,

        /// <summary>
        /// The analysis was not initiated
        /// </summary>
        NotStarted,

        /// <summary>
        /// The analysis was already in progress
        /// </summary>
        AlreadyInProgress,

        /// <summary>
        /// The analysis failed
        /// </summary>
        Failed,

        /// <summary>
        /// The analysis failed on at least one of the tasks
        /// </summary>
        Incomplete
    }

    /// <summary>
    /// Defines the different ways that the data can be plotted.
    /// </summary>
    public enum AnalysisPlotType
    {
        /// <summary>
        /// The bar series
        /// </summary>
        BarSeries,

        /// <summary>
        /// The digital line series
        /// </summary>
        DigitalLineSeries,

        /// <summary>
        /// The line series
        /// </summary>
        LineSeries,

        /// <summary>
        /// The plotter series
        /// </summary>
        ScatterSeries,

        /// <summary>
        /// The mountain series
        /// </summary>
        MountainSeries,
    }

    /// <summary>
    /// The analysis status, this indicates when the analysis is started and when it is complete
    /// </summary>
    public enum AnalysisTaskStatus
    {
        /// <summary>
        /// The task analysis has been started
        /// </summary>
        Started,

        /// <summary>
        /// The task analysis has been completed
        /// </summary>
        Completed
    }

    /// <summary>
    /// Defines how the axis is auto zoomed when data is plotted.
    /// </summary>
    public enum AutoZoomMode
    {
        /// <summary>
        /// The view automatically zooms to the default region <seealso cref="IAnalyzerUIInformation.DefaultZoomInformation" />.
        /// </summary>
        AutoZoomToDefault,

        /// <summary>
        /// The view automatically zooms the view to fit the region that currently has data in it.
        /// </summary>
        AutoZoomToFit
    }
}
