/*
 * Outcome passed to an external process's finish callback: success, cancellation or error kinds.
 */
namespace DortaTor.Csa.ExternalProcesses
{
    public enum ExternalProcessResult
    {
        OK,
        Cancelled,
        AlreadyRunning,
        LogicError,
        OtherError,
    }
}
