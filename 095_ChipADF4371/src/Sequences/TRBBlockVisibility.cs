/*
 * Sets the boolean TRB_Visibility parameter from the integer MUXOUT_EN parameter. None of the
 * created transactions is executed, so no register is touched.
 */
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Control;



namespace Chip.ADF4371.Sequences
{
    [ContextName("MakeItVisible")]
    public class TRBBlockVisibility : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            ChipBase owner = this.Context as ADF4371Chip;

            var write_bf = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();
            var read_reg = TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
            var read_bf = TransactionManager.TransactionBroker.Create<ReadBitfieldTransaction>();

            // The casts require TRB_Visibility to be a bool parameter and MUXOUT_EN an int
            // parameter.
            var visible = (IDeviceParameter<bool>)owner.Parameters.FindParameter("TRB_Visibility", true);

            var MUXOUT_EN_param = (IDeviceParameter<int>)owner.Parameters.FindParameter("MUXOUT_EN", true);

            var MUXOUT_EN = MUXOUT_EN_param.Data;

            // Only a value of exactly 1 makes the block visible; 0 or any other value, such as 2,
            // sets it false.
            if (MUXOUT_EN == 1)
            {
                visible.Data = true;
            } else
            {
                visible.Data = false;
            }

        }
    }
}
