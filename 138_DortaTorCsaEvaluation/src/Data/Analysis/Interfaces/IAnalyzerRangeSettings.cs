using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Enumerations;
using DortaTor.Csa.Settings;

namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// Settings for analyzer user interface with default ranges including auto-zoom
    /// </summary>
    public interface IAnalyzerRangeSettings : IAnalyzerUISettings, ISettingsProvider
    {
        /// <summary>
        /// Default min X of analysis data range
        /// </summary>
        double DefaultRangeXMin { get; }

        /// <summary>
        /// Default min Y of analysis data range
        /// </summary>
        double DefaultRangeYMin { get; }

        /// <summary>
        /// Default max X of analysis data range
        /// </summary>
        double DefaultRangeXMax { get; }

        /// <summary>
        /// Default max Y of analysis data range
        /// </summary>
        double DefaultRangeYMax { get; }

        /// <summary>
        /// Determines whether or not the user interface axes range should autozoom to a range fit around a subset of analysis data.
        /// </summary>
        bool UseAutoZoom { get; }

        /// <summary>
        /// An <see cref="AutoZoomMode"/>
        /// </summary>
        AutoZoomMode AutoZoomMode { get; }
    }
}
