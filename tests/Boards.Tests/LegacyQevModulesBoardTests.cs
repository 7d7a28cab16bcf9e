using System.Linq;
using Castle.MicroKernel.Registration;
using DortaTor.Csa.Evaluation.UI.Extensions;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using Xunit;

namespace Boards.Tests
{
    public class LegacyQevModulesBoardTests
    {
        [Fact]
        public void BoardTakesTheClassIdOfItsReportedQuikEvalIdOnceItsHardwareIsGoodAndHasItsView()
        {
            var host = BoardHost.Load(c => c.Register(Component.For<ExtensionPoint, IContentViewFactory>().ImplementedBy<ComponentViewExtensionPoint>()), "Board.LegacyQevModules");
            // The demo board's EEPROM ID as the Linduino finder reports it (part, class ID, version, revision, DC number).
            ((IHardwareReportedInfo)host.Repository.ComponentInfoCollection.Single(i => i.ComponentId == "LegacyQevModules")).HardwareId = "LTC2315,Cls,D2315,01,01,DC,DC1563A-A";

            var board = host.Board("LegacyQevModules");

            Assert.Equal("Board.LegacyQevModules.LegacyQevModulesBoard", board.GetType().FullName);
            Assert.Equal(HardwareState.Good, board.StateControl.CurrentState);
            Assert.Equal("D2315", ((dynamic)board).ClassId);
            // Its view (WPF) shows the legacy-module model for that class id.
            Assert.True(((ComponentViewExtensionPoint)host.Container.Resolve<IContentViewFactory>()).HasView(board));
        }
    }
}
