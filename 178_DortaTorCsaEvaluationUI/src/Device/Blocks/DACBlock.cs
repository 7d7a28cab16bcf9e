/*
 * Models a DAC block on the device diagram with one data input, a clock input, and either two
 * differential outputs or a single output. The constructor sets up the two-output layout with the
 * clock on the top edge. The OutputType and ClockPortPosition setters rebuild ports when those
 * choices change, and DoCalculateOutputs copies the input clock frequency to whichever outputs
 * exist. Deserialization restores both choices and the label through the same setters, so a loaded
 * block gets the matching port layout.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Blocks.Enumerations;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using DortaTor.Csa.Evaluation.UI.Device.Models;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// Class representing a group of DACs with data and clock inputs and with differential data outputs.
    /// </summary>
    public sealed class DACBlock : EnableStateOnClickBlockBase
    {
        #region Private Fields

        /// <summary>
        /// Horizontal position of the clock port, shared by the constructor and both branches of
        /// ClockPortPosition so the port keeps its x position when it moves between the top and
        /// bottom edges.
        /// </summary>
        private const double ClockPortX = 0.375;

        private readonly BlockPort inputSignalPort;
        private readonly BlockPort outputVposSignalPort;
        private BlockPort clockPort;
        /// <summary>
        /// Not readonly because OutputType removes this port and sets the field to null in
        /// single-output mode, then creates a new port when mode 0 is chosen again.
        /// </summary>
        private BlockPort outputVnegSignalPort;
        private int outputType;
        private VerticalPosition clockPortPosition;
        private string label = "DAC";
        #endregion

        #region Constructor

        public DACBlock()
        {
            DisplayName = "DAC";
            // Port locations are relative x and y values in the 0 to 1 range. Here 0.875 with 0.25
            // and 0.75 places the two outputs near the right edge, one in the upper half and one
            // in the lower half.
            outputVposSignalPort = AddPort("Output1", BlockPortDirection.Output, 0.875, 0.25)
                .AddDigitalData(true);
            outputVnegSignalPort = AddPort("Output2", BlockPortDirection.Output, 0.875, 0.75)
                .AddDigitalData(true);
            inputSignalPort = AddPort("Input", BlockPortDirection.Input, 0, 0.5)
                .AddDigitalData(true);
            clockPort = AddPort("Clock", BlockPortDirection.Input, ClockPortX, 0).AddDigitalData(true);
        }

        #endregion

        #region Public properties

        public override string BlockCategory
        {
            get { return "Signal Processing Components"; }
        }

        public override string Description
        {
            get { return "DAC"; }
        }
        public override double DefaultHeight
        {
            get
            {
                return (double)Application.Current.FindResource("mediumBlockHeight");
            }
        }

        public override double DefaultWidth
        {
            get
            {
                return (double)Application.Current.FindResource("largeBlockWidth");
            }
        }
        public override Type PropertiesEditorType
        {
            get
            {
                return typeof(DACPropertiesEditor);
            }
        }
        public override Type RuntimeEditorType
        {
            get
            {
                return null;
            }
        }
        public int OutputType
        {
            get { return outputType; }
            set
            {
                if (value != outputType)
                {
                    outputType = value;
                    // Mode 0 is the differential layout. Output1 returns to its upper position and
                    // Output2 is recreated, since the other branch removed it. Any other value
                    // counts as single-output.
                    if (outputType == 0)
                    {
                        outputVposSignalPort.Location = new BlockPortLocation(0.875, 0.25);
                        outputVnegSignalPort = AddPort("Output2", BlockPortDirection.Output, 0.875, 0.75)
                            .AddDigitalData(true);
                    }
                    else
                    {
                        // The single output moves to the middle of the right edge. The second port
                        // is removed and its field cleared, so DoCalculateOutputs must skip it.
                        outputVposSignalPort.Location = new BlockPortLocation(1.0, 0.5);
                        RemovePort(outputVnegSignalPort);
                        outputVnegSignalPort = null;
                    }
                    OnPropertyChanged("OutputType");
                }
            }
        }

        /// <summary>Gets or sets the label for the block.</summary>
        public string Label
        {
            get { return label; }
            set { label = value; OnPropertyChanged("Label"); }
        }

        public VerticalPosition ClockPortPosition
        {
            get { return clockPortPosition; }
            set
            {
                if (value != clockPortPosition)
                {
                    clockPortPosition = value;
                    // The clock port is removed and added again rather than moved: at y 0 for
                    // Above, and at y 1 for any other value.
                    if (clockPortPosition == VerticalPosition.Above)
                    {
                        RemovePort(clockPort);
                        clockPort = AddPort("Clock", BlockPortDirection.Input, ClockPortX, 0).AddDigitalData(true);
                    }
                    else
                    {
                        RemovePort(clockPort);
                        clockPort = AddPort("Clock", BlockPortDirection.Input, ClockPortX, 1).AddDigitalData(true);
                    }
                    OnPropertyChanged("ClockPortPosition");
                }
            }
        }
        #endregion

        #region Private Methods

        protected override void DoCalculateOutputs()
        {
            // This branch mirrors OutputType because outputVnegSignalPort is null outside mode 0
            // and must not be touched then.
            if (outputType == 0)
            {
                outputVposSignalPort.ClockData.Frequency = inputSignalPort.ClockData.Frequency;
                outputVnegSignalPort.ClockData.Frequency = inputSignalPort.ClockData.Frequency;
            }
            else
            {
                outputVposSignalPort.ClockData.Frequency = inputSignalPort.ClockData.Frequency;
            }
            // The tooltip is refreshed on every calculation from the allowable frequency range
            // lines, one per line.
            ToolTip = AllowableFrequencyRangeInfo.ConcatenateWithNewLines();
        }

        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                info.SetAttributeValue("OutputType", OutputType);
                info.SetAttributeValue("ClockPortPosition", ClockPortPosition);
                info.Add(new XElement("Label", Label));
            }
        }
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                // Values go through the property setters so the ports are rebuilt. Missing
                // attributes fall back to mode 0 and a clock above, and First throws if there is
                // no Label element.
                OutputType = info.AttributeValue("OutputType", 0);
                ClockPortPosition = info.AttributeValue("ClockPortPosition", VerticalPosition.Above);
                Label = info.Descendants("Label").First().Value;
            }
        }
        #endregion
    }
}
