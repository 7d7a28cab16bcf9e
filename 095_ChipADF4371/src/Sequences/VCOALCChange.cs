/*
 * Reads register 0x6 and acts only when it reads 0xA. In that case it writes ALC_REF_DAC_NOM_VCO3
 * as 0 and ALC_REF_DAC_NOM_VCO4 as 2; any other value leaves the device unchanged. The RevNum
 * parameter is looked up but not set here.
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
    [ContextName("RevisionNumber")]
    public class VCOALCChange : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            var chip = Context as ADF4371Chip;

            var readRegister = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();

            readRegister.Context = chip;


            var revNumParameter = (IDeviceParameter<string>)chip.Parameters.FindParameter("RevNum", true);

            readRegister.Address = 0x6;
            TransactionManager.ExecuteTransaction(readRegister);
            var readNumber = readRegister.Result;

            if (readNumber == 0xA)
            {
                // The bitfield transaction is created only on the matching path. One object serves
                // both writes, with its name and data changed between executes.
                var writeBitfield = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
                writeBitfield.Context = chip;

                writeBitfield.BitfieldName = "ALC_REF_DAC_NOM_VCO3";
                writeBitfield.Data = 0;
                TransactionManager.ExecuteTransaction(writeBitfield);

                writeBitfield.BitfieldName = "ALC_REF_DAC_NOM_VCO4";
                writeBitfield.Data = 2;
                TransactionManager.ExecuteTransaction(writeBitfield);
            }
        }


    }
}
