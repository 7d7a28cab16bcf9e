/*
 * Stands in for a memory map that may not be loaded yet and forwards every IMemoryMap member to
 * the wrapped map once it exists. The map is supplied through a constructor or through Initialize,
 * which either wraps an empty map at once or loads the file on a thread-pool thread. The
 * memMapBuilt event is set when the map is ready or the load has failed. CheckInitialized blocks
 * each forwarded member on that event and rethrows a stored load error. WriteStrobeAccess is
 * cached locally until the map is built and is then pushed into it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using DortaTor.Csa;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Chips
{
    /// <summary>
    /// Memory Map that can wait to load once requested.
    /// </summary>
    internal class MemoryMapProxy :
        ObjectNode<IObjectNode, IObjectNode>,
        IMemoryMap,
        IAccessControlledResource,
        IWriteStrobeBehaviour,
        IDatedElement,
        IDisposable
    {
        /// <summary>
        /// initRequired stays true, so the first forwarded access asks the parent chip to
        /// initialize the memory map.
        /// </summary>
        public MemoryMapProxy()
        {
            ModifiableNavigationControl.GenericViewName = "Memory Map";
            ModifiableNavigationControl.ViewWeight = 0;
            SetName(ModifiableNavigationControl.GenericViewName);
        }

        /// <summary>
        /// The controller is only stored here and is used when Initialize runs later.
        /// </summary>
        public MemoryMapProxy(IRegisterController controller)
        {
            ModifiableNavigationControl.GenericViewName = "Memory Map";
            ModifiableNavigationControl.ViewWeight = 0;
            this.regController = controller;
            SetName(ModifiableNavigationControl.GenericViewName);
        }

        /// <summary>
        /// Wraps the map at once. With no stored controller, Initialize(IMemoryMap) allocates the
        /// default SPI register controller.
        /// </summary>
        public MemoryMapProxy(IMemoryMap memoryMap)
        {
            ModifiableNavigationControl.GenericViewName = "Memory Map";
            ModifiableNavigationControl.ViewWeight = 0;
            this.initRequired = false;
            SetName(ModifiableNavigationControl.GenericViewName);
            this.Initialize(memoryMap);
        }

        public MemoryMapProxy(IRegisterController controller, IMemoryMap memoryMap)
            : this(controller, memoryMap, "Memory Map", 0)
        {
        }

        public MemoryMapProxy(IRegisterController controller, IMemoryMap memoryMap, string nodeName, int nodeWeight)
        {
            ModifiableNavigationControl.GenericViewName = nodeName;
            ModifiableNavigationControl.ViewWeight = nodeWeight;
            SetName(ModifiableNavigationControl.GenericViewName);
            this.initRequired = false;
            this.Initialize(controller, memoryMap);
        }

        public DateTime BuildDate
        {
            get
            {
                this.CheckInitialized();
                var datedWrappedMemoryMap = this.wrappedMemoryMap as IDatedElement;
                // Uses the static space-file build date when the wrapped map has no build date of
                // its own.
                return datedWrappedMemoryMap != null ? datedWrappedMemoryMap.BuildDate : MemoryMap.MemoryMap.SpaceFileBuildDate;
            }
        }

        public IAccessProvider AccessControl
        {
            get
            {
                this.CheckInitialized();
                return this.wrappedMemoryMap.AccessControl;
            }
        }

        public string UniqueId
        {
            get
            {
                this.CheckInitialized();
                return this.wrappedMemoryMap.UniqueId;
            }
        }

        public bool IsEmpty
        {
            get
            {
                this.CheckInitialized();
                return this.wrappedMemoryMap.IsEmpty;
            }
        }

        public bool HasGenericController
        {
            get
            {
                this.CheckInitialized();
                return this.wrappedMemoryMap.HasGenericController;
            }
        }

        public IEnumerable<IRegisterMap> RegisterMaps
        {
            get
            {
                this.CheckInitialized();
                return this.wrappedMemoryMap.RegisterMaps;
            }
        }

        public IEnumerable<IBitField> BitFields
        {
            get
            {
                this.CheckInitialized();
                return this.wrappedMemoryMap.BitFields;
            }
        }

        public IDeviceParameterCollection Parameters
        {
            get
            {
                this.CheckInitialized();
                return this.wrappedMemoryMap.Parameters;
            }
        }

        public IEnumerable<IFunctionalGroup> FunctionalGroups
        {
            get
            {
                this.CheckInitialized();
                return this.wrappedMemoryMap.FunctionalGroups;
            }
        }

        public IEnumerable<PageGroup> PageGroups
        {
            get
            {
                this.CheckInitialized();
                return this.wrappedMemoryMap.PageGroups;
            }
        }

        public bool WriteStrobeAccess
        {
            get
            {
                // WaitOne(0) only polls the event and does not block. Before the map is built, the
                // cached field is returned unchanged.
                if (this.memMapBuilt.WaitOne(0))
                {
                    this.wrappedMemoryMap.RunIfType<IWriteStrobeBehaviour>(b => { this.writeStrobeAccess = b.WriteStrobeAccess; });
                }

                return this.writeStrobeAccess;
            }

            set
            {
                // The value is kept even before the build, so Initialize can apply it to the
                // wrapped map.
                this.writeStrobeAccess = value;
                if (this.memMapBuilt.WaitOne(0))
                {
                    this.wrappedMemoryMap.RunIfType<IWriteStrobeBehaviour>(b => b.WriteStrobeAccess = value);
                }
            }
        }

        /// <summary>
        /// Replaces the virtual controller and disposes the old one. The new controller's parent
        /// becomes this proxy.
        /// </summary>
        public void InitializeRegisterController(IRegisterController registerController)
        {
            this.CheckInitialized();

            registerController.Parent = this;
            this.virtualRegisterController?.Dispose();
            this.virtualRegisterController = new Standard.VirtualRegisterController(registerController);
            this.wrappedMemoryMap.InitializeRegisterController(this.virtualRegisterController);
        }

        /// <summary>
        /// Returns at once if a map is already built. A blank or missing path records an info
        /// message and wraps an empty map synchronously. Otherwise the file is parsed in the
        /// background, and callers only wait for it when they next go through CheckInitialized.
        /// </summary>
        public void Initialize(string memoryMapFilePath, string pageFileName)
        {
            if (this.memMapBuilt.WaitOne(0))
            {
                return;
            }

            this.initRequired = false;

            string pluginId;
            // The plugin id is taken from the plugin if one is found. Otherwise it comes from the
            // component id, and then from the parent's component name.
            if (this.Parent.TryGetPlugin(out IPlugin plugin, string.Empty) && !string.IsNullOrEmpty(plugin.PluginId))
            {
                pluginId = plugin.PluginId;
            }
            else
            {
                pluginId = (this.Parent as IEvalComponent)?.Info?.ComponentId ?? this.Parent.ComponentName();
            }

            var controller = this.regController ?? this.AllocateDefaultRegisterController();

            if (string.IsNullOrWhiteSpace(memoryMapFilePath) || !File.Exists(memoryMapFilePath))
            {
                string message = !string.IsNullOrEmpty(memoryMapFilePath) ? $"Memory Map file \"{memoryMapFilePath}\" was not found and could not be loaded." : $"No Memory Map file detected, Memory Map will not be included.";
                LoadPluginValidationProvider.AddMessage(pluginId, ValidationMessageType.Info, ValidationMessageCode.MissingFile, message);
                this.Initialize(controller, MemoryMapExtensions.Empty());
                return;
            }

            ThreadPool.QueueUserWorkItem(
                obj =>
                {
                    try
                    {
                        var memoryMap = CreateMemoryMap<YodaMemoryMapFactory>(pluginId, memoryMapFilePath, pageFileName);
                        this.Initialize(controller, memoryMap);
                    }
                    catch (Exception ex)
                    {
                        // The event is set even on failure, so waiting callers get the stored
                        // error at once instead of waiting out the full timeout.
                        this.initError = ex;
                        this.memMapBuilt.Set();
                    }
                });
        }

        /// <summary>
        /// Renames only after the map is built and when the parent has a non-empty name.
        /// </summary>
        public void UpdateNameFromParent()
        {
            if (this.memMapBuilt.WaitOne(0)
                && this.Parent != null
                && !string.IsNullOrEmpty(this.Parent.Name))
            {
                SetName(this.Parent.Name.Trim() + " Memory Map");
            }
        }
        public void InitAccessControl(IAccessProvider provider)
        {
            provider.AssertNotNull(nameof(provider));
            this.CheckInitialized();
            this.wrappedMemoryMap.InitAccessControl(provider);
        }

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        /// <summary>
        /// Releases the event and the virtual controller and drops every reference to controllers
        /// and the wrapped map.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.memMapBuilt?.Dispose();
                this.memMapBuilt = null;

                this.virtualRegisterController?.Dispose();
                this.virtualRegisterController = null;

                this.regController = null;

                this.wrappedMemoryMap = null;
            }
        }

        /// <summary>
        /// 80 * 1000 = 80,000 ms, the longest time CheckInitialized waits for a load.
        /// </summary>
        private const int MaximumLoadWaitTimeMs = 80 * 1000;

        private static IMemoryMap CreateMemoryMap<T>(string pluginId, string memoryMapFilePath, string pageFileName) where T : IMemoryMapFactory, new()
        {
            return new T().CreateMemoryMap(pluginId, memoryMapFilePath, pageFileName);
        }

        /// <summary>
        /// A second call after the build is ignored. A null controller becomes a mock and a null
        /// map becomes an empty map. The wrapped map is assigned before WriteStrobeAccess is read.
        /// Because the event is still unset, that read returns the cached value, which is then
        /// pushed into the new map.
        /// </summary>
        private void Initialize(IRegisterController registerController, IMemoryMap memoryMap)
        {
            if (this.memMapBuilt.WaitOne(0))
            {
                return;
            }

            // Safe checks
            if (registerController == null)
            {
                registerController = new Standard.MockRegisterController();
            }

            if (memoryMap == null)
            {
                memoryMap = MemoryMapExtensions.Empty();
            }

            // Allow page navigation only if there is memory map content
            this.ModifiableNavigationControl.IsViewAllowed = memoryMap.RegisterMaps.SelectMany(map => map.Registers).Any();

            // Update components
            this.regController = registerController;
            this.wrappedMemoryMap = memoryMap;

            if (this.WriteStrobeAccess)
            {
                this.wrappedMemoryMap.RunIfType<IWriteStrobeBehaviour>(b => b.WriteStrobeAccess = this.WriteStrobeAccess);
            }

            // The caller's controller is wrapped in a VirtualRegisterController, and the wrapper
            // is what the memory map receives.
            this.regController.Parent = this;
            this.virtualRegisterController = new Standard.VirtualRegisterController(this.regController);
            this.wrappedMemoryMap.InitializeRegisterController(this.virtualRegisterController);

            // The name is built from the parent's trimmed name, for example "Chip" gives "Chip
            // Memory Map". Without a parent name, the map's own name is used.
            if (this.Parent != null && !string.IsNullOrEmpty(this.Parent.Name))
            {
                SetName(this.Parent.Name.Trim() + " Memory Map");
            }
            else
            {
                SetName(memoryMap.Name);
            }

            // Set last, so threads released by CheckInitialized see a fully wired map and
            // controller.
            this.memMapBuilt.Set();
        }

        private void Initialize(IMemoryMap memoryMap)
        {
            Initialize(regController ?? this.AllocateDefaultRegisterController(), memoryMap);
        }

        private IRegisterController AllocateDefaultRegisterController()
        {
            return new Standard.RaldarenSpiRegisterController();
        }

        /// <summary>
        /// Only a RegisterChipBase parent can supply a default map, through InitializeMemoryMap
        /// with an empty string. Any other parent, including none, leads to
        /// InvalidOperationException.
        /// </summary>
        private void AllocateDefaultMemoryMap()
        {
            if (this.Parent is RegisterChipBase chip)
            {
                chip.InitializeMemoryMap(string.Empty);
            }
            else
            {
                throw new InvalidOperationException("Memory Map not initialized, parameters should not be accessed in the chip constructor!");
            }
        }

        /// <summary>
        /// Order matters: default allocation is requested first, then the wait of up to 80 seconds,
        /// then a stored load error is rethrown as InvalidOperationException.
        /// </summary>
        private void CheckInitialized()
        {
            if (this.initRequired)
            {
                this.AllocateDefaultMemoryMap();
            }
            if (!this.memMapBuilt.WaitOne(MaximumLoadWaitTimeMs))
            {
                throw new TimeoutException("Memory Map is failed to load in a timely fashion and cannot be accessed.");
            }
            if (this.initError != null)
            {
                throw new InvalidOperationException("Memory Map could not be initialized, check the memory map file.", this.initError);
            }
        }

        private IRegisterController regController;
        /// <summary>
        /// Set once a map is wrapped or a background load has failed. It is never reset.
        /// </summary>
        private ManualResetEvent memMapBuilt = new ManualResetEvent(false);
        /// <summary>
        /// True only for the parameterless and controller-only constructors, until
        /// Initialize(string, string) runs.
        /// </summary>
        private bool initRequired = true;
        private Standard.VirtualRegisterController virtualRegisterController;
        /// <summary>
        /// Set only by a failed background load and then reported by every CheckInitialized call.
        /// </summary>
        private Exception initError;

        private IMemoryMap wrappedMemoryMap;
        /// <summary>
        /// Holds the write-strobe setting while no map is built, and is refreshed from the map by
        /// the getter afterwards.
        /// </summary>
        private bool writeStrobeAccess;
    }
}
