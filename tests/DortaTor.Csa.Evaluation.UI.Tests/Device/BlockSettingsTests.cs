/*
 * Tests block settings that must survive a change. High- and low-pass filter blocks keep their
 * three calculated values through Serialize and Deserialize. A multiplier whose factor is set to
 * zero outputs zero. A visibility group selector keeps the group names the user typed when an item
 * is moved, and when a device parameter is bound and then unbound.
 */
using System.Linq;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using DortaTor.Csa.Validation;
using Xunit;

namespace DortaTor.Csa.Evaluation.UI.Tests.Device
{
    public class BlockSettingsTests
    {
        [Fact]
        public void FiltersKeepTheirCalculatedCutoffWhenReloaded()
        {
            // Each field and each filter gets a different value, so a swapped or dropped field
            // shows up in the comparison.
            var high = new HighPassFilterBlock { IsCalculated = true, CalcN1 = 1000m, CalcN2 = 3m, CalcN3 = 4m };
            var low = new LowPassFilterBlock { IsCalculated = true, CalcN1 = 2000m, CalcN2 = 5m, CalcN3 = 8m };

            var highCopy = new HighPassFilterBlock();
            highCopy.Deserialize(high.Serialize());
            var lowCopy = new LowPassFilterBlock();
            lowCopy.Deserialize(low.Serialize());

            Assert.Equal(new[] { 1000m, 3m, 4m }, new[] { highCopy.CalcN1, highCopy.CalcN2, highCopy.CalcN3 });
            Assert.Equal(new[] { 2000m, 5m, 8m }, new[] { lowCopy.CalcN1, lowCopy.CalcN2, lowCopy.CalcN3 });
        }

        [Fact]
        public void MultiplierOutputsZeroForAZeroFactor()
        {
            var device = new DiagramDeviceBlock();
            var input = new InputBlock();
            var multiplier = new MultiplierBlock();
            device.Connect(input.Ports.Single(), multiplier.InputSignalPort);
            input.Value = 10m;
            // Without a factor set, the multiplier doubles its input: 10 becomes 20.
            Assert.Equal(20m, multiplier.OutputSignalPort.ClockData.Frequency);

            multiplier.ValueProperty.Data = 0m;
            multiplier.CalculateOutputs();

            // With factor 0 the output is 10 × 0 = 0 rather than the input or the earlier 20.
            Assert.Equal(0m, multiplier.OutputSignalPort.ClockData.Frequency);
        }

        [Fact]
        public void GroupSelectorKeepsTheUsersGroupsWhenMovedOrUnbound()
        {
            var selector = new VisibilityGroupSelectorBlock();
            var names = new[] { "Low", "High", "Off" };
            // ToList forces the lazy Select, so each assignment actually runs and the items are
            // named Low, High, Off in order.
            selector.Items.Select((item, i) => item.GroupName = names[i]).ToList();
            var removed = 0;
            selector.VisibilityGroupRemoved += (sender, args) => removed++;

            // Moving the first item down swaps it with the second, giving High, Low, Off. The move
            // must not raise VisibilityGroupRemoved.
            selector.MoveItemDownCommand.Execute(selector.Items[0]);
            Assert.Equal(0, removed);
            Assert.Equal(new[] { "High", "Low", "Off" }, selector.Items.Select(i => i.GroupName));

            var modes = new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("Off", 0), new EnumerationElement<int>("Low", 1) });
            // Binding to an enumeration parameter with elements Off and Low and then clearing the
            // binding leaves the user's names and order unchanged.
            selector.VisibilityGroup.BindToDeviceParameter = new VirtualParameter<int>("Mode", "mode", 0, modes);
            selector.VisibilityGroup.BindToDeviceParameter = null;

            Assert.Equal(new[] { "High", "Low", "Off" }, selector.Items.Select(i => i.GroupName));
        }
    }
}
