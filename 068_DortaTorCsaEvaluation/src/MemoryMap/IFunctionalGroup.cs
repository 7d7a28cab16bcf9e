using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Defines a named group of bit fields, registers and nested groups. Groups may nest to any
    /// depth.
    /// </summary>
    public interface IFunctionalGroup : IMemoryMapElement
    {
        /// <summary>
        /// Gets the bit fields contained in the functional group.
        /// </summary>
        IEnumerable<IBitField> BitFields { get; }

        /// <summary>
        /// Gets the registers contained in the functional group.
        /// </summary>
        IEnumerable<IRegister> Registers { get; }

        /// <summary>
        /// Gets the sub functional groups contained in the functional group.
        /// </summary>
        IEnumerable<IFunctionalGroup> FunctionalGroups { get; }
    }
}
