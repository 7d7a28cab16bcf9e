/*
 * Tests the block diagram model with two small blocks wired through nets. One is a source whose
 * output clock frequency comes from a property; the other is a scaler that multiplies its input
 * frequency by a factor. The tests check that an output change travels through nets to connected
 * inputs and their blocks recalculate, that ports join only when their data kinds fit, and that a
 * feedback loop is stopped after a limit of propagation tries. They also cover binding properties
 * to device parameters, including enumeration lookups, serialization round trips, and
 * frequency-range errors.
 */
using System.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Validation;
using Xunit;

namespace DortaTor.Csa.Evaluation.Tests
{
    public class BlockTests
    {
        /// <summary>A block that drives its output with the frequency its property holds.</summary>
        private sealed class SourceBlock : Block
        {
            public SourceBlock()
            {
                // AddDigitalData gives the output the ClockData that DoCalculateOutputs writes.
                this.Output = this.AddPort("Output", BlockPortDirection.Output, 1, 0.5).AddDigitalData();
                this.Frequency = this.AddProperty("Frequency", 0m);
            }

            public BlockPort Output { get; }

            public BlockProperty<decimal> Frequency { get; }

            /// <summary>
            /// Puts the property value on the output clock, and the net then carries it to
            /// connected inputs.
            /// </summary>
            protected override void DoCalculateOutputs() => this.Output.ClockData.Frequency = this.Frequency.Data;
        }

        /// <summary>A block whose output is its input times its factor.</summary>
        private sealed class ScaleBlock : Block
        {
            public ScaleBlock()
            {
                // RequireData<ClockData> lets this input join only ports that carry clock data.
                this.Input = this.AddPort("Input", BlockPortDirection.Input, 0, 0.5).AddDigitalData().RequireData<ClockData>();
                this.Output = this.AddPort("Output", BlockPortDirection.Output, 1, 0.5).AddDigitalData();
                // The default factor is 2, which the chained tests below rely on.
                this.Factor = this.AddProperty("Factor", 2m);
            }

            public BlockPort Input { get; }

            public BlockPort Output { get; }

            public BlockProperty<decimal> Factor { get; }

            protected override void DoCalculateOutputs()
            {
                // All input data is copied first so signal data such as CenterFrequency passes
                // through; only the clock frequency is then overwritten.
                this.Output.CopyData(this.Input);
                // For example, 10 Hz in with factor 2 gives 20 Hz out.
                this.Output.ClockData.Frequency = this.Input.ClockData.Frequency * this.Factor.Data;
            }
        }

        [Fact]
        public void NetCarriesAnOutputToTheInputsOfOtherBlocksWhichRecalculate()
        {
            var source = new SourceBlock();
            var scale = new ScaleBlock();
            var last = new ScaleBlock();
            source.Frequency.Data = 10m;
            source.Output.SignalData.CenterFrequency = 3m;

            var first = new Net();
            first.AddPort(source.Output);
            first.AddPort(scale.Input);
            // A new net takes scale.Output, and last.Input joins that net through the Net the port
            // now reports.
            new Net { }.AddPort(scale.Output);
            scale.Output.Net.AddPort(last.Input);

            // 10 Hz × 2 × 2 = 40 Hz, as both scalers keep the default factor.
            Assert.Equal(40m, last.Output.ClockData.Frequency);
            // The source's CenterFrequency reaches last unchanged because each scaler copies its
            // input data.
            Assert.Equal(3m, last.Output.SignalData.CenterFrequency);

            source.Frequency.Data = 100m;
            // Changing the property alone recalculates the chain: 100 × 2 × 2 = 400.
            Assert.Equal(400m, last.Output.ClockData.Frequency);

            // A port taken off the net no longer receives.
            first.RemovePort(scale.Input);
            source.Frequency.Data = 1m;
            // Still 400: the new 1 Hz no longer reaches scale, so everything downstream keeps its
            // old value.
            Assert.Equal(400m, last.Output.ClockData.Frequency);
            Assert.Null(scale.Input.Net);
        }

        [Fact]
        public void PortsJoinOnlyWhenEachCarriesWhatTheOtherRequires()
        {
            var scale = new ScaleBlock();
            // The extra port carries only analog data, while scale.Input requires ClockData.
            var analog = new SourceBlock().AddPort("Analog", BlockPortDirection.Output).AddAnalogData();

            // The digital output carries ClockData, so it can connect.
            Assert.True(new SourceBlock().Output.CanConnect(scale.Input));
            Assert.False(analog.CanConnect(scale.Input));
        }

        [Fact]
        public void AFeedbackLoopStopsAfterTheMaximumTries()
        {
            var a = new ScaleBlock();
            var b = new ScaleBlock();
            // Factors above 1 make the frequency grow on each pass around the loop, so it never
            // settles.
            a.Factor.Data = 1.01m;
            b.Factor.Data = 1.01m;
            var ab = new Net();
            var ba = new Net();
            var exceeded = 0;
            // Both nets are counted because either one may reach the limit.
            ab.PropagationTriesExceeded += (s, e) => exceeded++;
            ba.PropagationTriesExceeded += (s, e) => exceeded++;
            ab.AddPort(a.Output);
            ab.AddPort(b.Input);
            ba.AddPort(b.Output);
            ba.AddPort(a.Input);

            // Setting a's input starts the loop: a drives net ab into b, and b drives net ba back
            // into a.
            a.Input.ClockData.Frequency = 1m;

            Assert.True(exceeded > 0);
        }

        [Fact]
        public void BoundPropertyFollowsItsParameterAndWritesIt()
        {
            var scale = new ScaleBlock();
            var source = new SourceBlock();
            new Net().AddPort(source.Output);
            source.Output.Net.AddPort(scale.Input);
            source.Frequency.Data = 5m;
            var factor = new VirtualParameter<decimal>("Factor", "factor", 3m);
            string boundTo = null;
            // Records the UniqueId of the newly bound parameter, or null once the binding is
            // cleared.
            scale.Factor.BindToChanged += (s, e) => boundTo = e.Data?.UniqueId;

            scale.Factor.BindToDeviceParameter = factor;
            Assert.Equal(factor.UniqueId, boundTo);
            Assert.Equal(factor.UniqueId, scale.Factor.BindToDeviceParameterId);
            // 5 Hz × the bound parameter's 3 = 15; the property's own 2 is not used while bound.
            Assert.Equal(15m, scale.Output.ClockData.Frequency);

            factor.Data = 4m;
            // 5 × 4 = 20: a change to the parameter recalculates the block.
            Assert.Equal(20m, scale.Output.ClockData.Frequency);

            scale.Factor.Data = 6m;
            // Writing the property while bound writes the parameter.
            Assert.Equal(6m, factor.Data);

            // Unbound through the "-none-" entry, the property shows its own value again.
            scale.Factor.BindToDeviceParameter = scale.Factor.AvailableDeviceParameters.First(p => p.Value.Name == BlockProperty.NoneParameterName).Value;
            Assert.False(scale.Factor.HasBinding);
            Assert.Null(scale.Factor.BindToDeviceParameterId);
            // 5 × 2 = 10: unbound, the property reads its own 2 again; the 6 written while bound
            // went to the parameter.
            Assert.Equal(10m, scale.Output.ClockData.Frequency);
        }

        [Fact]
        public void BlockInformationRoundTripsAndTheBindingReturnsWithTheDevice()
        {
            var saved = new ScaleBlock { DisplayName = "x4", AllowRuntimeEditing = true, MaxFrequency = 1000m };
            saved.Factor.Data = 4m;
            // Bound to a parameter whose value is 9 at save time.
            saved.Factor.BindToDeviceParameter = new VirtualParameter<decimal>("Factor", "factor", 9m);
            saved.IsEnabled = false;

            var loaded = new ScaleBlock();
            // A fresh block reads back what the saved block wrote.
            loaded.Deserialize(saved.Serialize());

            Assert.Equal(saved.Id, loaded.Id);
            Assert.Equal("x4", loaded.DisplayName);
            Assert.True(loaded.AllowRuntimeEditing);
            Assert.Equal(1000m, loaded.MaxFrequency);
            // Only the parameter id, built from the name "factor", is restored; HasBinding stays
            // false until a device with that parameter is set.
            Assert.Equal("virtual-parameter-factor", loaded.Factor.BindToDeviceParameterId);
            Assert.False(loaded.Factor.HasBinding);

            var device = new VirtualDevice();
            var parameter = new VirtualParameter<decimal>("Factor", "factor", 7m);
            ((DeviceParameterCollection)device.Parameters).Add(parameter);
            loaded.PropertyManager = new BlockPropertyManager();
            // The property manager is set and given the block's properties before the device is
            // assigned; at that assignment the saved id resolves to the device's parameter.
            loaded.PropertyManager.RegisterProperties(loaded);
            loaded.Device = device;

            Assert.Same(parameter, loaded.Factor.BindToDeviceParameter);
            // Data now reads 7 from the device's parameter, not the saved 4 or the 9 of the
            // parameter bound at save time.
            Assert.Equal(7m, loaded.Factor.Data);
            Assert.Contains(loaded.Factor.AvailableDeviceParameters, p => p.Key == parameter.UniqueId);
        }

        [Fact]
        public void InputsOutsideTheFrequencyRangeAreErrorsWhileTheRangeIsEnforced()
        {
            // Inputs must lie between 10 and 100 Hz while the range is enforced.
            var scale = new ScaleBlock { MinFrequency = 10m, MaxFrequency = 100m };

            // 500 is above the 100 maximum.
            scale.Input.ClockData.Frequency = 500m;
            Assert.True(scale.HasError);
            Assert.Contains("Maximum frequency", scale.Error);
            Assert.Contains("Allowable frequency range", scale.AllowableFrequencyRangeInfo);

            scale.Input.ClockData.Frequency = 50m;
            Assert.False(scale.HasError);

            // 5 is below the 10 minimum, so the block is in error again.
            scale.Input.ClockData.Frequency = 5m;
            Assert.True(scale.HasError);
            // Turning enforcement off clears the error and the range text.
            scale.EnforceFrequencyRange = false;
            Assert.False(scale.HasError);
            Assert.Null(scale.AllowableFrequencyRangeInfo);
        }

        [Fact]
        public void EnumerationBindingShowsTheLookupValuesOfTheParameterValues()
        {
            var scale = new ScaleBlock();
            var modes = new VirtualEnumerationValidator<decimal>(new[]
            {
                new EnumerationElement<decimal>("x1", 16m),
                new EnumerationElement<decimal>("x2", 32m),
                new EnumerationElement<decimal>("x4", 64m),
            });
            var mode = new VirtualParameter<decimal>("Mode", "mode", 16m, modes);
            scale.Factor.BindToDeviceParameter = mode;
            Assert.True(scale.Factor.HasEnumerationBinding);
            // ExtendedValues lists the parameter values in the order the validator gives them.
            Assert.Equal(new[] { 16m, 32m, 64m }, scale.Factor.ExtendedValues.Select(v => v.Value));

            var lookups = scale.Factor.ExtendedValues.ToList();
            lookups[0].LookupValue = 1m;
            lookups[1].LookupValue = 2m;
            lookups[2].LookupValue = 4m;
            // The mode is 16, whose lookup value is 1.
            Assert.Equal(1m, scale.Factor.ExtendedData);

            // Writing a lookup value writes the parameter value it stands for; an unknown one writes nothing.
            scale.Factor.ExtendedData = 4m;
            Assert.Equal(64m, mode.Data);
            // 3 matches no lookup value, so the mode stays at 64.
            scale.Factor.ExtendedData = 3m;
            Assert.Equal(64m, mode.Data);

            var changed = new System.Collections.Generic.List<string>();
            scale.Factor.LookupValueChanged += (s, e) => changed.Add(e.Data.DisplayName);
            // Disabling an entry raises LookupValueChanged with its display name and leaves two
            // entries enabled.
            lookups[1].Enabled = false;
            Assert.Equal(new[] { "x2" }, changed);
            Assert.Equal(2, scale.Factor.EnabledExtendedValues.Count());

            // The lookup values are saved with the block and come back once the binding returns.
            var loaded = new ScaleBlock();
            loaded.Deserialize(scale.Serialize());
            // Lookups are used again once the binding returns: the mode is 64, whose saved lookup
            // value is 4.
            loaded.Factor.BindToDeviceParameter = mode;
            Assert.Equal(4m, loaded.Factor.ExtendedData);
            Assert.False(loaded.Factor.ExtendedValues.Single(v => v.DisplayName == "x2").Enabled);
        }
    }
}
