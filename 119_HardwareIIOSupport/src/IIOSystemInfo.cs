/*
 * Holds a system's evaluation components and connections; both lists must be non-null, and the
 * base class keeps them.
 */
namespace Hardware.IIOSupport
{
    using DortaTor.Csa;
    using DortaTor.Csa.Evaluation;
    using System.Collections.Generic;

    public class IIOSystemInfo : SimpleEvalSystemInfo
    {
        public IIOSystemInfo(List<IEvalComponent> components, List<EvalConnection> connections) : base(components, connections)
        {
            components.AssertNotNull(nameof(components));
            connections.AssertNotNull(nameof(connections));
        }
    }
}
