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
        Complete
    }
}
