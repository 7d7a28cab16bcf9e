namespace DortaTor.Csa.Evaluation.Chips 
{
    using Csa;
    using Control;
    using Csa.Settings;
    using System;
    using System.Xml.Serialization;
    using Factories;
    using Interfaces;
    using Logging;
    using Plugins.Extensions;
    using System.Xml.Linq;
    using Standard;

    /// <summary>
    /// Implementation of an extension point for register controllers. 
    /// <para>It supports an internal cache of register controller references that are loaded from plugin files.</para>
    /// <para>Additionaly, it supports inline creation of register controllers through the <see cref="IRegisterControllerFactory"/> implementation.</para>
    /// </summary>
    /// <seealso cref="ExtensionPoint" />
    /// <seealso cref="IRegisterControllerFactory" />
    public class RegisterControllerExtensionPoint : ExtensionPoint, IRegisterControllerFactory
    {
        #region Private Fields

        private IGenericFactory factory;
        /// <summary>
        /// Entries are only ever removed here; nothing in this class adds to this cache.
        /// </summary>
        private readonly StringKeyDictionary<IRegisterController> regCtrlrs = new StringKeyDictionary<IRegisterController>();
        /// <summary>
        /// Maps each extension id to its raw configuration. Parsing is deferred until Create is
        /// called.
        /// </summary>
        private StringKeyDictionary<ExtensionConfiguration> lazyRegisterControllerReferences =
            new StringKeyDictionary<ExtensionConfiguration>();
        private XmlSerializer registerControllerSerializer = new XmlSerializer(typeof(RegisterControllerReference));

        #endregion

        #region Public Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="RegisterControllerExtensionPoint"/> class.
        /// </summary>
        /// <param name="factory">The factory.</param>
        public RegisterControllerExtensionPoint(IGenericFactory factory) : base(typeof(IRegisterController))
        {
            factory.AssertNotNull(nameof(factory));
            this.factory = factory;
        }
        #endregion

        public IRegisterController Create(string id)
        {
            // if we have a register controller extension, use its definition to create the controller
            if (lazyRegisterControllerReferences.TryGetValue(id, out var config) && config != null)
            {
                var regController = this.factory.GetById<IRegisterController>(id);
                regController.RunIfType<RegisterControllerBase>(
                    c =>
                    {
                        try
                        {
                            // A malformed configuration is logged, and the controller is still
                            // returned without those settings.
                            var reference = registerControllerSerializer.Deserialize(config.Element.CreateReader()) as RegisterControllerReference;
                            c.DeSerializeNode(reference.ControllerReferenceAsElement());
                        }
                        catch (Exception e)
                        {
                            TraceLogger.WriteLine("Failed to deserialize register controller with id=" + id + ". Failed due to " + e.Message);
                        }
                    });
                // Asks the factory again only when the first request returned null.
                return regController ?? this.factory.GetById<IRegisterController>(id);

            }
            return this.factory.GetById<IRegisterController>(id);
        }

        public bool TryCreate(string id, out IRegisterController ctrl)
        {
            ctrl = null;
            try
            {
                // Create may throw; this converts any failure, or a null controller, into false
                // with ctrl left null.
                ctrl = this.Create(id);
                return ctrl != null;
            }
            catch (Exception e)
            {
                TraceLogger.WriteLine("Failed to create register controller with id=" + id + ". Failed due to " + e.Message);
                return false;
            }
        }

        public void Release(IRegisterController ctrl)
        {
            this.factory.Release(ctrl);
        }

        protected override void DoProcess(Extension extension)
        {
            try
            {
                // Adding a duplicate extension id throws inside the dictionary; it is logged and
                // the first configuration is kept.
                lazyRegisterControllerReferences.Add(extension.ExtensionId, extension.ExtensionConfiguration);
            }
            catch (Exception e)
            {
                TraceLogger.WriteLine("Action failed do to " + e.Message + " with extension: " + extension.ExtensionId);
            }
        }

        protected override bool DoRemoveExtension(Extension extension)
        {
            try
            {
                // Any parse failure makes the removal report false. The lazy reference is
                // removed first.
                lazyRegisterControllerReferences.Remove(extension.ExtensionId);
                var reference = registerControllerSerializer.Deserialize(extension.ExtensionConfiguration.Element.CreateReader()) as RegisterControllerReference;
                regCtrlrs.Remove(reference.RegisterControllerId);
                return true;
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch
            {
                return false;
            }
#pragma warning restore CA1031 // Do not catch general exception types
        }
    }

    public class RegisterControllerReference
    {
        /// <summary>
        /// The id of the register controller
        /// </summary>
        [XmlAttribute("RegisterControllerId")]
        public string RegisterControllerId { get; set; }

        /// <summary>
        /// Gets or sets the settings property value.
        /// </summary>
        [XmlElement("Setting", typeof(ConfigurationSetting), IsNullable = false)]
        public ConfigurationSetting[] Settings { get; set; }

        /// <summary>
        /// Takes the reference object and constructs an xml element that can be taken in by DeSerializeNode. 
        /// </summary>
        /// <returns>An element with all the information necessary to configure a register controller</returns>
        public XElement ControllerReferenceAsElement()
        {
            XElement xmlInfo = new XElement("RegisterControllerReference");
            xmlInfo.SetAttributeValue("RegisterControllerId", RegisterControllerId);
            // Each setting becomes an attribute named after it; a later setting with the same name
            // overwrites the earlier one, and a null Settings array adds no attributes.
            Settings?.ForEach(setting =>
                    {
                        xmlInfo.SetAttributeValue(setting.Name, setting.Value);
                    });
            return xmlInfo;
        }
    }
}
