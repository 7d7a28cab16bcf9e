namespace DortaTor.Csa.ExternalProcesses
{
    public class ExternalProcessFactory : IExternalProcessFactory
    {
        /// <summary>
        /// Returns wrapper for external process
        /// </summary>
        public IExternalProcessStdout GetExternalProcess() => new ExternalProcess();
    }
}
