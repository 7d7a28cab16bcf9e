/*
 * A loader variant whose Load takes an IAccessProvider for the loading call.
 */
using DortaTor.Csa.ThreadSafe;

namespace DortaTor.Csa.Evaluation
{
    public interface ISafeEvalComponentLoader : IEvalComponentLoader
    {
        IEvalComponent Load(IAccessProvider access);
    }
}
