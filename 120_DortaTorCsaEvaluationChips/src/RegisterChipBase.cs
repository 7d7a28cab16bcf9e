/*
 * Builds a register-based chip device around a memory-map proxy, which every constructor creates
 * and adds as a child. InitializeMemoryMap finds a space file, TryLoadMemoryMap loads it and
 * subscribes to each register's DataChanged, and Dispose removes those handlers. The
 * dirtyRegisters set holds the ids of dirty registers, and NotifyDirtyState is raised only when
 * the set turns empty or non-empty. SerializeNode and DeSerializeNode write and read a "Chip"
 * element holding parameters, register maps, page groups and sub-devices, then hand the element to
 * the subclass hooks DoSerializeNode and DoDeSerializeNode.
 */
#define CODE_ANALYSIS

namespace DortaTor.Csa.Evaluation.Chips
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Control;
    using Csa;
    using Csa.Interfaces;
    using Devices;
    using Devices.Parameters;
    using Interfaces;
    using Logging;
    using MemoryMap;
    using MemoryMap.Paged;
    using Objects;
    using Plugins;
    using ThreadSafe;
    using Validation;
    using Path = System.IO.Path;

    /// <summary>
    /// Provides a base implementation for C# based chip devices.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Need to use internal names of classes in documenation; must suppress spell-check of these names.")]
    public abstract class RegisterChipBase : ChipBase, IMemoryMapDevice, IXElementSerializable
    {
        /// <summary>
        /// UniqueIds of the registers that are currently dirty; whether the set is empty is the
        /// chip-level dirty state passed to NotifyDirtyState.
        /// </summary>
        private readonly HashSet<string> dirtyRegisters;
        private readonly MemoryMapProxy memoryMapProxy;
        private IRegisterControllerFactory registerControllerFactory;
        /// <summary>
        /// Created lazily on the first version mismatch in DeSerializeNode; its "Session" messages
        /// are cleared at the start of each deserialization and on dispose.
        /// </summary>
        private ValidationMessageProvider sessionValidation;

        /// <summary>
        /// Every constructor creates the dirty set and a proxy and adds the proxy as a child; this
        /// one also takes Info and Name from the component info.
        /// </summary>
        protected RegisterChipBase(IComponentInfo info, IRegisterController registerController, IMemoryMap memoryMap)
        {
            this.dirtyRegisters = new HashSet<string>();
            this.Info = info;
            this.Name = info.Name;
            this.memoryMapProxy = new MemoryMapProxy(registerController, memoryMap);
            this.AddChild(this.memoryMapProxy);
        }

        protected RegisterChipBase(IRegisterController registerController, IMemoryMap memoryMap)
        {
            this.dirtyRegisters = new HashSet<string>();
            this.memoryMapProxy = new MemoryMapProxy(registerController, memoryMap);
            this.AddChild(this.memoryMapProxy);
        }

        protected RegisterChipBase(IMemoryMap memoryMap)
        {
            this.dirtyRegisters = new HashSet<string>();
            this.memoryMapProxy = new MemoryMapProxy(memoryMap);
            this.AddChild(this.memoryMapProxy);
        }

        protected RegisterChipBase(IRegisterController registerController)
        {
            this.dirtyRegisters = new HashSet<string>();
            this.memoryMapProxy = new MemoryMapProxy(registerController);
            this.AddChild(this.memoryMapProxy);
        }

        protected RegisterChipBase()
        {
            this.dirtyRegisters = new HashSet<string>();
            this.memoryMapProxy = new MemoryMapProxy();
            this.AddChild(this.memoryMapProxy);
        }

        /// <summary>
        /// Exposes the proxy created in the constructor, so chip code always works through the same
        /// object whatever map is loaded later.
        /// </summary>
        public IMemoryMap MemoryMap => memoryMapProxy;

        public virtual BitAccessMode GlobalBitAccessMode => BitAccessMode.ReadWrite;

        [Obsolete("Property is deprecated, use the SpaceFile attribute in your chip extension instead.")]
        public virtual string MemoryMapFileNameOverride => string.Empty;

        /// <summary>
        /// When set, InitializeMemoryMap tries this file first, relative to the folder of the
        /// extensions path, before the default names.
        /// </summary>
        public string SpaceFilename { get; internal set; }

        public string SVGFilename { get; internal set; }

        /// <summary>
        /// Passed to the proxy together with the space file path each time a map is loaded.
        /// </summary>
        public string PageFilename { get; internal set; }

        internal IRegisterControllerFactory RegisterControllerFactory
        {
            get => registerControllerFactory;
            set => registerControllerFactory = value;
        }

        /// <summary>
        /// Output order is attributes, parameters, register maps, page groups, then an optional
        /// "Children" wrapper. The subclass hook gets the filled element, and whatever it returns
        /// is the result.
        /// </summary>
        public XElement SerializeNode()
        {
            XElement chipInfo = new XElement("Chip");
            chipInfo.SetAttributeValue("Id", Info.ComponentId);
            chipInfo.SetAttributeValue("InstanceName", Name);
            // A chip without a source plugin writes an empty Version, which DeSerializeNode
            // compares against later.
            chipInfo.SetAttributeValue("Version", SourcePlugin?.SemanticPackageVersion ?? string.Empty);

            InternalParameters.Serialize(chipInfo);

            if (MemoryMap != null)
            {
                SerializeElements(MemoryMap.RegisterMaps, chipInfo);
                SerializeElements(MemoryMap.PageGroups, chipInfo);
            }

            IEnumerable<IObjectNode> children = Children.OfType<IObjectNode>();
            // The wrapper is added when any child is an IObjectNode, but only children that are
            // also IXElementSerializable are written, so it can be empty.
            if (children.Count() > 0)
            {
                var wrapper = new XElement("Children");
                children.OfType<IXElementSerializable>().ForEach(ch => wrapper.Add(ch.SerializeNode()));
                chipInfo.Add(wrapper);
            }

            return DoSerializeNode(chipInfo);
        }

        public void DeSerializeNode(XElement element)
        {
            // Old session messages are cleared before the element is checked, so even an ignored
            // element removes them.
            sessionValidation?.ClearMessages(this, "Session");

            // An element with another name or component id is ignored without error or message.
            if (element.Name != "Chip" || element.AttributeValue("Id", string.Empty) != Info.ComponentId)
            {
                return;
            }

            var versionInSession = element.AttributeValue("Version", string.Empty);
            var versionOfChip = SourcePlugin?.SemanticPackageVersion ?? string.Empty;

            // The case-insensitive version check only adds an information message; loading goes on
            // with the mismatched data.
            if (!versionInSession.EqualsIgnoreCase(versionOfChip))
            {
                if (sessionValidation == null)
                {
                    sessionValidation = ValidationMessageService.OpenProvider(this.GetPath());
                }

                sessionValidation.AddMessage(
                    this,
                    "Session",
                    ValidationMessageType.Information,
                    ValidationMessageCode.Unspecified,
                    "Please make sure your parameters were loaded correctly. This session file was saved with a different version of this plug-in." + System.Environment.NewLine +
                    "Session file was saved with version " + versionInSession + ", loaded with version " + versionOfChip);
            }

            // Write access is taken before bindings are disabled. The finally block disposes it
            // (skipped when AccessControl gave none) and re-enables bindings even if a step
            // throws.
            var access = AccessControl?.GetAccess(AccessLevel.Write);
            try
            {
                DisableBindings();

                if (MemoryMap != null)
                {
                    // Register maps are matched through "Id" and page groups through "Name" as
                    // their legacy identifier attribute; see DeSerializeElements.
                    DeSerializeElements(this.MemoryMap.RegisterMaps, element, "RegisterMap", "Id");
                    DeSerializeElements(this.MemoryMap.PageGroups, element, "PageGroup", "Name");
                }

                this.InternalParameters.Deserialize(Info.ComponentId, element);

                var recurseResults = Children.OfType<IXElementSerializable>();

                // Only grandchildren are scanned, such as entries under the "Children" wrapper. A
                // "SubDevice" with a blank Name, or with no child whose name matches through
                // EqualsOrdinal, is skipped.
                element.Elements().ForEach(n =>
                {
                    foreach (var xElement in n.Elements())
                    {
                        if (xElement.Name == "SubDevice")
                        {
                            string subDeviceName = xElement.AttributeValue("Name", string.Empty);
                            if (!string.IsNullOrWhiteSpace(subDeviceName))
                            {
                                var child = recurseResults.OfType<IObjectNode>()
                                    .FirstOrDefault(c => c.Name.EqualsOrdinal(subDeviceName, true));
                                (child as IXElementSerializable)?.DeSerializeNode(xElement);
                            }
                        }
                    }
                });

                // The subclass hook runs after the memory map and parameters are restored, so it
                // sees their loaded values.
                this.DoDeSerializeNode(element);

                InternalParameters.AddDeserializedIndicatorParameter();
            }
            finally
            {
                access.RunIfNotNull(tmpAccess =>
                {
                    tmpAccess.Dispose();
                });
                EnableBindings();
            }
        }

        /// <summary>
        /// The memory map gets the same access provider as the chip, after the base class has set
        /// up its own control.
        /// </summary>
        public override void InitAccessControl(IAccessProvider provider)
        {
            base.InitAccessControl(provider);

            MemoryMap.InitAccessControl(provider);
        }

        /// <summary>
        /// Initializes the register map and attempts to form a relationship of element types.
        /// </summary>
        /// <param name="chipName">The name of the chip.</param>
        internal void InitializeMemoryMap(string chipName)
        {
            // Without a plugin or an extensions path, the proxy is initialized with no file,
            // giving an empty memory map.
            if (!this.TryGetPlugin(out var plugin) || string.IsNullOrEmpty(plugin.ExtensionsPath))
            {
                memoryMapProxy.Initialize(string.Empty, null);
                return;
            }

            InitializeMemoryMap(chipName, plugin.ExtensionsPath);
        }

        /// <summary>
        /// Errors for which RequiresThrow is false are only logged, so a failing controller leaves
        /// the chip in place without one.
        /// </summary>
        internal void InitializeRegisterController(IRegisterController ctrl)
        {
            try
            {
                this.MemoryMap.InitializeRegisterController(ctrl);
            }
            catch (Exception ex)
            {
                if (ex.RequiresThrow())
                {
                    throw;
                }

                TraceLogger.WriteLine($"Error Initializing Register controller {ctrl.GetType().StripProxyTypes()} \n" + $"  Exception message : {ex.Message}");
            }
        }

        /// <summary>
        /// The first file that exists wins: SpaceFilename, then chipName.space, then chipName.sp1,
        /// else an empty map. If the deprecated override is set, it replaces chipName before the
        /// default names are built.
        /// </summary>
        internal void InitializeMemoryMap(string chipName, string extensionsPath)
        {
            string pluginId = this.GetPluginId();
            if (string.IsNullOrWhiteSpace(chipName))
            {
                // For example, a type named "AdcChip" gives "Adc", so the defaults tried are
                // "Adc.space" and "Adc.sp1". Every "Chip" in the name is removed.
                chipName = GetType().Name.Replace("Chip", string.Empty);
            }

#pragma warning disable 618
            if (!string.IsNullOrWhiteSpace(MemoryMapFileNameOverride))
#pragma warning restore 618
            {
#pragma warning disable 618
                // Only the extension is removed, e.g. "board.space" becomes "board", so both
                // default extensions are then tried with that stem.
                chipName = Path.ChangeExtension(MemoryMapFileNameOverride, null);
#pragma warning restore 618
            }

            // extensionsPath names a file; all lookups are made in its directory.
            var extensionsFolder = Path.GetDirectoryName(extensionsPath);

            // if the memory map file was specified by an attribute, use it
            if (!string.IsNullOrEmpty(SpaceFilename))
            {
                var path = Path.Combine(extensionsFolder, SpaceFilename);

                if (TryLoadMemoryMap(path))
                {
                    //we don't give a warning if we load an override
                    return;
                }

                // A warning is logged when the named file does not load, and the search then falls
                // back to the default names.
                LoadPluginValidationProvider.AddMessage(pluginId, ValidationMessageType.Warning, ValidationMessageCode.FileReadError, "Could not load memory map file " + SpaceFilename);
            }

            // otherwise, try the default space file names
            var paths = "space,sp1".Split(',').Select(x => chipName + "." + x);
            // ".space" is tried before ".sp1", so when both exist only the .space file is loaded.
            foreach (var subPath in paths)
            {
                var ext = Path.GetExtension(subPath);
                var path = Path.Combine(extensionsFolder, subPath);
                if (TryLoadMemoryMap(path))
                {
                    // Loading a default file while SpaceFilename is set means the named file
                    // failed, so an information message says which file was used instead.
                    if (!string.IsNullOrEmpty(SpaceFilename))
                    {
                        LoadPluginValidationProvider.AddMessage(pluginId, ValidationMessageType.Information, ValidationMessageCode.MissingFile, "Could not load " + SpaceFilename + ", loaded " + subPath + " instead");
                    }
                    //// check if we loaded an sp1 file
                    if (ext == ".sp1")
                    {
                        //// check if the .sp1 file is newer than the last generation of sp1 (which should not happen)
                        var lastGeneratedDate = Csa.Evaluation.MemoryMap.MemoryMap.SpaceFileBuildDate;
                        // The proxy is cast to IDatedElement to read the build date of the map
                        // just loaded. A date equal to or later than SpaceFileBuildDate adds an
                        // information message.
                        var elementDate = ((IDatedElement)MemoryMap).BuildDate;

                        if (elementDate.CompareTo(lastGeneratedDate) >= 0)
                        {
                            LoadPluginValidationProvider.AddMessage(pluginId, ValidationMessageType.Information, ValidationMessageCode.Unspecified, "Please note, .sp1 files generated after " + lastGeneratedDate.ToLocalTime().ToLongDateString() + " should be replaced with a .space file where possible to ensure continued and up to date support in ACE.");
                        }
                    }
                    return;
                }
            }

            // no space file was found, load an empty memory map
            memoryMapProxy.Initialize(string.Empty, null);
        }

        /// <summary>
        /// Receives the element already filled by SerializeNode; the element it returns is the
        /// serialized chip.
        /// </summary>
        protected abstract XElement DoSerializeNode(XElement info);

        /// <summary>
        /// Called inside the write-access and disabled-bindings section, after the standard parts
        /// are restored.
        /// </summary>
        protected abstract void DoDeSerializeNode(XElement info);

        /// <summary>
        /// Disposes of the device, releasing all acquired resources.
        /// </summary>
        /// <param name="disposing">A flag indicating whether or not disposing is taking place.</param>
        /// <remarks>This method implements <see cref="DisposableBase.Dispose(bool)"/>.</remarks>
        protected override void Dispose(bool disposing)
        {
            // Removes the DataChanged handlers added by TryLoadMemoryMap, so registers stop
            // calling back into a disposed chip.
            if (disposing)
            {
                this.sessionValidation?.ClearMessages(this, "Session");

                this.MemoryMap.RegisterMaps.SelectMany(rm => rm.Registers).ForEach(r => r.DataChanged -= RegisterOnDataChanged);
            }

            base.Dispose(disposing);
        }

        protected override void OnNameChanged(ValueChangedEventArgs<string> e)
        {
            // The proxy updates its name before the base raises the change.
            memoryMapProxy.UpdateNameFromParent();

            base.OnNameChanged(e);
        }

        /// <summary>
        /// Callers see the memory map's parameters together with the chip's own in one collection.
        /// </summary>
        protected override IDeviceParameterCollection GetParameterCollection()
        {
            return new MultipleDeviceParameterCollection(
                MemoryMap.Parameters, base.GetParameterCollection());
        }

        /// <summary>
        /// Non-paged registers get their default data directly. Paged registers are reset page by
        /// page, since a single Data assignment would not reach each page.
        /// </summary>
        protected override void DoRestoreParameterDefaults(Func<IDeviceParameter, bool> filter)
        {
            // exclude page registers. as they will not get put into default pages correctly.
            var normalRegisters = MemoryMap.RegisterMaps.SelectMany(map => map.Registers).Where(reg => !typeof(IPagedRegister).IsAssignableFrom(reg.GetType()));
            var paged = MemoryMap.RegisterMaps.SelectMany(map => map.Registers).OfType<IPagedRegister>();
            foreach (var nrml in normalRegisters)
            {
                nrml.Data = nrml.GetData(DeviceDataLevel.Default);
            }

            foreach (var paginated in paged)
            {
                foreach (var page in paginated.PageGroup.Pages)
                {
                    paginated.SetData(page.Index, paginated.GetData(page.Index, DeviceDataLevel.Default));
                }
            }
        }

        /// <summary>
        /// Appends each element's node to the chip element in enumeration order.
        /// </summary>
        private static void SerializeElements<TMapElement>(IEnumerable<TMapElement> mapElements, XElement chipInfo)
            where TMapElement : IXElementSerializable
        {
            mapElements.ForEach(element => chipInfo.Add(element.SerializeNode()));
        }

        /// <summary>
        /// Each node is matched in three steps: its UniqueId attribute, then the legacy attribute
        /// against Name, then the legacy attribute against UniqueId. The first match wins, and a
        /// node with no match is skipped.
        /// </summary>
        private static void DeSerializeElements<TMapElement>(IEnumerable<TMapElement> mapElements, XElement chipInfo, string elementName, string oldIdAttributeName)
            where TMapElement : class, IXElementSerializable, IMemoryMapElement
        {
            foreach (var node in chipInfo.Elements(elementName))
            {
                string oldId = node.AttributeValue(oldIdAttributeName, string.Empty);

                ////Prefer the unique id
                var serializable = mapElements
                    .FirstOrDefault(me => me.UniqueId == node.AttributeValue("UniqueId", string.Empty));

                if (serializable == null)
                {
                    // Use the id attribute in the session file which specifies an old style plugin Id.
                    serializable = mapElements
                        .FirstOrDefault(me => me.Name == oldId);
                }

                ////Try the the new style Id to at least get something.
                if (serializable == null)
                {
                    serializable = mapElements
                        .FirstOrDefault(me => me.UniqueId == oldId);
                }

                serializable.RunIfNotNull(ser =>
                {
                    ser.DeSerializeNode(node);
                });
            }
        }

        private static void DeSerializeSubDevices(SubDeviceBase subDevice, XElement node)
        {
            subDevice.DeSerializeNode(node);
        }

        /// <summary>
        /// Attempts to load the memory map from the specified path.
        /// </summary>
        /// <param name="path">The path to the memory map file.</param>
        /// <returns><c>true</c> if the memory map was loaded; otherwise, <c>false</c>.</returns>
        private bool TryLoadMemoryMap(string path)
        {
            // A missing file returns false and leaves the proxy as it was, so the caller can try
            // the next candidate.
            if (!File.Exists(path))
            {
                return false;
            }

            memoryMapProxy.Initialize(path, PageFilename);

            // Each register gets a handler, and the dirty set is seeded from the register's
            // current state.
            foreach (var register in MemoryMap.RegisterMaps.SelectMany(rm => rm.Registers))
            {
                register.DataChanged += RegisterOnDataChanged;
                CacheDirty(register.UniqueId, register.IsDirty());
            }

            // Raised once after loading, whether or not the state changed, so listeners start from
            // the loaded map.
            NotifyDirtyState(dirtyRegisters.Any());

            return true;
        }

        /// <summary>
        /// Notifies only on a transition. For example, the first dirty register moves the set from
        /// 0 to 1 entries and raises true; a second one moves it to 2 and raises nothing.
        /// </summary>
        private void RegisterOnDataChanged(object sender, DeviceDataChangedEventArgs deviceDataChangedEventArgs)
        {
            if (sender is IRegister register)
            {
                var wasDirty = dirtyRegisters.Any();
                CacheDirty(register.UniqueId, register.IsDirty());

                var isDirty = dirtyRegisters.Any();
                if (isDirty != wasDirty)
                {
                    NotifyDirtyState(isDirty);
                }
            }
        }

        /// <summary>
        /// Keyed by UniqueId, so registers that share a UniqueId share one entry, and repeated
        /// calls with the same state change nothing.
        /// </summary>
        private void CacheDirty(string key, bool isDirty)
        {
            if (isDirty && !dirtyRegisters.Contains(key))
            {
                dirtyRegisters.Add(key);
            }
            else if (!isDirty && dirtyRegisters.Contains(key))
            {
                dirtyRegisters.Remove(key);
            }
        }
    }
}
