/*
 * Status values for a programmer: none, working, success or error.
 */
namespace DortaTor.Csa.Evaluation.UI.Enumerations
{
    public enum ProgrammerStatus
    {
        None,
        Working,
        Success,
        Error
    }
}
