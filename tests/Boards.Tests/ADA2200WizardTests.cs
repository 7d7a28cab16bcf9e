/*
 * Finds the ADA2200 board's initialization wizard the way the board view does, from the
 * configuration of its view extension, and then drives that wizard. A ConfiguredView registered
 * under the view extension's id receives that configuration, and its Wizards element is
 * deserialized into a WizardList and materialized. The test checks that choosing a custom filter
 * and a boot EEPROM write reveals two hidden parameters, and that committing writes the choices to
 * the board and its chip.
 */
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Castle.MicroKernel.Registration;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.UI.Extensions;
using DortaTor.Csa.Evaluation.Wizard.Loader;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.UI.Management;
using Xunit;

namespace Boards.Tests
{
    public class ADA2200WizardTests
    {
        [Fact]
        public void ViewWizardHidesTheFilterFileAndEepromAddressUntilChosenAndSetsTheBoardAndChip()
        {
            // The board view (WPF) takes its wizard from its view extension's configuration; here a view of the same
            // extension id receives that configuration.
            var host = BoardHost.Load(
                c => c.Register(
                    Component.For<ExtensionPoint, IContentViewFactory>().ImplementedBy<ComponentViewExtensionPoint>(),
                    Component.For<IObjectNodeView>().ImplementedBy<ConfiguredView>().Named("Board.ADA2200.ADA2200EvalView").LifestyleTransient()),
                "Chip.ADA2200",
                "Board.ADA2200");
            var board = host.Board("ADA2200");
            // GetView resolves the view for the board; the extension point has already handed the
            // view its configuration through ProcessExtensionConfiguration.
            var view = (ConfiguredView)host.Container.Resolve<IContentViewFactory>().GetView(board);
            // Only the Wizards element is read. XmlSerializer turns it into a WizardList, and
            // Materialize produces the wizards from that list.
            var wizards = ((WizardList)new XmlSerializer(typeof(WizardList)).Deserialize(view.Configuration.Elements().Single(e => e.Name.LocalName == "Wizards").CreateReader())).Materialize();
            // Single requires the configuration to hold exactly one initialization wizard.
            var wizard = wizards.Single(w => w.IsInitializationWizard);
            var viewModel = new WizardViewModel(board, wizard, new NoMessageBox(), new EventMediator());
            var parameters = viewModel.Steps.SelectMany(s => s.Parameters).ToList();

            Assert.False(viewModel.HasLoadErrors);
            Assert.True(parameters.Single(p => p.Id == "FilterFilePath").IsHidden);
            Assert.True(parameters.Single(p => p.Id == "BootEepromAddress").IsHidden);

            // A custom filter file, and the filter with the current settings written to the boot EEPROM.
            var filter = parameters.Single(p => p.Id == "PredefinedFilterOption");
            // Each set is followed by ParameterDataChanged, so that the controller can update
            // which parameters are shown.
            filter.SetParameterValue(int.MaxValue);
            wizard.Controller.ParameterDataChanged(filter);
            var update = parameters.Single(p => p.Id == "UpdateWriteBootEeprom");
            update.SetParameterValue(2);
            wizard.Controller.ParameterDataChanged(update);
            Assert.False(parameters.Single(p => p.Id == "FilterFilePath").IsHidden);
            // Once both changes have been made, the two parameters that were hidden before are
            // shown.
            Assert.False(parameters.Single(p => p.Id == "BootEepromAddress").IsHidden);
            Assert.True(viewModel.CommitDeferredParameters());

            Assert.Equal(2, ((IDeviceParameter<int>)board.Parameters["virtual-parameter-UpdateWriteBootEeprom"]).Data);
            // The filter option belongs to the chip, which is the board's single device, while the
            // update request belongs to the board itself.
            Assert.Equal(int.MaxValue, ((IDeviceParameter<int>)board.Children.OfType<IDevice>().Single().Parameters["virtual-parameter-PredefinedFilterOption"]).Data);
            // The filter choices are the chip's list: 6 is none of them.
            Assert.False(((IDeviceParameter<int>)filter.Parameter).TrySetData(6, out _));
        }

        private sealed class ConfiguredView : IObjectNodeView, IExtensionConfigurationProcessor
        {
            public IObjectNode ObjectNode { get; set; }

            public XElement Configuration { get; private set; }

            /// <summary>
            /// Keeps the element that the extension point passes in, so the test can read the
            /// Wizards configuration from it.
            /// </summary>
            public void ProcessExtensionConfiguration(ExtensionConfiguration configuration) => this.Configuration = configuration.Element;
        }

        private sealed class NoMessageBox : IMessageBoxService
        {
            /// <summary>
            /// Answers Ok to any message box, so the view model never waits on a dialog.
            /// </summary>
            public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => MessageBoxResult.Ok;
        }
    }
}
