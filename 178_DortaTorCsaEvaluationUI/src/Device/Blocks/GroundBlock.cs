/*
 * Defines a one-input diagram block that takes a digital signal on a port at the centre of its top
 * edge and has no outputs, so its output calculation does nothing. It carries a boolean
 * differential property that starts as true, plus a label. Only the label is written to and read
 * back from the block's XML.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Models;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    public sealed class GroundBlock : Block
    {
        #region Private Fields
        /// <summary>
        /// Set as the tooltip at construction; nothing in this class changes it afterwards.
        /// </summary>
        private const string Instructions = "Click to toggle power state.\r\n" +
                                            "Ctrl + Click to toggle differential receiver.";

        private readonly BlockProperty<Boolean> differentialProperty;
        private readonly BlockPort inputSignalPort;
        private string label = "DAC";
        #endregion

        #region Constructor

        public GroundBlock()
        {
            DisplayName = "Ground";
            ToolTip = Instructions;
            // Registered with the base Block under this name with an initial value of true, and
            // exposed through DifferentialProperty.
            differentialProperty = AddProperty("DifferentialProperty", true);
            // Placed at x 0.5, y 0, which is the centre of the top edge in the relative port
            // coordinates.
            inputSignalPort = AddPort("Input1", BlockPortDirection.Input, 0.5, 0).AddDigitalData(true);
        }

        #endregion

        #region Public Properties
        public override string BlockCategory
        {
            get { return "Common Blocks"; }
        }

        public override string Description
        {
            get { return "A block that converts a digital signal to an analog signal"; }
        }

        public override double DefaultHeight
        {
            get
            {
                return (double) Application.Current.FindResource("smallBlockHeight");
            }
        }

        public override double DefaultWidth
        {
            get
            {
                return (double)Application.Current.FindResource("smallBlockWidth");
            }
        }
        public override Type PropertiesEditorType
        {
            get
            {
                // Returns null here and in RuntimeEditorType, unlike blocks that name an editor
                // class for these properties.
                return null;
            }
        }
        public override Type RuntimeEditorType
        {
            get
            {
                return null;
            }
        }
        public BlockPort InputSignalPort
        {
            get { return inputSignalPort; }
        }

        /// <summary>Gets or sets the label for the block.</summary>
        public string Label
        {
            get { return label; }
            set { label = value; OnPropertyChanged("Label"); }
        }
        public BlockProperty<Boolean> DifferentialProperty{ get{ return differentialProperty;}}
        #endregion

        #region Private Methods

        /// <summary>
        /// Left empty because the block has no output ports to fill.
        /// </summary>
        protected override void DoCalculateOutputs()
        {
        }

        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                info.Add(new XElement("Label", Label));
            }
        }
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // Only the label is restored, and First throws when the element has no Label
                // descendant.
                Label = info.Descendants("Label").First().Value;
            }
        }
        #endregion
    }
}
