namespace DortaTor.Csa.UI.Commands
{
    /// <summary>
    /// Implemented by commands that can be stopped while running.
    /// </summary>
    public interface IAbortCommand
    {
        /// <summary>
        /// Settable so a caller can request the stop.
        /// </summary>
        bool Abort { get; set; }
    }
}
