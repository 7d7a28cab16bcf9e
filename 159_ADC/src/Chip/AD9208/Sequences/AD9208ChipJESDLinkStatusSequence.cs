/*
 * Copies the JESD204 link status flags from the FPGA chip on the controller board into boolean
 * virtual parameters of the ADC chip. It finds the FPGA as a sibling chip under the evaluation
 * subsystem and runs the FPGA's LinkState sequence when it has one. It then reads six status
 * parameters from the FPGA and writes each one to the ADC chip as true only when it equals 1.
 */
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation;
using ADC.Helpers;
using System;

namespace Chip.AD9208.Sequences
{
    [ContextName("AD9208ChipJESDLinkStatus")]
    public class AD9208ChipJESDLinkStatusSequence : DeviceSequenceTransaction
    {
        private AdcChipBase chip;

        public AD9208ChipJESDLinkStatusSequence()
        {
        }

        protected override void DoInvoke()
        {
            // Context is expected to be an AdcChipBase, and the field is set again on every invoke
            // so the search below starts from the chip this sequence is running on.
            chip = Context as AdcChipBase;

            var globalParent = chip.FirstParentOfType<EvalSubsystem>();
            DortaTor.Csa.Evaluation.Chips.ChipBase fpga = null;
            if (globalParent is not null)
            {
                var board = globalParent.Children.OfType<DortaTor.Csa.Evaluation.Boards.ControllerBoardBase>().FirstOrDefault();
                if (board is not null)
                {
                    // The FPGA is the first chip on the first controller board that is not this
                    // ADC chip, so the ADC is skipped if it is also listed on that board.
                    fpga = board.Children.OfType<DortaTor.Csa.Evaluation.Chips.ChipBase>().FirstOrDefault(f => f != chip);
                }
            }

            // Without an FPGA there is no status to read, so the chip's virtual parameters keep
            // their previous values.
            if (fpga is null)
                return;

            // The LinkState sequence is optional; if the FPGA has none, its parameters are read as
            // they are. TryThrow rethrows a failure from the sequence, which ends the method
            // before any value is copied.
            if (fpga.Sequences.TryGetSequence(DeviceSequenceId.LinkState, out DeviceSequenceTransaction seq))
            {
                DortaTor.Csa.Transactions.TransactionManager.ExecuteTransaction(seq);
                seq.TryThrow();
            }

            int jesd_clk_err, jesd_rec_clk_err, jesd_reset_err, jesd_cgs_err, jesd_ilas_err, fifo_read_ready;

            // Unboxing Data needs the exact boxed type, so the cast depends on the board: an FPGA
            // whose component id contains "ADS8" holds bytes, and any other holds ints. Using the
            // wrong cast throws InvalidCastException.
            if (fpga.Info.ComponentId.Contains("ADS8"))
            {
                jesd_clk_err = (byte)fpga.Parameters["jesd_clk_err"].Data;
                jesd_rec_clk_err = (byte)fpga.Parameters["jesd_rec_clk_err"].Data;
                jesd_reset_err = (byte)fpga.Parameters["jesd_reset_err"].Data;
                jesd_cgs_err = (byte)fpga.Parameters["jesd_cgs_err"].Data;
                jesd_ilas_err = (byte)fpga.Parameters["jesd_ilas_err"].Data;
                fifo_read_ready = (byte)fpga.Parameters["fifo_read_ready"].Data;
            }
            else
            {
                jesd_clk_err = (int)fpga.Parameters["jesd_clk_err"].Data;
                jesd_rec_clk_err = (int)fpga.Parameters["jesd_rec_clk_err"].Data;
                jesd_reset_err = (int)fpga.Parameters["jesd_reset_err"].Data;
                jesd_cgs_err = (int)fpga.Parameters["jesd_cgs_err"].Data;
                jesd_ilas_err = (int)fpga.Parameters["jesd_ilas_err"].Data;
                fifo_read_ready = (int)fpga.Parameters["fifo_read_ready"].Data;
            }

            // First throws if the chip has no parameter with this id, and the as cast gives null
            // if the parameter is not boolean.
            var clk = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-jesdClkErr") as DortaTor.Csa.Evaluation.Devices.Parameters.IDeviceParameter<bool>;
            var rec = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-jesdRecClkErr") as DortaTor.Csa.Evaluation.Devices.Parameters.IDeviceParameter<bool>;
            var res = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-jesdResetErr") as DortaTor.Csa.Evaluation.Devices.Parameters.IDeviceParameter<bool>;
            var cgs = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-jesdCgsErr") as DortaTor.Csa.Evaluation.Devices.Parameters.IDeviceParameter<bool>;
            var ilas = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-jesdIlasErr") as DortaTor.Csa.Evaluation.Devices.Parameters.IDeviceParameter<bool>;
            var fifo = chip.Parameters.First(p => p.UniqueId == "virtual-parameter-fifoReadReady") as DortaTor.Csa.Evaluation.Devices.Parameters.IDeviceParameter<bool>;

            // Only the value 1 maps to true; 0 or any other value, such as 2, gives false.
            clk.Data = jesd_clk_err == 1 ? true : false;
            rec.Data = jesd_rec_clk_err == 1 ? true : false;
            res.Data = jesd_reset_err == 1 ? true : false;
            cgs.Data = jesd_cgs_err == 1 ? true : false;
            ilas.Data = jesd_ilas_err == 1 ? true : false;
            fifo.Data = fifo_read_ready == 1 ? true : false;
        }
    }
}
