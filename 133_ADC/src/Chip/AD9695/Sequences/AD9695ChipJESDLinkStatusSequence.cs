/*
 * Copies six JESD link status flags from a companion chip into this ADC chip's virtual boolean
 * parameters. DoInvoke takes as companion the first ChipBase under the subsystem's first
 * controller board that is not this chip. It runs that chip's ReadSettings sequence so its
 * parameters hold fresh values, then reads each flag, choosing the unboxing type by the
 * companion's name. Each matching virtual parameter becomes true only when its flag equals 1. If
 * no companion is found, the sequence returns without touching any parameter.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
//BEGIN other custom usings
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.UI.Transactions;
using ADC.Helpers;
//END other custom usings


namespace Chip.AD9695.Sequences
{
    [ContextName("AD9695ChipJESDLinkStatus")]
    public class AD9695ChipJESDLinkStatusSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Set from Context on each invocation and used only inside DoInvoke.
        /// </summary>
        private AdcChipBase chip;
        public AD9695ChipJESDLinkStatusSequence()
            : base()
        {}

        protected override void DoInvoke()
        {
            chip = Context as AdcChipBase;
            EvalSubsystem sub = chip.FirstParentOfType<EvalSubsystem>();

            ChipBase clock = null;
            if (sub != null)
            {
                var board = sub.Children.OfType<ControllerBoardBase>().FirstOrDefault();
                if (board != null)
                {
                    // The first ChipBase child other than this chip is taken, so when the board
                    // holds several other chips the order of Children decides which one is read.
                    clock = board.Children.OfType<ChipBase>().FirstOrDefault(f => f != chip);
                }
            }

            if (clock == null)
            {
                // With no companion chip there is nothing to read, so the virtual flags keep their
                // previous values.
                return;
            }

            DeviceSequenceTransaction trans;

            // When the companion has no ReadSettings sequence, the parameters below are read with
            // whatever values they already hold.
            if (clock.Sequences.TryGetSequence(DeviceSequenceId.ReadSettings, out trans))

            {
                TransactionManager.ExecuteTransaction(trans);
                // Rethrows any failure from the read, so the copy below does not run after a
                // failed read.
                trans.TryThrow();
            }

            int jesd_clk_err = 0;
            int jesd_rec_clk_err = 0;
            int jesd_reset_err = 0;
            int jesd_cgs_err = 0;
            int jesd_ilas_err = 0;
            int fifo_read_ready = 0;

            // Data holds a boxed value, and unboxing must use the exact stored type. Chips whose
            // name contains "ADS8" are cast to byte and all others to int; the wrong cast would
            // throw InvalidCastException.
            if (clock.Name.Contains("ADS8"))
            {
                jesd_clk_err = (byte)clock.Parameters["jesd_clk_err"].Data;
                jesd_rec_clk_err = (byte)clock.Parameters["jesd_rec_clk_err"].Data;
                jesd_reset_err = (byte)clock.Parameters["jesd_reset_err"].Data;
                jesd_cgs_err = (byte)clock.Parameters["jesd_cgs_err"].Data;
                jesd_ilas_err = (byte)clock.Parameters["jesd_ilas_err"].Data;
                fifo_read_ready = (byte)clock.Parameters["fifo_read_ready"].Data;
            }
            else
            {
                jesd_clk_err = (int)clock.Parameters["jesd_clk_err"].Data;
                jesd_rec_clk_err = (int)clock.Parameters["jesd_rec_clk_err"].Data;
                jesd_reset_err = (int)clock.Parameters["jesd_reset_err"].Data;
                jesd_cgs_err = (int)clock.Parameters["jesd_cgs_err"].Data;
                jesd_ilas_err = (int)clock.Parameters["jesd_ilas_err"].Data;
                fifo_read_ready = (int)clock.Parameters["fifo_read_ready"].Data;
            }

            // First throws if any of these UniqueIds is missing from this chip's parameters.
            var jesdClk = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-jesdClkErr") as IDeviceParameter<bool>;
            var jesdRecClk = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-jesdRecClkErr") as IDeviceParameter<bool>;
            var jesdReset = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-jesdResetErr") as IDeviceParameter<bool>;
            var jesdCgs = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-jesdCgsErr") as IDeviceParameter<bool>;
            var jesdIlas = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-jesdIlasErr") as IDeviceParameter<bool>;
            var fifoReadReady = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-fifoReadReady") as IDeviceParameter<bool>;

            // Only an exact 1 sets a flag; 0 or any other value, such as 3, gives false.
            jesdClk.Data = jesd_clk_err == 1;
            jesdRecClk.Data = jesd_rec_clk_err == 1;
            jesdReset.Data = jesd_reset_err == 1;
            jesdCgs.Data = jesd_cgs_err == 1;
            jesdIlas.Data = jesd_ilas_err == 1;
            fifoReadReady.Data = fifo_read_ready == 1;
        }
    }
}
