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
    /// A controller whose only protocol handler is the SPI bus to the chip.
    /// </summary>
    internal sealed class SpiController : IController
    {
        /// <summary>
        /// The bus to a device of type <paramref name="device"/>, a new one for each transfer.
        /// </summary>
        public SpiController(Type device)
        {
            this.ProtocolHandlerManager = new ProtocolHandlerManager(this, "Spi", new TransactionBroker(new HandlerFactory(device), null, new TransactionPropertyParser()), "SpiWriteRead");
        }

        public event EventHandler<AttachmentEventArgs> AttachmentStateChanged;

        public event EventHandler SystemInfoChanged;

        public ControllerAttachmentCategory AttachmentCategory => ControllerAttachmentCategory.Usb;

        public ControllerAttachmentState AttachmentState => ControllerAttachmentState.Attached;

        public IComponentInfo ControllerComponentInfo => null;

        public string HardwareId => "spi-1";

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

        private sealed class HandlerFactory : IGenericFactory
        {
            private readonly Type device;

            public HandlerFactory(Type device) => this.device = device;

            public TService Create<TService>() => (TService)Activator.CreateInstance(typeof(TService));

            public TService GetById<TService>(string id) =>
                id == "Spi." + this.device.ComponentName() ? (TService)Activator.CreateInstance(this.device) : throw new KeyNotFoundException(id);

            public void Release<TService>(TService instance)
            {
            }
        }
    }
}
