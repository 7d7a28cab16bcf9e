using Support.PluginExtensions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace Chip.AD9694.Sequences
{
    [ContextName("AD9694ChipJESDLinkStatus")]
    public class AD9694ChipJESDLinkStatusSequence : DeviceSequenceTransaction
    {
        private AD9694CaptureChip chip;

        protected override void DoInvoke()
        {
            chip = Context as AD9694CaptureChip;

            var fgpa = chip.FpgaChip;
            if (fgpa == null)
            {
                return;
            }

            // read out of the master status registers in the FPGA
            var jesdErr = fgpa.ReadRegister(0x014E);
            // Each flag is one bit of the FPGA error register: bits 0 to 4 cover clock, recovered
            // clock, reset, CGS and ILAS.
            SetState("jesdClkErr", jesdErr, 0);
            SetState("jesdRecClkErr", jesdErr, 1);
            SetState("jesdResetErr", jesdErr, 2);
            SetState("jesdCgsErr", jesdErr, 3);
            SetState("jesdIlasErr", jesdErr, 4);
            var statusReg = fgpa.ReadRegister(0x014A);
            SetState("fifoReadReady", statusReg, 3);
            
            // The AD9694 pairs are not exactly the same,
            //   we do not want to update the state of the
            //   'allClocked' as it would conflict later,
            //   some states are overwritten, but none that
            //   are crucial.
            chip.WriteRegister(9, 0x01);
            var pllState = chip.ReadRegister(0x056F);
            var clkDetect = chip.ReadRegister(0x011B);
            // The same registers are read for each pair, bit 7 for PLL lock and bit 0 for clock
            // detect, and they are stored under parameters with the pair prefix.
            SetState("AB-PLL_lock", pllState, 7);
            SetState("AB-clock_detect", clkDetect, 0);

            chip.WriteRegister(9, 0x02);
            var pllState2 = chip.ReadRegister(0x056F);
            var clkDetect2 = chip.ReadRegister(0x011B);
            SetState("CD-PLL_lock", pllState2, 7);
            SetState("CD-clock_detect", clkDetect2, 0);
        }

        /// <summary>
        /// Sets the named bool parameter to whether the given bit of val is set, e.g. val 0x80 with
        /// bit 7 gives true.
        /// </summary>
        private void SetState(string name, int val, int bit)
        {
            var p = chip.FindParameter<bool>(name);
            var d = val & (1 << bit);
            p.Data = d != 0;
        }
    }
}
