namespace DortaTor.Csa.Scripting
{
    /// <summary>
    /// Aborted is kept apart from Idle so a run stopped by Abort can be told from one that simply
    /// finished.
    /// </summary>
    public enum ScriptRunnerStatus
    {
        Idle,
        Running,
        Aborted,

        /// <summary>
        /// The last script ran to its end.
        /// </summary>
        Complete,

        /// <summary>
        /// An in-process script engine is being set up for a run; the runner is busy.
        /// </summary>
        Initializing,

        /// <summary>
        /// A script is being executed by the runner itself; the runner is busy.
        /// </summary>
        Executing,

        /// <summary>
        /// The last script ran to its end and reported an error.
        /// </summary>
        Failed,

        /// <summary>
        /// The last script ran to its end without error.
        /// </summary>
        Succeded,

        /// <summary>
        /// The last script ran to its end.
        /// </summary>
        Finished
    }

    internal static class ScriptRunnerStatusExtensions
    {
        /// <summary>
        /// Gets whether a runner in this status holds a run, so that no other run may start.
        /// </summary>
        internal static bool IsBusy(this ScriptRunnerStatus status)
        {
            return status == ScriptRunnerStatus.Running || status == ScriptRunnerStatus.Initializing || status == ScriptRunnerStatus.Executing;
        }
    }
}
