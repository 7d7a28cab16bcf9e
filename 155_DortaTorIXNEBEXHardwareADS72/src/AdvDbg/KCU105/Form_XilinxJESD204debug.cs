/*
 * Reads and writes the registers of a JESD204 block through `device`, forming every address by
 * ORing `fmc_select` with a register address from `FPGARegisterMap.FMC_JESD204`. RefreshRegisters
 * is called from the refresh timer tick. Under `lockObject` it reads each status and configuration
 * byte, splits the bits onto check boxes, numeric up-downs and combo boxes, and turns four 32-bit
 * counters into MHz/Gbps text. The control event handlers go the other way: they rebuild a
 * register value from the controls and write it, either directly or through the paged helpers.
 * Most of them skip the write while `FormLoading` is true. The DRP read handler is a sequence:
 * write the address, set one enable bit, poll until the enables clear, then read back two data
 * bytes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using NationalInstruments;

namespace DortaTor.IXNEBEX.Hardware.ADS72.AdvDbg.KCU105 
{
    public partial class Form_XilinxJESD204debug : Form
    {
        /// <summary>
        /// Method that reads all the FPGA register values and display on the controls.
        /// </summary>
        private void RefreshRegisters()
        {
            // The lock covers the whole refresh: the discarded first read, every later read, and
            // all control updates. Any other code that takes `lockObject` cannot interleave its
            // register traffic with this sequence.
            lock (lockObject)
            {
                //This is required as FPGA read back values are delayed by 1 cycle (8ns).
                device.ReadRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.SERDES.Address);

                // Each read is cast to byte, so only the low 8 bits are kept (0–255) before
                // widening to int. The bit masks further down assume that range.
                int quadPLLStatus = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.CSR_1.Address);

                int channelPLLStatus = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.CSR_2.Address);

                // The loopback register is read here, but its value is discarded.
                // `comboBox_GT_Lback` is not updated by this method.
                device.ReadRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_LBACK.Address);

                int txPolarity = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_TXPOL.Address);

                int txPost = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_TXPOST.Address);

                int txPre = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_TXPRE.Address);

                int txInhibit = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_TDCTL.Address);

                int rxPolarity = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_RXPOL.Address);

                int regPRBS = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_PRBS.Address);

                // PERR0 holds the error flags for lanes 0–7 and PERR1 holds lanes 8–9. The
                // variable names errorChannels2 and errorChannels3 do not follow that numbering.
                int errorChannels2 = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.PERR0.Address);

                int errorChannels3 = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.PERR1.Address);

                // Only the upper nibble of TX_PAGE is used further down, as the framer count.
                int txPagedRegister = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.TX_PAGE.Address);

                int qpllRefStatus = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.CSR_3.Address);

                int transportLayerMode = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.ENB_TRANS.Address);

                // The registers read with ReadPagedRegister are CSR_4, CSR_6, REG_MODE, SREF_LOC,
                // SYNC_LOC, REG_L, REG_F, REG_K, REG_SCR, REG_N, REG_Np, REG_M, REG_CS, REG_S,
                // REG_CF and REG_HD. CSR_5, DID, BID, TEST and MFRM use device.ReadRegister. The
                // write handlers use the same split, so a register keeps the same access path in
                // both directions.
                int csr4 = (byte)this.ReadPagedRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.CSR_4.Address);

                int csr5 = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.CSR_5.Address);

                int csr6 = (byte)this.ReadPagedRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.CSR_6.Address);

                int regMode = (byte)this.ReadPagedRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_MODE.Address);

                int regDID = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_DID.Address);

                int regBID = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_BID.Address);

                int regTest = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_TEST.Address);

                int regSYSREFLOC = (byte)this.ReadPagedRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.SREF_LOC.Address);

                int regSYNCLOC = (byte)this.ReadPagedRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address);

                int regLIU = (byte)this.ReadPagedRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_L.Address);

                int regMFRM = (byte)device.ReadRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_MFRM.Address);

                int regF = (byte)this.ReadPagedRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_F.Address);

                int regK = (byte)this.ReadPagedRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_K.Address);

                int regSCR = (byte)(byte)this.ReadPagedRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_SCR.Address);

                int regN = (byte)this.ReadPagedRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_N.Address);

                int regNp = (byte)this.ReadPagedRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_Np.Address);

                int regM = (byte)this.ReadPagedRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_M.Address);

                int regCS = (byte)this.ReadPagedRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_CS.Address);

                int regS = (byte)this.ReadPagedRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_S.Address);

                int regCF = (byte)this.ReadPagedRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_CF.Address);

                int regHD = (byte)this.ReadPagedRegister(
                    this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_HD.Address);

                // CSR_1 layout: bit 7 reset, bit 6 lock-high, bit 5 lock-low, bit 4 lock, bits 3–1
                // the three reference-lost flags, and bit 0 the reference selection. For example,
                // 0x51 checks LOCK_HI and LOCK and selects combo index 1.
                this.checkBox_QPLL_RESET.Checked = (quadPLLStatus & 
                    (1 << 7)) != 0;
                this.checkBox_QPLL_LOCK_HI.Checked = (quadPLLStatus & 
                    (1 << 6)) != 0;
                this.checkBox_QPLL_LOCK_LO.Checked = (quadPLLStatus & 
                    (1 << 5)) != 0;
                this.checkBox_QPLL_LOCK.Checked = (quadPLLStatus & 
                    (1 << 4)) != 0;
                this.checkBox_QPLL_REFLOST_HI.Checked = (quadPLLStatus & 
                    (1 << 3)) != 0;
                this.checkBox_QPLL_REFLOST_LO.Checked = (quadPLLStatus & 
                    (1 << 2)) != 0;
                this.checkBox_QPLL_REFLOST.Checked = (quadPLLStatus & 
                    (1 << 1)) != 0;
                // Bit 0 becomes index 0 or 1, so comboBox_QPLL_REF1 must hold at least two items.
                // Otherwise setting SelectedIndex throws.
                this.comboBox_QPLL_REF1.SelectedIndex = 
                    (quadPLLStatus & 1) == 0 ? 0 : 1;

                // CSR_2 uses the same eight-bit layout as CSR_1 and drives the matching CPLL
                // controls.
                this.checkBox_CPLL_RESET.Checked = (channelPLLStatus & 
                    (1 << 7)) != 0;
                this.checkBox_CPLL_LOCK_HI.Checked = (channelPLLStatus & 
                    (1 << 6)) != 0;
                this.checkBox_CPLL_LOCK_LO.Checked = (channelPLLStatus & 
                    (1 << 5)) != 0;
                this.checkBox_CPLL_LOCK.Checked = (channelPLLStatus & 
                    (1 << 4)) != 0;
                this.checkBox_CPLL_REFLOST_HI.Checked = (channelPLLStatus & 
                    (1 << 3)) != 0;
                this.checkBox_CPLL_REFLOST_LO.Checked = (channelPLLStatus & 
                    (1 << 2)) != 0;
                this.checkBox_CPLL_REFLOST.Checked = (channelPLLStatus & 
                    (1 << 1)) != 0;
                this.comboBox_CPLL_REF1.SelectedIndex = 
                    (channelPLLStatus & 1) == 0 ? 0 : 1;

                // CSR_3 layout: bits 7–5 are the TX reset-done flags and bit 4 picks the TX combo
                // index. Bits 3–1 and bit 0 repeat that pattern for RX.
                this.checkBox_TX_RSTDONE_HI.Checked = (qpllRefStatus & 
                    (1 << 7)) != 0;
                this.checkBox_TX_RSTDONE_LO.Checked = (qpllRefStatus & 
                    (1 << 6)) != 0;
                this.checkBox_TX_RESET_DONE.Checked = (qpllRefStatus & 
                    (1 << 5)) != 0;
                this.comboBox_TX_QPLL.SelectedIndex = 
                    (qpllRefStatus & (1 << 4)) == 0 ? 0 : 1;
                this.checkBox_RX_RSTDONE_HI.Checked = (qpllRefStatus & 
                    (1 << 3)) != 0;
                this.checkBox_RX_RSTDONE_LO.Checked = (qpllRefStatus & 
                    (1 << 2)) != 0;
                this.checkBox_RX_RESET_DONE.Checked = (qpllRefStatus & 
                    (1 << 1)) != 0;
                this.comboBox_RX_QPLL.SelectedIndex = 
                    (qpllRefStatus & 1) == 0 ? 0 : 1;

                // Bit n of REG_TXPOL maps to checkBox_TXPOL_n. The TX polarity handler rebuilds
                // the byte from these same eight boxes.
                this.checkBox_TXPOL_7.Checked = (txPolarity & (1 << 7)) != 0;
                this.checkBox_TXPOL_6.Checked = (txPolarity & (1 << 6)) != 0;
                this.checkBox_TXPOL_5.Checked = (txPolarity & (1 << 5)) != 0;
                this.checkBox_TXPOL_4.Checked = (txPolarity & (1 << 4)) != 0;
                this.checkBox_TXPOL_3.Checked = (txPolarity & (1 << 3)) != 0;
                this.checkBox_TXPOL_2.Checked = (txPolarity & (1 << 2)) != 0;
                this.checkBox_TXPOL_1.Checked = (txPolarity & (1 << 1)) != 0;
                this.checkBox_TXPOL_0.Checked = (txPolarity & 1) != 0;

                // The masks limit the post- and pre-cursor values to 0–31 and TDCTL to 0–15.
                // NumericUpDown.Value throws ArgumentOutOfRangeException when a value falls
                // outside the control's Minimum/Maximum, so those ranges must cover the masked
                // values.
                this.numericUpDown_REG_TXPOST.Value = txPost & 0x1F;
                this.numericUpDown_REG_TXPRE.Value = txPre & 0x1F;
                this.numericUpDown_REG_TDCTL.Value = txInhibit & 0xF;

                // RX polarity uses the same bit-n to box-n mapping as TX polarity.
                this.checkBox_RXPOL_7.Checked = (rxPolarity & (1 << 7)) != 0;
                this.checkBox_RXPOL_6.Checked = (rxPolarity & (1 << 6)) != 0;
                this.checkBox_RXPOL_5.Checked = (rxPolarity & (1 << 5)) != 0;
                this.checkBox_RXPOL_4.Checked = (rxPolarity & (1 << 4)) != 0;
                this.checkBox_RXPOL_3.Checked = (rxPolarity & (1 << 3)) != 0;
                this.checkBox_RXPOL_2.Checked = (rxPolarity & (1 << 2)) != 0;
                this.checkBox_RXPOL_1.Checked = (rxPolarity & (1 << 1)) != 0;
                this.checkBox_RXPOL_0.Checked = (rxPolarity & 1) != 0;

                // While the list is open, the update is skipped so that a timer tick does not move
                // the selection under the user. The mask yields index 0–7, so the combo needs
                // eight items. The write handler listens to SelectionChangeCommitted, which
                // WinForms raises only for user changes, so this assignment is not written back.
                if (!this.comboBox_REG_PRBS.DroppedDown)
                    this.comboBox_REG_PRBS.SelectedIndex = regPRBS & 0x7;

                // Lane 9 and lane 8 come from bits 1 and 0 of PERR1. The PERR0 bits 7..0 below map
                // one-to-one to lanes 7..0.
                this.checkBox_PERR_9.Checked = (errorChannels3 & 
                    (1 << 1)) != 0;
                this.checkBox_PERR_8.Checked = (errorChannels3 & 
                    (1 << 0)) != 0;
                this.checkBox_PERR_7.Checked = (errorChannels2 & 
                    (1 << 7)) != 0;
                this.checkBox_PERR_6.Checked = (errorChannels2 & 
                    (1 << 6)) != 0;
                this.checkBox_PERR_5.Checked = (errorChannels2 & 
                    (1 << 5)) != 0;
                this.checkBox_PERR_4.Checked = (errorChannels2 & 
                    (1 << 4)) != 0;
                this.checkBox_PERR_3.Checked = (errorChannels2 & 
                    (1 << 3)) != 0;
                this.checkBox_PERR_2.Checked = (errorChannels2 & 
                    (1 << 2)) != 0;
                this.checkBox_PERR_1.Checked = (errorChannels2 & 
                    (1 << 1)) != 0;
                this.checkBox_PERR_0.Checked = (errorChannels2 & 
                    (1 << 0)) != 0;

                // CSR_4 bits 7–5 are SYNC-out flags and bit 4 is RX enable. Bits 3–1 are SYNC-in
                // flags and bit 0 is TX enable. The CSR_4 handler writes back only bits 4 and 0.
                this.checkBox_SYNCO_HI_STKY.Checked = (csr4 & 
                    (1 << 7)) != 0;
                this.checkBox_SYNCO_LO_STKY.Checked = (csr4 & 
                    (1 << 6)) != 0;
                this.checkBox_SYNCO.Checked = (csr4 & (1 << 5)) != 0;
                this.checkBox_ENB_RX.Checked = (csr4 & (1 << 4)) != 0;
                this.checkBox_SYNCI_HI_STKY.Checked = (csr4 & (1 << 3)) != 0;
                this.checkBox_SYNCI_LO_STKY.Checked = (csr4 & (1 << 2)) != 0;
                this.checkBox_SYNCI.Checked = (csr4 & (1 << 1)) != 0;
                this.checkBox_ENB_TX.Checked = (csr4 & 1) != 0;

                // CSR_5 holds one sticky frame-error bit per lane, with bit n mapped to
                // checkBox_FRM_ERR_STKY_n.
                this.checkBox_FRM_ERR_STKY_7.Checked = (csr5 & (1 << 7)) != 0;
                this.checkBox_FRM_ERR_STKY_6.Checked = (csr5 & (1 << 6)) != 0;
                this.checkBox_FRM_ERR_STKY_5.Checked = (csr5 & (1 << 5)) != 0;
                this.checkBox_FRM_ERR_STKY_4.Checked = (csr5 & (1 << 4)) != 0;
                this.checkBox_FRM_ERR_STKY_3.Checked = (csr5 & (1 << 3)) != 0;
                this.checkBox_FRM_ERR_STKY_2.Checked = (csr5 & (1 << 2)) != 0;
                this.checkBox_FRM_ERR_STKY_1.Checked = (csr5 & (1 << 1)) != 0;
                this.checkBox_FRM_ERR_STKY_0.Checked = (csr5 & 1) != 0;

                // Only bits 4, 3 and 0 of CSR_6 are shown. The CSR_6 handler writes bits 4 and 0
                // and sends bit 3 as zero.
                this.checkBox_ENB_SYNCO.Checked = (csr6 & (1 << 4)) != 0;
                this.checkBox_SYSREF_TOGGLE.Checked = (csr6 & (1 << 3)) != 0;
                this.checkBox_ENB_SYSREF.Checked = (csr6 & 1) != 0;

                // SREF_LOC and SYNC_LOC are assigned unmasked, as a full byte from 0 to 255. Both
                // controls must accept up to 255 or the assignment throws.
                this.numericUpDown_SREF_LOC.Value = regSYSREFLOC;
                this.numericUpDown_SYNC_LOC.Value = regSYNCLOC;
                // Only the low three bits of REG_L are displayed (0–7). The REG_LIU handler writes
                // the control's value unmasked.
                this.numericUpDown_REG_LIU.Value = regLIU & 0x7;

                // REG_MODE layout: bit 6 SYSREF resync, bits 5–4 subclass, bits 3–0 single flags.
                // For example, 0x25 gives subclass (0x25 >> 4) & 3 = 2 and checks SYSREF_ALWAYS
                // and DIS_ERR_RPTING.
                this.checkBox_SYSREF_RESYNC.Checked = (regMode & (1 << 6)) != 0;
                this.numericUpDown_SUBCLASS.Value = (regMode >> 4) & 0x3;
                this.checkBox_CS_ALL.Checked = (regMode & (1 << 3)) != 0;
                this.checkBox_SYSREF_ALWAYS.Checked = (regMode & (1 << 2)) != 0;
                this.checkBox_SUP_LSYNC.Checked = (regMode & (1 << 1)) != 0;
                this.checkBox_DIS_ERR_RPTING.Checked = (regMode & 1) != 0;

                // MFRM is the only unmasked value whose out-of-range assignment is caught here.
                // When it fails, the control falls back to its Minimum instead of aborting the
                // refresh.
                try
                {
                    this.numericUpDown_REG_MFRM.Value = regMFRM;
                }
                catch (Exception) 
                { 
                    // If this change raises ValueChanged while the MFRM handler is attached and
                    // FormLoading is false, the handler writes the Minimum to REG_MFRM.
                    this.numericUpDown_REG_MFRM.Value = 
                        this.numericUpDown_REG_MFRM.Minimum;
                }
                // These assignments are not caught. A register byte above a control's Maximum
                // throws, which ends the refresh at that point; the lock statement still releases
                // lockObject.
                this.numericUpDown_F.Value = regF;
                this.numericUpDown_K.Value = regK;
                // For SCR and HD only bit 0 is shown. The boxes are checked when that bit is 1.
                this.checkBox_SCR.Checked = (regSCR & 1) == 1;
                this.numericUpDown_N.Value = regN;
                this.numericUpDown_Np.Value = regNp;
                this.numericUpDown_M.Value = regM;
                this.numericUpDown_DID.Value = regDID;
                this.numericUpDown_BID.Value = regBID;
                this.numericUpDown_CS.Value = regCS;
                this.numericUpDown_S.Value = regS;
                this.numericUpDown_CF.Value = regCF;
                this.checkBox_HD.Checked = (regHD & 1) == 1;

                    // The same open-list check as for PRBS applies here. The low two bits give
                    // index 0–3.
                    if(!this.comboBox_REG_TEST.DroppedDown)
                        this.comboBox_REG_TEST.SelectedIndex = 
                                                regTest & 0x3;

                    // The four counter registers are combined most significant first (CNTR3 << 24
                    // | … | CNTR0) into a 32-bit count, which is then multiplied by 10. C#
                    // evaluates the operands left to right, so CNTR3 is read first. For example, a
                    // count of 15,625,000 gives 156,250,000.
                    double cPLLRef = 10.0 * (
                        ((uint)device.ReadRegister(
                            this.fmc_select |
                            FPGARegisterMap.FMC_JESD204.QPLL_CNTR3.Address) << 24) |
                         ((uint)device.ReadRegister(
                            this.fmc_select |
                            FPGARegisterMap.FMC_JESD204.QPLL_CNTR2.Address) << 16) |
                         ((uint)device.ReadRegister(
                            this.fmc_select |
                            FPGARegisterMap.FMC_JESD204.QPLL_CNTR1.Address) << 8) |
                         ((uint)device.ReadRegister(
                            this.fmc_select |
                            FPGARegisterMap.FMC_JESD204.QPLL_CNTR0.Address)));

                    // The value is shown in MHz (divided by 1e6) and as a rate of 40 times that
                    // value in Gbps. For example, 156,250,000 becomes "156.250MHz / 6.250Gbps".
                    // "F3" formats with the current culture's decimal separator.
                    this.textBox_QPLL_CNTR.Text = 
                        (cPLLRef / 1.0e6).ToString("F3") + "MHz / " + 
                        (cPLLRef * 40.0 / 1.0e9).ToString("F3") + "Gbps";

                    // Same byte assembly and scaling as the QPLL counter, taken from the CPLL_CNTR
                    // registers.
                    double linePLLRef = 10.0 * (
                        ((uint)device.ReadRegister(
                            this.fmc_select |
                            FPGARegisterMap.FMC_JESD204.CPLL_CNTR3.Address) << 24) |
                         ((uint)device.ReadRegister(
                            this.fmc_select |
                            FPGARegisterMap.FMC_JESD204.CPLL_CNTR2.Address) << 16) |
                         ((uint)device.ReadRegister(
                            this.fmc_select |
                            FPGARegisterMap.FMC_JESD204.CPLL_CNTR1.Address) << 8) |
                         ((uint)device.ReadRegister(
                            this.fmc_select |
                            FPGARegisterMap.FMC_JESD204.CPLL_CNTR0.Address)));

                    // Uses the same MHz / ×40 Gbps formatting as the QPLL text box.
                    this.textBox_CPLL_CNTR.Text = 
                        (linePLLRef / 1.0e6).ToString("F3") + "MHz / " + 
                        (linePLLRef * 40.0 / 1.0e9).ToString("F3") + "Gbps";

                    // Same byte assembly and scaling, taken from the TX_CNTR registers.
                    double txPLLRef = 10.0 * (
                        ((uint)device.ReadRegister(
                            this.fmc_select |
                            FPGARegisterMap.FMC_JESD204.TX_CNTR3.Address) << 24) |
                         ((uint)device.ReadRegister(
                            this.fmc_select |
                            FPGARegisterMap.FMC_JESD204.TX_CNTR2.Address) << 16) |
                         ((uint)device.ReadRegister(
                            this.fmc_select |
                            FPGARegisterMap.FMC_JESD204.TX_CNTR1.Address) << 8) |
                         ((uint)device.ReadRegister(
                            this.fmc_select |
                            FPGARegisterMap.FMC_JESD204.TX_CNTR0.Address)));

                    this.textBox_TX_CNTR.Text = 
                        (txPLLRef / 1.0e6).ToString("F3") + "MHz / " + 
                        (txPLLRef * 40.0 / 1.0e9).ToString("F3") + "Gbps";

                    // Same byte assembly and scaling, taken from the RX_CNTR registers.
                    double rxPLLRef = 10.0 * (
                        ((uint)device.ReadRegister(
                            this.fmc_select |
                            FPGARegisterMap.FMC_JESD204.RX_CNTR3.Address) << 24) |
                         ((uint)device.ReadRegister(
                            this.fmc_select |
                            FPGARegisterMap.FMC_JESD204.RX_CNTR2.Address) << 16) |
                         ((uint)device.ReadRegister(
                            this.fmc_select |
                            FPGARegisterMap.FMC_JESD204.RX_CNTR1.Address) << 8) |
                         ((uint)device.ReadRegister(
                            this.fmc_select |
                            FPGARegisterMap.FMC_JESD204.RX_CNTR0.Address)));

                    this.textBox_RX_CNTR.Text = 
                        (rxPLLRef / 1.0e6).ToString("F3") + "MHz / " + 
                        (rxPLLRef * 40.0 / 1.0e9).ToString("F3") + "Gbps";

                    // The framer-count handler is detached before the assignment and reattached
                    // after it. This keeps the programmatic refresh from running
                    // numericUpDown_framerCount_ValueChanged. Any exception between the two lines
                    // would leave the handler detached.
                    this.numericUpDown_framerCount.ValueChanged -= 
                        this.numericUpDown_framerCount_ValueChanged;
                    // The upper nibble of TX_PAGE gives 0–15. For example, 0x3A shows 3.
                    this.numericUpDown_framerCount.Value = txPagedRegister >> 4;
                    this.numericUpDown_framerCount.ValueChanged += 
                        this.numericUpDown_framerCount_ValueChanged;

                    // Bit 0 of ENB_TRANS gives transport-layer index 0 or 1.
                    this.comboBox_transportLayerMode.SelectedIndex = 
                        transportLayerMode & 1;

                    // The count box turns red when the selected framer page exceeds the framer
                    // count read above. Otherwise it returns to the system Window colour, which
                    // Color.FromName resolves from the known colour name.
                    if (this.numericUpDown_framerPage.Value > 
                        this.numericUpDown_framerCount.Value)
                    {
                        this.numericUpDown_framerCount.BackColor = Color.Red;
                    }
                    else
                    {
                        this.numericUpDown_framerCount.BackColor = 
                            Color.FromName("Window");
                    }

            }
        }

        /// <summary>
        /// Method to configure the selected paged registers.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void checkBox_CSR_4_CheckedChanged(object sender, EventArgs e)
        {
            // This runs even while the form loads, so ENB_SYNCO is only editable while RX is
            // enabled.
            this.checkBox_ENB_SYNCO.Enabled = this.checkBox_ENB_RX.Checked;

            // While FormLoading is true, control changes made during setup do not write to the
            // hardware.
            if ((!this.FormLoading))
            {
                // Only RX enable (bit 4) and TX enable (bit 0) are sent; the CSR_4 status bits go
                // out as zero. For example, both boxes checked writes 0x11.
                this.WritePagedRegister(
                    this.fmc_select | FPGARegisterMap.FMC_JESD204.CSR_4.Address,
                    (uint)((this.checkBox_ENB_RX.Checked ? 1 << 4 : 0) |
                        (this.checkBox_ENB_TX.Checked ? 1 << 0 : 0)));
            }
        }

        /// <summary>
        /// Method that raises when refreshing the hardware status indicator.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void timer_refresh_Tick(object sender, EventArgs e)
        {
            // Each tick repeats the full read-and-display pass, including all sixteen counter byte
            // reads.
            this.RefreshRegisters();            
        }

        /// <summary>
        /// Method that raises when reseting the transceiver.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void button_resetSERDES_Click(object sender, EventArgs e)
        {
            // Writes the fixed value 170 to the SERDES register, which is also the address of the
            // discarded first read in RefreshRegisters. There is no FormLoading check.
            device.WriteRegister(this.fmc_select |
                FPGARegisterMap.FMC_JESD204.SERDES.Address,
                170);
        }

        /// <summary>
        /// Method to configure the loop back.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void REG_LBACK_Changed(object sender, EventArgs e)
        {
            // The selected loopback index is written directly as the register value, without a
            // FormLoading check.
            device.WriteRegister(this.fmc_select |
                FPGARegisterMap.FMC_JESD204.REG_LBACK.Address,
                (uint)this.comboBox_GT_Lback.SelectedIndex);
        }

        /// <summary>
        /// Method that raises when clicking the Dynamic Reconfiguration Port
        /// (DRP) Read button.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void button_DRP_Read_Click(object sender, EventArgs e)
        {
            // Bit 8 of the DRP address is shifted down to bit 7 and written to DRP_WEA; all other
            // bits are masked off. For example, address 421 (0x1A5) gives 210 & 128 = 128, and
            // 0x0A5 gives 0.
            device.WriteRegister(this.fmc_select |
                FPGARegisterMap.FMC_JESD204.DRP_WEA.Address,
                (uint)(((int)this.numericUpDown_DRP_ADDR.Value >> 1) & 128));

            // The full DRP address is then written to DRP_ADDR. This happens before the enable bit
            // is set below.
            device.WriteRegister(this.fmc_select |
                FPGARegisterMap.FMC_JESD204.DRP_ADDR.Address,
                (uint)this.numericUpDown_DRP_ADDR.Value);
            
            // The target is chosen by the item's text, which must match a case exactly. Text that
            // matches no case sets no enable bit.
            switch (this.comboBox_DRPTarget.SelectedItem.ToString())
            {
                case "Transceiver 0":
                    // "Transceiver n" sets bit n of DRP_EN0, so Transceiver 0 writes 1 and
                    // Transceiver 7 writes 128.
                    device.WriteRegister(this.fmc_select |
                        FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 1);
                    break;

                case "Transceiver 1":
                    device.WriteRegister(this.fmc_select |
                        FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 2);
                    break;

                case "Transceiver 2":
                    device.WriteRegister(this.fmc_select |
                        FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 4);
                    break;

                case "Transceiver 3":
                    device.WriteRegister(this.fmc_select |
                        FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 8);
                    break;

                case "Transceiver 4":
                    device.WriteRegister(this.fmc_select |
                        FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 16);
                    break;

                case "Transceiver 5":
                    device.WriteRegister(this.fmc_select |
                        FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 32);
                    break;

                case "Transceiver 6":
                    device.WriteRegister(this.fmc_select |
                        FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 64);
                    break;

                case "Transceiver 7":
                    device.WriteRegister(this.fmc_select |
                        FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 128);
                    break;

                case "Common 0":
                    // The common blocks use DRP_EN1: "Common 0" sets bit 4 (16) and "Common 1"
                    // sets bit 5 (32).
                    device.WriteRegister(this.fmc_select |
                        FPGARegisterMap.FMC_JESD204.DRP_EN1.Address, 16);
                    break;

                case "Common 1":
                    device.WriteRegister(this.fmc_select |
                        FPGARegisterMap.FMC_JESD204.DRP_EN1.Address, 32);
                    break;
            }

            // The starting value 0xFFFF is overwritten before the first test, because the do-while
            // body runs once before the condition is checked.
            int doneCheck = 0xFFFF;
            do
            {
                // DRP_EN1 is shifted into bits 15–8 above DRP_EN0. The loop ends only when both
                // registers read zero, and there is no other exit.
                doneCheck = device.ReadRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.DRP_EN0.Address) |
                    (device.ReadRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.DRP_EN1.Address) << 8);
            } while (doneCheck > 0);
            
            // The 16-bit result is RDATA1 in the high byte and RDATA0 in the low byte. For
            // example, 0x12 and 0x34 give 0x1234 = 4660, so the control must accept up to 65535.
            this.numericUpDown_DRP_Data.Value = 
                ((uint)device.ReadRegister(this.fmc_select |
                        FPGARegisterMap.FMC_JESD204.DRP_RDATA1.Address) << 8) |
                ((uint)device.ReadRegister(this.fmc_select |
                        FPGARegisterMap.FMC_JESD204.DRP_RDATA0.Address));
        }

        /// <summary>
        /// Handles the click event of the 
        /// <see cref="checkBox_FRM_ERR_STKY_7"/>, 
        /// <see cref="checkBox_FRM_ERR_STKY_6"/>, 
        /// <see cref="checkBox_FRM_ERR_STKY_5"/>, 
        /// <see cref="checkBox_FRM_ERR_STKY_4"/>, 
        /// <see cref="checkBox_FRM_ERR_STKY_3"/>, 
        /// <see cref="checkBox_FRM_ERR_STKY_2"/>, 
        /// <see cref="checkBox_FRM_ERR_STKY_1"/>, and
        /// <see cref="checkBox_FRM_ERR_STKY_0"/> controls.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void checkBox_FRM_ERR_STKY_Click(object sender, EventArgs e)
        {
            // Each check box writes a single bit whose position equals its index, from 128 for _7
            // down to 1 for _0. This is a direct write to CSR_5, not a paged one.
            if (sender == this.checkBox_FRM_ERR_STKY_7)
            {
                // Writing happens on Click, whatever the resulting Checked state, and without a
                // FormLoading check. The sender comparisons are independent, but at most one of
                // them matches.
                device.WriteRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.CSR_5.Address, 128);
            }
            if (sender == this.checkBox_FRM_ERR_STKY_6)
            {
                device.WriteRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.CSR_5.Address, 64);
            }
            if (sender == this.checkBox_FRM_ERR_STKY_5)
            {
                device.WriteRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.CSR_5.Address, 32);
            }
            if (sender == this.checkBox_FRM_ERR_STKY_4)
            {
                device.WriteRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.CSR_5.Address, 16);
            }
            if (sender == this.checkBox_FRM_ERR_STKY_3)
            {
                device.WriteRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.CSR_5.Address, 8);
            }
            if (sender == this.checkBox_FRM_ERR_STKY_2)
            {
                device.WriteRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.CSR_5.Address, 4);
            }
            if (sender == this.checkBox_FRM_ERR_STKY_1)
            {
                device.WriteRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.CSR_5.Address, 2);
            }
            if (sender == this.checkBox_FRM_ERR_STKY_0)
            {
                device.WriteRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.CSR_5.Address, 1);
            }
        }

        /// <summary>
        /// Method to configure the selected paged registers.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void checkBox_CSR_6_CheckedChanged(object sender, EventArgs e)
        {
            // As with CSR_4, nothing is written while the form is loading.
            if ((!this.FormLoading))
            {
                // Only ENB_SYNCO (bit 4) and ENB_SYSREF (bit 0) are sent, and bit 3 is written as
                // zero. For example, both boxes checked writes 0x11.
                this.WritePagedRegister(
                    this.fmc_select | FPGARegisterMap.FMC_JESD204.CSR_6.Address,
                    (uint)((this.checkBox_ENB_SYNCO.Checked ? 1 << 4 : 0) |
                        (this.checkBox_ENB_SYSREF.Checked ? 1 << 0 : 0)));
            }
        }

        /// <summary>
        /// Method to write to the paged register.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void numericUpDown_REG_LIU_ValueChanged(object sender, EventArgs e)
        {
            if ((!this.FormLoading))
            {
                // The full control value is written. RefreshRegisters displays only the low three
                // bits of REG_L when it reads it back.
                this.WritePagedRegister(
                    this.fmc_select |
                        FPGARegisterMap.FMC_JESD204.REG_L.Address,
                        (uint)this.numericUpDown_REG_LIU.Value);
            }
        }

        /// <summary>
        /// Method to configure the TX Polarity.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void checkBox_TXPOL_CheckedChanged(object sender, EventArgs e)
        {
            if ((!this.FormLoading))
            {
                // All eight boxes are recombined on every change, so each write sets the whole
                // byte. For example, boxes 7 and 0 checked writes 0x81.
                device.WriteRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_TXPOL.Address,
                    (uint)((this.checkBox_TXPOL_7.Checked ? 1 << 7 : 0) |
                        (this.checkBox_TXPOL_6.Checked ? 1 << 6 : 0) |
                        (this.checkBox_TXPOL_5.Checked ? 1 << 5 : 0) |
                        (this.checkBox_TXPOL_4.Checked ? 1 << 4 : 0) |
                        (this.checkBox_TXPOL_3.Checked ? 1 << 3 : 0) |
                        (this.checkBox_TXPOL_2.Checked ? 1 << 2 : 0) |
                        (this.checkBox_TXPOL_1.Checked ? 1 << 1 : 0) |
                        (this.checkBox_TXPOL_0.Checked ? 1 << 0 : 0)));
            }
        }

        /// <summary>
        /// Method to configure the TX Post-Cursor.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void numericUpDown_REG_TXPOST_ValueChanged(object sender, EventArgs e)
        {
            if ((!this.FormLoading))
            {
                // Written directly and read back through the 0x1F mask by RefreshRegisters.
                device.WriteRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_TXPOST.Address,
                    (uint)this.numericUpDown_REG_TXPOST.Value);
            }
        }

        /// <summary>
        /// Method to configure the TX Pre-Cursor.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void numericUpDown_REG_TXPRE_ValueChanged(object sender, EventArgs e)
        {
            if ((!this.FormLoading))
            {
                // Written directly and read back through the 0x1F mask by RefreshRegisters.
                device.WriteRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_TXPRE.Address,
                    (uint)this.numericUpDown_REG_TXPRE.Value);
            }
        }

        /// <summary>
        /// Method to configure the TX Differential Output Control.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void numericUpDown_REG_TDCTL_ValueChanged(object sender, EventArgs e)
        {
            if ((!this.FormLoading))
            {
                // Written directly and read back through the 0xF mask by RefreshRegisters.
                device.WriteRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_TDCTL.Address,
                    (uint)this.numericUpDown_REG_TDCTL.Value);
            }
        }

        /// <summary>
        /// Method to configure the RX Polarity.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void checkBox_RXPOL_CheckedChanged(object sender, EventArgs e)
        {
            if ((!this.FormLoading))
            {
                // Rebuilds the full RX polarity byte from all eight boxes on every change, using
                // the same layout as TX.
                device.WriteRegister(this.fmc_select |
                    FPGARegisterMap.FMC_JESD204.REG_RXPOL.Address,
                    (uint)((this.checkBox_RXPOL_7.Checked ? 1 << 7 : 0) |
                        (this.checkBox_RXPOL_6.Checked ? 1 << 6 : 0) |
                        (this.checkBox_RXPOL_5.Checked ? 1 << 5 : 0) |
                        (this.checkBox_RXPOL_4.Checked ? 1 << 4 : 0) |
                        (this.checkBox_RXPOL_3.Checked ? 1 << 3 : 0) |
                        (this.checkBox_RXPOL_2.Checked ? 1 << 2 : 0) |
                        (this.checkBox_RXPOL_1.Checked ? 1 << 1 : 0) |
                        (this.checkBox_RXPOL_0.Checked ? 1 << 0 : 0)));
            }
        }

        /// <summary>
        /// Method that raises when loopback PRBS test mode has been changed.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void comboBox_REG_PRBS_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // There is no FormLoading check. SelectionChangeCommitted fires only for user
            // selections, so the refresh's SelectedIndex updates do not reach this write.
            device.WriteRegister(this.fmc_select |
                FPGARegisterMap.FMC_JESD204.REG_PRBS.Address,
                (uint)this.comboBox_REG_PRBS.SelectedIndex);
        }

        #region Paged register

        /// <summary>
        /// Method to configure the selected paged registers.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void checkBox_REG_MODE_CheckedChanged(object sender, EventArgs e)
        {
            if ((!this.FormLoading))
            {
                // The subclass is shifted into bits 5–4. It must stay within 0–3, because a larger
                // value would carry into bit 6. For example, subclass 1 with only CS_ALL checked
                // writes 0x18.
                this.WritePagedRegister(
                    this.fmc_select |
                        FPGARegisterMap.FMC_JESD204.REG_MODE.Address,
                    (uint)((this.checkBox_SYSREF_RESYNC.Checked ? 1 << 6 : 0) |
                        ((int)this.numericUpDown_SUBCLASS.Value << 4) |
                        (this.checkBox_CS_ALL.Checked ? 1 << 3 : 0) |
                        (this.checkBox_SYSREF_ALWAYS.Checked ? 1 << 2 : 0) |
                        (this.checkBox_SUP_LSYNC.Checked ? 1 << 1 : 0) |
                        (this.checkBox_DIS_ERR_RPTING.Checked ? 1 << 0 : 0)));
            }
        }

        /// <summary>
        /// Method to configure the selected paged registers.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void numericUpDown_REG_MFRM_ValueChanged(object sender, EventArgs e)
        {
            if ((!this.FormLoading))
            {
                // REG_MFRM is written directly rather than paged, matching the direct read in
                // RefreshRegisters, even though it sits in the paged region.
                device.WriteRegister(
                    this.fmc_select |
                        FPGARegisterMap.FMC_JESD204.REG_MFRM.Address,
                        (uint)this.numericUpDown_REG_MFRM.Value);
            }
        }

        /// <summary>
        /// Method to configure the selected paged registers.
        /// </summary>
        /// <param name="sender">The event source object.</param>
        /// <param name="e">The event parameters.</param>
        private void numericUpDown_F_ValueChanged(object sender, EventArgs e)
        {
            if ((!this.FormLoading))
            {
                // REG_F goes through WritePagedRegister, matching the paged read in
                // RefreshRegisters.
                this.WritePagedRegister(
                    this.fmc_select |
                           FPGARegisterMap.FMC_JESD204.REG_F.Address,
                        (uint)this.numericUpDown_F.Value);
            }
        }

        #endregion
    }
}
