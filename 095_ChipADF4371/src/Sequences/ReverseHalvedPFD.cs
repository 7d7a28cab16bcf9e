/*
 * Undoes the R_WORD doubling made by HalvedPFD when PFDFreqFlag is set, then sends the divider and
 * fraction words back to the device. The chip's Apply Settings sequence must resolve first, or the
 * method throws. With the flag set, one reused bitfield transaction writes EN_AUTOCAL, R_WORD,
 * MOD2WORD, FRAC1WORD, FRAC2WORD and EN_AUTOCAL again, in that order. Register 0x10 then gets the
 * R10Data value, and BLEED_ICP is written last. With the flag clear, nothing is written.
 */
using System;
using System.Numerics;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace Chip.ADF4371.Sequences
{
    [ContextName("ReverseHalfPFD")]
    public class ReverseHalvedPFD : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            var chip = Context as ADF4371Chip;
            // This lookup runs before anything else, so a chip without Apply Settings fails before
            // any parameter changes.
            if (!chip.Sequences.TryGetSequence(DeviceSequenceId.ApplySettings, out DeviceSequenceTransaction applySettings)) throw new InvalidOperationException("Could not resolve Apply Settings!");

            var writeRegister = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            var writeBitfield = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
            var readBitfield = TransactionManager.TransactionBroker.Create<ReadBitfieldTransaction>();
            var readRegister = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();

            readBitfield.Context = chip;
            writeBitfield.Context = chip;
            writeRegister.Context = chip;
            readRegister.Context = chip;

            var pfdFreqParam = (IDeviceParameter<decimal>)chip.Parameters.FindParameter("PFDFreq", true);
            var rCounterParam = (IDeviceParameter<byte>)chip.Parameters.FindParameter("R_WORD", true);
            var halfPFDParam = (IDeviceParameter<bool>)chip.Parameters.FindParameter("PFDFreqFlag", true);
            var fracOneParam = (IDeviceParameter<BigInteger>)chip.Parameters.FindParameter("FRAC1WORD", true);
            var fracTwoParam = (IDeviceParameter<BigInteger>)chip.Parameters.FindParameter("FRAC2WORD", true);
            var modTwoParam = (IDeviceParameter<BigInteger>)chip.Parameters.FindParameter("MOD2WORD", true);
            var bitIntParam = (IDeviceParameter<BigInteger>)chip.Parameters.FindParameter("BIT_INTEGER_WORD", true);
            var icpParam = (IDeviceParameter<byte>)chip.Parameters.FindParameter("BLEED_ICP", true);

            // HalvedPFD sets or clears this flag; this sequence only reads it.
            var halfPFDActive = halfPFDParam.Data;

            if (halfPFDActive)
            {
                // Integer division rounds down: an R_WORD of 2 becomes 1, and 5 becomes 2.
                rCounterParam.Data = (byte)(rCounterParam.Data / 2);

                writeBitfield.BitfieldName = "EN_AUTOCAL";
                writeBitfield.Data = 0;
                TransactionManager.ExecuteTransaction(writeBitfield);

                var readedRCounterData = chip.Parameters.FindParameter("R10Data", true);
                // R10Data is converted before the bitfield writes, so register 0x10 later gets the
                // parameter's value as it stood here.
                int r10ReadedDataInt = Convert.ToInt32(readedRCounterData.Data);

                // The same transaction object is reused for each field. Its name and data are
                // reset before every execute, so each execute sends only the field set just before
                // it.
                writeBitfield.BitfieldName = "R_WORD";
                writeBitfield.Data = rCounterParam.Data;
                TransactionManager.ExecuteTransaction(writeBitfield);

                writeBitfield.BitfieldName = "MOD2WORD";
                writeBitfield.Data = modTwoParam.Data;
                TransactionManager.ExecuteTransaction(writeBitfield);

                writeBitfield.BitfieldName = "FRAC1WORD";
                writeBitfield.Data = fracOneParam.Data;
                TransactionManager.ExecuteTransaction(writeBitfield);

                writeBitfield.BitfieldName = "FRAC2WORD";
                writeBitfield.Data = fracTwoParam.Data;
                TransactionManager.ExecuteTransaction(writeBitfield);

                writeBitfield.BitfieldName = "EN_AUTOCAL";
                writeBitfield.Data = 0;
                TransactionManager.ExecuteTransaction(writeBitfield);

                // Register 0x10 is written after the fraction words and the second EN_AUTOCAL
                // write, using the value captured earlier.
                writeRegister.Address = 0x10;
                writeRegister.Data = r10ReadedDataInt;
                TransactionManager.ExecuteTransaction(writeRegister);

                // BLEED_ICP is written last, from its stored parameter.
                writeBitfield.BitfieldName = "BLEED_ICP";
                writeBitfield.Data = icpParam.Data;
                TransactionManager.ExecuteTransaction(writeBitfield);
            }
        }


    }
}
