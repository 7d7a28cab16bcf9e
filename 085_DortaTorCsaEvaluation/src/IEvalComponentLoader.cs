/*
 * A component that can be cloned and loaded into an IEvalComponent.
 */
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Evaluation
{
    public interface IEvalComponentLoader : IEvalComponent
    {
        IEvalComponentLoader Clone();
        IEvalComponent Load();
    }
}
