/*
 * Copies the chip's R10Data parameter into register 0x10 with one register write, using the stored
 * value without reading the device.
 */
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System;

namespace Chip.ADF4371.Sequences
{
    [ContextName("CustomApply")]
    public class CustomApplySettings : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            ADF4371Chip chip = this.Context as ADF4371Chip;
            var writeRegister = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            writeRegister.Context = chip;
            var r10DataParam = chip.Parameters.FindParameter("R10Data", true);
            // Convert.ToInt32 turns the stored value, whatever its type, into the register data. A
            // value that cannot convert throws before any write.
            var r10ReadedDataInt = Convert.ToInt32(r10DataParam.Data);

            if (writeRegister != null)
            {
                writeRegister.Context = Context;
                writeRegister.Address = 0x10;
                writeRegister.Data = r10ReadedDataInt;
            }
            TransactionManager.ExecuteTransaction(writeRegister);


        }

       

    }
}
