/*
 * Turns the chip's "virtual-parameter-DelayTap" value into two register writes, 0x5E then 0x5F,
 * sent through one reused write-register transaction. DoInvoke binds that transaction to the
 * current context, reads the tap value and picks one of four value pairs.
 */
using System.Numerics;

using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;

namespace Chip.AD9142A.Sequences
{
    /// <summary>
    /// Provides the ability to perform the DelayTap sequence transaction.
    /// </summary>
    [ContextName("DelayTap")]
    public class AD9142ADelayTapSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Created on the first invoke and reused after that, with Address and Data overwritten
        /// before each write.
        /// </summary>
        private WriteRegisterTransaction writeRegister;

        /// <summary>
        /// Invoke the DelayTap sequence transaction.
        /// </summary>
        protected override void DoInvoke()
        {           
            initWriteTransaction();

            // The cast expects Context to be a StandardMemoryChip and the parameter data to hold
            // an int.
            var delayTap = (int)((StandardMemoryChip)Context).Parameters["virtual-parameter-DelayTap"].Data;

            if (delayTap == 0)
            {
                doWrite(0x5E, 0);
                doWrite(0x5F, 0x60);                    
            }
            else if (delayTap == 1)
            {
                doWrite(0x5E, 0x80);
                doWrite(0x5F, 0x67);
            }
            else if (delayTap == 2)
            {
                doWrite(0x5E, 0xF0);
                doWrite(0x5F, 0x67);
            }
            else
            {
                // Any value other than 0, 1 or 2 lands here, so a tap of 5 or -1 also writes 0xFE
                // and 0x67.
                doWrite(0x5E, 0xFE);
                doWrite(0x5F, 0x67);

            }

        }

        private void initWriteTransaction()
        {
            if (writeRegister == null)
            {
                writeRegister = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            }

            // Rebound on every invoke so the cached transaction always targets the current
            // context.
            writeRegister.Context = Context;
        }

        private void doWrite(int address, BigInteger data)
        {
            writeRegister.Address = address;
            writeRegister.Data = data;

            // Runs once for each doWrite call, in the order that DoInvoke makes them.
            TransactionManager.ExecuteTransaction(writeRegister);
        }
    }
}
