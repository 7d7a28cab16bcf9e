/*
 * Checks device parameters: two-way bindings between a register bit field and virtual parameters,
 * suspended bindings, conversion failures reported as validation errors, range validation,
 * parameter creation from text, auto-sync, CSV table cells, engineering-text conversion and the
 * enable hierarchy. Like MemoryMapTests, each instance writes into its own temporary folder and
 * removes it in Dispose. The map comes from MemoryMapTests.LoadMap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Validation;
using Xunit;

namespace DortaTor.Csa.Evaluation.Tests
{
    public class ParameterTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "evaltests-" + Guid.NewGuid().ToString("N"));

        public ParameterTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose() => Directory.Delete(this.folder, true);

        [Fact]
        public void ParameterBoundToABitFieldSetsItAndTheBitFieldRaisesDataChanged()
        {
            var map = MemoryMapTests.LoadMap(this.folder);
            var register = map.RegisterMaps.Single().Registers.Single();
            var gain = (IDeviceParameter<BigInteger>)map.Parameters["bf-gain"];
            var gainDb = new VirtualParameter<int>("Gain dB", "gain-db", 0);
            // CreateBinding takes the target first and the source second. Here gain is the target
            // and gainDb the source.
            var bindings = new DeviceParameterBindingCollection();
            // gain (bits) = gain dB / 2
            bindings.CreateBinding(gain, gainDb, new ActionConverter(
                (source, target) => target.SetFirst(new BigInteger(source.GetFirst<int>() / 2)),
                (target, source) => source.SetFirst((int)target.GetFirst<BigInteger>() * 2)));
            var changes = new List<DeviceDataChangedEventArgs>();
            gain.DataChanged += (s, e) => changes.Add(e);

            gainDb.Data = 8;

            Assert.Equal(new BigInteger(4), gain.Data);
            // Gain sits at RegOffset 1 in CTRL, so 4 appears in the register as 4 << 1 = 8. ENABLE
            // stays 0.
            Assert.Equal(new BigInteger(4 << 1), register.GetData(DeviceDataLevel.Software));
            Assert.NotEmpty(changes);

            // Two-way: the bit field set directly turns back into dB.
            gain.Data = 3;
            Assert.Equal(6, gainDb.Data);
        }

        [Fact]
        public void SuspendedBindingsConvertOnlyWhenReleased()
        {
            var source = new VirtualParameter<int>("Source", "source", 0);
            var target = new VirtualParameter<string>("Target", "target", string.Empty);
            var bindings = new DeviceParameterBindingCollection();
            // The int-to-string converter comes from ConverterFactory. It binds target from
            // source, as in the test above.
            bindings.CreateBinding(target, source, ConverterFactory.GetConverter(typeof(int), typeof(string)));
            var manager = new BindingsManager(bindings);

            // While the object returned by SuspendBindings is alive, source changes do not reach
            // the target. Disposing it at the end of the using block runs the pending conversion,
            // which gives "42".
            using (manager.SuspendBindings())
            {
                source.Data = 42;
                Assert.Equal(string.Empty, target.Data);
            }

            Assert.Equal("42", target.Data);
        }

        [Fact]
        public void FailingConversionIsTheBindingsValidationError()
        {
            var source = new VirtualParameter<string>("Text", "text", "1");
            var target = new VirtualParameter<bool>("Flag", "flag", false);
            var binding = new DeviceParameterBindingCollection().CreateBinding(target, source,
                new ActionConverter((s, t) => t.SetFirst(int.Parse(s.GetFirst<string>()) > 0), null));

            // int.Parse throws on this text. The binding reports that as an error in
            // ValidationMediator instead of letting the setter throw.
            source.Data = "not a number";

            Assert.True(binding.ValidationMediator.Result.IsError);
            // "5" parses to 5 > 0, so target becomes true and the earlier error is cleared.
            source.Data = "5";
            Assert.True(target.Data);
            Assert.False(binding.ValidationMediator.Result.IsError);
        }

        [Fact]
        public void ValidatorRefusesAValueOutOfRangeAndTheDataStays()
        {
            var parameter = new VirtualParameter<int>("Count", "count", 1, new VirtualRangeValidator<int>(0, 10, 1));

            // 11 is refused, and the data stays 1. 10, the upper end, is accepted.
            Assert.False(parameter.TrySetData(11, out var result));
            Assert.True(result.IsError);
            Assert.Equal(1, parameter.Data);
            Assert.True(parameter.TrySetData(10, out _));
            Assert.Equal(10, parameter.Data);
        }

        [Fact]
        public void FactoryWithoutValidatorCreatesTheParameterOfTheType()
        {
            // The initial value is passed as text "5" and comes back as the int 5.
            var count = (IDeviceParameter<int>)VirtualParameterFactory.CreateVirtualParameter(typeof(int), "Count", "count", "5");

            Assert.Equal(5, count.Data);
        }

        [Fact]
        public void AutoSyncTurnedOffKeepsTheSyncedValueAsDeviceValue()
        {
            var gain = new VirtualParameter<int>("Gain", "gain", 0);
            gain.Data = 5;

            // After a set with AutoSync on, turning it off leaves the Device level at 5 and the
            // parameter not dirty. The value counts as already synced.
            gain.AutoSync = false;

            Assert.Equal(5, gain.GetData(DeviceDataLevel.Device));
            Assert.False(gain.IsDirty);
        }

        [Fact]
        public void SettingACellKeepsAQuotedFieldWithAComma()
        {
            // The first line is the header. The quoted field "a,b" holds a comma that must not
            // split the cell.
            var table = new CsvParameter("Table", "table", "Name,Value\r\n\"a,b\",1\r\n");

            // Row 1 and column 1 refer to the Value cell of the first data line, the one read back
            // below as data row 0.
            table.SetCellData(1, 1, 2);

            var csv = table.GetCsvTable();
            Assert.Equal("a,b", csv.GetCellData<string>("Name", 0));
            Assert.Equal(2, csv.GetCellData<int>("Value", 0));
        }

        [Fact]
        public void StringConverterRoundTripsEngineeringText()
        {
            var text = new VirtualParameter<string>("Frequency", "freq-text", "1");
            var value = new VirtualParameter<decimal>("Frequency value", "freq", 1m);
            new DeviceParameterBindingCollection().CreateBinding(value, text, ConverterFactory.GetConverter(typeof(string), typeof(decimal)));

            text.Data = "2.5k";

            // The SI prefix k multiplies by 1000: "2.5k" gives 2500.
            Assert.Equal(2500m, value.Data);
        }

        [Fact]
        public void EnableFollowsItsSourceAndItsParent()
        {
            var device = new Devices.VirtualDevice();
            var power = new VirtualParameter<bool>("Power", "power", true);
            var channel = new VirtualParameter<bool>("Channel", "channel", true);
            var powerEnable = device.EnableHierarchy.AddEnable(null, power, false);
            var channelEnable = device.EnableHierarchy.AddEnable(powerEnable, channel, false);
            var states = new List<bool>();
            channelEnable.EnabledStateChanged += (s, e) => states.Add(e.Data);

            // Switching the parent's source off disables the child too. The child's event fires
            // once, with false.
            power.Data = false;

            Assert.False(channelEnable.IsEnabled);
            Assert.Equal(new[] { false }, states);

            // Enabling the channel turns its parent back on.
            channelEnable.IsEnabled = true;
            // Once the child is enabled, BubbleEnabled carries the enable up the hierarchy, which
            // switches the parent's source parameter, power, back to true.
            channelEnable.BubbleEnabled();
            Assert.True(power.Data);
            Assert.True(channelEnable.IsEnabled);
            // The hierarchy is indexed by the source parameter and returns the enable added for
            // it.
            Assert.Same(channelEnable, device.EnableHierarchy[channel]);
        }
    }
}
