/*
 * Describes the XML form of a chip definition for XmlSerializer: a Chip root element in its own
 * namespace. Its attributes hold file names and flags, and its child elements hold chip info,
 * protocol configurations, a register controller reference, sequence references and several raw
 * XElement sections. Those raw sections are captured by name and namespace and left for
 * StandardMemoryChip.Initialize to interpret. Only the DeviceModel and EnableHierarchy setters
 * alter the elements they receive.
 */
using System.Xml.Linq;
using System.Xml.Serialization;
using DortaTor.Csa.Config;
using DortaTor.Csa.Evaluation.Device.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Schemas;
using  DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Chips.Standard
{
    /// <summary>
    /// <para>
    /// Class used to read and write <see cref="T:DortaTor.Csa.Evaluation.Chips.Standard.StandardMemoryChipLoader"/>.
    /// </para>
    /// </summary>
    [XmlRoot(ElementName = "Chip", Namespace = "DortaTor/Csa/Evaluation/Chips/Standard/StandardMemoryChip.xsd", IsNullable = false)]
    public class StandardMemoryChipLoader : IDeviceModelProvider, IWriteStrobeBehaviour
    {
        #region Fields

        /// <summary>
        /// <para>The chip information.</para>
        /// </summary>
        private StandardChipInfo info;

        /// <summary>
        /// <para>The protocol configurations.</para>
        /// </summary>
        private Configuration[] protocolConfig;

        /// <summary>
        /// <para>The loaded sequences.</para>
        /// </summary>
        private DeviceSequenceReference[] sequence;

        /// <summary>
        /// Backing field shared by DeviceModel and DeviceModelNoNamespace, so either XML form of
        /// the device model ends up here.
        /// </summary>
        private XElement deviceModel;
        private XElement enableHierarchy;
        private RegisterControllerReference registerControllerReference;

        #endregion

        #region Public Properties

        [XmlAttribute("SpaceFile")]
        public string SpaceFile { get; set; }

        [XmlAttribute("SVGFile")]
        public string SVGFile { get; set; }

        [XmlAttribute("PageFile")]
        public string PageFile { get; set; }

        /// <summary>
        /// Like the other bool attributes, this is false when the attribute is absent.
        /// </summary>
        [XmlAttribute("WriteStrobeAccess")]
        public bool WriteStrobeAccess { get; set; }

        /// <summary>
        /// With no XML attribute on it, XmlSerializer maps this to a child element named Info.
        /// </summary>
        public StandardChipInfo Info
        {
            get { return this.info; }
            set { this.info = value; }
        }
        /// <summary>
        /// Repeated ProtocolConfig elements are collected into the array directly under Chip, with
        /// no wrapping element; Sequence below works the same way.
        /// </summary>
        [XmlElement("ProtocolConfig", typeof(Configuration))]
        public Configuration[] ProtocolConfig
        {
            get
            {
                return this.protocolConfig;
            }
            set
            {
                this.protocolConfig = value;
            }
        }


        /// <summary>
        /// IsNullable lets an element marked xsi:nil deserialize to null, and Initialize skips
        /// controller setup when the value is null.
        /// </summary>
        [XmlElement("RegisterController", typeof(RegisterControllerReference), IsNullable = true)]
        public RegisterControllerReference RegisterControllerReference
        {
            get { return registerControllerReference; }
            set { registerControllerReference = value; }
        }

        [XmlElement("Sequence", typeof(DeviceSequenceReference))]
        public DeviceSequenceReference[] Sequence
        {
            get
            {
                return this.sequence;
            }
            set
            {
                this.sequence = value;
            }
        }

        /// <summary>
        /// Catches a DeviceModel element written without a namespace. The setter passes a non-null
        /// element through SetNamespace with Namespaces.DeviceModelNamespace and stores the result
        /// through DeviceModel, so both forms read back the same.
        /// </summary>
        [XmlAnyElement("DeviceModel")]
        public XElement DeviceModelNoNamespace
        {
            get
            {
                return deviceModel;
            }
            set
            {
                DeviceModel = value == null ? null : value.SetNamespace(Namespaces.DeviceModelNamespace);
            }
        }

        /// <summary>
        /// Matches the namespaced DeviceModel element, which Initialize passes to the device block
        /// factory.
        /// </summary>
        [XmlAnyElement("DeviceModel", "DortaTor/Csa/Evaluation/DeviceModel.xsd")]
        public XElement DeviceModel
        {
            get
            {
                return deviceModel;
            }
            set
            {
                deviceModel = value;
            }
        }

        [XmlAnyElement("EnableHierarchy")]
        public XElement EnableHierarchy
        {
            get
            {
                return this.enableHierarchy;
            }

            // The received element is stored and then passed to StripNamespace, the reverse of
            // what DeviceModelNoNamespace does with its element.
            set
            {
                this.enableHierarchy = value;
                this.enableHierarchy.StripNamespace();
            }
        }

        /// <summary>
        /// Each of these any-element properties captures only an element with the given name in the
        /// given namespace. Each stays null when that element is absent, and Initialize then skips
        /// the matching section.
        /// </summary>
        [XmlAnyElement("Wizards", "DortaTor/Csa/Evaluation/Wizard/Wizard.xsd")]
        public XElement Wizards { get; set; }

        [XmlAnyElement("GpioPortDefinitions", "DortaTor/Csa/Evaluation/Gpio/GpioPortDefinition.xsd")]
        public XElement GpioPortDefinitions { get; set; }

        [XmlAnyElement("CustomNodes", "DortaTor/Csa/Evaluation/CustomNodes/CustomNodesDefinition.xsd")]
        public XElement CustomNodesDefinitions { get; set; }

        [XmlAnyElement("VirtualParameterDefinitions", "DortaTor/Csa/Evaluation/Devices/Parameters/VirtualParameterDefinition.xsd")]
        public XElement VirtualParameterDefinitions { get; set; }

        [XmlAnyElement("SubDevices", "DortaTor/Csa/Evaluation/Devices/SubDevices.xsd")]
        public XElement SubDevices { get; set; }

        [XmlAnyElement("DeviceViewToolbarDefinition", "DortaTor/Csa/Evaluation/Toolbar/DeviceViewToolbarDefinition.xsd")]
        public XElement CustomToolbarDefinition { get; set; }

        [XmlAttribute("HideToolbarContent")]
        public bool HideToolbarContent { get; set; }

        [XmlAttribute("TreeGroupId")]
        public string TreeGroupId { get; set; }

        #endregion
    }
}
