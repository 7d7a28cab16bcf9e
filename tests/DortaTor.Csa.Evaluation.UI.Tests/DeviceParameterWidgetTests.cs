/*
 * Builds a decimal parameter view model whose validator carries milli and volts. It checks the
 * prefix and units shown for a plain text box, after the view overrides them, and for a widget
 * with fixed units.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using Xunit;

namespace DortaTor.Csa.Evaluation.UI.Tests
{
    /// <summary>
    /// The prefix and units that the device-parameter text box widgets (Resources/*DeviceParameterStyles
    /// SetConverterParameter) put after a parameter's value.
    /// </summary>
    public class DeviceParameterWidgetTests
    {
        /// <summary>
        /// Only the widget differs between tests; the first and last constructor arguments are
        /// null, and the validator supplies milli and volts.
        /// </summary>
        private static DeviceParameterViewModel<decimal> Create(Widgets widget) =>
            new DeviceParameterViewModel<decimal>(
                null,
                new VirtualParameter<decimal>("Vout", "vout", 1.5m, new VirtualRangeValidator<decimal>(0m, 5m, 0.1m, Prefixes.Milli, Units.Volts), widget),
                null);

        [Fact]
        public void TextBoxShowsTheValidatorsPrefixAndUnitsUntilAViewOverridesThem()
        {
            var viewModel = Create(Widgets.TextBox);
            Assert.Equal("m", viewModel.ParameterPrefix);
            Assert.Equal("V", viewModel.ParameterUnits);

            viewModel.ParameterPrefixOverride = Prefixes.Kilo;
            viewModel.ParameterUnitsOverride = Units.Hz;
            Assert.Equal("k", viewModel.ParameterPrefix);
            Assert.Equal("Hz", viewModel.ParameterUnits);
        }

        [Fact]
        public void WidgetWithFixedUnitsShowsItsOwnUnitsAndNoPrefix()
        {
            // FrequencyTextBox ignores the validator's milli and volts, and shows "Hz" with an
            // empty prefix.
            var viewModel = Create(Widgets.FrequencyTextBox);
            Assert.Equal(string.Empty, viewModel.ParameterPrefix);
            Assert.Equal("Hz", viewModel.ParameterUnits);
        }
    }
}
