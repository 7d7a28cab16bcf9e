/*
 * A named, addressed register that takes bit operations, serializes and joins functional groups.
 */
using System.Numerics;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.ThreadSafe;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    public interface IRegister : IMemoryMapElement, IBitOperationTarget, 
        IXElementSerializable, IFunctionalGroupElement
    {
        /// <summary>
        /// Redeclared because IMemoryMapElement and IBitElement both declare Name.
        /// </summary>
        string Name { get; }

        int Address { get; }
    }
}
