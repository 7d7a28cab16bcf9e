/*
 * Toggles polling of the VCOCalSortWrite sequence after putting the chip into a manual calibration
 * state: EN_AUTOCAL is written 0, VCO_FSM_TEST_MODES is written 1, and the CalCurrIt counter is
 * reset to 0.
 */
using System;

using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Devices.Sequences;

using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Control;



namespace Chip.ADF4371.Sequences
{
    [ContextName("StartStopWriteData")]
    public class StartStopVCOCalWriteData : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            ADF4371Chip owner = this.Context as ADF4371Chip;

            // The single transaction is reused: each write sets the bitfield name and value, then
            // executes before the next pair is set.
            var write_bf = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();

            write_bf.Context = owner;

            write_bf.BitfieldName = "EN_AUTOCAL";
            write_bf.Data = 0;

            TransactionManager.ExecuteTransaction(write_bf);

            write_bf.BitfieldName = "VCO_FSM_TEST_MODES";
            write_bf.Data = 1;

            TransactionManager.ExecuteTransaction(write_bf);

            // The cast requires CalCurrIt to be an int parameter. These writes and the reset run
            // on both start and stop, because they come before the polling check.
            var start_val = (IDeviceParameter<int>)owner.Parameters.FindParameter("CalCurrIt", true);

            var start_val_i = start_val.Data;

            start_val.Data = 0;

            if (!owner.Sequences.TryGetSequence("VCOCalSortWrite", out DeviceSequenceTransaction ss_step))
            {
                throw new InvalidOperationException("Could not resolve Sweep Step!");
            }

            // A sequence that is already polling is stopped and the method returns; otherwise
            // polling begins.
            if (PollableTransactionExtensions.IsPolling(ss_step))
            {
                PollableTransactionExtensions.StopPolling(ss_step);
                return;
            }

            PollableTransactionExtensions.StartPolling(ss_step);
        }
    }
}
