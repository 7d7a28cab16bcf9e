namespace DortaTor.Csa.ExternalProcesses
{
    /// <summary>
    /// Generates IExternalProcess instances, as needed.
    /// </summary>
    public interface IExternalProcessFactory
    {
        /// <summary>
        /// Returns IExternalProcessStdout to run system CMD calls with stdOut enabled.
        /// </summary>
        IExternalProcessStdout GetExternalProcess();
    }
}
