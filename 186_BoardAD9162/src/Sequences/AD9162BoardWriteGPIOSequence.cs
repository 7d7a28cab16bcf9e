using System;
using System.Numerics;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace Board.AD9162.Sequences
{
    [ContextName("WriteGPIO")]
    public sealed class AD9162BoardWriteGPIOSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Invokes the transaction.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Context for AD45245 GPIO sequence is not the correct type.
        /// or
        /// Could not resolve GPIO handlers.
        /// or
        /// GPIO handlers do not implement expected interfaces.
        /// </exception>
        protected override void DoInvoke()
        {
            // Only an AD9162SystemBoard context carries the ClockControl and DacSwitch values.
            AD9162SystemBoard board = this.Context as AD9162SystemBoard;

            if (board == null)
            {
                throw new InvalidOperationException("Context for AD45245 GPIO sequence is not the correct type.");
            }

            ProtocolHandler handler;
            
            // We only want to modify bits 0x1 and 0x8
            int portValue = (board.ClockControl & 0x1) << 3 | (board.DacSwitch & 0x1);

            if (!board.TryLookupHandler(StandardHandlerId.GpioWrite, out handler))
            {
                throw new InvalidOperationException("Could not resolve GPIO handlers.");
            }
           
            IGpioWriteHandler writeHandler = handler as IGpioWriteHandler;

            if (writeHandler == null)
            {
                throw new InvalidOperationException("GPIO handlers do not implement expected interfaces.");
            }
            
            writeHandler.Port = 0;
            // Mask 0x9 selects bits 0 and 3 only, so the other lines on port 0 keep their state.
            // Example: ClockControl 1 and DacSwitch 0 give Data 0x8.
            writeHandler.PortMask = 0x9;
            writeHandler.Data = portValue;

            // The handler is shared and has to be held while its Port, PortMask and Data settings
            // are carried out.
            handler.Locker.Lock(1000);

            TransactionManager.ExecuteTransaction(handler);

            handler.Locker.Unlock();

            // Errors from the write are raised only after the lock is released; if
            // ExecuteTransaction throws, Unlock is skipped.
            handler.TryThrow();
        }
    }
}
