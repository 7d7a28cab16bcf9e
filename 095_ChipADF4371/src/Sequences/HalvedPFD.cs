/*
 * Enables EN_AUTOCAL on the device, then looks at the PFDFreq parameter. It either doubles the
 * R_WORD parameter and sets PFDFreqFlag, or clears the flag. Only the EN_AUTOCAL write reaches the
 * device; R_WORD and the flag change only as parameters, and ReverseHalvedPFD reads the flag to
 * undo the doubling.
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
    [ContextName("HalfPFD")]
    public class HalvedPFD : DeviceSequenceTransaction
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

            var pfdFreqParam = (IDeviceParameter<decimal>)chip.Parameters.FindParameter("PFDFreq", true);
            var rCounterParam = (IDeviceParameter<byte>)chip.Parameters.FindParameter("R_WORD", true);
            var halfPFDParam = (IDeviceParameter<bool>)chip.Parameters.FindParameter("PFDFreqFlag", true);

            writeBitfield.BitfieldName = "EN_AUTOCAL";
            writeBitfield.Data = 1;
            TransactionManager.ExecuteTransaction(writeBitfield);

            // Only values strictly above 125000000 take this branch. For 150000000, an R_WORD of 1
            // becomes 2, while exactly 125000000 clears the flag.
            if (pfdFreqParam.Data > 125000000)
            {
                // The byte cast keeps the low eight bits, so an R_WORD of 200 becomes 144 rather
                // than 400.
                rCounterParam.Data = (byte)(rCounterParam.Data * 2);
                halfPFDParam.Data = true;
            }
            else
            {
                halfPFDParam.Data = false;
            }

        }
    }
}
