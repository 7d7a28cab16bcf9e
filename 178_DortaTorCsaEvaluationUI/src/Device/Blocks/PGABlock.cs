/*
 * Defines a two-channel programmable-gain block for the device diagram that currently forwards
 * each input unchanged to its matching output. The constructor registers two integer settings and
 * four digital-data ports and keeps them in readonly fields. Getters expose those fields so
 * editors and connection code share the objects the block computes with. CalculateOutputs copies
 * Input1 to Output and Input2 to Output2 and does not consult the gain or bias setting.
 * Serialization covers only the display label, stored as a child element of the block's node.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    public sealed class PGABlock : Block
    {
        #region Fields
        private readonly BlockProperty<int> pgaGainProperty;
        private readonly BlockProperty<int> biasSelectProperty;
        private readonly BlockPort inputSignalPort1;
        private readonly BlockPort outputSignalPort1;
        private readonly BlockPort inputSignalPort2;
        private readonly BlockPort outputSignalPort2;
        /// <summary>
        /// A new block shows this text, including the leading space, until a set or deserialization
        /// replaces it.
        /// </summary>
        private string label = " PGA";

        #endregion

        #region Constructors
        public PGABlock()
        {
            this.DisplayName = "PGA Gain";

            // Both settings start at 1. The gain setting is registered under the key
            // PGAGainProperty but is exposed below through PGAOffsetProperty.
            this.pgaGainProperty = AddProperty<int>("PGAGainProperty", 1);
            this.biasSelectProperty = AddProperty<int>("BiasSelectProperty", 1);
            // Inputs sit at 0 and outputs at 0.5 on one coordinate. The channels sit at 0.25 and
            // 0.75 on the other, pairing Input1 with Output and Input2 with Output2. Every port is
            // required.
            this.inputSignalPort1 = AddPort("Input1", BlockPortDirection.Input, 0, 0.25).AddDigitalData(isRequired: true);
            this.inputSignalPort2 = AddPort("Input2", BlockPortDirection.Input, 0, 0.75).AddDigitalData(isRequired: true);
            this.outputSignalPort1 = AddPort("Output", BlockPortDirection.Output, 0.5, 0.25).AddDigitalData(isRequired: true);
            this.outputSignalPort2 = AddPort("Output2", BlockPortDirection.Output, 0.5, 0.75).AddDigitalData(isRequired: true);
        }

        #endregion

        #region Public Properties
        public override string BlockCategory
        {
            get { return "Signal Processing Components"; }
        }
        public override string Description
        {
            get { return "A block that applies a programmable gain"; }
        }
        
        public override double DefaultHeight
        {
            // These are read from WPF application resources. A missing key makes FindResource
            // throw, and a non-double resource fails the cast.
            get { return (double)Application.Current.FindResource("mediumBlockHeight"); }
        }
        public override double DefaultWidth
        {
            get { return (double)Application.Current.FindResource("amplifierBlockWidth"); }
        }
        
        public override Type PropertiesEditorType
        {
            get { return typeof(PGABlockPropertiesEditor); }
        }
        
        public override Type RuntimeEditorType
        {
            get { return null; }
        }

        public BlockPort InputSignalPort1
        {
            get
            {
                return this.inputSignalPort1;
            }
        }

        public BlockPort InputSignalPort2
        {
            get
            {
                return this.inputSignalPort2;
            }
        }

        public BlockPort OutputSignalPort1
        {
            get
            {
                return this.outputSignalPort1;
            }
        }

        public BlockPort OutputSignalPort2
        {
            get
            {
                return this.outputSignalPort2;
            }
        }

        public string Label
        {
            get
            {
                return this.label;
            }
            set
            {
                this.label = value;
                // Change notification fires on every assignment, whether or not the text differs.
                this.OnPropertyChanged(() => Label);
            }
        }

        /// <summary>
        /// Returns the field created under the PGAGainProperty key.
        /// </summary>
        public BlockProperty<int> PGAOffsetProperty
        {
            get { return this.pgaGainProperty; }
        }

        public BlockProperty<int> BiasSelectProperty
        {
            get { return this.biasSelectProperty; }
        }

        #endregion

        #region Methods
        public override void CalculateOutputs()
        {
            // Each output takes its own channel's input, so the channels stay separate.
            this.outputSignalPort1.CopyData(this.inputSignalPort1);
            this.outputSignalPort2.CopyData(this.inputSignalPort2);
        }

        /// <summary>
        /// Called on serialization: adds block information to the given node.
        /// </summary>
        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // The label is saved as a child element so that Descendants can find it on load.
                info.Add(new XElement("Label", this.Label));
            }
        }

        /// <summary>
        /// Called on deserialization: deserializes block information from the given node.
        /// </summary>
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // This reads the first Label element anywhere below the node. First throws
                // InvalidOperationException if there is none, so loading fails for a node saved
                // without one.
                this.Label = info.Descendants("Label").First().Value;
            }
        }

        #endregion

    }
}
