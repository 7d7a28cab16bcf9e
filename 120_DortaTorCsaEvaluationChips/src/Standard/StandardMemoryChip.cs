/*
 * A register-based chip whose whole configuration comes from an XML extension element.
 * ProcessExtensionConfiguration deserializes that element into a StandardMemoryChipLoader, using a
 * static XmlSerializer that InitSerializer builds on a background task. Initialize then copies the
 * loader's files, flags, sequences, device block, wizards, GPIO ports, register controller,
 * parameters, custom nodes, toolbar and sub-devices onto the chip. InitSerializer must have run
 * before the first load, because MaterializeLoader waits on its task. Failures in resolving the
 * register controller or a sub-device, and missing required sequences, become plug-in validation
 * messages while loading carries on.
 */
using System;
using DortaTor.Csa.Evaluation.Chips.Attributes;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.Chips.Standard
{
    using DortaTor.Csa.Config;
    using DortaTor.Csa.Evaluation.Control;
    using DortaTor.Csa.Evaluation.Device.Interfaces;
    using DortaTor.Csa.Evaluation.Chips.Extensions;
    using DortaTor.Csa.Evaluation.MemoryMap;
    using DortaTor.Csa.Evaluation.CustomNodes;
    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.Evaluation.Devices.Interfaces;
    using DortaTor.Csa.Evaluation.Gpio;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Plugins;
    using DortaTor.Csa.Plugins.Extensions;
    using DortaTor.Csa.Evaluation.Devices.Sequences;
    using DortaTor.Csa.Evaluation.Schemas;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// <para>
    /// Standard implementation of the <see cref="R:DortaTor.Csa.Evaluation.Chips.IChip"/> interface.
    /// </para>
    /// </summary>
    /// <remarks>
    /// <para>
    /// The persistence of the object is done through
    /// <see cref="T:DortaTor.Csa.Evaluation.Chips.Standard.StandardMemoryChipLoader"/>.
    /// </para>
    /// </remarks>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Need to use internal names of classes in documenation; must suppress spell-check of these names.")]
    public class StandardMemoryChip : RegisterChipBase, IExtensionConfigurationProcessor
    {
        #region Internal Fields

        /// <summary>
        /// Value should be used if information loaded should correspond to the information that hardware contains.
        /// </summary>
        public const IRegisterController UseMockRegisterController = null;

        /// <summary>
        /// Value should be used if default memory map value is to be used.
        /// </summary>
        public const IMemoryMap UseEmptyMemoryMap = null;

        /// <summary>
        /// Shared by every instance. It is assigned on the task started by InitSerializer and only
        /// read after that task has been waited on.
        /// </summary>
        private static XmlSerializer serializer;

        /// <summary>
        /// Null until InitSerializer first runs; later calls find it set and start no second task.
        /// </summary>
        private static Task serializerTask;

        #endregion

        #region Construct/Destruct

        /// <summary>
        /// <para>
        /// Initializes a new instance of the <see cref="StandardMemoryChip"/> class.
        /// </para>
        /// </summary>
        public StandardMemoryChip()
        {
        }

        public StandardMemoryChip(IMemoryMap memoryMap)
            : base(memoryMap)
        {
        }

        public StandardMemoryChip(IRegisterController registerController)
            : base(registerController)
        {
        }

        public StandardMemoryChip(IRegisterController registerController, IMemoryMap memoryMap)
            : base(registerController, memoryMap)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a Device Block Factory to facilitate the creation of DeviceBlocks for SubDevices.
        /// </summary>
        public IDeviceBlockFactory DeviceBlockFactory { get; internal set; }

        #endregion

        #region Public Methods and Operators

        public virtual void ProcessExtensionConfiguration(ExtensionConfiguration configuration)
        {
            // The reader is created from the configuration's XML element and is disposed by the
            // using block once Initialize returns.
            using (XmlReader reader = configuration.Element.CreateReader())
            {
                this.Initialize(MaterializeLoader(reader));
                reader.Close();
            }
        }

        internal static void InitSerializer()
        {
            if (serializerTask == null)
            {
                // The XmlSerializer is constructed on a separate task, and MaterializeLoader
                // blocks on that task with Wait before deserializing.
                serializerTask = new Task(() =>
                {
                    serializer = new System.Xml.Serialization.XmlSerializer(typeof(StandardMemoryChipLoader));
                });
                serializerTask.Start();
            }

        }

        #endregion

        #region Methods

        /// <summary>
        /// Order matters here. DeviceBlockFactory must be set beforehand, or neither the chip nor
        /// its sub-devices get a device block. Sequences are initialized before
        /// CheckRequiredSequences runs at the end. Each optional loader section is skipped when it
        /// is null.
        /// </summary>
        protected void Initialize(StandardMemoryChipLoader loader)
        {
            this.Info = loader.Info;
            this.Name = loader.Info.Name;
            this.SpaceFilename = loader.SpaceFile;
            this.SVGFilename = loader.SVGFile;
            this.PageFilename = loader.PageFile;
            this.NavigationControl.HideToolbarContent = loader.HideToolbarContent;
            this.NavigationControl.TreeGroupId = loader.TreeGroupId;

            this.ConfigStore.CheckPathsAndAddConfigs(loader.ProtocolConfig, this.PluginDirectory);

            if (loader.Sequence != null)
            {
                InternalSequences.InitSequences(this, loader.Sequence);
            }

            if (this.DeviceBlockFactory != null)
            {
                this.DeviceBlock = this.DeviceBlockFactory.CreateDeviceBlock(loader.DeviceModel);
            }

            if (loader.Wizards != null)
            {
                Wizards.Init(this, loader.Wizards);
            }

            if (loader.GpioPortDefinitions != null)
            {
                InitGpioPortDefinitions(loader.GpioPortDefinitions);

            }

            try
            {
                if (loader.RegisterControllerReference != null)
                {
                    var id = loader.RegisterControllerReference.RegisterControllerId;
                    IRegisterController ctrl;
                    // Any exception thrown while creating, deserializing or attaching the
                    // controller reaches the catch below and becomes a ComponentResolutionError
                    // message.
                    RegisterControllerFactory.TryCreate(id, out ctrl);
                    
                    // The controller's settings are read from the loader's XML, and the memory map
                    // is initialized with the controller, only when it implements
                    // IXElementSerializable.
                    ctrl.RunIfType<IXElementSerializable>(con =>
                        {
                            con.DeSerializeNode(loader.RegisterControllerReference.ControllerReferenceAsElement());
                            this.MemoryMap.InitializeRegisterController(ctrl);
                        });
                }
            }
            catch (Exception e)
            {
                LoadPluginValidationProvider.AddMessage(this.GetPluginId(), ValidationMessageType.Error, ValidationMessageCode.ComponentResolutionError, "Register controller can not be resolved " + loader.ComponentName(), e);
            }

            if (loader.VirtualParameterDefinitions != null)
            {
                InitVirtualParameterDefinitions(loader.VirtualParameterDefinitions);
            }

            if (loader.EnableHierarchy != null)
            {
                this.EnableHierarchy.Load(loader.EnableHierarchy);
            }

            if (loader.CustomNodesDefinitions != null)
            {
                // Custom node definitions are parsed into wizard node descriptions, and each one
                // is added as a child of this chip.
                this.AddWizardNodes(this.AddChild, this.InitCustomNodesDefinitions(loader.CustomNodesDefinitions));
            }

            if (loader.CustomToolbarDefinition != null)
            {
                this.InitializeCustomToolbar(loader.CustomToolbarDefinition);
            }

            if (loader.SubDevices != null)
            {
                // A single DefaultSubDevice serializer serves every child element of SubDevices.
                // Each element is deserialized on its own, so a bad one is logged as a
                // DeserializationError and the rest still load.
                XmlSerializer devSerializer = new XmlSerializer(typeof(DefaultSubDevice));
                for (int i = 0; i < loader.SubDevices.Elements().Count(); i++)
                {
                    try
                    {
                        XElement xelement = loader.SubDevices.Elements().ElementAt(i);
                        DefaultSubDevice obj = (DefaultSubDevice)devSerializer.Deserialize(xelement.CreateReader());
                        // The toolbar settings read from the sub-device's XML are copied onto its
                        // navigation control, as is done for the chip itself above.
                        obj.NavigationControl.HideToolbarContent = obj.HideToolbarContent;
                        obj.NavigationControl.TreeGroupId = obj.TreeGroupId;
                        this.AddChild(obj);
                        // The sub-device is added as a child before its device block is created,
                        // with this chip as parent and the chip's factory.
                        obj.CreateDeviceBlock(this, this.DeviceBlockFactory);
                    }
                    catch (Exception e)
                    {
                        LoadPluginValidationProvider.AddMessage(this.GetPluginId(), ValidationMessageType.Error, ValidationMessageCode.DeserializationError, "Error deserializing " + loader.SubDevices.Elements().ElementAt(i).Name.LocalName, e);
                    }
                }
            }

            // Both are empty overrides in this class, so these calls only do work in a subclass
            // that overrides them.
            this.InitializeParameters();
            this.GenerateWizards();

            // check that the required sequences exist.
            this.CheckRequiredSequences();
        }

        /// <summary>
        /// A memory chip is applied, read back and compared through its settings sequences; each
        /// one its XML does not declare is reported to the plug-in's validation messages.
        /// </summary>
        private void CheckRequiredSequences()
        {
            // Each of the three settings sequences is checked separately, so every missing one
            // produces its own warning naming the chip and the sequence id.
            foreach (var id in new[] { DeviceSequenceId.ApplySettings, DeviceSequenceId.ReadSettings, DeviceSequenceId.DiffSettings })
            {
                if (!this.Sequences.IsSupported(id))
                {
                    LoadPluginValidationProvider.AddMessage(this.GetPluginId(), ValidationMessageType.Warning, ValidationMessageCode.MissingDependency, "Chip " + this.Name + " has no " + id + " sequence");
                }
            }
        }

        protected override void InitializeParameters()
        {
        }

        protected override void GenerateWizards()
        {
        }

        /// <summary>
        /// The element is returned unchanged, adding nothing to the serialized node;
        /// DoDeSerializeNode below likewise reads nothing back.
        /// </summary>
        protected override XElement DoSerializeNode(XElement info)
        {
            return info;
        }

        protected override void DoDeSerializeNode(XElement info)
        {
        }

        private static StandardMemoryChipLoader MaterializeLoader(XmlReader reader)
        {
            // Blocks until InitSerializer's task has finished building the serializer.
            serializerTask.Wait();
            return serializer.Deserialize(reader) as StandardMemoryChipLoader;
        }

        #endregion
    }
}
