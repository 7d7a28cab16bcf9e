/*
 * Sends one single-wire pulse value through the controller's SWIRE device when WritePulse is zero
 * or more. Locking fetches the SWIRE interface and binds it to the handler's context. Each
 * operation then selects the bus and idle state and, for a pulse, sets the width and the start and
 * stop bits before writing the pulse value as one byte. Result holds the outcome of that write.
 */
using System;
using DortaTor.Csa.Transactions;
using Hardware.IIOSupport.Communication;
using Hardware.IIOSupport.Communication.Interfaces;
using Hardware.IIOSupport.InfoClasses;
using DortaTor.Csa.Config;
using DortaTor.Csa;
using DortaTor.Csa.Hardware.Protocol;
using Hardware.IIOSupport.Communication.Enumerations;
using DortaTor.Csa.Logging;

namespace Hardware.IIOSupport.Protocol
{
    [ContextName("SwireOutputHandler")]
    public class SwireOutputHandler : IIOHandlerBase, ITransactionResult<bool>
    {

        /// <summary>
        /// Pulse state, -1 indicates a noop
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public int WritePulse { get; set; } = -1;

        /// <inheritdoc/>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public int IdleState { get; set; }

        /// <inheritdoc/>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public bool StartBit { get; set; }

        /// <inheritdoc/>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3)]
        public bool StopBit { get; set; }

        /// <inheritdoc/>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 4)]
        public int PulseWidth { get; set; }

        /// <inheritdoc/>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 5)]
        public int Bus { get; set; }

        /// <inheritdoc/>
        public bool Result { get; private set; }

        private ISwireCommunicationInterface communicationInterface;

        protected override void DoProtocolOperation()
        {
            communicationInterface.TargetBus = this.Bus;
            communicationInterface.IdleState = IdleState;
            // With the default WritePulse of -1, only the bus and idle state are applied and
            // Result keeps its previous value.
            if (this.WritePulse >= 0)
            {
                communicationInterface.PulseWidth = this.PulseWidth;
                communicationInterface.StartBit = this.StartBit;
                communicationInterface.StopBit = this.StopBit;

                // The cast to byte keeps only the low eight bits of WritePulse, and 0x0 fills the
                // register argument.
                this.Result = communicationInterface.TryWriteByte(0x0, (byte)WritePulse);
            }
        }

        protected override void OnLocked()
        {
            ICommunicationInterfaceProvider proProvider;
            if (!this.Controller.TryGetInterface(out proProvider))
            {
                throw new InvalidOperationException("Unable to resolve communication interface.");
            }

            // The cast requires the provider's SWIRE interface to be an IIOSWIREDevice. Only the
            // context is bound here; TargetBus is applied again on every DoProtocolOperation run.
            this.communicationInterface = (IIOSWIREDevice)proProvider.GetCommunicationInterface(CommunicationProtocol.SWIRE);
            this.communicationInterface.ActiveContext = this.ActiveContext;
        }

        protected override void OnUnlocking()
        {
        }
    }
}
