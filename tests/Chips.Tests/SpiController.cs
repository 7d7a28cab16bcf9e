using System;
using System.Collections.Generic;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Transactions;

namespace Chips.Tests
{
    /// <summary>
    /// An attached controller without hardware: its protocol handlers, under the prefix and names it is given, are the
    /// ones that <see cref="CreateHandler"/> makes for each transfer.
    /// </summary>
    internal abstract class StandInController : IController
    {
        protected StandInController(string prefix, string hardwareId, params string[] handlerNames)
        {
            this.HardwareId = hardwareId;
            this.ProtocolHandlerManager = new ProtocolHandlerManager(this, prefix, new TransactionBroker(new HandlerFactory(this), null, new TransactionPropertyParser()), handlerNames);
        }

        public event EventHandler<AttachmentEventArgs> AttachmentStateChanged { add { } remove { } }

        public event EventHandler SystemInfoChanged { add { } remove { } }

        public ControllerAttachmentCategory AttachmentCategory => ControllerAttachmentCategory.Usb;

        public ControllerAttachmentState AttachmentState => ControllerAttachmentState.Attached;

        public IComponentInfo ControllerComponentInfo => null;

        public string HardwareId { get; }

        public IProtocolHandlerManager ProtocolHandlerManager { get; }

        public IOperationMonitor Status { get; } = new SimpleOperationMonitor();

        public IEvalSystemComparer SystemComparer { get; } = new SimpleEvalSystemComparer();

        public IEvalSystemInfo SystemInfo { get; } = new SimpleEvalSystemInfo();

        public bool IsHidden => false;

        public bool IsLocked => false;

        public int DefaultMilliTimeout { get; set; } = 1000;

        public void Detach()
        {
        }

        public void Identify()
        {
        }

        public bool TryGetInterface<T>(out T target) where T : class
        {
            target = null;
            return false;
        }

        public void RefreshSystemInfo()
        {
        }

        public void Lock()
        {
        }

        public void Lock(int milliTimeout)
        {
        }

        public void Unlock()
        {
        }

        /// <summary>
        /// The handler that the broker asks for by its id (prefix, a dot and the handler name).
        /// </summary>
        protected abstract object CreateHandler(string id);

        private sealed class HandlerFactory : IGenericFactory
        {
            private readonly StandInController controller;

            public HandlerFactory(StandInController controller) => this.controller = controller;

            public TService Create<TService>() => (TService)Activator.CreateInstance(typeof(TService));

            public TService GetById<TService>(string id) => (TService)this.controller.CreateHandler(id);

            public void Release<TService>(TService instance)
            {
            }
        }
    }

    /// <summary>
    /// A controller whose only protocol handler is the SPI bus to the chip: a new device of the given type for each
    /// transfer.
    /// </summary>
    internal sealed class SpiController : StandInController
    {
        private readonly Type device;

        public SpiController(Type device)
            : base("Spi", "spi-1", "SpiWriteRead")
        {
            this.device = device;
        }

        protected override object CreateHandler(string id) =>
            id == "Spi." + this.device.ComponentName() ? Activator.CreateInstance(this.device) : throw new KeyNotFoundException(id);
    }
}
