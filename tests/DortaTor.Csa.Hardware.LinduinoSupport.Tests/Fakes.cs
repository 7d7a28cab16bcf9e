using System;
using System.Linq;
using Boards.Tests;
using Castle.MicroKernel.Registration;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Events;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Settings;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using Microsoft.Win32;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Tests
{
    /// <summary>
    /// A Linduino on a pseudo-terminal, listed as the FTDI driver lists its USB serial adapter, and the main program's
    /// hardware host: the hardware installer's ControllerManager and AggregateFinder lines and the UI installer's settings
    /// manager line, copied; the test's serial settings and stand-ins for the rest that the finder and its handlers take
    /// (the broker, a USB notifier that reports nothing, message boxes); and the plug-ins Hardware.LinduinoSupport (the
    /// finder for AggregateFinder and the handlers) and Board.Linduino from bin/Plugins.
    /// </summary>
    internal sealed class LinduinoHost : IDisposable
    {
        private readonly string deviceKey;

        public LinduinoHost(string serialNumber)
        {
            this.deviceKey = @"SYSTEM\CurrentControlSet\Enum\FTDIBUS\VID_0403+PID_6001+" + serialNumber;
            using (var parameters = Registry.LocalMachine.CreateSubKey(this.deviceKey + @"\0000\Device Parameters"))
            {
                parameters.SetValue("PortName", this.Board.PortName);
            }

            this.Host = BoardHost.Load(
                c => c.Register(
                    Component.For<ControllerManager>().LifestyleSingleton(),
                    Component.For<ExtensionPoint, AggregateFinder>().LifestyleSingleton(),
                    Component.For<ITransactionBroker>().UsingFactoryMethod(() => TransactionManager.TransactionBroker),
                    Component.For<ISettingsProvider, SerialPortConfiguration>().Instance(this.SerialSettings),
                    Component.For<ExtensionPoint, ConfigurationSettingsManager>().LifestyleSingleton(),
                    Component.For<IUsbAttachmentNotifier>().Instance(new NoUsbNotifier()),
                    Component.For<IMessageBoxService>().Instance(new NoMessageBox())),
                "Hardware.LinduinoSupport",
                "Board.Linduino");
            this.Manager = this.Host.Container.Resolve<ControllerManager>();

            // The Linduino board of the plug-in as a session holds it: in a subsystem, with the found Linduino acquired.
            this.Linduino = (ControllerBoardBase)((BoardLoader)this.Host.Repository.GetComponent("LinduinoBoard")).Load(new AccessProvider(AccessLevel.WriteRead));
            new EvalSubsystem(new EventMediator()).AddComponent(this.Linduino);
            this.Manager.RefreshControllerList();
            this.Linduino.Acquirer.Acquire(this.Manager.ControllerList.Single());

            // The controller closes its port 100 ms after the last unlock, and a later lock that opens it again
            // reads what is pending; under Mono that read times out on a quiet port, so the test keeps it open.
            this.Linduino.Controller.Lock(1000);
        }

        public PtyBoard Board { get; } = new PtyBoard();

        public SerialPortConfiguration SerialSettings { get; } = new SerialPortConfiguration();

        public BoardHost Host { get; }

        public ControllerManager Manager { get; }

        public ControllerBoardBase Linduino { get; }

        public void Dispose()
        {
            this.Manager.Dispose();
            this.Host.Container.Dispose();
            Registry.LocalMachine.DeleteSubKeyTree(this.deviceKey, false);
            this.Board.Dispose();
        }
    }

    internal sealed class NoUsbNotifier : IUsbAttachmentNotifier
    {
        public void Register(Guid deviceClass, UsbAttachmentEvent handler)
        {
        }

        public void Deregister(Guid deviceClass, UsbAttachmentEvent handler)
        {
        }
    }

    internal sealed class NoMessageBox : IMessageBoxService
    {
        public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => throw new NotSupportedException();
    }
}
