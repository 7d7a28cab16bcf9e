/*
 * A modal debug dialog for an ADS8 unit that shows its identity, can reflash its firmware, and
 * reads and writes FPGA registers. ShowDialog2 opens it and returns AdvDebugReturnCode, which the
 * firmware-update and restart handlers set to ResetRequested. The 500 ms refresh timer re-reads
 * power rails or FMC registers, but only for the selected tab and only while the tab control is
 * visible, and Load hides it. The FMC handlers share the formLoading flag and an FMC offset, 0x300
 * for module 1 and 0x400 for module 2, which is ORed into each register address.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers;
using DortaTor.IXNEBEX.Hardware.ADS72.AdvDebug;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8;
using DortaTor.IXNEBEX.Hardware.ADS72.AdvDbg.ADS7Vx;

namespace DortaTor.IXNEBEX.Hardware.ADS72.AdvDbg.ADS8Vx
{
    public partial class Form_advancedDebug : Form
    {
        //----------------------------------------------------------------------
        #region --- Member variables
        //----------------------------------------------------------------------/

        private readonly Ads7SeriesDevice device;
        /// <summary>
        /// Cast from the device's driver in the constructor, so constructing the form with a driver
        /// that is not an ADS8Driver throws InvalidCastException.
        /// </summary>
        private readonly ADS8Driver driverAds8;
        /// <summary>
        /// True until Load finishes and again while RefreshFMCRegisters fills the controls, so the
        /// DMA ValueChanged handlers skip writing values that came from the hardware.
        /// </summary>
        private bool formLoading = true;
        #endregion

        //----------------------------------------------------------------------
        #region --- Contructor(s)
        //----------------------------------------------------------------------/
        public Form_advancedDebug(Ads7SeriesDevice device)
        {
            this.device = device;
            // The cast runs before InitializeComponent, so a wrong driver type fails before any
            // control is built.
            driverAds8 = (ADS8Driver)device.Ads7SeriesDriver;
            InitializeComponent();
            AdvDebugReturnCode = AdvancedDebugReturnEnum.Default;
            // The FMC power checkbox starts hidden, so FMC power on this form goes through
            // button_FmcPowerOn.
            checkBox_PD02.Hide();
        } // end - constructor
        #endregion

        //----------------------------------------------------------------------
        #region --- Properties
        //----------------------------------------------------------------------/
        /// <summary>
        /// Set by dialog on close - returns advanced debug
        /// interface result.
        /// </summary>
        internal AdvancedDebugReturnEnum AdvDebugReturnCode { get; set; }
        #endregion

        //----------------------------------------------------------------------
        #region --- Methods
        //----------------------------------------------------------------------/
        internal AdvancedDebugReturnEnum ShowDialog2(IndividualUnitPlugin individualUnitPlugin)
        {
            // The code is reset on every showing, so a reset request from an earlier showing is
            // not returned again.
            AdvDebugReturnCode = AdvancedDebugReturnEnum.Default;
            // Blocks until the form closes; the click handlers update AdvDebugReturnCode in the
            // meantime.
            ShowDialog();
            return AdvDebugReturnCode;
        }
        #endregion

        //----------------------------------------------------------------------
        #region --- Events
        //----------------------------------------------------------------------/
        private void Form_advancedDebug_Load(object sender, EventArgs e)
        {
            // Each device query has its own try block, so one failed read fills only its own box
            // with a fallback text and the others still load.
            try
            {
                textBox_hwrev.Text = driverAds8.HardwareVersion + " (?)";
            } // end - try
            catch (Exception)
            {
                textBox_hwrev.Text = "Unknown";
            } // end - catch

            try
            {
                // Formats the firmware build time as two-digit year.month.day.hour.minute, e.g.
                // 2023-04-05 14:07 becomes "23.04.05.14.07".
                textBox_currentFirmwareVersion.Text = device.Firmware.BuildDateTime.ToString("yy.MM.dd.HH.mm");
            } // end - try
            catch (Exception)
            {
                textBox_currentFirmwareVersion.Text = "Could not read firmware rev";
            } // end - catch

            try
            {
                textBox_serialNumber.Text = device.Firmware.SerialNumber;
            } // end - try
            catch (Exception)
            {
                textBox_serialNumber.Text = "Unavailable";
            } // end - catch

            try
            {
                // Throws, for example on a missing "P1" key, when no board information is
                // available, and the catch then shows the fallback text.
                textBox_P1module.Text = device.EvalBoardInfos["P1"].PartNumber;
            } // end - try
            catch
            {
                textBox_P1module.Text = "None / Unknown";
            } // end - catch

            // With the tab control hidden, timer_refresh_Tick returns at once, so no power or FMC
            // registers are polled.
            tabControl_debugControls.Visible = false;
            // Shrinks the window to the identity and firmware area above the hidden tabs.
            this.Height = 270;

            button_updateFirmware.Enabled = true;
            progressBar_firmwareUpdate.Hide();
            label_firmwareLoadingMsg.Hide();

            // Cleared last so that nothing set during Load is written back to the device.
            formLoading = false;
        }
        private async void button_updateFirmware_Click(object sender, EventArgs e)
        {
            // The firmware folder is "Firmware" under the entry assembly's directory, and the file
            // name comes from the device.
            string firmwareDir = Path.Combine(
                Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
                "Firmware");

            string firmwareFile = device.FirmwareFileName;
            // Only the ADS8V1 model continues; any other model throws at this point, before any
            // prompt or device access.
            if (driverAds8.HardwareModel == AdsHardwareModel.ADS8V1)
                firmwareFile = Path.Combine(firmwareDir, firmwareFile);
            else
                throw new Exception("Expecting an ADS8-Vx IXNEBEX device.");

            if (!File.Exists(firmwareFile))
            {
                MessageBox.Show(
                    "Firmware file was not found",
                    "Firmware Update",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                return;
            } // end - if

            if (MessageBox.Show(
                "The firmware is about to be updated. " +
                "Do not power off the IXNEBEX while the firmware update is in progress.\n\n" +
                "Continue programming firmware?",
                "Firmware Update",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Exclamation) != DialogResult.Yes)
            {
                return;
            } // end - if

            // The timer is stopped so that no register polling runs on the device while it is
            // being reprogrammed.
            button_updateFirmware.Enabled = false;
            timer_refresh.Enabled = false;

            progressBar_firmwareUpdate.Visible = true;
            // Disabling the whole form blocks every other button until the update returns.
            Enabled = false;
            label_firmwareLoadingMsg.Visible = true;
            bool success = false;

            try
            {
                // The update runs on a pool thread so the marquee progress bar keeps animating;
                // ConfigureAwait(true) resumes on the UI thread, which the control updates below
                // require.
                int result = await Task
                    .Run(() => { return device.UpdateFirmware(firmwareFile, false, false); })
                    .ConfigureAwait(true);
                // Any result other than 0 counts as failure, as does an exception, which leaves
                // success false.
                success = (result == 0);
            } // end - try
            catch (Exception ae)
            {
                Trace.WriteLine("Something went wrong during firmware update:" +
                    System.Environment.NewLine + ae.Message);
            } // end - catch

            progressBar_firmwareUpdate.Visible = false;
            MessageBox.Show(success ? "Firmware update was successful. Device needs reset."
                : "Error occurred while updating firmware. Try resetting device.",
                "Firmware Update",
                MessageBoxButtons.OK,
                success ? MessageBoxIcon.Information : MessageBoxIcon.Error);
            // Set after both success and failure, so the caller is asked to reset the device
            // either way.
            AdvDebugReturnCode = AdvancedDebugReturnEnum.ResetRequested;

            Enabled = true;

            label_firmwareLoadingMsg.Visible = false;

            // Polling resumes only after the form is re-enabled and the message box has been
            // closed.
            timer_refresh.Enabled = true;
        }
        private void button_restartDevice_Click(object sender, EventArgs e)
        {
            // The code is set before Close so that ShowDialog2 returns ResetRequested once
            // ShowDialog ends.
            AdvDebugReturnCode = AdvancedDebugReturnEnum.ResetRequested;
            timer_refresh.Enabled = false;
            Close();
        } // end - method
        /// <summary>
        /// Repeats the P1 lookup from Load on demand, with the same fallback text.
        /// </summary>
        private void button_refreshFMC_Click(object sender, EventArgs e)
        {
            try
            {
                textBox_P1module.Text = device.EvalBoardInfos["P1"].PartNumber;
            } // end - try
            catch
            {
                textBox_P1module.Text = "None / Unknown";
            } // end - catch
        } // end - method
        private void Refresh_PowerSupplies()
        {
            // Needs the driver to be an ADS8V1Driver; Update is called before the properties are
            // read so that the boxes show the new sample.
            PowerSupplies power = ((ADS8V1Driver)driverAds8).PowerSupplies;
            power.Update();

            // Each rail is shown with three decimals and a volt suffix, e.g. 3.3 becomes "3.300
            // V".
            textBox_reg_3p3v.Text = power.REG3P3V.ToString("0.000") + " V";
            textBox_reg_2p5v.Text = power.REG2P5V.ToString("0.000") + " V";
            textBox_vccint_1p0v.Text = power.VCCINT1P0V.ToString("0.000") + " V";
            textBox_mgtavcc_1p0v.Text = power.MGTAVCC1P0V.ToString("0.000") + " V";
            textBox_mgtavtt_1p2v.Text = power.MGTAVTT1P2V.ToString("0.000") + " V";
            textBox_mgtvccaux_1p8v.Text = power.MGTVCCAUX1P8V.ToString("0.000") + " V";
            textBox_vcco_1p2v.Text = power.VCCO1P2V.ToString("0.000") + " V";
            textBox_vcco_1p8v.Text = power.VCCO1P8V.ToString("0.000") + " V";
            textBox_fmc_1p8v.Text = power.FMC1P8V.ToString("0.000") + " V";
            textBox_fmc_3p3v.Text = power.FMC3P3V.ToString("0.000") + " V";
            textBox_vina_12v.Text = power.VINA12V.ToString("0.000") + " V";
            textBox_vinb_12v.Text = power.VINB12V.ToString("0.000") + " V";
        } // end - method
        private void checkBox_PD02_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox stays checked only if EnableFMCSupply returns true.
            if (checkBox_PD02.Checked)
            {
                // If enabling fails, setting Checked to false raises this handler again, and that
                // second call takes the disable path below.
                checkBox_PD02.Checked = device.EnableFMCSupply();
                return;
            } // end - if

            // Reached when the user unchecks the box or when the enable call above fails.
            driverAds8.DisableFMCSupply();
        } // end - method
        private void button_flashLED_Click(object sender, EventArgs e)
        {
            // Goes to the USB interface directly rather than through the device object.
            driverAds8.CsaUsb.FlashLed();
        }
        private void Form_advancedDebug_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops polling so that no tick touches the device while the form is closing.
            timer_refresh.Enabled = false;
        }
        private void timer_refresh_Tick(object sender, EventArgs e)
        {
            // Nothing is polled while the tab control is hidden, as Load leaves it.
            if (!tabControl_debugControls.Visible)
                return;

            // Only the visible tab is refreshed, so each tick reads either the power rails or the
            // FMC registers, never both.
            if (tabControl_debugControls.SelectedTab == tabPage_power_V1)
                Refresh_PowerSupplies();

            if (tabControl_debugControls.SelectedTab == tabPage_FMC)
                RefreshFMCRegisters();
        } // end - method
        /// <summary>
        /// Reads the selected FMC's registers into the controls; formLoading is set for the whole
        /// fill so that no value read from the device is written back.
        /// </summary>
        private void RefreshFMCRegisters()
        {
            formLoading = true;
            // Determine offset into fpga register space for this fmc
            uint FMC_OFFSET = numericUpDown_FMCselect.Value == 1 ? 0x300u : 0x400u;

            // Read dma settings
            uint dmaAddress = (device.ReadRegister(FPGARegisterMap.FMC_JESD204.RDMA_ADDR3.Address | FMC_OFFSET) << 24)
                |(device.ReadRegister(FPGARegisterMap.FMC_JESD204.RDMA_ADDR2.Address | FMC_OFFSET) << 16)
                |(device.ReadRegister(FPGARegisterMap.FMC_JESD204.RDMA_ADDR1.Address | FMC_OFFSET) << 8)
                |(device.ReadRegister(FPGARegisterMap.FMC_JESD204.RDMA_ADDR0.Address | FMC_OFFSET));

            // Like the address, the byte count is built from four registers with register 3 as the
            // most significant byte, e.g. 0x00,0x00,0x10,0x00 gives 0x00001000.
            uint dmaBytecount = (device.ReadRegister(FPGARegisterMap.FMC_JESD204.RDMA_BC3.Address | FMC_OFFSET) << 24)
                |(device.ReadRegister(FPGARegisterMap.FMC_JESD204.RDMA_BC2.Address | FMC_OFFSET) << 16)
                |(device.ReadRegister(FPGARegisterMap.FMC_JESD204.RDMA_BC1.Address | FMC_OFFSET) << 8)
                |(device.ReadRegister(FPGARegisterMap.FMC_JESD204.RDMA_BC0.Address | FMC_OFFSET));

            // The TX counter uses the same four-register layout.
            uint fcntr = (device.ReadRegister(FPGARegisterMap.FMC_JESD204.TX_CNTR3.Address | FMC_OFFSET) << 24) |
                         (device.ReadRegister(FPGARegisterMap.FMC_JESD204.TX_CNTR2.Address | FMC_OFFSET) << 16) |
                         (device.ReadRegister(FPGARegisterMap.FMC_JESD204.TX_CNTR1.Address | FMC_OFFSET) << 8) |
                         (device.ReadRegister(FPGARegisterMap.FMC_JESD204.TX_CNTR0.Address | FMC_OFFSET));

            // The handler is detached as well as guarded by formLoading, so setting Value cannot
            // trigger a write.
            numericUpDown_DMA_ADDR.ValueChanged -= numericUpDown_DMA_ADDR_ValueChanged;
            numericUpDown_DMA_ADDR.Value = dmaAddress;
            numericUpDown_DMA_ADDR.ValueChanged += numericUpDown_DMA_ADDR_ValueChanged;

            numericUpDown_DMA_BC.ValueChanged -= numericUpDown_DMA_BC_ValueChanged;
            numericUpDown_DMA_BC.Value = dmaBytecount;
            numericUpDown_DMA_BC.ValueChanged += numericUpDown_DMA_BC_ValueChanged;

            // The counter value is multiplied by 10 before display in Hz, e.g. 12,500,000 shows as
            // 125 MHz in the engineering format set in the designer.
            numericEdit_FCNTR.Value = fcntr * 10;

            // Only the low byte of CSR_0 is kept; bits 7 down to 0 map to the eight status
            // checkboxes.
            uint csr0 = (byte)device.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_0.Address | FMC_OFFSET);
            // Example: csr0 = 0x91 checks the overflow, RX push and TX pop boxes and clears the
            // rest.
            checkBox_OFLOW_STKY.Checked = ((csr0 & 0x80) != 0);
            checkBox_RXPUSH_HI_STKY.Checked = ((csr0 & 0x40) != 0);
            checkBox_RXPUSH_LO_STKY.Checked = ((csr0 & 0x20) != 0);
            checkBox_RX_PUSH.Checked = ((csr0 & 0x10) != 0);
            checkBox_UFLOW_STKY.Checked = ((csr0 & 0x08) != 0);
            checkBox_TXPOP_HI_STKY.Checked = ((csr0 & 0x04) != 0);
            checkBox_TXPOP_LO_STKY.Checked = ((csr0 & 0x02) != 0);
            checkBox_TX_POP.Checked = ((csr0 & 0x01) != 0);

            
            // Read the Module ID
            uint moduleID = device.ReadRegister(FPGARegisterMap.FMC_JESD204.MODULE_ID.Address | FMC_OFFSET);
            // Casts the raw ID to FmcModuleID; an ID with no matching enum member is shown as its
            // number.
            textBox_moduleID.Text = ((FmcModuleID)moduleID).ToString();

            // Read the SODIMM Selects
            int rdsel = (byte)device.ReadRegister(FPGARegisterMap.FMC_JESD204.RDMA_MEM_SELECT.Address | FMC_OFFSET);
            // Only bit 0 is used, so the index is 0 ("SODIMM 1") or 1 ("SODIMM 2"), both valid for
            // the two-item list.
            comboBox_ReadSODIMM.SelectedIndex = rdsel & 0x1;

            int wrsel = (byte)device.ReadRegister(FPGARegisterMap.FMC_JESD204.WDMA_MEM_SELECT.Address | FMC_OFFSET);
            // Setting SelectedIndex from code does not raise SelectionChangeCommitted, so these
            // values are not written back.
            comboBox_WriteSODIMM.SelectedIndex = wrsel & 0x1;

            formLoading = false;
           
        }

        private void numericUpDown_FMCselect_ValueChanged(object sender, EventArgs e)
        {
            // Switching between module 1 and 2 reloads every FMC field from the newly selected
            // register bank.
            RefreshFMCRegisters();
        } // end - method

        private void numericUpDown_DMA_ADDR_ValueChanged(object sender, EventArgs e)
        {
            // Skips values set during Load or RefreshFMCRegisters, so only user edits reach the
            // device.
            if (formLoading)
                return;

            uint FMC_OFFSET = numericUpDown_FMCselect.Value == 1 ? 0x300u : 0x400u;
            // The control's maximum is 0xFFFFFFFF, so the value always fits a uint.
            uint dmaAddress = (uint)numericUpDown_DMA_ADDR.Value;
            // Writes from the most significant register down, each with the value shifted by 24,
            // 16, 8 and 0, e.g. 0x12345678 sends 0x12, 0x1234, 0x123456 and 0x12345678.
            device.WriteRegister(FPGARegisterMap.FMC_JESD204.RDMA_ADDR3.Address | FMC_OFFSET, dmaAddress>>24);
            device.WriteRegister(FPGARegisterMap.FMC_JESD204.RDMA_ADDR2.Address | FMC_OFFSET, dmaAddress>>16);
            device.WriteRegister(FPGARegisterMap.FMC_JESD204.RDMA_ADDR1.Address | FMC_OFFSET, dmaAddress>>8);
            device.WriteRegister(FPGARegisterMap.FMC_JESD204.RDMA_ADDR0.Address | FMC_OFFSET, dmaAddress);
        } // end - method

        private void numericUpDown_DMA_BC_ValueChanged(object sender, EventArgs e)
        {
            if (formLoading)
                return;

            uint FMC_OFFSET = numericUpDown_FMCselect.Value == 1 ? 0x300u : 0x400u;
            uint dmaByte_count = (uint)numericUpDown_DMA_BC.Value;
            // Same shift pattern and order as the DMA address write, aimed at the byte-count
            // registers.
            device.WriteRegister(FPGARegisterMap.FMC_JESD204.RDMA_BC3.Address | FMC_OFFSET, dmaByte_count >> 24);
            device.WriteRegister(FPGARegisterMap.FMC_JESD204.RDMA_BC2.Address | FMC_OFFSET, dmaByte_count >> 16);
            device.WriteRegister(FPGARegisterMap.FMC_JESD204.RDMA_BC1.Address | FMC_OFFSET, dmaByte_count >> 8);
            device.WriteRegister(FPGARegisterMap.FMC_JESD204.RDMA_BC0.Address | FMC_OFFSET, dmaByte_count);
        } // end - method

        private void button_moduleSettings_Click(object sender, EventArgs e)
        {
            // Determine offset into fpga register space for this fmc
            uint FMC_OFFSET = numericUpDown_FMCselect.Value == 1 ? 0x300u : 0x400u;

            // The ID is read fresh from the device rather than taken from textBox_moduleID, which
            // the user can edit.
            uint moduleID = device.ReadRegister(FPGARegisterMap.FMC_JESD204.MODULE_ID.Address | FMC_OFFSET);
            if (moduleID == (uint)FmcModuleID.JESD204)
            {
                // Opens a non-modal JESD204 window for the same register bank; the offset is
                // recomputed with the same rule as FMC_OFFSET.
                var form = new Form_XilinxJESD204debug(device, numericUpDown_FMCselect.Value == 1 ? 0x300u : 0x400u);
                form.Show();
            }
            else if (moduleID == (uint)FmcModuleID.LVDS)
            {
                // An LVDS module only gets a message; any other ID does nothing.
                MessageBox.Show("BUNK - need to implement for LVDS");
            }
        }

        private void button_SPIwrite_Click(object sender, EventArgs e)
        {
            // Raw register write: the address comes from the field (0 to 0x7FFF) and the value
            // from the 0 to 0xFF field.
            device.WriteRegister((uint)numericUpDown_SPIaddress.Value,
                                 (uint)numericUpDown_SPIwrite.Value);
        } // end - method

        private void button_SPIread_Click(object sender, EventArgs e)
        {
            // Reads the register at the same address field that the write uses.
            numericUpDown_SPIread.Value = device.ReadRegister((uint)numericUpDown_SPIaddress.Value);
        } // end - method

        private void button1_Click(object sender, EventArgs e)
        {
            // Writes 0xAA to the SOFTRESET register; no confirmation is asked first.
            device.WriteRegister(DortaTor.IXNEBEX.Ads7SeriesCommon.FPGARegisterMap.SOFTRESET.Address, 0xAA);
        }

        /// <summary>
        /// Fires only on a user choice; the selected index, 0 or 1, is written to the read-DMA
        /// memory select of the chosen FMC.
        /// </summary>
        private void comboBox_ReadSODIMM_SelectionChangeCommitted(object sender, EventArgs e)
        {
            uint FMC_OFFSET = numericUpDown_FMCselect.Value == 1 ? 0x300u : 0x400u;
            device.WriteRegister(FPGARegisterMap.FMC_JESD204.RDMA_MEM_SELECT.Address | FMC_OFFSET, (uint)comboBox_ReadSODIMM.SelectedIndex);
        }

        /// <summary>
        /// Same as the read selector, but for the write-DMA memory select.
        /// </summary>
        private void comboBox_WriteSODIMM_SelectionChangeCommitted(object sender, EventArgs e)
        {
            uint FMC_OFFSET = numericUpDown_FMCselect.Value == 1 ? 0x300u : 0x400u;
            device.WriteRegister(FPGARegisterMap.FMC_JESD204.WDMA_MEM_SELECT.Address | FMC_OFFSET, (uint)comboBox_WriteSODIMM.SelectedIndex);
        }
        private void button_FmcPowerOn_Click(object sender, EventArgs e)
        {
            // The return value of EnableFMCSupply is ignored, so this button gives no feedback if
            // enabling fails.
            device.EnableFMCSupply();
        }
        #endregion
    }
} // end - namespace
