/*
 * Exposes an existing memory map as a renamable object node by holding it and forwarding every
 * memory map member to it, with only the name copied into the node. Register controller setup is
 * the one member that adds steps: the controller's parent is set to this adapter, and the
 * controller is wrapped before the inner map receives it.
 */
using System.Collections.Generic;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Objects;
using DortaTor.Csa.ThreadSafe;

namespace DortaTor.Csa.Evaluation.Chips
{
    internal class MemoryMapObjectNodeAdapter : ObjectNode<IObjectNode, IObjectNode>, IMemoryMap, IMemoryMapElement
    {
        /// <summary>
        /// Every memory map query and initialization call is delegated to this instance.
        /// </summary>
        private IMemoryMap wrappedMemoryMap;

        internal MemoryMapObjectNodeAdapter(IMemoryMap memoryMap)
        {
            wrappedMemoryMap = memoryMap;
            // The node name is read from the wrapped map once, at construction.
            SetName(memoryMap.Name);
            AllowsRename = true;
        }

        #region IMemoryMap Members

        public string UniqueId
        {
            get
            {
                return wrappedMemoryMap.UniqueId;
            }
        }

        public bool IsEmpty
        {
            get { return wrappedMemoryMap.IsEmpty; }
        }

        public bool HasGenericController
        {
            get { return wrappedMemoryMap.HasGenericController; }
        }

        public IEnumerable<IRegisterMap> RegisterMaps
        {
            get { return wrappedMemoryMap.RegisterMaps; }
        }

        public IEnumerable<IBitField> BitFields
        {
            get { return wrappedMemoryMap.BitFields; }
        }

        /// <summary>
        /// Returns the device parameters that are defined on the device.
        /// </summary>
        public IDeviceParameterCollection Parameters
        {
            get { return wrappedMemoryMap.Parameters; }
        }

        public IEnumerable<IFunctionalGroup> FunctionalGroups
        {
            get { return wrappedMemoryMap.FunctionalGroups; }
        }

        public IEnumerable<PageGroup> PageGroups
        {
            get { return wrappedMemoryMap.PageGroups; }
        }

        public void InitializeRegisterController(IRegisterController registerController)
        {
            // The controller is parented to this adapter rather than to the wrapped map.
            registerController.Parent = this;
            // The wrapped map receives a virtual controller around the caller's controller, not
            // the controller itself.
            wrappedMemoryMap.InitializeRegisterController(new Standard.VirtualRegisterController(registerController));
        }

        public IAccessProvider AccessControl
        {
            get { return wrappedMemoryMap.AccessControl; }
        }

        public void InitAccessControl(IAccessProvider provider)
        {
            wrappedMemoryMap.InitAccessControl(provider);
        }

        #endregion
    }
}
