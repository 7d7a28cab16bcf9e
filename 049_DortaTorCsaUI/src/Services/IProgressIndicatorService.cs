namespace DortaTor.Csa.UI.Services
{
    using System;

    /// <summary>
    /// Runs actions that report their progress to the progress bar of the main window.
    /// </summary>
    public interface IProgressIndicatorService
    {
        /// <summary>
        /// Raised when the current indicator changes (true) or reports progress (false).
        /// </summary>
        event EventHandler<EventArgs<bool>> CurrentProviderUpdated;

        /// <summary>
        /// Gets the indicator of the innermost running action, or null.
        /// </summary>
        ProgressIndicator CurrentProvider { get; }

        /// <summary>
        /// Runs the action in the background with a new indicator.
        /// </summary>
        void StartProgressAction(Action<ProgressIndicator> progressAction);
    }
}
