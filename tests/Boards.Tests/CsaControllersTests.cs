using System;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.App.Installers;
using Castle.MicroKernel.Registration;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.UI.Extensions;
using DortaTor.Csa.Events;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.SdpSupport;
using DortaTor.Csa.Hardware.SdpSupport.Protocol;
using DortaTor.Csa.Hardware.VirtualSupport;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;
using Xunit;

namespace Boards.Tests
{
    /// <summary>
    /// The controller boards of Board.CsaControllers (149), created for the controller that a finder reports: the
    /// SDP and HSDAC finders (161, 143) find no hardware here, so the controller is the one that 167's finder gives
    /// for a controller board that names a virtual subsystem.
    /// </summary>
    public class CsaControllersTests
    {
        private readonly BoardHost host = BoardHost.Load(
            c => c.Register(Component.For<ExtensionPoint, IContentViewFactory>().ImplementedBy<ComponentViewExtensionPoint>()),
            "Board.CsaControllers");

        private IEvalSystemInfo VirtualSystem(string controllerId, string subsystem)
        {
            ((BoardInfo)this.host.Repository.ComponentInfoCollection.Single(i => i.ComponentId == controllerId)).VirtualSubsystem = subsystem;
            var finder = new VirtualFinder(this.host.Repository, TransactionManager.TransactionBroker, new VirtualizerExtensionPoint(this.host.Container.Resolve<IGenericFactory>()));
            finder.Refresh();
            return ((IEvalSystemInfoProvider)finder.ControllerList.Single()).SystemInfo;
        }

        [Fact]
        public void SdpControllerGivesEachConnectorItsPortAndTheInterposerPassesItsLinesOn()
        {
            var system = this.VirtualSystem("SDPB", "SDPB,SdpInterposer");

            var boards = system.Components.Cast<BoardLoader>().Select(l => l.Load()).ToArray();
            Assert.Equal(new[] { "Con A", "Con B" }, boards[0].Ports.Select(p => p.Name));
            var ext = Assert.Single(boards[1].Ports);
            Assert.Equal("Con Ext", ext.Name);
            Assert.True(ext.IsPassthrough);
            Assert.Equal("A", Assert.Single(system.Connections).Source.InstanceName);
        }

        [Fact]
        public void OverrideTimeoutTestRunsItsTransferUnderATemporaryTimeoutOfTheSdpController()
        {
            // The SDP-H1 that 161's finder reports for the unit of the SDP API stand-in, acquired by its controller
            // board as a session holds it, with the handlers that the program's SDP installer registers.
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", "SDPH1");
            this.host.Container.Install(new SdpHardwareInstaller());
            using (var finder = new CsaControllerFinder(this.host.Repository, TransactionManager.TransactionBroker))
            using (var manager = new ControllerManager(new AggregateFinder(this.host.Container.Resolve<IGenericFactory>(), new IControllerFinder[] { finder }, this.host.Repository, TransactionManager.TransactionBroker)))
            {
                manager.RefreshControllerList();
                var board = (ControllerBoardBase)((BoardLoader)this.host.Repository.GetComponent("SDPH1")).Load(new AccessProvider(AccessLevel.WriteRead));
                new EvalSubsystem(new EventMediator()).AddComponent(board);
                board.Acquirer.Acquire(manager.ControllerList.Single());

                // The sequence checks the controller's transport timeout itself: unset before, 10 s while its 2M-word SPI
                // transfer runs, unset again after; it fails without transport settings or SPI handler.
                BoardHost.Run(board, "@OverrideTimeoutTest");
            }
        }
    }
}
