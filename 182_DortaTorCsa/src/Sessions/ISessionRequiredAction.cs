/*
 * Wraps one session action behind a parameterless Execute call.
 */
namespace DortaTor.Csa.Sessions
{
    public interface ISessionRequiredAction
    {
        void Execute();
    }
}
