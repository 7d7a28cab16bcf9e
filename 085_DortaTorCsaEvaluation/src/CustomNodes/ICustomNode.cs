/*
 * Adds to a component-info provider a way to set its custom node name.
 */
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Evaluation.CustomNodes
{
    public interface ICustomNode : IComponentInfoProvider
    {
        void SetCustomNodeName(string name);
    }
}
