using System.Collections.Generic;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.ThreadSafe;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Defines the root of a memory map, which holds the register maps, bit fields, parameters,
    /// functional groups and page groups. Access to it is controlled through
    /// IAccessControlledResource.
    /// </summary>
    public interface IMemoryMap : IMemoryMapElement, IAccessControlledResource
    {
        /// <summary>
        /// Indicates the memory map has no register maps.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// Determines if the register maps have a generic controller.
        /// </summary>
        bool HasGenericController { get; }

        /// <summary>
        /// Gets the collection of register maps.
        /// </summary>
        IEnumerable<IRegisterMap> RegisterMaps { get; }

        /// <summary>
        /// Gets the collection of bit fields.
        /// </summary>
        IEnumerable<IBitField> BitFields { get; }

        /// <summary>
        /// Gets the collection of device parameters.
        /// </summary>
        IDeviceParameterCollection Parameters { get; }

        /// <summary>
        /// Gets the collection of functional groups.
        /// </summary>
        IEnumerable<IFunctionalGroup> FunctionalGroups { get; }

        /// <summary>
        /// Gets the collection of page groups.
        /// </summary>
        IEnumerable<PageGroup> PageGroups { get; }

        /// <summary>
        /// Associate the supplied register controller for all register maps.
        /// </summary>
        /// <param name="registerController">The controller to associate with.</param>
        void InitializeRegisterController(IRegisterController registerController);
    }
}
