/*
 * Mirrors a block of FPGA registers (the FMC_JESD204 map) onto this form's controls and turns user
 * edits back into register writes. Every address is ORed with fmcSelect before it reaches the
 * device. On each timer tick, RefreshRegisters reads every register while holding lockObject. It
 * masks and shifts the bit fields into checkboxes, combo boxes and numeric boxes, and formats four
 * 32-bit counters as MHz and Gbps text. The event handlers work the other way: each builds a
 * register value from the controls and writes it, either straight through device or through
 * WritePagedRegister. Most of them return early while formLoading is set. The DRP read button runs
 * a request, poll, read handshake on the DRP enable registers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Ads7SeriesCommon;

namespace DortaTor.IXNEBEX.Hardware.ADS72.AdvDbg.ADS7Vx
{
    public partial class Form_XilinxJESD204debug : Form
    {
        /// <summary>
        /// Reads all registers first, then updates the controls, so one pass shows one set of
        /// values. CSR_4, CSR_6, REG_MODE, the SREF/SYNC location registers, REG_L, F, K, SCR, N,
        /// Np, M, CS, S, CF and HD go through ReadPagedRegister. All the others go through
        /// device.ReadRegister. The handlers below use the matching WritePagedRegister or direct
        /// write for the registers they change. Each result is cast to byte, so only its low eight
        /// bits are kept.
        /// </summary>
        private void RefreshRegisters()
        {
            // Holds lockObject for the whole read-and-display pass, so other code locking the same
            // object waits until every control has been updated.
            lock (lockObject)
            {
                device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.SERDES.Address);
                uint csr1_qpll_phy = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_1.Address);
                uint csr2_cpll_phy = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_2.Address);        
                device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_LBACK.Address);
                uint regTxPol_phy = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_TXPOL.Address);
                uint regTxPost_phy = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_TXPOST.Address);
                uint regTxPre_phy = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_TXPRE.Address);
                uint regTdctl_phy = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_TDCTL.Address);
                uint rgxPol_phy = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_RXPOL.Address);
                uint regPrbs = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_PRBS.Address);
                uint periphErr_0 = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.PERR0.Address);
                uint periphErr_1 = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.PERR1.Address);
                uint TxPage = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.TX_PAGE.Address);
                uint csr3_ctrl = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_3.Address);
                uint tlmode = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.ENB_TRANS.Address);
                uint csr4_ctrl = (byte)this.ReadPagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_4.Address);
                uint csr5_stky = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_5.Address);
                uint csr6_rx_ctrl = (byte)this.ReadPagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_6.Address);
                uint regMode = (byte)this.ReadPagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                uint regDid = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_DID.Address);
                uint regBid = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_BID.Address);
                uint regTest = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_TEST.Address);
                uint regSyslocLoc = (byte)this.ReadPagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.SREF_LOC.Address);
                uint regSysrefLoc = (byte)this.ReadPagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address);
                uint regLiu = (byte)this.ReadPagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_L.Address);
                uint regMfrm = (byte)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_MFRM.Address);
                uint regF = (byte)this.ReadPagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_F.Address);
                uint regK = (byte)this.ReadPagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_K.Address);
                uint regScr_N = (byte)this.ReadPagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_SCR.Address);
                uint regN = (byte)this.ReadPagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_N.Address);
                uint regNp = (byte)this.ReadPagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_Np.Address);
                uint regM = (byte)this.ReadPagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_M.Address);
                uint regCs = (byte)this.ReadPagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_CS.Address);
                uint regS = (byte)this.ReadPagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_S.Address);
                uint regCf = (byte)this.ReadPagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_CF.Address);
                uint regHd_Cs = (byte)this.ReadPagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_HD.Address);

                // CSR_1 layout: bits 7..1 are seven single-bit flags, and bit 0 selects combo
                // entry 0 or 1. Example: 0x51 sets LOCK_HI (bit 6) and LOCK (bit 4) and selects
                // entry 1.
                checkBox_QPLL_RESET.Checked = (csr1_qpll_phy & (1 << 7)) != 0;
                checkBox_QPLL_LOCK_HI.Checked = (csr1_qpll_phy & (1 << 6)) != 0;
                checkBox_QPLL_LOCK_LO.Checked = (csr1_qpll_phy & (1 << 5)) != 0;
                checkBox_QPLL_LOCK.Checked = (csr1_qpll_phy & (1 << 4)) != 0;
                checkBox_QPLL_REFLOST_HI.Checked = (csr1_qpll_phy & (1 << 3)) != 0;
                checkBox_QPLL_REFLOST_LO.Checked = (csr1_qpll_phy & (1 << 2)) != 0;
                checkBox_QPLL_REFLOST.Checked = (csr1_qpll_phy & (1 << 1)) != 0;
                comboBox_QPLL_REF1.SelectedIndex = ((int)csr1_qpll_phy & 1);

                // CSR_2 uses the same bit layout as CSR_1.
                checkBox_CPLL_RESET.Checked = (csr2_cpll_phy & (1 << 7)) != 0;
                checkBox_CPLL_LOCK_HI.Checked = (csr2_cpll_phy & (1 << 6)) != 0;
                checkBox_CPLL_LOCK_LO.Checked = (csr2_cpll_phy & (1 << 5)) != 0;
                checkBox_CPLL_LOCK.Checked = (csr2_cpll_phy & (1 << 4)) != 0;
                checkBox_CPLL_REFLOST_HI.Checked = (csr2_cpll_phy & (1 << 3)) != 0;
                checkBox_CPLL_REFLOST_LO.Checked = (csr2_cpll_phy & (1 << 2)) != 0;
                checkBox_CPLL_REFLOST.Checked = (csr2_cpll_phy & (1 << 1)) != 0;
                comboBox_CPLL_REF1.SelectedIndex = ((int)csr2_cpll_phy & 1);

                // CSR_3 holds two halves. Bits 7..5 are TX flags and bit 4 is the TX combo index,
                // shifted down to 0 or 1. Bits 3..1 are RX flags and bit 0 is the RX combo index.
                checkBox_TX_RSTDONE_HI.Checked = (csr3_ctrl & (1 << 7)) != 0;
                checkBox_TX_RSTDONE_LO.Checked = (csr3_ctrl & (1 << 6)) != 0;
                checkBox_TX_RESET_DONE.Checked = (csr3_ctrl & (1 << 5)) != 0;
                comboBox_TX_QPLL.SelectedIndex = ((int)csr3_ctrl & (1 << 4)) >> 4;
                checkBox_RX_RSTDONE_HI.Checked = (csr3_ctrl & (1 << 3)) != 0;
                checkBox_RX_RSTDONE_LO.Checked = (csr3_ctrl & (1 << 2)) != 0;
                checkBox_RX_RESET_DONE.Checked = (csr3_ctrl & (1 << 1)) != 0;
                comboBox_RX_QPLL.SelectedIndex = ((int)csr3_ctrl & 1);

                // Where one of the handlers below is attached to a control, setting a different
                // Checked or Value here raises its change event. Unless formLoading is set, that
                // handler then writes the composed value back to the device.
                checkBox_TXPOL_7.Checked = (regTxPol_phy & (1 << 7)) != 0;
                checkBox_TXPOL_6.Checked = (regTxPol_phy & (1 << 6)) != 0;
                checkBox_TXPOL_5.Checked = (regTxPol_phy & (1 << 5)) != 0;
                checkBox_TXPOL_4.Checked = (regTxPol_phy & (1 << 4)) != 0;
                checkBox_TXPOL_3.Checked = (regTxPol_phy & (1 << 3)) != 0;
                checkBox_TXPOL_2.Checked = (regTxPol_phy & (1 << 2)) != 0;
                checkBox_TXPOL_1.Checked = (regTxPol_phy & (1 << 1)) != 0;
                checkBox_TXPOL_0.Checked = (regTxPol_phy & (1 << 0)) != 0;
                // The masks bound the values: TXPOST and TXPRE use the low five bits (0..31), and
                // TDCTL uses the low four (0..15).
                numericUpDown_REG_TXPOST.Value = (regTxPost_phy & 31);
                numericUpDown_REG_TXPRE.Value = (regTxPre_phy & 31);
                numericUpDown_REG_TDCTL.Value = (regTdctl_phy & 15);
                checkBox_RXPOL_7.Checked = (rgxPol_phy & (1 << 7)) != 0;
                checkBox_RXPOL_6.Checked = (rgxPol_phy & (1 << 6)) != 0;
                checkBox_RXPOL_5.Checked = (rgxPol_phy & (1 << 5)) != 0;
                checkBox_RXPOL_4.Checked = (rgxPol_phy & (1 << 4)) != 0;
                checkBox_RXPOL_3.Checked = (rgxPol_phy & (1 << 3)) != 0;
                checkBox_RXPOL_2.Checked = (rgxPol_phy & (1 << 2)) != 0;
                checkBox_RXPOL_1.Checked = (rgxPol_phy & (1 << 1)) != 0;
                checkBox_RXPOL_0.Checked = (rgxPol_phy & (1 << 0)) != 0;

                // While the user has the list open, the selection is left alone so the poll does
                // not overwrite a choice in progress. The low three bits give index 0..7.
                if (!comboBox_REG_PRBS.DroppedDown)
                {
                    comboBox_REG_PRBS.SelectedIndex = (int)regPrbs & 7;
                }

                // The ten PERR flags span two registers: flags 0..7 are PERR0 bits 0..7, and flags
                // 8 and 9 are PERR1 bits 0 and 1.
                checkBox_PERR_9.Checked = (periphErr_1 & (1 << 1)) != 0;
                checkBox_PERR_8.Checked = (periphErr_1 & (1 << 0)) != 0;
                checkBox_PERR_7.Checked = (periphErr_0 & (1 << 7)) != 0;
                checkBox_PERR_6.Checked = (periphErr_0 & (1 << 6)) != 0;
                checkBox_PERR_5.Checked = (periphErr_0 & (1 << 5)) != 0;
                checkBox_PERR_4.Checked = (periphErr_0 & (1 << 4)) != 0;
                checkBox_PERR_3.Checked = (periphErr_0 & (1 << 3)) != 0;
                checkBox_PERR_2.Checked = (periphErr_0 & (1 << 2)) != 0;
                checkBox_PERR_1.Checked = (periphErr_0 & (1 << 1)) != 0;
                checkBox_PERR_0.Checked = (periphErr_0 & (1 << 0)) != 0;

                // In CSR_4, bits 4 and 0 are the RX and TX enables, which
                // checkBox_CSR_4_CheckedChanged writes back. The other six bits are only shown.
                checkBox_SYNCO_HI_STKY.Checked = (csr4_ctrl & (1 << 7)) != 0;
                checkBox_SYNCO_LO_STKY.Checked = (csr4_ctrl & (1 << 6)) != 0;
                checkBox_SYNCO.Checked = (csr4_ctrl & (1 << 5)) != 0;
                checkBox_ENB_RX.Checked = (csr4_ctrl & (1 << 4)) != 0;
                checkBox_SYNCI_HI_STKY.Checked = (csr4_ctrl & (1 << 3)) != 0;
                checkBox_SYNCI_LO_STKY.Checked = (csr4_ctrl & (1 << 2)) != 0;
                checkBox_SYNCI.Checked = (csr4_ctrl & (1 << 1)) != 0;
                checkBox_ENB_TX.Checked = (csr4_ctrl & (1 << 0)) != 0;

                checkBox_FRM_ERR_STKY_7.Checked = (csr5_stky & (1 << 7)) != 0;
                checkBox_FRM_ERR_STKY_6.Checked = (csr5_stky & (1 << 6)) != 0;
                checkBox_FRM_ERR_STKY_5.Checked = (csr5_stky & (1 << 5)) != 0;
                checkBox_FRM_ERR_STKY_4.Checked = (csr5_stky & (1 << 4)) != 0;
                checkBox_FRM_ERR_STKY_3.Checked = (csr5_stky & (1 << 3)) != 0;
                checkBox_FRM_ERR_STKY_2.Checked = (csr5_stky & (1 << 2)) != 0;
                checkBox_FRM_ERR_STKY_1.Checked = (csr5_stky & (1 << 1)) != 0;
                checkBox_FRM_ERR_STKY_0.Checked = (csr5_stky & (1 << 0)) != 0;

                // In CSR_6, only bits 4, 3 and 0 are shown. Bits 7..5, 2 and 1 are ignored.
                checkBox_ENB_SYNCO.Checked = (csr6_rx_ctrl & (1 << 4)) != 0;
                checkBox_SYSREF_TOGGLE.Checked = (csr6_rx_ctrl & (1 << 3)) != 0;
                checkBox_ENB_SYSREF.Checked = (csr6_rx_ctrl & (1 << 0)) != 0;
                // Each box gets the value read from the register of its own name: SREF_LOC into
                // SREF_LOC and SYNC_LOC into SYNC_LOC, whatever the local variable names suggest.
                numericUpDown_SREF_LOC.Value = regSyslocLoc;
                numericUpDown_SYNC_LOC.Value = regSysrefLoc;
                numericUpDown_REG_LIU.Value = regLiu & 7;

                // In REG_MODE, bits 5:4 hold the subclass. Example: 0x25 gives subclass (0x20 >>
                // 4) = 2, with SYSREF_ALWAYS (bit 2) and DIS_ERR_RPTING (bit 0) checked.
                checkBox_SYSREF_RESYNC.Checked = (regMode & (1 << 6)) != 0;
                numericUpDown_SUBCLASS.Value = (regMode & (0x30)) >> 4;
                checkBox_CS_ALL.Checked = (regMode & (1 << 3)) != 0;
                checkBox_SYSREF_ALWAYS.Checked = (regMode & (1 << 2)) != 0;
                checkBox_SUP_LSYNC.Checked = (regMode & (1 << 1)) != 0;
                checkBox_DIS_ERR_RPTING.Checked = (regMode & (1 << 0)) != 0;

                // Setting NumericUpDown.Value outside Minimum..Maximum throws
                // ArgumentOutOfRangeException. Here such a byte falls back to Minimum instead of
                // ending the refresh.
                try
                {
                    numericUpDown_REG_MFRM.Value = regMfrm;
                }
                catch (Exception)
                {
                    numericUpDown_REG_MFRM.Value = numericUpDown_REG_MFRM.Minimum;
                }


                numericUpDown_F.Value = regF;
                numericUpDown_K.Value = regK;
                // SCR and HD show only bit 0 of their registers. The other boxes take the whole
                // byte.
                checkBox_SCR.Checked = (regScr_N & 1) == 1;
                numericUpDown_N.Value = regN;
                numericUpDown_Np.Value = regNp;
                numericUpDown_M.Value = regM;
                numericUpDown_DID.Value = regDid;
                numericUpDown_BID.Value = regBid;
                numericUpDown_CS.Value = regCs;
                numericUpDown_S.Value = regS;
                numericUpDown_CF.Value = regCf;
                checkBox_HD.Checked = (regHd_Cs & 1) == 1;

                // Skipped while the list is dropped down, as with PRBS. The low two bits give
                // index 0..3.
                if (!this.comboBox_REG_TEST.DroppedDown)
                {
                    comboBox_REG_TEST.SelectedIndex = (int)regTest & 3;
                }

                // Builds a 32-bit count from four registers, shifting byte 3 into bits 31..24 down
                // to byte 0 in bits 7..0, and multiplies it by 10. Example: a count of 16,000,000
                // gives 1.6e8, shown as "160.000MHz / 6.400Gbps" (÷1e6, then ×40 ÷1e9).
                double qpllCounterValue = 10d * ( device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.QPLL_CNTR3.Address) << 24 |
                                                 device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.QPLL_CNTR2.Address) << 16 |
                                                 device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.QPLL_CNTR1.Address) << 8  |
                                                 device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.QPLL_CNTR0.Address));
                textBox_QPLL_CNTR.Text = (qpllCounterValue / 1e6).ToString("F3") + "MHz / " + (qpllCounterValue * 40 /1e9).ToString("F3") + "Gbps";

                // The CPLL counter uses the same four-byte assembly and scaling as the QPLL one.
                double cpllCounterValue = 10d * (device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CPLL_CNTR3.Address) << 24 |
                                                 device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CPLL_CNTR2.Address) << 16 |
                                                 device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CPLL_CNTR1.Address) << 8 |
                                                 device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CPLL_CNTR0.Address));
                textBox_CPLL_CNTR.Text = (cpllCounterValue / 1e6).ToString("F3") + "MHz / " + (cpllCounterValue * 40 / 1e9).ToString("F3") + "Gbps";

                // The TX counter uses the same assembly and scaling.
                double txCounterValue = 10d * (device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.TX_CNTR3.Address) << 24 |
                                                 device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.TX_CNTR2.Address) << 16 |
                                                 device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.TX_CNTR1.Address) << 8 |
                                                 device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.TX_CNTR0.Address));
                textBox_TX_CNTR.Text = (txCounterValue / 1e6).ToString("F3") + "MHz / " + (txCounterValue * 40 / 1e9).ToString("F3") + "Gbps";

                // The RX counter uses the same assembly and scaling.
                double rxCounterValue = 10d * (device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.RX_CNTR3.Address) << 24 |
                                                 device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.RX_CNTR2.Address) << 16 |
                                                 device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.RX_CNTR1.Address) << 8 |
                                                 device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.RX_CNTR0.Address));
                textBox_RX_CNTR.Text = (rxCounterValue / 1e6).ToString("F3") + "MHz / " + (rxCounterValue * 40 / 1e9).ToString("F3") + "Gbps";

                // The handler is detached around this assignment so that updating the display does
                // not run numericUpDown_framerCount_ValueChanged. It is reattached straight after.
                numericUpDown_framerCount.ValueChanged -= new EventHandler(this.numericUpDown_framerCount_ValueChanged);
                // The framer count is the upper four bits of TX_PAGE. Example: 0x32 gives 3.
                numericUpDown_framerCount.Value = TxPage >> 4;
                numericUpDown_framerCount.ValueChanged += new EventHandler(this.numericUpDown_framerCount_ValueChanged);
                // The transport layer mode is bit 0 of ENB_TRANS.
                comboBox_transportLayerMode.SelectedIndex = (int)tlmode & 1;

                // The count box is shown in red when the selected framer page is above the count
                // reported by the hardware. Otherwise it goes back to the system Window colour.
                if (numericUpDown_framerPage.Value > numericUpDown_framerCount.Value)
                {
                    numericUpDown_framerCount.BackColor = Color.Red;
                }
                else
                {
                    numericUpDown_framerCount.BackColor = Color.FromName("Window");
                }
            }
        }

        // UI event handlers --------------------------------------------------------------

        #region UI EVENT HANDLERS

        private void checkBox_CSR_4_CheckedChanged(object sender, EventArgs e)
        {
            // This runs before the formLoading check, so the SYNCO enable follows ENB_RX even
            // while the form loads.
            checkBox_ENB_SYNCO.Enabled = this.checkBox_ENB_RX.Checked;
            if (this.formLoading)
            {
                return;
            }
            // Only bits 4 (ENB_RX) and 0 (ENB_TX) are set. Every other CSR_4 bit is written as
            // zero. Example: RX checked and TX clear gives 0x10.
            uint csr4_ctrl = (uint)((this.checkBox_ENB_RX.Checked ? 1 << 4 : 0) |
                                    (this.checkBox_ENB_TX.Checked ? 1 << 0 : 0));
    
            this.WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_4.Address, csr4_ctrl);
        }

        /// <summary>
        /// Each tick re-reads and redisplays the whole register set.
        /// </summary>
        private void timer_refresh_Tick(object sender, EventArgs e)
        {
            this.RefreshRegisters();
        }

        /// <summary>
        /// A one-shot write of 0xAA to the SERDES register. There is no formLoading check.
        /// </summary>
        private void button_resetSERDES_Click(object sender, EventArgs e)
        {
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.SERDES.Address, 0xAA);
        }

        /// <summary>
        /// The selected combo index is written as the register value. ORing with 0 leaves it
        /// unchanged.
        /// </summary>
        private void REG_LBACK_Changed(object sender, EventArgs e)
        {
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_LBACK.Address, ((uint)this.comboBox_GT_Lback.SelectedIndex) | 0);
        }

        /// <summary>
        /// The DRP address goes into two registers. DRP_WEA gets the address shifted right by one
        /// with only bit 7 kept, so address bit 8 lands in bit 7. DRP_ADDR gets the address itself.
        /// Example: 0x1A5 gives 0x1A5 &gt;&gt; 1 = 0xD2, and 0xD2 &amp; 0x80 = 0x80.
        /// </summary>
        private void button_DRP_Read_Click(object sender, EventArgs e)
        {
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_WEA.Address, ((uint)this.numericUpDown_DRP_ADDR.Value >> 1) & 0x80);
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_ADDR.Address, ((uint)this.numericUpDown_DRP_ADDR.Value));

            // Picks the enable bit by the item's text. Transceivers 0..7 map to DRP_EN0 bits 0..7,
            // and Common 0 and 1 map to DRP_EN1 bits 4 and 5. Text matching no case writes no
            // enable.
            switch (this.comboBox_DRPTarget.SelectedItem.ToString())
            {
                case "Transceiver 0":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0x01);
                    break;
                case "Transceiver 1":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0x02);
                    break;
                case "Transceiver 2":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0x04);
                    break;
                case "Transceiver 3":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0x08);
                    break;
                case "Transceiver 4":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0x10);
                    break;
                case "Transceiver 5":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0x20);
                    break;
                case "Transceiver 6":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0x40);
                    break;
                case "Transceiver 7":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0x80);
                    break;
                case "Common 0":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN1.Address, 0x10);
                    break;
                case "Common 1":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN1.Address, 0x20);
                    break;
            }

            // The starting value is overwritten on the first pass of the do loop before it is
            // tested.
            uint regvalue = 0xffff;
            do
            {
                // Busy-waits on DRP_EN0 in the low byte and DRP_EN1 shifted up eight bits. It
                // keeps polling while either register reads nonzero, and only then reads the data.
                regvalue = device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address) |
                       device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN1.Address) << 8;
            } while (regvalue > 0);
            // The 16-bit read result is DRP_RDATA1 as the high byte and DRP_RDATA0 as the low
            // byte.
            this.numericUpDown_DRP_Data.Value = device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_RDATA1.Address) << 8 |
                                           device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_RDATA0.Address);
        }

        /// <summary>
        /// Each sticky checkbox writes a single bit mask to CSR_5. The write goes direct, not
        /// through the paged path, at the bit matching the box's number. The box's own checked
        /// state is not used.
        /// </summary>
        private void checkBox_FRM_ERR_STKY_Click(object sender, EventArgs e)
        {
            // The eight checks are independent and each compares sender with one box. One click
            // therefore writes only the mask of the box that raised it.
            if (sender == this.checkBox_FRM_ERR_STKY_7)
            {
                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_5.Address, 0x80);
            }
            if (sender == this.checkBox_FRM_ERR_STKY_6)
            {
                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_5.Address, 0x40);
            }
            if (sender == this.checkBox_FRM_ERR_STKY_5)
            {
                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_5.Address, 0x20);
            }
            if (sender == this.checkBox_FRM_ERR_STKY_4)
            {
                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_5.Address, 0x10);
            }
            if (sender == this.checkBox_FRM_ERR_STKY_3)
            {
                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_5.Address, 0x08);
            }
            if (sender == this.checkBox_FRM_ERR_STKY_2)
            {
                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_5.Address, 0x04);
            }
            if (sender == this.checkBox_FRM_ERR_STKY_1)
            {
                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_5.Address, 0x02);
            }
            if (sender == this.checkBox_FRM_ERR_STKY_0)
            {
                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_5.Address, 0x01);
            }
        }

        /// <summary>
        /// Like CSR_4, only two bits are composed: bit 4 from ENB_SYNCO and bit 0 from ENB_SYSREF.
        /// SYSREF_TOGGLE (bit 3) is shown by the refresh but written as zero. Example: both checked
        /// gives 0x11.
        /// </summary>
        private void checkBox_CSR_6_CheckedChanged(object sender, EventArgs e)
        {
            if (this.formLoading)
            {
                return;
            }
            uint csr6_rx_ctrl = (uint)(
                                      (this.checkBox_ENB_SYNCO.Checked ? 1 << 4 : 0) |
                                      (this.checkBox_ENB_SYSREF.Checked ? 1 << 0 : 0));

            this.WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_6.Address, csr6_rx_ctrl);
        }

        private void numericUpDown_REG_LIU_ValueChanged(object sender, EventArgs e)
        {
            if (this.formLoading)
            {
                return;
            }
            // Writes the box value through the paged path. The refresh masks this register with 7
            // when it reads it back.
            this.WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_L.Address, ((uint)this.numericUpDown_REG_LIU.Value));
        }                  

        private void checkBox_TXPOL_CheckedChanged(object sender, EventArgs e)
        {
            if (this.formLoading)
            {
                return;
            }
            // Rebuilds the whole TXPOL byte from all eight boxes, whichever one changed. Example:
            // only boxes 7 and 0 checked gives 0x81.
            uint regTxPol = (uint)((this.checkBox_TXPOL_7.Checked ? 1 << 7 : 0) |
                                   (this.checkBox_TXPOL_6.Checked ? 1 << 6 : 0) |
                                   (this.checkBox_TXPOL_5.Checked ? 1 << 5 : 0) |
                                   (this.checkBox_TXPOL_4.Checked ? 1 << 4 : 0) |
                                   (this.checkBox_TXPOL_3.Checked ? 1 << 3 : 0) |
                                   (this.checkBox_TXPOL_2.Checked ? 1 << 2 : 0) |
                                   (this.checkBox_TXPOL_1.Checked ? 1 << 1 : 0) |
                                   (this.checkBox_TXPOL_0.Checked ? 1 << 0 : 0));
            // A direct device write, not paged, which matches how RefreshRegisters reads this
            // register.
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_TXPOL.Address, regTxPol);
        }

        private void numericUpDown_REG_TXPOST_ValueChanged(object sender, EventArgs e)
        {
            if (this.formLoading)
            {
                return;
            }
            // The box value goes straight to the register with no masking.
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_TXPOST.Address, ((uint)this.numericUpDown_REG_TXPOST.Value));
        }

        private void numericUpDown_REG_TXPRE_ValueChanged(object sender, EventArgs e)
        {
            if (this.formLoading)
            {
                return;
            }
            // The box value goes straight to the register with no masking.
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_TXPRE.Address, ((uint)this.numericUpDown_REG_TXPRE.Value));
        }

        private void numericUpDown_REG_TDCTL_ValueChanged(object sender, EventArgs e)
        {
            if (this.formLoading)
            {
                return;
            }
            // The box value goes straight to the register with no masking.
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_TDCTL.Address, ((uint)this.numericUpDown_REG_TDCTL.Value));
        }

        private void checkBox_RXPOL_CheckedChanged(object sender, EventArgs e)
        {
            if (this.formLoading)
            {
                return;
            }
            // Composes the RXPOL byte the same way as TXPOL, one bit per box.
            uint regRxPol = (uint)((this.checkBox_RXPOL_7.Checked ? 1 << 7 : 0) |
                                   (this.checkBox_RXPOL_6.Checked ? 1 << 6 : 0) |
                                   (this.checkBox_RXPOL_5.Checked ? 1 << 5 : 0) |
                                   (this.checkBox_RXPOL_4.Checked ? 1 << 4 : 0) |
                                   (this.checkBox_RXPOL_3.Checked ? 1 << 3 : 0) |
                                   (this.checkBox_RXPOL_2.Checked ? 1 << 2 : 0) |
                                   (this.checkBox_RXPOL_1.Checked ? 1 << 1 : 0) |
                                   (this.checkBox_RXPOL_0.Checked ? 1 << 0 : 0));
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_RXPOL.Address, regRxPol);
        }

        /// <summary>
        /// SelectionChangeCommitted fires only on a user's choice, not when RefreshRegisters sets
        /// SelectedIndex. That is why the poll cannot cause a write here and no formLoading check
        /// is needed.
        /// </summary>
        private void comboBox_REG_PRBS_SelectionChangeCommitted(object sender, EventArgs e)
        {
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_PRBS.Address, ((uint)this.comboBox_REG_PRBS.SelectedIndex));
        }

        private void checkBox_REG_MODE_CheckedChanged(object sender, EventArgs e)
        {
            if (this.formLoading)
            {
                return;
            }
            // The subclass box value is shifted into bits 5:4 without masking, so only values 0..3
            // stay inside that field. Example: RESYNC checked, subclass 1 and the rest clear gives
            // 0x40 | 0x10 = 0x50.
            uint regMode = (uint)((this.checkBox_SYSREF_RESYNC.Checked ? 1 << 6 : 0) |
                                  ((uint)this.numericUpDown_SUBCLASS.Value << 4) |
                                  (this.checkBox_CS_ALL.Checked ? 1 << 3 : 0) |
                                  (this.checkBox_SYSREF_ALWAYS.Checked ? 1 << 2 : 0) |
                                  (this.checkBox_SUP_LSYNC.Checked ? 1 << 1 : 0) |
                                  (this.checkBox_DIS_ERR_RPTING.Checked ? 1 << 0 : 0));
            this.WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_MODE.Address, regMode);
        }

        private void numericUpDown_REG_MFRM_ValueChanged(object sender, EventArgs e)
        {
            if (this.formLoading)
            {
                return;
            }
            // REG_MFRM is written directly, which matches its direct read in RefreshRegisters.
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_MFRM.Address, ((uint)this.numericUpDown_REG_MFRM.Value));
        }

        private void numericUpDown_F_ValueChanged(object sender, EventArgs e)
        {
            if (this.formLoading)
            {
                return;
            }
            // REG_F goes through the paged write, which matches its ReadPagedRegister read.
            this.WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_F.Address, ((uint)this.numericUpDown_F.Value));
        }

        #endregion
    }
}
