using System.Collections.Generic;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.ThreadSafe;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Defines a block of registers at a base address. Reads and writes go through MapController,
    /// which is associated by calling InitializeRegisterController.
    /// </summary>
    public interface IRegisterMap : IMemoryMapElement, IXElementSerializable
    {
        /// <summary>
        /// Gets the address.
        /// </summary>
        int Address { get; set; }

        /// <summary>
        /// Gets the address width.
        /// </summary>
        int AddressWidth { get; set; }

        /// <summary>
        /// Gets the collection of registers.
        /// </summary>
        IEnumerable<IRegister> Registers { get; }

        /// <summary>
        /// Gets the register map controller.
        /// </summary>
        IRegisterMapController MapController { get; }

        /// <summary>
        /// Associate the specified register controller for the register map.
        /// </summary>
        /// <param name="registerController">The controller to associate with.</param>
        void InitializeRegisterController(IRegisterController registerController);
    }
}
