using Boards.Tests;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Chips.Tests;
using System.Linq;
using DortaTor.Csa.App.Installers;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Events;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.ThreadSafe;
using Xunit;

namespace AdcCaptureChips.Tests
{
    /// <summary>
    /// The board host with what capture chips take from the program's container: the capture services as the evaluation
    /// installer registers them, the message box service and the parameter transactions.
    /// </summary>
    internal static class AdcHost
    {
        /// <summary>
        /// Installs the plug-ins (the FPGA chip base, chips, then boards) from bin/Plugins.
        /// </summary>
        public static BoardHost Load(params string[] pluginIds) => BoardHost.Load(CaptureServices, pluginIds);

        /// <summary>
        /// A chip that the chip extension point creates by its component id, with access control as a board gives it.
        /// </summary>
        public static ChipBase Chip(this BoardHost host, string componentId)
        {
            var chip = host.Container.Resolve<IChipFactory>().GetChip(componentId);
            Assert.NotNull(chip);
            chip.InitAccessControl(new AccessProvider(AccessLevel.WriteRead));
            return chip;
        }

        /// <summary>
        /// Places the chip on the controller of a virtual board (in a subsystem), as ChipHost does.
        /// </summary>
        public static T OnController<T>(this T chip)
            where T : ChipBase
        {
            var controller = new ChipHost.ControllerNode(ChipHost.VirtualController());
            new EvalSubsystem(new EventMediator()).AddComponent(controller);
            chip.Parent = controller;
            return chip;
        }

        /// <summary>
        /// Board <paramref name="componentId"/>, as BoardRepository builds it, in a subsystem with the FPGA carrier
        /// <paramref name="carrier"/> (ADS7-V2 or ADS8-V1), connected on its FMC connector; the carrier then takes the
        /// FPGA chip <paramref name="fpgaChipId"/>, as when the controller's chips load after the board connects.
        /// </summary>
        public static (BoardBase Board, FpgaControllerBoard Carrier) BoardOnCarrier(this BoardHost host, string componentId, string carrier, string fpgaChipId)
        {
            var loader = host.Repository.GetComponent(componentId);
            Assert.IsNotType<UnknownBoard>(loader);
            var board = ((BoardLoader)loader).Load(new AccessProvider(AccessLevel.WriteRead));
            var controller = new FpgaControllerBoard(host.Container.Resolve<IChipFactory>(), carrier, new FpgaController());
            var subsystem = new EvalSubsystem(new EventMediator());
            subsystem.AddComponent(controller);
            subsystem.AddComponent(board);
            var target = board.Connectors.Single(c => c.Direction == ConnectorDirection.Target);
            subsystem.CreateConnection(new SourceConnector(controller, target.Info), target);
            if (fpgaChipId != null)
            {
                controller.Add(host.Chip(fpgaChipId));
            }

            return (board, controller);
        }

        private static void CaptureServices(IWindsorContainer container)
        {
            EvaluationInstaller.InstallCapture(container);
            container.Register(
                Component.For<IMessageBoxService>().Instance(new OkMessageBox()),
                Component.For<SetBoolParameterTransaction>().LifestyleTransient(),
                Component.For<SetRegisterTransaction>().LifestyleTransient());
        }

        /// <summary>
        /// The controller's end of a board connector.
        /// </summary>
        private sealed class SourceConnector : IEvalConnector
        {
            public SourceConnector(IEvalComponent parent, IConnectorInfo info)
            {
                this.ParentComponent = parent;
                this.Info = info;
            }

            public ConnectorDirection Direction => ConnectorDirection.Source;

            public IConnectorInfo Info { get; }

            public string InstanceName => "FMC";

            public IEvalComponent ParentComponent { get; }

            public IEvalConnector Clone() => this;

            public bool IsConnectable(IEvalConnector other) => other.Info.ConnectorTypeId == this.Info.ConnectorTypeId;
        }

        /// <summary>
        /// Answers every message box with OK.
        /// </summary>
        private sealed class OkMessageBox : IMessageBoxService
        {
            public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => MessageBoxResult.OK;
        }
    }
}
