using System.Collections.Generic;

using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;

namespace DortaTor.Csa.Evaluation.Chips.Data
{
    /// <summary>
    /// Defines the <see cref="IDataAnalysisNodeDependencies" />
    /// </summary>
    public interface IDataAnalysisNodeDependencies
    {
        /// <summary>
        /// Gets the analyzer factory.
        /// </summary>
        IAnalyzerFactory AnalyzerFactory { get; }

        /// <summary>
        /// Gets the capture devices.
        /// </summary>
        IEnumerable<IDataCaptureDevice> CaptureDevices { get; }

        /// <summary>
        /// Gets a value indicating whether is default.
        /// </summary>
        bool IsDefault { get; }

        /// <summary>
        /// Gets the wizard id.
        /// </summary>
        string WizardId { get; }

        /// <summary>
        /// Gets the analysis wizard id.
        /// </summary>
        string AnalysisWizardId { get; }

        /// <summary>
        /// Gets a value indicating whether multi mode.
        /// </summary>
        bool MultiMode { get; }

        /// <summary>
        /// Gets the multi mode orientation.
        /// </summary>
        string MultiModeOrientation { get; }

        /// <summary>
        /// Gets a value indicating whether show default navigation button.
        /// </summary>
        bool ShowDefaultNavigationButton { get; }

        /// <summary>
        /// Gets a value indicating whether multi mode always on.
        /// </summary>
        bool MultiModeAlwaysOn { get; }

        /// <summary>
        /// Gets a value indicating whether hide capture wizard.
        /// </summary>
        bool HideCaptureWizard { get; }

        /// <summary>
        /// Gets a value indicating whether hide analysis wizard.
        /// </summary>
        bool HideAnalysisWizard { get; }

        /// <summary>
        /// Gets a value indicating whether show legend.
        /// </summary>
        bool ShowLegend { get; }

        /// <summary>
        /// Gets the tree group id.
        /// </summary>
        string TreeGroupId { get; }
    }
}
