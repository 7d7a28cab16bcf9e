/*
 * Reads register 0x7C and stores its lowest bit in the LockStatusCheck parameter. DoInvoke binds
 * its own transactions to the chip and then calls LockReadback. LockReadback creates fresh
 * transactions, runs the single register read and writes the parameter.
 */
using System.Numerics;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace Chip.ADF4371.Sequences
{
    [ContextName("LockReadback")]
    public class LockStatusReadback : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            var chip = Context as ADF4371Chip;

            var writeBitfield = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
            var readBitfield = TransactionManager.TransactionBroker.Create<ReadBitfieldTransaction>();
            var readRegister = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();

            readBitfield.Context = chip;
            writeBitfield.Context = chip;
            readRegister.Context = chip;


            LockReadback();

        }

        private void LockReadback()
        {
            var chip = Context as ADF4371Chip;

            var writeBitfield = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
            var readRegister = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            var readBitfield = TransactionManager.TransactionBroker.Create<ReadBitfieldTransaction>();
            // LockStatusCheck is looked up as a decimal parameter, so the stored bit arrives as 0m
            // or 1m.
            var checkLockParam = (IDeviceParameter<decimal>)chip.Parameters.FindParameter("LockStatusCheck", true);

            readBitfield.Context = chip;
            writeBitfield.Context = chip;
            readRegister.Context = chip;
            readRegister.Address = 0x7C;

            TransactionManager.ExecuteTransaction(readRegister);
            var rawResult = readRegister.Result;
            decimal result = (decimal)rawResult;
            // The remainder by two keeps only bit 0 of the raw value, so 0x05 gives 1 and 0x04
            // gives 0.
            checkLockParam.Data = result % 2;
        }
    }
}
