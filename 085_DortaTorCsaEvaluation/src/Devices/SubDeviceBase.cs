/*
 * Base for a sub device: a named node in the object tree that acts as a device but borrows
 * parameters, sequences, wizards, validation manager and enable hierarchy from its parent device,
 * owning only its device block and children. The constructor and each ParentChanged event resolve
 * the parent device again and drop the cached access provider. CreateDeviceBlock builds the block
 * from a device model XML in the plugin directory or from a generated minimal model. SerializeNode
 * and DeSerializeNode recurse through nested sub devices.
 */
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Schemas;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Enums;
using DortaTor.Csa.ThreadSafe;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
namespace DortaTor.Csa.Evaluation.Devices
{
    public abstract class SubDeviceBase : ObjectNode<IObjectNode, SubDeviceBase>, ISubDeviceNode, IXElementSerializable
    {
        private string deviceModelPath;
        private IAccessProvider accessProvider;
        private bool disposed;
        protected SubDeviceBase()
        {
            AllowsRename = true;
            ResolveParent();
            ParentChanged += (sender, args) => ResolveParent();
        }

        [XmlAttribute("Name", Namespace = "DortaTor/Csa/Evaluation/Devices/SubDevices.xsd")]
        public string SubDeviceName
        {
            get => Name;
            set => Name = value;
        }

        [XmlAttribute("DeviceModelPath", Namespace = "DortaTor/Csa/Evaluation/Devices/SubDevices.xsd")]
        public string DeviceModelPath
        {
            get
            {
                if (string.IsNullOrEmpty(deviceModelPath))
                {
                    // Filled lazily from the component path: a sub device Motor under node Axis
                    // under a component with ComponentId Drive gets
                    // Drive.Axis.Motor.DeviceModel.xml. Setting a non-empty value overrides this.
                    deviceModelPath = GetComonentPath() + ".DeviceModel.xml";
                }

                return deviceModelPath;
            }

            set
            {
                deviceModelPath = value;
            }
        }

        [XmlAttribute("WizardId", Namespace = "DortaTor/Csa/Evaluation/Devices/SubDevices.xsd")]
        public string WizardId { get; set; }

        [XmlAttribute("InheritParentWizard", Namespace = "DortaTor/Csa/Evaluation/Devices/SubDevices.xsd")]
        public bool InheritParentWizard { get; set; } = false;

        [XmlAttribute("HideToolbarContent", Namespace = "DortaTor/Csa/Evaluation/Devices/SubDevices.xsd")]
        public bool HideToolbarContent { get; set; } = false;

        [XmlAttribute("TreeGroupId", Namespace = "DortaTor/Csa/Evaluation/Devices/SubDevices.xsd")]
        public string TreeGroupId { get; set; }

        [XmlIgnore]
        public IPlugin SourcePlugin => (Parent as IPluginArtefact)?.SourcePlugin;

        /// <summary>
        /// Taken from the first ancestor that is an IAccessControlledResource and cached;
        /// ResolveParent clears the cache. When no such ancestor exists the result is null, and the
        /// search repeats on the next read.
        /// </summary>
        public IAccessProvider AccessControl => accessProvider ?? (accessProvider = this.FirstParentOfType<IAccessControlledResource>()?.AccessControl);

        [XmlIgnore]
        public virtual IDeviceBlock DeviceBlock { get; private set; }

        /// <summary>
        /// These members forward to ParentDevice, which Dispose sets to null, so reading them after
        /// disposal throws NullReferenceException.
        /// </summary>
        [XmlIgnore]
        public virtual IDeviceParameterCollection Parameters => ParentDevice.Parameters;

        [XmlIgnore]
        public virtual DeviceParameterEnableHierarchy EnableHierarchy => ParentDevice.EnableHierarchy;

        [XmlIgnore]
        public virtual IDeviceSequenceCollection Sequences => ParentDevice.Sequences;

        [XmlIgnore]
        public virtual Wizard.IWizardCollection Wizards => ParentDevice.Wizards;

        [XmlIgnore]
        public virtual DeviceValidationManager ValidationManager => ParentDevice.ValidationManager;

        [XmlIgnore]
        public virtual IEnumerable<IDevice> ChildDevices => Children;

        protected IDevice ParentDevice { get; private set; }

        public void EnableBindings()
        {
            ParentDevice.EnableBindings();
        }

        public void DisableBindings()
        {
            ParentDevice.DisableBindings();
        }

        public void InitAccessControl(IAccessProvider provider)
        {
            // Only the provider the ancestors already supply is accepted; any other value throws.
            if (provider != AccessControl)
            {
                throw new InvalidOperationException("AccessControl for a SubDevice must be its parent's AccessControl!");
            }
        }

        public void CreateDeviceBlock(IObjectNode parent, IDeviceBlockFactory factory)
        {
            parent.AssertNotNull(nameof(parent));
            factory.AssertNotNull(nameof(factory));
            if (!string.IsNullOrEmpty(DeviceModelPath))
            {
                var path = DeviceModelPath;
                try
                {
                    // The recursive search uses DeviceModelPath as the file pattern and keeps the
                    // first hit whose full path ends with it; the second lambda builds an
                    // IOException naming the sub device.
                    ExceptionExtensions.ThrowOnError<IOException>(
                        () =>
                        {
                            path = Directory.GetFiles(parent.GetPluginDir(), DeviceModelPath, SearchOption.AllDirectories).FirstOrDefault(filepath => filepath.EndsWithOrdinal(DeviceModelPath));
                        },
                        ex => new IOException($"Error loading sub device {DeviceModelPath}.", ex));

                    // When no file matches, a generated DeviceModel element of type SubDevice
                    // naming the component path is used, so a block is created either way.
                    if (!string.IsNullOrEmpty(path))
                    {
                        var deviceModel = XElement.Load(path);
                        DeviceBlock = factory.CreateDeviceBlock(deviceModel);
                    }
                    else
                    {
                        var deviceModel = new XElement(Namespaces.SubDeviceNamespace + "DeviceModel")
                            .AddAttribute("DeviceType", "SubDevice")
                            .AddAttribute("Component", GetComonentPath());
                        DeviceBlock = factory.CreateDeviceBlock(deviceModel);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure ends up as InvalidDataException. path then holds DeviceModelPath
                    // if the search failed, null if no file matched, or the found file if loading
                    // or the factory failed.
                    throw new InvalidDataException($"Error loading device model XML from {path}", ex);
                }
            }
        }

        public IEnumerable<string> GetPluginFiles(PluginFileType fileType)
        {
            return (Parent as IPluginArtefact)?.GetPluginFiles(fileType) ?? Enumerable.Empty<string>();
        }

        public virtual XElement SerializeNode()
        {
            var info = new XElement("SubDevice");
            info.SetAttributeValue("Name", Name);
            if (Parameters != null)
            {
                Parameters.Serialize(info);
            }

            // Only children that are SubDeviceBase are written, each as a nested SubDevice
            // element, recursively.
            Children.OfType<IObjectNode>().OfType<SubDeviceBase>().ForEach(ch =>
            {
                info.Add(ch.SerializeNode());
            });
            return info;
        }

        public virtual void DeSerializeNode(XElement info)
        {
            if (info.Name == "SubDevice")
            {
                // Parameters are read only when the Name attribute equals this node's Name; a
                // missing attribute reads as an empty string.
                if (Name.Equals(info.AttributeValue("Name", string.Empty)))
                {
                    Parameters.Deserialize(SubDeviceName, info);
                }

                // Each child sub device receives every child element and loads parameters only
                // from the one carrying its own name: elements for A and B both reach child A,
                // which loads from A.
                Children.OfType<IObjectNode>().OfType<SubDeviceBase>().ForEach(subChild =>
                {
                    foreach (var element in info.Elements())
                    {
                        subChild.DeSerializeNode(element);
                    }
                });
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls do nothing. Children are disposed first, then
            // the device block if it is IDisposable, and the references are cleared last.
            if (!disposed && disposing)
            {
                Children.ForEach(x => x.Dispose());
                this.DeviceBlock.RunIfType<IDisposable>(b => b.Dispose());
                ParentDevice = null;
                DeviceBlock = null;
                disposed = true;
            }
        }

        private void ResolveParent()
        {
            // A parent that is not an IDevice, including no parent, gives a new VirtualDevice, so
            // the forwarding members have a target. The cached access provider is dropped because
            // the ancestor chain may have changed.
            ParentDevice = Parent as IDevice ?? new VirtualDevice();
            accessProvider = null;
        }

        private string GetComonentPath()
        {
            // Walks up, prepending each ancestor's name, until the first IComponentInfoProvider:
            // its ComponentId is prepended instead and ends the walk. Without one, names up to the
            // root are used, giving for example Axis.Motor.
            var comPath = Name;
            IObjectNode parent = this.Parent;
            while (parent != null)
            {
                if (parent is IComponentInfoProvider comInfo)
                {
                    comPath = comInfo.Info.ComponentId + "." + comPath;
                    break;
                }
                else
                {
                    comPath = parent.Name + "." + comPath;
                }

                parent = parent.Parent;
            }

            return comPath;
        }
    }
}
