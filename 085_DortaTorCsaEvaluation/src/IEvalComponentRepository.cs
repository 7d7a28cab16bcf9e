/*
 * Lists the info of the available components and returns a loader for a given component id.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation
{
    public interface IEvalComponentRepository
    {
        IEnumerable<IComponentInfo> ComponentInfoCollection { get; }
        IEvalComponentLoader GetComponent(string componentId);
    }
}
