/*
 * Tests diagram blocks wired together inside a DiagramDeviceBlock. Connecting ports groups them
 * into nets that carry a clock frequency from an input block's Value to the output ports'
 * ClockData. Processing blocks scale that frequency. Switch blocks change their selection on a
 * runtime click and announce it once. A device model XML becomes a device block that serializes
 * back. A saved shape is rebuilt from its component name. A net connector merges the nets on its
 * two sides. Each test wires the ports first, sets the input Value, and then reads the
 * frequencies.
 */
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Schemas;
using DortaTor.Csa.Evaluation.UI.Device;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using Xunit;

namespace DortaTor.Csa.Evaluation.UI.Tests.Device
{
    public class DeviceBlockTests
    {
        [Fact]
        public void ProcessingBlocksJoinedInADeviceBlockComputeTheirOutputs()
        {
            var device = new DiagramDeviceBlock();
            var input = new InputBlock();
            var interpolation = new InterpolationBlock();
            var decimation = new DecimationBlock();
            device.AddBlock(input);
            device.AddBlock(interpolation);
            device.AddBlock(decimation);
            // The input block's port named "Output" is picked by name; Single also confirms there
            // is just one such port.
            device.Connect(input.Ports.Single(p => p.Name == "Output"), interpolation.InputSignalPort);
            device.Connect(interpolation.OutputSignalPort, decimation.InputSignalPort);
            // Decimation factor 4 is set before the input value, so the first computation uses it.
            decimation.ValueProperty.Data = 4m;

            input.Value = 100000000m;

            // Two connections give two nets: input to interpolation, and interpolation to
            // decimation.
            Assert.Equal(2, device.NetCollection.Count);
            // Interpolation with no factor set doubles 100000000 to 200000000, and decimation by 4
            // gives 200000000 / 4 = 50000000.
            Assert.Equal(200000000m, interpolation.OutputSignalPort.ClockData.Frequency);
            Assert.Equal(50000000m, decimation.OutputSignalPort.ClockData.Frequency);

            // A disabled block passes nothing on.
            interpolation.IsEnabled = false;
            // Recomputing the disabled block sends 0 downstream, so decimation outputs 0 as well.
            interpolation.CalculateOutputs();
            Assert.Equal(0m, decimation.OutputSignalPort.ClockData.Frequency);
        }

        [Fact]
        public void SwitchPassesTheSelectedInputAndAClickSelectsTheNext()
        {
            var device = new DiagramDeviceBlock();
            var low = new InputBlock();
            var high = new InputBlock();
            var select = new SwitchBlock();
            // Switch inputs 0 and 1 get 10 and 20; the output starts at 10, so input 0 is selected
            // at first.
            device.Connect(low.Ports.Single(), select.InputPorts[0]);
            device.Connect(high.Ports.Single(), select.InputPorts[1]);
            low.Value = 10m;
            high.Value = 20m;

            Assert.Equal(10m, select.OutputPort.ClockData.Frequency);

            // A click moves the selection from input 0 to input 1, and the output follows to 20.
            select.RuntimeClicked(false);
            Assert.Equal(1, select.SelectedInput);
            Assert.Equal(20m, select.OutputPort.ClockData.Frequency);

            // From the last input a click wraps to the first.
            select.RuntimeClicked(false);
            Assert.Equal(10m, select.OutputPort.ClockData.Frequency);
        }

        [Fact]
        public void AClickOnTheSpdtSwitchIsAnnouncedOnce()
        {
            var spdt = new SPDTSwitchBlock();
            var changes = 0;
            // Counts only SelectedOutput notifications, so other properties that change on the
            // click do not affect the count.
            spdt.PropertyChanged += (sender, e) => changes += e.PropertyName == nameof(SPDTSwitchBlock.SelectedOutput) ? 1 : 0;

            spdt.RuntimeClicked(false);

            // Both SelectedOutput and SwitchPositionProperty.Data become true, yet SelectedOutput
            // is announced just once.
            Assert.True(spdt.SelectedOutput);
            Assert.True(spdt.SwitchPositionProperty.Data);
            Assert.Equal(1, changes);
        }

        [Fact]
        public void AClickOnTheSpstSwitchIsAnnouncedOnce()
        {
            var spst = new SPSTSwitchBlock();
            var changes = 0;
            spst.PropertyChanged += (sender, e) => changes += e.PropertyName == nameof(SPSTSwitchBlock.SwitchClosed) ? 1 : 0;

            spst.RuntimeClicked(false);

            // Both SwitchClosed and SwitchStateProperty.Data become true, yet SwitchClosed is
            // announced just once.
            Assert.True(spst.SwitchClosed);
            Assert.True(spst.SwitchStateProperty.Data);
            Assert.Equal(1, changes);
        }

        [Fact]
        public void DeviceModelOfAChipBecomesADeviceBlockThatSavesItBack()
        {
            var ns = Namespaces.DeviceModelNamespace;
            // A minimal model: a component name, sub-device navigation on, one sub-device with its
            // visibility parameter ID, and an empty RadDiagram. The RadDiagram is in no namespace,
            // while the other elements use the device-model namespace.
            var model = new XElement(
                ns + "DeviceModel",
                new XAttribute("Component", "AD0000"),
                new XAttribute("IsSubDeviceNavigationEnabled", true),
                new XElement(ns + "SubDeviceSequence", new XElement(ns + "SubDevice", new XAttribute("Id", "ADC"), new XAttribute("VisibilityParameterId", "adc-on"))),
                new XElement("RadDiagram", new XElement("Shapes"), new XElement("Connections")));

            var block = (DiagramDeviceBlock)new DiagramDeviceBlockFactory().CreateDeviceBlock(model);

            Assert.Equal("AD0000", block.Component);
            Assert.True(block.IsSubDeviceNavigationEnabled);
            // The RadDiagram element itself is kept as DeviceDiagramXml.
            Assert.Equal("RadDiagram", block.DeviceDiagramXml.Name.LocalName);
            var item = Assert.Single(block.SubDeviceSequence);
            Assert.Equal("ADC", item.SubDeviceId);
            Assert.Equal("adc-on", item.VisibilityParameterId);

            var copy = new DiagramDeviceBlock();
            // A round trip through Serialize and Deserialize keeps the component, the sub-device
            // sequence and the diagram.
            copy.Deserialize(block.Serialize());
            Assert.Equal("AD0000", copy.Component);
            Assert.Equal("ADC", copy.SubDeviceSequence.Single().SubDeviceId);
            Assert.NotNull(copy.DeviceDiagramXml);
        }

        [Fact]
        public void SavedShapeGetsItsBlockBackByComponentName()
        {
            var saved = new GainBlock { DisplayName = "LNA" };
            saved.ValueProperty.Data = 3m;

            // BlockFactory looks blocks up by the type's ComponentName; an unknown name gives
            // null, as the last assert shows.
            var block = BlockFactory.GetBlock(typeof(GainBlock).ComponentName());
            // The factory's block starts fresh; the DisplayName "LNA" and gain 3 come only from
            // the saved XML.
            block.Deserialize(saved.Serialize());

            var gain = Assert.IsType<GainBlock>(block);
            Assert.Equal("LNA", gain.DisplayName);
            Assert.Equal(3m, gain.ValueProperty.Data);
            Assert.Null(BlockFactory.GetBlock("NoSuchBlock"));
        }

        [Fact]
        public void NetConnectorMergesTheWiresItJoinsIntoOneNet()
        {
            var device = new DiagramDeviceBlock();
            var source = new InputBlock();
            var connector = new NetConnectorBlock();
            var first = new GainBlock();
            var second = new GainBlock();
            // At first the wire from connector to first and the wire from source to second form
            // two separate nets.
            device.Connect(connector.ConnectorPort, first.InputSignalPort);
            device.Connect(source.Ports.Single(), second.InputSignalPort);
            Assert.Equal(2, device.NetCollection.Count);

            // Wiring second's input to the connector merges both nets into one with 4 ports:
            // connector, first input, source output and second input. The source's 5000 then
            // reaches both gains, which pass it through unchanged, and the connector.
            device.Connect(second.InputSignalPort, connector.ConnectorPort);
            source.Value = 5000m;

            var net = Assert.Single(device.NetCollection);
            Assert.Equal(4, net.Ports.Count);
            Assert.Equal(5000m, first.OutputSignalPort.ClockData.Frequency);
            Assert.Equal(5000m, second.OutputSignalPort.ClockData.Frequency);
            Assert.Equal(5000m, connector.ConnectorPort.ClockData.Frequency);
        }
    }
}
