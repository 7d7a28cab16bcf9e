using DortaTor.Csa.Evaluation.Data.Interfaces;
using System;

namespace DortaTor.Csa.Evaluation.Capture.Wizard
{
    /// <summary>
    /// Interface for the data capture view model. Provides the functioned needed
    /// by the <c>CaptureWizardStep</c>.
    /// </summary>
    public interface IDataCaptureWizardViewModel
    {
        /// <summary>
        /// Gets or sets a flag indicating if the capture should be stopped or not
        /// </summary>
        bool StopCapture { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the should run continuous
        /// </summary>
        bool RunContinuous { get; set; }

        /// <summary>
        /// Gets a data store for managing captured data
        /// </summary>
        IDataStore Store { get; }

        /// <summary>
        /// Performs clean up operation when capture is complete
        /// </summary>
        void FinishCapture();

        /// <summary>
        /// Updates the reference to the cancel action
        /// </summary>
        /// <param name="cancel">capture cancel action</param>
        void UpdateCancelAction(Action cancel);
    }
}
