using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DortaTor.Csa;
using DortaTor.Csa.App.Installers;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.SdpSupport;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Events;
using Castle.MicroKernel.Registration;
using Chips.Tests;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Control;

namespace CaptureChips.Tests
{
    /// <summary>
    /// What capture chips take from the program's container beside ChipHost's services: the evaluation installer's
    /// capture services and the SDP installer's handlers (both installed), the message box service and the parameter
    /// transactions.
    /// </summary>
    internal static class CaptureHost
    {
        /// <summary>
        /// The container of the chip loaded last.
        /// </summary>
        public static Castle.Windsor.IWindsorContainer Container { get; private set; }

        public static ChipHost Load(string pluginId, string chipId)
        {
            ChipHost.Services = container =>
            {
                EvaluationInstaller.InstallCapture(Container = container);
                container.Install(new SdpHardwareInstaller());
                container.Register(
                    Component.For<IMessageBoxService>().Instance(new OkMessageBox()),
                    Component.For<SetBoolParameterTransaction>().LifestyleTransient(),
                    Component.For<SetRegisterTransaction>().LifestyleTransient());
            };
            return ChipHost.Load(pluginId, chipId);
        }

        /// <summary>
        /// Loads the chip as <see cref="Load"/> does, on the SDP controller that 161's finder gives for the unit the
        /// sdpApi1 stand-in lists (an SDP-H1), with the handlers that the SDP installer registers.
        /// </summary>
        public static ChipHost LoadOnSdp(string pluginId, string chipId)
        {
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", "SDPH1");
            var host = Load(pluginId, chipId);
            using (var finder = new CsaControllerFinder(new ControllerRepository(), TransactionManager.TransactionBroker))
            {
                finder.Refresh();

                // The finder lists the controller wrapped until a controller board acquires it (ControllerManager
                // with the board's acquirer); the board here takes the wrapped SDP controller as acquired.
                var item = finder.ControllerList.Single();
                var sdp = new ControllerBoard("SDPH1")
                {
                    Controller = (IController)item.GetType().GetProperty("RealController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item)
                };

                // The chip on a board whose connector is joined to the controller's connector B.
                var board = new Carrier();
                var system = new EvalSubsystem(new EventMediator());
                system.AddComponent(sdp);
                system.AddComponent(board);
                system.CreateConnection(sdp.Connectors.Single(), board.Connectors.Single());
                host.Chip.Parent = board;
            }

            return host;
        }

        /// <summary>
        /// The controller board of the SDP-H1, as the board repository hands it out.
        /// </summary>
        private sealed class ControllerRepository : IEvalComponentRepository
        {
            public IEnumerable<IComponentInfo> ComponentInfoCollection => Enumerable.Empty<IComponentInfo>();

            public IEvalComponentLoader GetComponent(string componentId) => new ControllerBoard(componentId);
        }

        private sealed class ControllerBoard : EvalComponentBase, IEvalComponentLoader, IControllerComponent
        {
            public ControllerBoard(string componentId)
                : base(new BoardInfo { ComponentId = componentId, Name = componentId, IsInstalled = true })
            {
                this.AllowsRename = true;
                this.SetName(componentId);
                this.SetConnectors(new IEvalConnector[] { new Connector(this, "Con B", ConnectorDirection.Source) });
            }

            public event EventHandler SystemInfoChanged;

            public IController Controller { get; set; }

            public IControllerAcquirer Acquirer => null;

            public IEvalSystemInfo SystemInfo => this.Controller?.SystemInfo;

            public void RefreshSystemInfo() => this.SystemInfoChanged?.Invoke(this, EventArgs.Empty);

            public IEvalComponentLoader Clone() => this;

            public IEvalComponent Load() => this;

            protected override void InitializeParameters()
            {
            }

            protected override void GenerateWizards()
            {
            }
        }

        private sealed class Carrier : EvalComponentBase
        {
            public Carrier()
                : base(new BoardInfo { ComponentId = "Board", Name = "Board", IsInstalled = true })
            {
                this.AllowsRename = true;
                this.SetName("Board");
                this.SetConnectors(new IEvalConnector[] { new Connector(this, "Con", ConnectorDirection.Target) });
            }

            protected override void InitializeParameters()
            {
            }

            protected override void GenerateWizards()
            {
            }
        }

        private sealed class Connector : IEvalConnector
        {
            public Connector(IEvalComponent parent, string name, ConnectorDirection direction)
            {
                this.ParentComponent = parent;
                this.InstanceName = name;
                this.Direction = direction;
            }

            public ConnectorDirection Direction { get; }

            public IConnectorInfo Info => null;

            public string InstanceName { get; }

            public IEvalComponent ParentComponent { get; }

            public IEvalConnector Clone() => this;

            public bool IsConnectable(IEvalConnector other) => other.Direction != this.Direction;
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
