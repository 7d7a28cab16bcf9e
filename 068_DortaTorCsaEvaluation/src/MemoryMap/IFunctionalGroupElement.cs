using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Defines an element that can belong to one or more functional groups, which it lists by name.
    /// </summary>
    public interface IFunctionalGroupElement
    {
        /// <summary>
        /// Gets parent functional groups.
        /// </summary>
        List<string> FunctionalGroups { get; }
    }
}
