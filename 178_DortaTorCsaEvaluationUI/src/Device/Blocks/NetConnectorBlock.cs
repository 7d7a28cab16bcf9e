/*
 * Models a connector block with a single centered input port and no outputs; its calculation step
 * only shows the clock frequency seen on that port in the tooltip. The Net property is stored as
 * given and not read here, and both default dimensions come from the same application resource.
 */
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using NumericstringExtensions = DortaTor.Csa.NumericStringExtensions;
using System;
using System.Windows;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    /// <summary>
    /// A net connector block
    /// </summary>
    public class NetConnectorBlock : Block, INetConnector
    {
        private readonly BlockPort connectorPort;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetConnectorBlock"/> class.
        /// </summary>
        public NetConnectorBlock()
        {
            DisplayName = "Net Connector";
            // The port sits at the block's center, (0.5, 0.5), and is kept in a readonly field so
            // the ConnectorPort property always returns this one instance.
            connectorPort = AddPort("Connector", BlockPortDirection.Input, new BlockPortLocation(0.5, 0.5)).AddDigitalData(true);
        }

        /// <inheritdoc/>
        public override string BlockCategory => "Containers and Connectors";

        /// <inheritdoc/>
        public BlockPort ConnectorPort => connectorPort;

        /// <inheritdoc/>
        public override string Description => "A block that connects multiple Nets";

        /// <inheritdoc/>
        public override double DefaultHeight => (double)Application.Current.FindResource("netConnectorSize");

        /// <inheritdoc/>
        public override double DefaultWidth => (double)Application.Current.FindResource("netConnectorSize");

        /// <inheritdoc/>
        public override Type PropertiesEditorType => typeof(NetConnectorPropertiesEditor);

        /// <inheritdoc/>
        public override Type RuntimeEditorType => null;

        /// <inheritdoc/>
        public Net Net { get; set; }

        /// <inheritdoc/>
        protected override void DoCalculateOutputs()
        {
            // No outputs are written, so the tooltip text is the whole result of a calculation
            // pass.
            ToolTip = connectorPort.ClockData.Frequency.ToFrequencyString();
        }
    }
}
