/*
 * Fills this chip's boolean JESD link status parameters from raw error flags held by a companion
 * chip. The companion is the first other chip on the first controller board under the same
 * evaluation subsystem. If there is no subsystem, board or companion, the method returns without
 * touching any parameter. Otherwise it runs the companion's status sequences 1 and 2 in that
 * order, then reads six raw values. It turns each error value into a pass flag, and reports FIFO
 * ready only when all five link checks pass.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System.Linq;

namespace Chip.AD9680.Sequences
{
    [ContextName("AD9680ChipJESDLinkStatus")]
    public class AD9680ChipJESDLinkStatusSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// These ids are cast to DeviceSequenceId and looked up on the companion chip, not on this
        /// one.
        /// </summary>
        private const int GetJesdAllSequenceId = 1;
        private const int GetJesdStatusSequenceId = 2;

        /// <summary>
        ///     Chip associated with this register map.
        /// </summary>
        private ChipBase chip;

        public AD9680ChipJESDLinkStatusSequence() { }
        /// <inheritdoc />
        protected override void DoInvoke()
        {
            // The sequence's Context must be a ChipBase; its parameters receive the results.
            chip = this.Context as ChipBase;
            EvalSubsystem EvalS = chip.FirstParentOfType<EvalSubsystem>();
            ChipBase chipJESDStatus = null;
            int jesd_clk_stat, jesd_rec_clk_stat, jesd_reset_stat, jesd_cgs_stat, jesd_ilas_stat, fifo_ready;
            IDeviceParameter<bool> misClk, misRecClk, jesdReset, jesdCGS, jesdILAS, fifoReady;

            if (EvalS != null)
            {
                ControllerBoardBase controllerBoard = EvalS.Children.OfType<ControllerBoardBase>().FirstOrDefault();
                if (controllerBoard != null)
                {
                    // The companion is chosen only by being a different ChipBase, so the order of
                    // the board's Children decides which chip is used if there are several.
                    chipJESDStatus = controllerBoard.Children.OfType<ChipBase>().FirstOrDefault(f => f != chip);
                }
            }

            if (chipJESDStatus == null)
            {
                return;
            }

            // The sequences run before the reads so the parameters hold fresh values. If either
            // sequence is not found, neither runs, and the reads see whatever Data already holds.
            CallSequence(chipJESDStatus);

            // Reads the companion chip's raw status after its sequences ran.
            jesd_clk_stat = (int)chipJESDStatus.Parameters["jesd_clk_err"].Data;
            jesd_rec_clk_stat = (int)chipJESDStatus.Parameters["jesd_rec_clk_err"].Data;
            jesd_reset_stat = (int)chipJESDStatus.Parameters["jesd_reset_err"].Data;
            jesd_cgs_stat = (int)chipJESDStatus.Parameters["jesd_cgs_err"].Data;
            jesd_ilas_stat = (int)chipJESDStatus.Parameters["jesd_ilas_err"].Data;
            fifo_ready = (int)chipJESDStatus.Parameters["fifo_read_ready"].Data;

            // First throws InvalidOperationException when a virtual parameter with that UniqueId
            // is absent from this chip.
            misClk = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-jesdClk") as IDeviceParameter<bool>;
            misRecClk = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-jesdRecClk") as IDeviceParameter<bool>;
            jesdReset = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-jesdReset") as IDeviceParameter<bool>;
            jesdCGS = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-jesdCgs") as IDeviceParameter<bool>;
            jesdILAS = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-jesdIlas") as IDeviceParameter<bool>;
            fifoReady = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-fifoReadReady") as IDeviceParameter<bool>;

            // A raw value of 0 means no error, so each flag is true only on 0. For example,
            // jesd_clk_err 0 gives true, and 1 gives false.
            misClk.Data = (jesd_clk_stat == 0);
            misRecClk.Data = (jesd_rec_clk_stat == 0);
            jesdReset.Data = (jesd_reset_stat == 0);
            jesdCGS.Data = (jesd_cgs_stat == 0);
            jesdILAS.Data = (jesd_ilas_stat == 0);
            // FIFO ready depends on the whole link. With all five errors 0 and fifo_read_ready 1
            // it is true, but a nonzero CGS error forces false even when the raw FIFO value is 1.
            if (misClk.Data && misRecClk.Data && jesdReset.Data && jesdCGS.Data && jesdILAS.Data)
            {
                fifoReady.Data = (fifo_ready == 1);
            }
            else
            {
                fifoReady.Data = false;
            }
        }

        private void CallSequence(ChipBase chip)
        {
            DeviceSequenceTransaction statusAllSequence, statusJesdSequence;
            // Both lookups must succeed; with && the second lookup is skipped when the first
            // fails.
            if (chip.Sequences.TryGetSequence((DeviceSequenceId)GetJesdAllSequenceId, out statusAllSequence) &&
                chip.Sequences.TryGetSequence((DeviceSequenceId)GetJesdStatusSequenceId, out statusJesdSequence))
            {
                // Execute the child sequences
                TransactionManager.ExecuteTransaction(statusAllSequence);
                // Each sequence is executed and checked with TryThrow before the next one starts,
                // so the status sequence runs only after the first has been checked.
                statusAllSequence.TryThrow();
                TransactionManager.ExecuteTransaction(statusJesdSequence);
                statusJesdSequence.TryThrow();
            }
        }
    }
}
