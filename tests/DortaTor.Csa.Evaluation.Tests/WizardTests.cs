/*
 * Tests that a device's wizards are read from XML and shown through WizardViewModel. The
 * controller type named in ControllerTypeName is created, and each step lists the device
 * parameters it names. Values entered in the view wait until the submit button writes them to the
 * device and calls the controller. A too-narrow wizard opens expanded at a minimum width, and a
 * step's units and decimal places reach the parameter's view model. RecordingWizardController and
 * NoMessageBox are the doubles the view model needs. Every submitting test shares the controller's
 * static Applied list, so it is cleared before the click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Events;
using Xunit;

namespace DortaTor.Csa.Evaluation.Tests
{
    /// <summary>
    /// The controller a test wizard names in its XML: records the frequency it is asked to apply.
    /// </summary>
    public class RecordingWizardController : IWizardController
    {
        /// <summary>
        /// Static because the controller instance is made from the type name in the XML, not by the
        /// test, so the test has no instance whose fields it could read.
        /// </summary>
        public static readonly List<decimal> Applied = new List<decimal>();

        public void Initialize(WizardViewModel wizard)
        {
        }

        public void Dispose(WizardViewModel wizard)
        {
        }

        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
        }

        public bool ValidateStep(WizardStepViewModel step) => true;

        public object StepControl(WizardStepViewModel step) => null;

        /// <summary>
        /// Reads the frequency from the device when the submit action runs. The test sees 250 here,
        /// so the entered value is already on the device by the time this is called.
        /// </summary>
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            Applied.Add((decimal)wizard.Device.Parameters["virtual-parameter-freq"].Data);
            return true;
        }
    }

    internal sealed class NoMessageBox : IMessageBoxService
    {
        public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => MessageBoxResult.Ok;
    }

    public class WizardTests
    {
        /// <summary>
        /// One wizard with one step holding one parameter; the tests change the width or the
        /// parameter's attributes by string Replace on this text. The parameter added as "freq" is
        /// looked up on the device as "virtual-parameter-freq", which is the ID this XML uses.
        /// </summary>
        private const string WizardsXml = @"<Wizards xmlns=""DortaTor/Csa/Evaluation/Wizard/Wizard.xsd"">
  <Wizard UniqueId=""setup"" Title=""Clock setup"" Width=""400"" ControllerTypeName=""DortaTor.Csa.Evaluation.Tests.RecordingWizardController, DortaTor.Csa.Evaluation.Tests"">
    <SubmitButton Label=""Apply"" />
    <Steps>
      <Step Name=""Clock"">
        <DeviceParameters>
          <Parameter Id=""virtual-parameter-freq"" PageIndex=""-1"" IsReadOnly=""false"" IsEnabled=""true"" />
        </DeviceParameters>
      </Step>
    </Steps>
  </Wizard>
</Wizards>";

        [Fact]
        public void WizardFromXmlShowsItsParameterAndItsSubmitButtonAppliesTheEnteredValue()
        {
            var device = new VirtualDevice();
            ((DeviceParameterCollection)device.Parameters).Add(new VirtualParameter<decimal>("Frequency", "freq", 100m));
            // The parameter is added before Init so the step's Parameter Id has a device parameter
            // to match; the step then shows it under the name "Frequency".
            device.Wizards.Init(device, XElement.Parse(WizardsXml));
            var wizard = device.Wizards.Single();
            Assert.IsType<RecordingWizardController>(wizard.Controller);

            var viewModel = new WizardViewModel(device, wizard, new NoMessageBox(), new EventMediator());
            // With the one parameter ID present on the device, the view model is expected to load
            // without errors.
            Assert.False(viewModel.HasLoadErrors);
            var stepParameter = viewModel.Steps.Single().Parameters.Single();
            var parameterViewModel = (DeviceParameterViewModel<decimal>)stepParameter.ParameterViewModel;
            Assert.Equal("Frequency", stepParameter.Name);

            // Entered values wait for the submit button.
            parameterViewModel.ParameterValue = 250m;
            // 250 is held in the view model while the device keeps its starting value of 100.
            Assert.Equal(100m, device.Parameters["virtual-parameter-freq"].Data);

            // Applied is static and shared by the tests, so it is emptied before the click that
            // should add exactly one value.
            RecordingWizardController.Applied.Clear();
            viewModel.SubmitButton.Click();

            Assert.Equal(250m, device.Parameters["virtual-parameter-freq"].Data);
            Assert.Equal(new[] { 250m }, RecordingWizardController.Applied);
        }

        [Fact]
        public void ANarrowWizardOpensAtTheMinimumExpandedWidth()
        {
            var device = new VirtualDevice();
            ((DeviceParameterCollection)device.Parameters).Add(new VirtualParameter<decimal>("Frequency", "freq", 100m));
            // Width 200 replaces 400. The view model opens expanded at 300, so 300 is the width a
            // narrower wizard is raised to.
            device.Wizards.Init(device, XElement.Parse(WizardsXml.Replace(@"Width=""400""", @"Width=""200""")));

            var viewModel = new WizardViewModel(device, device.Wizards.Single(), new NoMessageBox(), new EventMediator());

            Assert.True(viewModel.IsExpanded);
            Assert.Equal(300d, viewModel.Width);
        }

        [Fact]
        public void AStepsUnitsAndDecimalPlacesReachItsParametersWidget()
        {
            var device = new VirtualDevice();
            ((DeviceParameterCollection)device.Parameters).Add(new VirtualParameter<decimal>("Level", "level", 1m, UI.Widgets.TextBox));
            // The step gives a text-box parameter UnitsOverride "Volts" and DecimalPlaces 3. Its
            // widget then shows units "V", an empty prefix and 3 decimal places.
            device.Wizards.Init(device, XElement.Parse(WizardsXml.Replace(@"Id=""virtual-parameter-freq""", @"Id=""virtual-parameter-level"" UnitsOverride=""Volts"" DecimalPlaces=""3""")));
            var viewModel = new WizardViewModel(device, device.Wizards.Single(), new NoMessageBox(), new EventMediator());

            var parameterViewModel = viewModel.Steps.Single().Parameters.Single().ParameterViewModel;
            Assert.Equal(3, parameterViewModel.DecimalPlaces);
            Assert.Equal("V", parameterViewModel.ParameterUnits);
            Assert.Equal(string.Empty, parameterViewModel.ParameterPrefix);
        }
    }
}
