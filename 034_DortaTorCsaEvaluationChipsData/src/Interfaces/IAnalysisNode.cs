using System.Collections.Generic;
using System.Collections.Specialized;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Evaluation.Chips.Data.Interfaces
{
    /// <summary>
    /// Defines the <see cref="IAnalysisNode" />.
    /// </summary>
    public interface IAnalysisNode :
        IAnalysis,
        IObjectNode,
        INotifyCollectionChanged
    {
        /// <summary>
        /// Gets a value indicating whether is default.
        /// </summary>
        bool IsDefault { get; }

        /// <summary>
        /// Gets the analysis wizard id.
        /// </summary>
        string AnalysisWizardId { get; }

        /// <summary>
        /// Gets the wizard id.
        /// </summary>
        string WizardId { get; }

        /// <summary>
        /// Gets a value indicating whether multi mode.
        /// </summary>
        bool MultiMode { get; }

        /// <summary>
        /// Gets a value indicating whether multi mode always on.
        /// </summary>
        bool MultiModeAlwaysOn { get; }

        /// <summary>
        /// Gets the multi mode orientation.
        /// </summary>
        string MultiModeOrientation { get; }

        /// <summary>
        /// Gets the capture devices.
        /// </summary>
        IEnumerable<IDataCaptureDevice> CaptureDevices { get; }

        /// <summary>
        /// Gets a value indicating whether hide capture wizard.
        /// </summary>
        bool HideCaptureWizard { get; }

        /// <summary>
        /// Gets a value indicating whether hide analysis wizard.
        /// </summary>
        bool HideAnalysisWizard { get; }

        /// <summary>
        /// Gets or sets the finder.
        /// </summary>
        DeviceFinder Finder { get; set; }

        /// <summary>
        /// Gets a value indicating whether show legend.
        /// </summary>
        bool ShowLegend { get; }

        /// <summary>
        /// Gets a results wizard hidden status
        /// </summary>
        bool HideResultsWizard(string analysisId);
    }
}
