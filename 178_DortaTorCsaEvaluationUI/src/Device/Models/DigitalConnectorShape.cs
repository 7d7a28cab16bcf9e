/*
 * A fixed-size diagram shape drawn by an application-wide control template, carrying an editable
 * display name and label. It sets itself as DataContext so the template can bind to these
 * properties. Serialization adds one entry holding an XML element with both values to the base
 * shape's info. Deserialization reads that entry back when it is present.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using Telerik.Windows.Diagrams.Core;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    /// <summary>
    /// A representation of a digital connector
    /// </summary>
    public sealed class DigitalConnectorShape : DeviceDiagramShape
    {

        private string displayName = "Digital Connector";
        private const string DefaultLabel = "FMC";
        private string label = DefaultLabel;
        private const string SerializationNodeName = "DigitalConnectorShapeInfo";

        public DigitalConnectorShape()
        {
            // The shape starts at 80 wide by 30 high.
            Height = 30;
            Width = 80;

            DataContext = this;
            // TryFindResource returns null when the key is missing, and the as-cast then leaves
            // Template null.
            Template = Application.Current.TryFindResource("DigitalConnectorShapeTemplate") as ControlTemplate;
        }

        public override Type PropertiesEditorType
        {
            get { return typeof(DigitalConnectorShapePropertiesEditor); }
        }

        public override string DisplayName
        {
            get { return this.displayName; }
            set
            {
                this.displayName = value;
                this.OnPropertyChanged(nameof(DisplayName));
            }
        }

        public override string Description
        {
            get { return "A representation of a digital connector"; }
        }

        public string Label
        {
            get { return this.label; }
            set
            {
                this.label = value;
                this.OnPropertyChanged(nameof(this.Label));
            }
        }

        public override SerializationInfo Serialize()
        {
            SerializationInfo info = base.Serialize();

            var xml = new XElement(SerializationNodeName);
            xml.SetAttributeValue(nameof(DisplayName), DisplayName);
            xml.SetAttributeValue(nameof(Label), Label);

            // All shape-specific data sits under one key, so Deserialize can detect its absence
            // with a single check.
            info[SerializationNodeName] = xml.ToString();

            return info;
        }

        public override void Deserialize(SerializationInfo info)
        {
            // The base data is restored first so that Name is populated before it is tested below.
            base.Deserialize(info);

            if (string.IsNullOrEmpty(Name))
            {
                // Hyphens in the GUID are replaced because WPF element names may not contain them.
                // The result reads as the type name, an underscore, then the GUID with
                // underscores.
                Name = GetType().Name + "_" + Guid.NewGuid().ToString().Replace("-", "_");
            }

            // Any Blocks previously serialized which return null or do not have the xml expected for any reason will just be skipped for flexibility.
            if (!(info[SerializationNodeName] is string xmlContent))
            {
                // When the entry is missing or is not text, the field defaults "Digital Connector"
                // and "FMC" remain.
                return;
            }

            // XElement.Parse throws if the stored text is not well-formed XML. Each attribute read
            // is given the current value as its default.
            var xml = XElement.Parse(xmlContent);
            DisplayName = xml.AttributeValue(nameof(DisplayName), DisplayName);
            Label = xml.AttributeValue(nameof(this.Label), Label);
        }

    }
}
