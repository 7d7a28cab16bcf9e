// The blocks that the evaluation installer registers and that no part holds, written from their names and the
// blocks beside them (DACBlock, LabelBlock, InputConnectorBlock, CustomBlock V2/V3, VisualGroupingColors).
using System;
using System.Windows;
using System.Xml.Linq;

using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Blocks.Enumerations;
using DortaTor.Csa.Evaluation.UI.Device.Editors;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// An ADC: an analog input and a clock input, digital data out at the clock's rate.
    /// </summary>
    public sealed class ADCBlock : EnableStateOnClickBlockBase
    {
        private readonly BlockPort inputSignalPort;
        private readonly BlockPort clockPort;
        private readonly BlockPort outputSignalPort;
        private string label = "ADC";

        public ADCBlock()
        {
            DisplayName = "ADC";
            inputSignalPort = AddPort("Input", BlockPortDirection.Input, 0, 0.5).AddAnalogData();
            clockPort = AddPort("Clock", BlockPortDirection.Input, 0.375, 0).AddDigitalData(true);
            outputSignalPort = AddPort("Output", BlockPortDirection.Output, 1.0, 0.5).AddDigitalData(true);
        }

        public override string BlockCategory => "Signal Processing Components";

        public override string Description => "ADC";

        public override double DefaultHeight => (double)Application.Current.FindResource("mediumBlockHeight");

        public override double DefaultWidth => (double)Application.Current.FindResource("largeBlockWidth");

        public override Type PropertiesEditorType => typeof(GenericWithLabelPropertiesEditor);

        /// <summary>Gets or sets the label for the block.</summary>
        public string Label
        {
            get { return label; }
            set { label = value; OnPropertyChanged("Label"); }
        }

        protected override void DoCalculateOutputs()
        {
            // The samples come out at the sampling clock.
            outputSignalPort.ClockData.Frequency = clockPort.ClockData.Frequency;
            ToolTip = AllowableFrequencyRangeInfo.ConcatenateWithNewLines();
        }

        protected override void SerializeBlockInformation(XElement info)
        {
            info?.Add(new XElement("Label", Label));
        }

        protected override void DeserializeBlockInformation(XElement info)
        {
            var element = info?.Element("Label");
            if (element != null)
            {
                Label = element.Value;
            }
        }
    }

    /// <summary>
    /// A pin of the board's edge connector: the signal passes between the connector and the diagram both ways.
    /// </summary>
    public class EdgeConnectorBlock : InputOutputConnectorBlockBase
    {
        private readonly BlockPort connectorPort;
        private readonly BlockPort signalPort;

        public EdgeConnectorBlock()
        {
            DisplayName = "Edge Connector";
            connectorPort = AddPort("Connector", BlockPortDirection.Input, 0, 0.5).AddDigitalData(compareFrequency: true);
            signalPort = AddPort("Signal", BlockPortDirection.Output, 1, 0.5).AddDigitalData(compareFrequency: true);
        }

        public override string Description => "A pin of the board's edge connector";

        protected override void DoCalculateOutputs()
        {
            signalPort.ClockData.Frequency = connectorPort.ClockData.Frequency;
        }
    }

    /// <summary>
    /// A text label that keeps the size it is drawn at, whatever its text.
    /// </summary>
    public class FixedSizeLabelBlock : LabelBlock
    {
        public FixedSizeLabelBlock()
        {
            DisplayName = "FixedSizeLabel";
        }

        public override string Description => "A text label of a fixed size that can appear anywhere on the diagram";
    }

    /// <summary>
    /// A coloured frame that groups blocks on the diagram; it carries no signal.
    /// </summary>
    public class VisualGroupingBlock : Block
    {
        private VisualGroupingColors groupingColor;
        private string label = string.Empty;

        public VisualGroupingBlock()
        {
            DisplayName = "Visual Grouping";
        }

        public override string BlockCategory => "Common Blocks";

        public override string Description => "A frame that groups blocks visually";

        public override Type PropertiesEditorType => typeof(GenericWithLabelPropertiesEditor);

        public VisualGroupingColors GroupingColor
        {
            get { return groupingColor; }
            set { groupingColor = value; OnPropertyChanged("GroupingColor"); }
        }

        public string Label
        {
            get { return label; }
            set { label = value; OnPropertyChanged("Label"); }
        }

        protected override void SerializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                info.SetAttributeValue("GroupingColor", GroupingColor);
                info.Add(new XElement("Label", Label));
            }
        }

        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                GroupingColor = info.AttributeValue("GroupingColor", VisualGroupingColors.Visual);
                Label = info.Element("Label")?.Value ?? string.Empty;
            }
        }
    }

    /// <summary>
    /// A widget: a custom block that shows and sets a device parameter, framed in the widget colour.
    /// </summary>
    public class WidgetBlock : CustomBlock
    {
        public VisualGroupingColors GroupingColor => VisualGroupingColors.Widget;
    }

    /// <summary>
    /// The widget on the second version of the custom block.
    /// </summary>
    public class WidgetBlockV2 : CustomBlockV2
    {
        public VisualGroupingColors GroupingColor => VisualGroupingColors.Widget;
    }

    /// <summary>
    /// The widget on the third version of the custom block.
    /// </summary>
    public class WidgetBlockV3 : CustomBlockV3
    {
        public VisualGroupingColors GroupingColor => VisualGroupingColors.Widget;
    }

    /// <summary>
    /// A generic one-in, one-out block drawn as a zig-zag: the signal passes through unchanged.
    /// </summary>
    public sealed class ZZBlock : EnableStateOnClickBlockBase
    {
        private readonly BlockPort inputPort;
        private readonly BlockPort outputPort;

        public ZZBlock()
        {
            DisplayName = "ZZ";
            inputPort = AddPort("Input", BlockPortDirection.Input, 0, 0.5).AddAnalogData().AddDigitalData().AddClockData();
            outputPort = AddPort("Output", BlockPortDirection.Output, 1, 0.5).AddAnalogData().AddDigitalData().AddClockData();
        }

        public override string BlockCategory => "Common Blocks";

        public override string Description => "A block that passes its input signal to its output";

        protected override void DoCalculateOutputs()
        {
            outputPort.ClockData.Frequency = inputPort.ClockData.Frequency;
        }
    }
}
