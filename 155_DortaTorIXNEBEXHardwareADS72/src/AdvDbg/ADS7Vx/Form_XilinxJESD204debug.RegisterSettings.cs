/*
 * Turns edits in this part of the debug form into register accesses on the JESD204 block of the
 * selected FMC. Every address is built by OR-ing fmcSelect with an offset from
 * FPGARegisterMap.FMC_JESD204. The link-parameter handlers go through WritePagedRegister and write
 * nothing while formLoading is true. The DRP handlers run an indirect sequence: control bits,
 * address and data first, then a one-hot enable for the target, then polling until the hardware
 * clears the enables. Other handlers read-modify-write the shared registers TX_PAGE and ENB_TRANS,
 * or rebuild the lane-mapping grid from the TXMUX registers.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Hardware.ADS72.AdvDbg.ADS7Vx;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS72.AdvDbg.ADS7Vx
{
    public partial class Form_XilinxJESD204debug : Form
    {
        #region registers

        #region JESD Config
        private void numericUpDown_K_ValueChanged(object sender, EventArgs e)
        {
            // While formLoading is true the handler returns before any register access, so setting
            // the control from code writes nothing back.
            if (formLoading)
                return;
            // The decimal control value is cast to uint, which drops any fraction, and is written
            // through the paged path with no further range check here.
            WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_K.Address, (uint)numericUpDown_K.Value);
        }

        private void checkBox_SCR_CheckedChanged(object sender, EventArgs e)
        {
            if (formLoading)
                return;

            // The checkbox becomes a single bit: 1 when checked, 0 otherwise.
            WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_SCR.Address, checkBox_SCR.Checked ? 1u : 0u);
        }

        private void numericUpDown_N_ValueChanged(object sender, EventArgs e)
        {
            if (formLoading)
                return;
            WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_N.Address, (uint)numericUpDown_N.Value);
        }

        private void numericUpDown_Np_ValueChanged(object sender, EventArgs e)
        {
            if (formLoading)
                return;
            WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_Np.Address, (uint)numericUpDown_Np.Value);
        }

        private void numericUpDown_M_ValueChanged(object sender, EventArgs e)
        {
            if (formLoading)
                return;
            WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_M.Address, (uint)numericUpDown_M.Value);
        }

        private void numericUpDown_CS_ValueChanged(object sender, EventArgs e)
        {
            if (formLoading)
                return;
            WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_CS.Address, (uint)numericUpDown_CS.Value);
        }

        private void numericUpDown_S_ValueChanged(object sender, EventArgs e)
        {
            if (formLoading)
                return;
            WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_S.Address, (uint)numericUpDown_S.Value);
        }

        private void numericUpDown_CF_ValueChanged(object sender, EventArgs e)
        {
            if (formLoading)
                return;
            WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_CF.Address, (uint)numericUpDown_CF.Value);
        }

        private void numericUpDown_DID_ValueChanged(object sender, EventArgs e)
        {
            if (formLoading)
                return;
            WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_DID.Address, (uint)numericUpDown_DID.Value);
        }

        private void numericUpDown_BID_ValueChanged(object sender, EventArgs e)
        {
            if (formLoading)
                return;
            WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_BID.Address, (uint)numericUpDown_BID.Value);
        }

        private void checkBox_HD_CheckedChanged(object sender, EventArgs e)
        {
            if (formLoading)
                return;
            WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_HD.Address, checkBox_HD.Checked ? 1u : 0u);
        }

        /// <summary>
        /// Unlike the parameter handlers above, this one writes directly and has no formLoading
        /// check. SelectionChangeCommitted is raised only by a user selection, so the order of the
        /// combo items fixes the encoding written.
        /// </summary>
        private void comboBox_REG_TEST_SelectionChangeCommitted(object sender, EventArgs e)
        {
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.REG_TEST.Address, (uint)comboBox_REG_TEST.SelectedIndex);
        }
        #endregion

        #region DRP
        private void button_DRP_Write_Click(object sender, EventArgs e)
        {
            // Precedence gives ((addr >> 1) & 0x80) | 1: bit 7 takes address bit 8 and bit 0 is
            // set. For address 0x1A5 that is 0xD2 & 0x80 = 0x80, giving 0x81; for 0x0A5 it gives
            // 0x01.
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_WEA.Address,
                (((uint) numericUpDown_DRP_ADDR.Value) >> 1 & 0x80) | 1);
            // The full address value is written here even though bit 8 was also placed in DRP_WEA
            // above.
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_ADDR.Address,
                (uint) numericUpDown_DRP_ADDR.Value);
            // WDATA0 gets the whole data value and WDATA1 gets it shifted right by 8. For data
            // 0x1234 they receive 0x1234 and 0x12.
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_WDATA0.Address,
                (uint) numericUpDown_DRP_Data.Value);
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_WDATA1.Address,
                (uint) numericUpDown_DRP_Data.Value >> 8);
            // The target's enable bit is written only after address and data are in place.
            // Transceivers 0 to 7 use bits 0 to 7 of DRP_EN0, and Common 0 and 1 use bits 4 and 5
            // of DRP_EN1. An unmatched name writes no enable.
            switch (comboBox_DRPTarget.SelectedItem.ToString())
            {
                case "Transceiver 0":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0x001);
                    break;
                case "Transceiver 1":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0x002);
                    break;
                case "Transceiver 2":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0x004);
                    break;
                case "Transceiver 3":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0x008);
                    break;
                case "Transceiver 4":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0x010);
                    break;
                case "Transceiver 5":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0x020);
                    break;
                case "Transceiver 6":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0x040);
                    break;
                case "Transceiver 7":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 0x080);
                    break;
                case "Common 0":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN1.Address, 0x010);
                    break;
                case "Common 1":
                    device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN1.Address, 0x020);
                    break;
                default:
                    break;
            }

            // DRP_EN1 is shifted above DRP_EN0 to form one status word. The loop exits only once
            // both read zero, so the UI thread waits here until then. The 0xFFFF start value is
            // overwritten before it is first tested.
            uint drpStatus = 0xFFFF;
            do
            {
                drpStatus = device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address) |
                            (device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN1.Address) << 8);
            } while (drpStatus > 0);
        }

        /// <summary>
        /// Unlike the link-parameter handlers, this writes on every value change, including ones
        /// made from code.
        /// </summary>
        private void numericUpDown_SREF_LOC_ValueChanged(object sender, EventArgs e)
        {
            WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.SREF_LOC.Address,
                (uint) numericUpDown_SREF_LOC.Value);
        }

        private void numericUpDown_SYNC_LOC_ValueChanged(object sender, EventArgs e)
        {
            WritePagedRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address,
                (uint) numericUpDown_SYNC_LOC.Value);
        }

        /// <summary>
        /// Dumps every address below the address control's Maximum for every item in the DRP target
        /// list to a text file, with one header line per target.
        /// </summary>
        private void button_readDRPtoFile_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Text File|*.txt";
            DialogResult result = dialog.ShowDialog(this);

            // Cancelling the dialog leaves the hardware and the controls untouched.
            if (result != DialogResult.OK)
                return;

            Cursor = Cursors.WaitCursor;
            using (StreamWriter writer = new StreamWriter(dialog.FileName))
            {
                for (int i = 0; i < comboBox_DRPTarget.Items.Count; i++)
                {
                    // Setting SelectedIndex from code does not raise SelectionChangeCommitted, so
                    // only the text used by the switch below changes.
                    comboBox_DRPTarget.SelectedIndex = i;
                    Refresh();
                    writer.WriteLine(comboBox_DRPTarget.SelectedItem.ToString());
                    // The test is strictly less than Maximum, so the Maximum address itself is not
                    // read.
                    for (int address = 0; address < numericUpDown_DRP_ADDR.Maximum; address++)
                    {
                        numericUpDown_DRP_ADDR.Value = address;
                        numericUpDown_DRP_ADDR.Invalidate();
                        numericUpDown_DRP_ADDR.Update();
                        numericUpDown_DRP_ADDR.Refresh();
                        // DoEvents lets the window repaint the current address during the long
                        // dump. It also processes any other pending UI messages at this point.
                        Application.DoEvents();
                        // Same bit-8 folding as the write path, but bit 0 stays clear. For address
                        // 0x105 this writes 0x80.
                        device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_WEA.Address,
                            ((uint) address >> 1 & 0x80));
                        device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_ADDR.Address, (uint) address);
                        // Uses the same one-hot enable mapping as the single DRP write.
                        switch (comboBox_DRPTarget.SelectedItem.ToString())
                        {
                            case "Transceiver 0":
                                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 1);
                                break;
                            case "Transceiver 1":
                                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 2);
                                break;
                            case "Transceiver 2":
                                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 4);
                                break;
                            case "Transceiver 3":
                                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 8);
                                break;
                            case "Transceiver 4":
                                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 16);
                                break;
                            case "Transceiver 5":
                                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 32);
                                break;
                            case "Transceiver 6":
                                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 64);
                                break;
                            case "Transceiver 7":
                                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, 128);
                                break;
                            case "Common 0":
                                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN1.Address, 16);
                                break;
                            case "Common 1":
                                device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN1.Address, 32);
                                break;
                            default:
                                break;
                        }

                        // The dump waits for both enable registers to clear before reading back
                        // the data.
                        uint drpStatus = 0xFFFF;
                        do
                        {
                            drpStatus = device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address) |
                                        (device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_EN1.Address) <<
                                         8);
                        } while (drpStatus > 0);

                        // Shift binds tighter than OR, so RDATA1 forms the high byte and RDATA0
                        // the low byte.
                        uint reading = device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_RDATA1.Address) <<
                                       8 |
                                       device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.DRP_RDATA0.Address);

                        // Writes each line as address,value. Address 0x1A with reading 0x00FF
                        // becomes "0x1A,0x00FF". X2 is a minimum width, so addresses from 0x100 up
                        // print three digits.
                        writer.WriteLine("0x" + address.ToString("X2") + ",0x" + reading.ToString("X4"));
                    }
                }
            }

            Cursor = Cursors.Default;
        }

        private void numericUpDown_framerPage_ValueChanged(object sender, EventArgs e)
        {
            // A page change re-reads the displayed registers through RefreshRegisters.
            RefreshRegisters();
        }
        #endregion

        #region Framer
        private void numericUpDown_framerCount_ValueChanged(object sender, EventArgs e)
        {
            // TX_PAGE is read first so its low nibble survives the write.
            uint txPage = device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.TX_PAGE.Address);

            // The control's low four bits go into the upper nibble and the current low nibble is
            // kept. With count 2 and TX_PAGE 0x13 the result is 0x23.
            uint value = (((uint) numericUpDown_framerCount.Value) & 0xF) << 4 | (txPage & 0xF);

            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.TX_PAGE.Address, value);
        }
        
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the lane-mapping tab is refreshed, and only when it becomes the selected tab.
            if (tabControl1.SelectedTab == tabPage_laneMapping)
            {
                // The eight lanes are split evenly across framers by integer division. With
                // FramerCount 2, each framer gets 4 labels and rowLabels[0..7] are filled. A
                // FramerCount of 0 skips the inner loop, so no division happens and no labels
                // change.
                int rowCount = 0;
                for (int framerCount = 0;
                    framerCount < (device.ConverterInterface as IJESD204Core).Tx.FramerCount;
                    framerCount++)
                {
                    for (int laneCount = 0;
                        laneCount <
                        8 / (device.ConverterInterface as IJESD204Core).Tx.FramerCount;
                        laneCount++)
                    {
                        rowLabels[rowCount++].Text = "Framer " + framerCount + "\r\nLane " + laneCount;
                    }
                }

                for (int framerLane = 0; framerLane < crossbarMatrix.Length; framerLane++)
                {
                    // Addition binds tighter than OR, so the address is fmcSelect | (TXMUX_0 +
                    // framerLane), one register per framer lane.
                    uint enab =
                         device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.TXMUX_0.Address +
                                                   (uint)framerLane);

                    for (int converterNumber = 0; converterNumber < crossbarMatrix[framerLane].Length; converterNumber++)
                    {
                        // The register value is read as the index of the converter routed to this
                        // lane, and that column alone gets "X". A value of column count or more
                        // marks no cell in the row.
                        if (converterNumber == enab)
                            crossbarMatrix[framerLane][converterNumber].Text = "X";
                        else
                            crossbarMatrix[framerLane][converterNumber].Text = string.Empty;
                    }
                }
            }
        }
        #endregion

        #region transport layer
        private void comboBox_transportLayerMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // ENB_TRANS is read and then written back so that every bit except bit 0 keeps its
            // current value.
            int bypassTransportLayer = (int)device.ReadRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.ENB_TRANS.Address);
            bypassTransportLayer &= ~1;
            // The selected index is ORed in without a mask. Index 0 leaves bit 0 clear and index 1
            // sets it.
            bypassTransportLayer |= comboBox_transportLayerMode.SelectedIndex;
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.ENB_TRANS.Address, (uint)bypassTransportLayer);
        }
        #endregion

        #region spooky registers
        private void numericUpDown_SUBCLASS_ValueChanged(object sender, EventArgs e)
        {
            // Reuses the REG_MODE checkbox handler with null sender and event arguments, so that
            // handler must not rely on either.
            checkBox_REG_MODE_CheckedChanged(null, null);
        }
        #endregion

        #region QPLL / CPLL registers
        private void CSR_1_Changed(object sender, EventArgs e)
        {
            // Bit 7 carries the reset checkbox and the low bits carry the reference index. Reset
            // checked with index 2 gives 0x82.
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_1.Address,
                (uint) ((checkBox_QPLL_RESET.Checked ? 0x80 : 0x00) | comboBox_QPLL_REF1.SelectedIndex));
        }

        private void CSR_2_Changed(object sender, EventArgs e)
        {
            // Same layout as CSR_1: bit 7 is the CPLL reset checkbox and the low bits are the CPLL
            // reference index.
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_2.Address,
                (uint) ((checkBox_CPLL_RESET.Checked ? 0x80 : 0x00) | comboBox_CPLL_REF1.SelectedIndex));
        }

        private void CSR_3_Changed(object sender, EventArgs e)
        {
            // The TX selection goes into the upper nibble and the RX selection into the low bits.
            // TX index 1 with RX index 2 gives 0x12.
            device.WriteRegister(fmcSelect | FPGARegisterMap.FMC_JESD204.CSR_3.Address,
                (uint) (comboBox_TX_QPLL.SelectedIndex << 4 | comboBox_RX_QPLL.SelectedIndex));
        }
        #endregion
        #endregion

        #region designer
        protected override void Dispose(bool disposing)
        {
            // The designer's components container is disposed only on an explicit dispose and only
            // if it was created. The base class then releases the form itself.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

    }
}
