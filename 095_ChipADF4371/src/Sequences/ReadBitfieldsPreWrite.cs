/*
 * Reads the VCO_DATA_READBACK bitfield and writes Coupled_VCO from it: 1 when the readback exceeds
 * 512, otherwise 0.
 */
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Devices.Sequences;

using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Control;

namespace Chip.ADF4371.Sequences
{
    [ContextName("ReadBitfields")]
    public class ReadBitfieldsPreWrite : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            

            ADF4371Chip owner = this.Context as ADF4371Chip;

            // One write transaction bound to the chip serves both branches; only its Data differs.
            var WriteBitfield = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
            var readVCO = TransactionManager.TransactionBroker.Create<ReadBitfieldTransaction>();

            readVCO.Context = owner;
            WriteBitfield.Context = owner;

            readVCO.BitfieldName = "VCO_DATA_READBACK";
            TransactionManager.ExecuteTransaction(readVCO);

            // The cast unboxes the read result, so it must be a decimal. A readback of exactly 512
            // goes to the else branch and writes 0.
            if ((decimal)readVCO.Result > 512.0M)
            {
                WriteBitfield.BitfieldName = "Coupled_VCO";
                WriteBitfield.Data = 1;

                TransactionManager.ExecuteTransaction(WriteBitfield);
            } else
            {
                WriteBitfield.BitfieldName = "Coupled_VCO";
                WriteBitfield.Data = 0;

                TransactionManager.ExecuteTransaction(WriteBitfield);
            }

        }
    }
}
