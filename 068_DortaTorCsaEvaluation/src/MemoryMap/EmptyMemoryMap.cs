using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.ThreadSafe;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Represents a null memory map that has no content but respects the device memory map contract.
    /// </summary>
    internal sealed class EmptyMemoryMap : IMemoryMap
    {
        /// <summary>
        /// Each instance generates its own identifier. Every member returns an empty sequence,
        /// false, an empty parameter collection or a null AccessControl, and both initializers do
        /// nothing, so callers must accept a null access provider here. BuildDate reports the
        /// current day on each read.
        /// </summary>
        private readonly string uniqueId = Guid.NewGuid().ToString();
        /// <summary>
        /// Every empty map returns this same name.
        /// </summary>
        private const string DefaultName = "Memory Map";

        /// <summary>
        /// Gets the date when the memory map contents were last modified.
        /// </summary>
        /// <value>The date when the contents were last modified.</value>
        public DateTime BuildDate => DateTime.Today;

        /// <summary>
        /// Gets the access control object.
        /// </summary>
        public IAccessProvider AccessControl => null;

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name => DefaultName;

        /// <summary>
        /// Gets the element's unique identifier.
        /// </summary>
        public string UniqueId => this.uniqueId;

        /// <summary>
        /// Gets a value indicating whether the memory map has no register map objects.
        /// </summary>
        public bool IsEmpty => true;

        /// <summary>
        /// Gets a value indicating whether this instance has a generic register controller.
        /// </summary>
        public bool HasGenericController => false;

        /// <summary>
        /// Gets the register maps.
        /// </summary>
        public IEnumerable<IRegisterMap> RegisterMaps => Enumerable.Empty<IRegisterMap>();

        /// <summary>
        /// Gets the memory map page groups.
        /// </summary>
        public IEnumerable<PageGroup> PageGroups => Enumerable.Empty<PageGroup>();

        /// <summary>
        /// Gets the memory map bit fields.
        /// </summary>
        public IEnumerable<IBitField> BitFields => Enumerable.Empty<IBitField>();

        /// <summary>
        /// Gets the device parameters.
        /// </summary>
        /// <value>The device parameters.</value>
        public IDeviceParameterCollection Parameters => DeviceParameterCollection.Empty;

        /// <summary>
        /// Gets the functional group collection in-use on this memory map.
        /// </summary>
        public IEnumerable<IFunctionalGroup> FunctionalGroups => Enumerable.Empty<IFunctionalGroup>();

        /// <summary>
        /// Initializes the register controller implementation for the memory map.
        /// </summary>
        /// <param name="registerController">The register controller.</param>
        public void InitializeRegisterController(IRegisterController registerController)
        {
        }

        /// <summary>
        /// Initializes the access control.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public void InitAccessControl(IAccessProvider provider)
        {
        }
    }
}
