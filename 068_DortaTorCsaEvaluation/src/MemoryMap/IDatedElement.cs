using System;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Defines an element that carries a build date.
    /// </summary>
    public interface IDatedElement
    {
        /// <summary>
        /// Gets the build date.
        /// </summary>
        DateTime BuildDate { get; }
    }
}
