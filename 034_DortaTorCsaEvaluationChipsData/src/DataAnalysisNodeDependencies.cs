using System;
using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;

namespace DortaTor.Csa.Evaluation.Chips.Data
{
    /// <summary>
    /// An implementation of <see cref="IDataAnalysisNodeDependencies"/>.
    /// </summary>
    public class DataAnalysisNodeDependencies : IDataAnalysisNodeDependencies
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataAnalysisNodeDependencies"/> class.
        /// </summary>
        /// <param name="factory">The factory.</param>
        public DataAnalysisNodeDependencies(IAnalyzerFactory factory) : this(factory, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataAnalysisNodeDependencies"/> class.
        /// </summary>
        /// <param name="factory">The factory.</param>
        /// <param name="captureDevices">The capture devices.</param>
        [Obsolete("Added to support an obsolete DataAnalysisNode constructor")]
        public DataAnalysisNodeDependencies(IAnalyzerFactory factory, IEnumerable<IDataCaptureDevice> captureDevices) : this(factory, false, captureDevices)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataAnalysisNodeDependencies"/> class.
        /// </summary>
        /// <param name="factory"> The analyzer factory.</param>
        /// <param name="isDefault">Flag indicating if this is the default.</param>
        public DataAnalysisNodeDependencies(IAnalyzerFactory factory, bool isDefault) : this(factory, isDefault, Enumerable.Empty<IDataCaptureDevice>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataAnalysisNodeDependencies"/> class.
        /// </summary>
        /// <param name="factory">The analyzer factory.</param>
        /// <param name="isDefault">Flag indicating if this is the default.</param>
        /// <param name="node">The analysis node 'layout' for this node.</param>
        public DataAnalysisNodeDependencies(IAnalyzerFactory factory, bool isDefault, AnalysisNode node)
            : this(factory, isDefault, Enumerable.Empty<IDataCaptureDevice>(), node)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataAnalysisNodeDependencies"/> class.
        /// </summary>
        /// <param name="factory">The analyzer factory.</param>
        /// <param name="isDefault">Flag indicating if this is the default.</param>
        /// <param name="captureDevices">The capture devices that should be used when re-initializing this node.</param>
        /// <param name="node">The analysis node 'layout' for this node.</param>
        protected DataAnalysisNodeDependencies(IAnalyzerFactory factory, bool isDefault, IEnumerable<IDataCaptureDevice> captureDevices, AnalysisNode node)
           : this(factory, isDefault, node.WizardId, node.AnalysisWizardId, node.TreeGroupId, node.MultiMode, node.Orientation, node.ShowDefaultNavigationButton, node.MultiModeAlwaysOn, node.HideCaptureWizard, node.HideAnalysisWizard, node.ShowLegend, captureDevices)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataAnalysisNodeDependencies"/> class.
        /// </summary>
        /// <param name="factory">The analyzer factory.</param>
        /// <param name="isDefault">Flag indicating if this is the default.</param>
        /// <param name="captureDevices">The capture devices that should be used when re-initializing this node.</param>
        protected DataAnalysisNodeDependencies(IAnalyzerFactory factory, bool isDefault, IEnumerable<IDataCaptureDevice> captureDevices)
            : this(factory, isDefault, string.Empty, string.Empty, string.Empty, false, "Horizontal", true, false, false, false, false, captureDevices)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataAnalysisNodeDependencies"/> class.
        /// </summary>
        /// <param name="factory">The analyzer factory.</param>
        /// <param name="isDefault">Flag indicating if this is the default.</param>
        /// <param name="wizardId">Specific wizard that should be used (if null or empty then the node will choose based on Chip wizards).</param>
        /// <param name="analysisWizardId">Specific wizard that should be used for analysis (if null or empty then the node will choose based on Chip wizards).</param>
        /// <param name="treeGroupId">The ID that will be added to the tab name within the group.</param>
        /// <param name="multiMode">If set to <c>true</c> then we are in multi-mode. If set to <c>false</c> then we are in normal mode.</param>
        /// <param name="multiModeOrientation">The orientation of analysis node plots in multi mode.</param>
        /// <param name="showDefaultNavigationButton">If set to <c>true</c> then the default navigation button is shown.</param>
        /// <param name="multiModeAlwaysOn">If set to TRUE then multimode is always on..</param>
        /// <param name="hideCaptureWizard">If set to TRUE then capture wizard will be hidden.</param>
        /// <param name="hideAnalysisWizard">If set to TRUE then analysis wizard will be hidden.</param>
        /// <param name="showLegend">If set to TRUE then legend will be shown.</param>
        /// <param name="captureDevices">The capture devices that should be used when re-initializing this node.</param>
        protected DataAnalysisNodeDependencies(IAnalyzerFactory factory, bool isDefault, string wizardId, string analysisWizardId, string treeGroupId, bool multiMode, string multiModeOrientation, bool showDefaultNavigationButton, bool multiModeAlwaysOn, bool hideCaptureWizard, bool hideAnalysisWizard, bool showLegend, IEnumerable<IDataCaptureDevice> captureDevices)
        {
            // Only factory and captureDevices are checked. The string ids may be null or empty,
            // which lets the node choose wizards itself.
            factory.AssertNotNull(nameof(factory));
            captureDevices.AssertNotNull(nameof(captureDevices));

            this.AnalyzerFactory = factory;
            this.IsDefault = isDefault;
            this.WizardId = wizardId;
            this.AnalysisWizardId = analysisWizardId;
            this.MultiMode = multiMode;
            this.MultiModeOrientation = multiModeOrientation;
            this.ShowDefaultNavigationButton = showDefaultNavigationButton;
            this.MultiModeAlwaysOn = multiModeAlwaysOn;
            this.HideCaptureWizard = hideCaptureWizard;
            this.HideAnalysisWizard = hideAnalysisWizard;
            this.ShowLegend = showLegend;
            this.CaptureDevices = captureDevices;
            this.TreeGroupId = treeGroupId;
        }

        /// <summary>
        /// Gets the analyzer factory.
        /// </summary>
        /// <value>
        /// The factory.
        /// </value>
        public IAnalyzerFactory AnalyzerFactory { get; }

        /// <summary>
        /// Gets the capture devices.
        /// These are used when the node needs to reset its analyzers and needs to know which capture device to reset them to.
        /// </summary>
        /// <value>
        /// The capture devices.
        /// </value>
        public IEnumerable<IDataCaptureDevice> CaptureDevices { get; }

        /// <summary>
        /// Gets a value indicating whether this is the default.
        /// </summary>
        public bool IsDefault { get; }

        /// <summary>
        /// Gets the requested type of wizard to use (optional).
        /// </summary>
        /// <value>
        /// The type of the wizard.
        /// </value>
        /// <remarks>
        /// The Id is that returned by <see cref="Wizard.IWizardType.WizardId" />.
        /// </remarks>
        public string WizardId { get; }

        /// <summary>
        /// Gets the requested type of wizard to use (optional).
        /// </summary>
        /// <value>
        /// The type of the wizard.
        /// </value>
        /// <remarks>
        /// The Id is that returned by <see cref="Wizard.IWizardType.WizardId" />.
        /// </remarks>
        public string AnalysisWizardId { get; }

        /// <summary>
        /// Gets a value indicating whether we are opening these analyzers in 'multimode'.
        /// </summary>
        public bool MultiMode { get; }

        /// <summary>
        /// Gets The multi mode orientation.
        /// </summary>
        public string MultiModeOrientation { get; }

        /// <summary>
        /// Gets a value indicating whether the default navigation button is to be shown.
        /// </summary>
        public bool ShowDefaultNavigationButton { get; }

        /// <summary>
        /// Gets a value indicating whether it is a multimode always on.
        /// </summary>
        public bool MultiModeAlwaysOn { get; }

        /// <summary>
        /// Gets a value indicating whether is to hide capture wizard.
        /// </summary>
        public bool HideCaptureWizard { get; }

        /// <summary>
        /// Gets a value indicating whether is to hide analysis wizard.
        /// </summary>
        public bool HideAnalysisWizard { get; }

        /// <summary>
        /// Gets a value indicating whether is to show legend.
        /// </summary>
        public bool ShowLegend { get; }

        /// <summary>
        /// Gets the group wrapper Id.
        /// </summary>
        /// <value>
        /// The ID that will be added to the tab name within the group.
        /// </value>
        public string TreeGroupId { get; }
    }
}
