/*
 * Provides a debug window for an ADS7Device. It shows identity and firmware data, reflashes
 * firmware from a record file, and exposes power, clock, DDR, FMC, SPI and parallel register views
 * across several tabs. A 500 ms timer refreshes only the tab that is selected. Each Refresh method
 * reads hardware registers and pushes the values into the controls. Change handlers do the reverse
 * and write the controls back to registers. The FormLoading flag and the detach/reattach of
 * handlers around programmatic updates keep a refresh from echoing values straight back to the
 * device.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.USB;
using System.IO.Ports;
using System.IO;
using DortaTor.IXNEBEX.Ads7SeriesCommon;

namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    public partial class Form_advancedDebug : Form
    {
        /// <summary>
        /// Starts true so that change events raised while the designer builds the controls do not
        /// write to hardware. The Refresh methods set it again while they copy register values into
        /// controls, and the write-back handlers return early whenever it is set.
        /// </summary>
        private bool FormLoading = true;
        /// <summary>
        /// Held as the concrete ADS7Device because the form calls model-specific members such as
        /// FMC1_AttachedModule, ReadRegister and the power monitors.
        /// </summary>
        private ADS7Device device;

        /// <summary>
        /// The cast throws InvalidCastException if a different IHardwareDevice is passed. The field
        /// is set before InitializeComponent, so designer-raised events already see a device.
        /// </summary>
        public Form_advancedDebug(IHardwareDevice device)
        {
            this.device = (ADS7Device)device;
            InitializeComponent();
        }

        /// <summary>
        /// Each identity read sits in its own try block, so one failing query shows a fallback text
        /// instead of stopping the rest of the load.
        /// </summary>
        private void Form_advancedDebug_Load(object sender, EventArgs e)
        {
            try
            {
                textBox_hwrev.Text = device.HardwareVersion;
            }
            catch (Exception)
            {
                textBox_hwrev.Text = "Unknown";
            }

            try
            {
                textBox_currentFirmwareVersion.Text = device.Firmware.BuildDateTime.ToString("yy.MM.dd.HH.mm");
            }
            catch (Exception)
            {
                textBox_currentFirmwareVersion.Text = "Could not read firmware rev";
            }

            try
            {
                textBox_serialNumber.Text = device.Firmware.SerialNumber;
            }
            catch (Exception)
            {
                textBox_serialNumber.Text = "Unavailable";
            }

            try
            {
                textBox_P1module.Text = device.FMC1_AttachedModule();
            }
            catch
            {
                textBox_P1module.Text = "None / Unknown";
            }

            // Only the V1 model has a second FMC slot queried here. Other models hide the P2 row
            // and shrink the refresh button to a single row's height.
            if (device.HardwareModel == ADS7Device.eADS7HardwareModel.ADS7_V1)
            {
                try
                {
                    textBox_P2module.Text = device.FMC2_AttachedModule();
                }
                catch
                {
                    textBox_P2module.Text = "None / Unknown";
                }
            }
            else
            {
                textBox_P2module.Visible = false;
                label8.Visible = false;
                button_refreshFMC.Height = 20;
            }
            // The tab area is hidden and the window is cut to 253 pixels high. While the tabs are
            // hidden, timer_refresh_Tick returns at once, so no register polling happens.
            tabControl_debugControls.Visible = false;
            Height = 253;
            // The designer creates the update button disabled. Enabling it only at the end of Load
            // keeps it off until the device data has been read.
            button_updateFirmware.Enabled = true;
            // Clearing the flag here lets the write-back handlers act on user edits from now on.
            FormLoading = false;
        }

        private void button_updateFirmware_Click(object sender, EventArgs e)
        {
            // If the model is neither V1 nor V2, this stays empty. Opening the StreamReader then
            // throws ArgumentException, and the general read-failure branch below handles it.
            string ldrFile = "";
            bool FoundationProgamming = false;

            if (device.HardwareModel == ADS7Device.eADS7HardwareModel.ADS7_V1)
            {
                ldrFile = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\Firmware\" + "ads7_v1.ldr";
            }
            else if (device.HardwareModel == ADS7Device.eADS7HardwareModel.ADS7_V2)
            {
                // V2 units with a firmware build date older than a fixed cutoff get the foundation
                // image, written through the privileged path. Newer units get the regular V2
                // image.
                if (device.FirmwareBuildDate.CompareTo(new DateTime(2014, 9, 24, 16, 36, 53)) < 0)
                    {
                        ldrFile = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\Firmware\" + "ads7-v2_foundation.ldr";
                        FoundationProgamming = true;
                    }
                else
                    ldrFile = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\Firmware\" + "ads7-v2.ldr";
            }

            // Polling is stopped before the confirmation box so that no timer tick reads registers
            // while the user decides or while flashing runs. Answering No turns it back on.
            timer_refresh.Enabled = false;

            if (MessageBox.Show("The firmware is about to be updated. Do not power off the IXNEBEX while the firmware update is in progress. Continue programming firmware?",
               "Firmware Update", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                timer_refresh.Enabled = true;
                return;
            }

            // The device status thread is stopped before any flash traffic starts. The button is
            // hidden so the progress bar, which sits at the same position, can take its place.
            device.StopStatusThread();
            button_updateFirmware.Visible = false;
            button_updateFirmware.Refresh();
            this.Refresh();
            


            // Maps each 4096-byte block start address to that block's image. SortedList keeps the
            // keys ascending, so blocks are written and verified from low to high address. Bytes
            // that no record touches stay 0 because a new byte array is zero-filled, and the whole
            // block is still written.
            SortedList<long, byte[]> ldrContents = new SortedList<long, byte[]>();
            int blockSizeBytes = 4096;
            uint extendedAddress = 0;
            // Tracks the highest byte address seen while parsing. Nothing later in this method
            // reads it.
            long maxAddress = 0;

            try
            {
                using (TextReader reader = new StreamReader(ldrFile))
                {
                    extendedAddress = 0;
                    string ldrLine = "";
                    // Each line is parsed as an Intel HEX style record: a start character, then
                    // the byte count at column 1, a 16-bit address at column 3, the record type at
                    // column 7 and data from column 9, all as hex pairs.
                    while ((ldrLine = reader.ReadLine()) != null)
                    {
                        int length = Convert.ToInt16(ldrLine.Substring(1, 2), 16);
                        uint addressBase = Convert.ToUInt16(ldrLine.Substring(3, 4), 16);

                        int recType = Convert.ToInt16(ldrLine.Substring(7, 2), 16);

                        switch (recType)
                        {
                            // Type 0 is a data record. Each of its bytes is placed at the extended
                            // address OR the record address plus its index.
                            case 0:
                                for (int i = 0; i < length; i++)
                                {
                                    // Addition binds tighter than &, so the full byte address is
                                    // formed first and then masked down to its block start. For
                                    // example, extended 0x10000, record address 0x1FF0 and i =
                                    // 0x20 give 0x12010, which lands in block 0x12000.
                                    long sectorAddress = (extendedAddress | addressBase) + i & ~(blockSizeBytes - 1);
                                    if (!ldrContents.ContainsKey(sectorAddress))
                                        ldrContents[sectorAddress] = new byte[blockSizeBytes];
                                    // The low 12 bits pick the offset inside the block. For
                                    // 0x12010 that is 0x010. A record that crosses a 4096 boundary
                                    // therefore splits cleanly across two blocks.
                                    ldrContents[sectorAddress][(extendedAddress | addressBase) + i & (blockSizeBytes - 1)] =
                                        (byte)Convert.ToInt16(ldrLine.Substring(9 + i * 2, 2), 16);
                                    if ((extendedAddress | addressBase) + i > maxAddress)
                                        maxAddress = (extendedAddress | addressBase) + i;
                                        
                                }
                                break;
                            // Type 4 sets the upper 16 address bits. For example, data "0001"
                            // gives 0x10000. Because the low half is zero, ORing it with the
                            // 16-bit record address acts as addition.
                            case 4:
                                extendedAddress = (uint)(Convert.ToInt16(ldrLine.Substring(9, 4), 16) << 16);
                                break;
                            // Type 5 and any other record types are read and ignored.
                            case 5:
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show("The firmware update file could not be found. Please re-install DGPDownloader.", "Firmware File",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            catch (Exception)
            {
                MessageBox.Show("The firmware update file could not be read. Please re-install DGPDownloader.", "Firmware File",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Each block advances the bar once when written and once when verified. For example, 3
            // blocks give a maximum of 6.
            progressBar_firmwareUpdate.Maximum = ldrContents.Count * 2;
            progressBar_firmwareUpdate.Value = 0;
            progressBar_firmwareUpdate.Visible = true;
            // The outer try/finally hides the bar, restores the button and closes the form on
            // every path out of the write and verify phases. That includes the early returns on
            // error.
            try
            {
                try
                {
                    foreach (KeyValuePair<long, byte[]> record in ldrContents)
                    {
                        // Only the V2 foundation path sets this flag, so the cast to
                        // ADS7_V2Firmware holds whenever the privileged write is taken.
                        if (FoundationProgamming)
                            ((ADS7_V2Firmware)device.Firmware).WritePrivilieged((int)record.Key, record.Value);
                        else
                            device.Firmware.Write((int)record.Key, record.Value);
                        progressBar_firmwareUpdate.Value += 1;
                        Refresh();
                    }
                    // Verification starts only after every block has been written. It reads each
                    // block back in whatever chunk size Read returns and compares it byte by byte
                    // with the image.
                    foreach (KeyValuePair<long, byte[]> record in ldrContents)
                    {
                        int currentAddress = (int)record.Key;
                        byte[] expectedBytes = record.Value;
                        int readBackProgressByte =0;
                        while (readBackProgressByte<blockSizeBytes)
                        {
                            // Read is given an absolute address, the block start plus the bytes
                            // already checked. The chunk it returns may be shorter or longer than
                            // what remains of the block.
                            byte[] readBackBytes = device.Firmware.Read(currentAddress + readBackProgressByte);
                            int i;
                            for (i = 0; i < readBackBytes.Length;i++ )
                            {
                                // Stops comparing at the end of the block when the returned chunk
                                // runs past it. i then equals the number of bytes actually
                                // checked.
                                if (i + readBackProgressByte >= expectedBytes.Length)
                                    break;
                                if (readBackBytes[i] != expectedBytes[readBackProgressByte + i])
                                {
                                    // The failing address is printed in decimal while the byte
                                    // values are printed in hex. The return skips all remaining
                                    // blocks, and the finally block still closes the form.
                                    MessageBox.Show("Flash Verification Failure at " + (currentAddress + readBackProgressByte + i).ToString()
                                        + "\n\nExpected: 0x" + expectedBytes[i + readBackProgressByte].ToString("X2")
                                        + ", Readback: 0x" + readBackBytes[i].ToString("X2")
                                        + "\n\nDo not power off the unit. Re-flash the firmware now or contact support", "Flash Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    progressBar_firmwareUpdate.Visible = false;
                                    button_updateFirmware.Visible = true;
                                    return;
                                }
                            }
                            // Moves forward by the bytes just compared. For example, 64-byte
                            // chunks take 64 passes to finish a 4096-byte block.
                            readBackProgressByte += i;
                                
                        }
                        
                        progressBar_firmwareUpdate.Value += 1;
                        Refresh();
                    }

                }
                catch(ProtectedFlashMemoryAddress)
                {
                    MessageBox.Show("The selected firmware file is not valid for this hardware. The device has not beed updated.", "Address Out of Range", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("There was an error programming the firmware. Do not power cycle or restart the hardware, as firmware corruption may have occurred. Please restart IXNEBEXDownloader and attempt the firmware update again.\n\n" + ex.Message, "Firmware Error",
                       MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            finally
            {
                progressBar_firmwareUpdate.Visible = false;
                button_updateFirmware.Visible = true;
                Close();
            }

            // Reached only when every block was written and verified. The firmware object is cast
            // to its model-specific type to call Reset, and the application then exits so the host
            // restarts against the new image.
            if (device.HardwareModel == ADS7Device.eADS7HardwareModel.ADS7_V1)
                ((ADS7_V1Firmware)device.Firmware).Reset();
            else if (device.HardwareModel == ADS7Device.eADS7HardwareModel.ADS7_V2)
                ((ADS7_V2Firmware)device.Firmware).Reset();
            // After a foundation update, the message tells the user that an application image
            // update may follow once the board restarts.
            if (FoundationProgamming)
                MessageBox.Show("The Foundation Firmware update is complete! The ADS7 has been restarted. There may be an additional application firmware update required. After the board has been restarted, the application firmware version will be checked.", "Firmware Update",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
               MessageBox.Show("Firmware update complete! The ADS7 has been restarted. Please restart IXNEBEXDownloader to complete the update.", "Firmware Update",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            Application.Exit();
        }

        /// <summary>
        /// The device is asked to restart and the form closes without waiting for it to come back.
        /// </summary>
        private void button_restartDevice_Click(object sender, EventArgs e)
        {
            device.RestartDevice();
            Close();
        }

        /// <summary>
        /// Repeats the FMC slot query from Load. As there, only the V1 model reads the second slot,
        /// and each failure shows the fallback text.
        /// </summary>
        private void button_refreshFMC_Click(object sender, EventArgs e)
        {
            try
            {
                textBox_P1module.Text = device.FMC1_AttachedModule();
            }
            catch
            {
                textBox_P1module.Text = "None / Unknown";
            }

            if (device.HardwareModel == ADS7Device.eADS7HardwareModel.ADS7_V1)
            {
                try
                {
                    textBox_P2module.Text = device.FMC2_AttachedModule();
                }
                catch
                {
                    textBox_P2module.Text = "None / Unknown";
                }
            }
        }

        /// <summary>
        /// Shows the input rail as volts to one decimal and amps to two decimals, for example
        /// "12.0V / 1.25A".
        /// </summary>
        private void Refresh_IncomingPower()
        {
            ADS7Device.ADM1276_Result result = device.InputPower_Status();
            textBox_inputVoltage_V1.Text = result.input_voltage.ToString("0.0") + "V / " + result.current.ToString("0.00") + "A";
        }

        /// <summary>
        /// Voltage is shown to two decimals and current is shown in whole milliamps. For example,
        /// 0.4567 A becomes "457 mA".
        /// </summary>
        private void Refresh_12P0V()
        {
            ADS7Device.ADM1178_Result result = device.FMC12P0V_Status();
            textBox_12p0vVoltage_V1.Text = Math.Round(result.Voltage, 2).ToString("0.00") + " V / "
                + Math.Round(result.Current * 1000, 0).ToString("0") + " mA";
            // Every set flag in the result is appended as a word. If none is set, the text stays
            // empty and is replaced by "Normal".
            textBox_12p0vStatus_V1.Text = "";
            if (result.ADC_OC == true)
                textBox_12p0vStatus_V1.Text += "ADC_OC ";
            if (result.ADC_ALERT == true)
                textBox_12p0vStatus_V1.Text += "ADC_ALERT ";
            if (result.HS_OC == true)
                textBox_12p0vStatus_V1.Text += "HS_OC ";
            if (result.HS_ALERT == true)
                textBox_12p0vStatus_V1.Text += "HS_ALERT ";
            if (result.OFF_STATUS == true)
                textBox_12p0vStatus_V1.Text += "Off ";
            if (result.OFF_ALERT == true)
                textBox_12p0vStatus_V1.Text += "OFF_ALERT ";
            if (textBox_12p0vStatus_V1.Text == "")
                textBox_12p0vStatus_V1.Text = "Normal";
        }

        /// <summary>
        /// Fills the V1 rail boxes from a single ADC read. Each box shows volts to two decimals and
        /// its matching sense current to three decimals.
        /// </summary>
        private void Refresh_ADM1166()
        {
            ADS7Device.ADM1166_ADC_Results result = device.ADM1166_ReadADC();

            textBox_fmc_3p3v_V1.Text = result.FMC_3V3.ToString("0.00") + " V / " + result.FMC_3V3_SENSE.ToString("0.000") + " A";
            textBox_fmc1_vadj.Text = result.FMC1_VADJ.ToString("0.00") + " V / " + result.FMC1_VADJ_SENSE.ToString("0.000") + " A";
            textBox_fpga1_vadj.Text = result.VCC1_VADJ.ToString("0.00") + " V / " + result.VCC1_VADJ_SENSE.ToString("0.000") + " A";
            textBox_fmc2_vadj.Text = result.FMC2_VADJ.ToString("0.00") + " V / " + result.FMC2_VADJ_SENSE.ToString("0.000") + " A";
            textBox_fpga2_vadj.Text = result.VCC2_VADJ.ToString("0.00") + " V / " + result.VCC2_VADJ_SENSE.ToString("0.000") + " A";
            textBox_fpga1v0.Text = result.FPGA_1V0.ToString("0.00") + " V / " + result.FPGA_1V0_SENSE.ToString("0.000") + " A";
            textBox_fpga1v0mgt.Text = result.FPGA_1V0_MGT.ToString("0.00") + " V / " + result.FPGA_1V0_MGT_SENSE.ToString("0.000") + " A";
            textBox_fpga1v2mgt.Text = result.FPGA_1V2_MGT.ToString("0.00") + " V / " + result.FPGA_1V2_MGT_SENSE.ToString("0.000") + " A";
            textBox_fpga1v8.Text = result.FPGA_1V8.ToString("0.00") + " V / " + result.FPGA_1V8_SENSE.ToString("0.000") + " A";
            textBox_fpga1v8mgt.Text = result.FPGA_1V8_MGT.ToString("0.00") + " V / " + result.FPGA_1V8_MGT_SENSE.ToString("0.000") + " A";
            textBox_fpga2v0.Text = result.FPGA_2V0.ToString("0.00") + " V / " + result.FPGA_2V0_SENSE.ToString("0.000") + " A";
        }

        /// <summary>
        /// The V2 monitor returns one entry per supply name. The dictionary indexer throws
        /// KeyNotFoundException if a rail is missing from the result.
        /// </summary>
        private void Refresh_V2CurrentsVoltages()
        {
            Dictionary<ADS7Device.PsuName, ADS7Device.PowerResult> result = device.ADS7V2_PowerMonitoring();

            // The input line also shows power as the product of voltage and current. For example,
            // 12.0 V and 2.500 A show "30.00 W".
            textBox_inputVoltage_V2.Text = result[ADS7Device.PsuName.VIN_12V].Voltage.ToString("0.0") + "V / " +
                result[ADS7Device.PsuName.VIN_12V].Current.ToString("0.000") + "A (" +
                (result[ADS7Device.PsuName.VIN_12V].Voltage * result[ADS7Device.PsuName.VIN_12V].Current).ToString("0.00") + " W)";

            textBox_12p0vVoltage_V2.Text = result[ADS7Device.PsuName.FMC_12V].Voltage.ToString("0.0") + "V / " +
                result[ADS7Device.PsuName.FMC_12V].Current.ToString("0.000") + "A";
            textBox_fmc_3p3v_V2.Text = result[ADS7Device.PsuName.FMC_3V3].Voltage.ToString("0.0") + "V / " +
                result[ADS7Device.PsuName.FMC_3V3].Current.ToString("0.000") + "A (3.0A limit)";
            // Each rail's box turns red when its current is strictly above the limit printed in
            // its text, and returns to the system Control colour otherwise. At exactly 3.0 A the
            // box stays normal.
            if (result[ADS7Device.PsuName.FMC_3V3].Current > 3.0)
                textBox_fmc_3p3v_V2.BackColor = Color.Red;
            else
                textBox_fmc_3p3v_V2.BackColor = Color.FromName("Control");
            textBox_fmc_1v8_V2.Text = result[ADS7Device.PsuName.FMC_1V8].Voltage.ToString("0.0") + "V / " +
                result[ADS7Device.PsuName.FMC_1V8].Current.ToString("0.000") + "A (5.2A limit)";
            if (result[ADS7Device.PsuName.FMC_1V8].Current > 5.2)
                textBox_fmc_1v8_V2.BackColor = Color.Red;
            else
                textBox_fmc_1v8_V2.BackColor = Color.FromName("Control");
            textBox_fpga_1v0_V2.Text = result[ADS7Device.PsuName.FPGA_1V0].Voltage.ToString("0.0") + "V / " +
                result[ADS7Device.PsuName.FPGA_1V0].Current.ToString("0.000") + "A (12.0A limit)";
            if (result[ADS7Device.PsuName.FPGA_1V0].Current > 12.0)
                textBox_fpga_1v0_V2.BackColor = Color.Red;
            else
                textBox_fpga_1v0_V2.BackColor = Color.FromName("Control");
            textBox_fpga_1v8_V2.Text = result[ADS7Device.PsuName.FPGA_1V8].Voltage.ToString("0.0") + "V / " +
                result[ADS7Device.PsuName.FPGA_1V8].Current.ToString("0.000") + "A (1.2A limit)";
            if (result[ADS7Device.PsuName.FPGA_1V8].Current > 1.2)
                textBox_fpga_1v8_V2.BackColor = Color.Red;
            else
                textBox_fpga_1v8_V2.BackColor = Color.FromName("Control");
            textBox_fpga_2v0_V2.Text = result[ADS7Device.PsuName.FPGA_2V0].Voltage.ToString("0.0") + "V / " +
                result[ADS7Device.PsuName.FPGA_2V0].Current.ToString("0.000") + "A (2.0A limit)";
            if (result[ADS7Device.PsuName.FPGA_2V0].Current > 2.0)
                textBox_fpga_2v0_V2.BackColor = Color.Red;
            else
                textBox_fpga_2v0_V2.BackColor = Color.FromName("Control");
            textBox_fpga_1v2_mgt_V2.Text = result[ADS7Device.PsuName.FPGA_1V2_MGT].Voltage.ToString("0.0") + "V / " +
                result[ADS7Device.PsuName.FPGA_1V2_MGT].Current.ToString("0.000") + "A (0.8A limit)";
            if (result[ADS7Device.PsuName.FPGA_1V2_MGT].Current > 0.8)
                textBox_fpga_1v2_mgt_V2.BackColor = Color.Red;
            else
                textBox_fpga_1v2_mgt_V2.BackColor = Color.FromName("Control");
            textBox_fpga_1v0_mgt_V2.Text = result[ADS7Device.PsuName.FPGA_1V0_MGT].Voltage.ToString("0.0") + "V / " +
                result[ADS7Device.PsuName.FPGA_1V0_MGT].Current.ToString("0.000") + "A (3.0A limit)";
            if (result[ADS7Device.PsuName.FPGA_1V0_MGT].Current > 3.0)
                textBox_fpga_1v0_mgt_V2.BackColor = Color.Red;
            else
                textBox_fpga_1v0_mgt_V2.BackColor = Color.FromName("Control");
            textBox_vcc3v3_V2.Text = result[ADS7Device.PsuName.VCC3V3].Voltage.ToString("0.0") + "V / " +
                result[ADS7Device.PsuName.VCC3V3].Current.ToString("0.000") + "A (1.2A limit)";
            if (result[ADS7Device.PsuName.VCC3V3].Current > 1.2)
                textBox_vcc3v3_V2.BackColor = Color.Red;
            else
                textBox_vcc3v3_V2.BackColor = Color.FromName("Control");
            textBox_vcc1v5_V2.Text = result[ADS7Device.PsuName.VCC1V5].Voltage.ToString("0.0") + "V / " +
                result[ADS7Device.PsuName.VCC1V5].Current.ToString("0.000") + "A (7.0A limit)";
            if (result[ADS7Device.PsuName.VCC1V5].Current > 7.0)
                textBox_vcc1v5_V2.BackColor = Color.Red;
            else
                textBox_vcc1v5_V2.BackColor = Color.FromName("Control");



        }

        /// <summary>
        /// Checking the box asks the device to enable the FMC supplies, and the box takes the
        /// returned result. If that result is false, the assignment raises this handler again
        /// through the else branch, which then calls DisableFMCSupply. When the result matches the
        /// current state, no second event is raised.
        /// </summary>
        private void checkBox_PD02_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_PD02.Checked)
            {
                checkBox_PD02.Checked = device.EnableFMCSupply();
            }
            else
            {
                device.DisableFMCSupply();
            }
        }

        private void checkBox_PD01_CheckedChanged(object sender, EventArgs e)
        {
           
        }

        private void timer_powerMonitor_Tick(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Sends the device's flash-LED command with zero arguments.
        /// </summary>
        private void button_flashLED_Click(object sender, EventArgs e)
        {
            device.usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_FLASH_LED, 0, 0, false);
        }

        private void button_powercycle_Click(object sender, EventArgs e)
        {
            device.PowerCycleBoard();
        }

        private void checkBox_VCC1_VADJ_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void checkBox_VCC2_VADJ_CheckedChanged(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// The control holds MHz and the device call takes Hz. For example, 200 becomes
        /// 200,000,000.
        /// </summary>
        private void numericUpDown_ad9577_out0_ValueChanged(object sender, EventArgs e)
        {
           device.AD9577_SetFrequency(0, (double)numericUpDown_ad9577_out0.Value * 1000000);
        }

        private void numericUpDown_ad9577_out1_ValueChanged(object sender, EventArgs e)
        {
            device.AD9577_SetFrequency(1, (double)numericUpDown_ad9577_out1.Value * 1000000);
        }

        /// <summary>
        /// Output 2 goes through the DDR3Clock property rather than a direct frequency call. It is
        /// also the only output that RefreshClockingRegisters reads back.
        /// </summary>
        private void numericUpDown_ad9577_out2_ValueChanged(object sender, EventArgs e)
        {
            device.DDR3Clock = (double)numericUpDown_ad9577_out2.Value * 1000000;
        }

        private void numericUpDown_ad9577_out3_ValueChanged(object sender, EventArgs e)
        {
            device.AD9577_SetFrequency(3, (double)numericUpDown_ad9577_out3.Value * 1000000);
        }

        /// <summary>
        /// Stops polling so that no tick touches the device once the form is closing.
        /// </summary>
        private void Form_advancedDebug_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.timer_refresh.Enabled = false;

        }

        /// <summary>
        /// Read-modify-write of bit 0 of GCSR_2 leaves the register's other bits as they were read.
        /// </summary>
        private void checkBox_fpgaFan_CheckedChanged(object sender, EventArgs e)
        {
            int currentVal = device.ReadRegister(FPGARegisterMap.GCSR_2.Address);
            if (checkBox_fpgaFan.Checked)
                device.WriteRegister(FPGARegisterMap.GCSR_2.Address, (UInt32)(currentVal | 0x1));
            else
                device.WriteRegister(FPGARegisterMap.GCSR_2.Address, (UInt32)(currentVal & ~0x1));
        }

        /// <summary>
        /// Selecting the other DDR controller refreshes at once instead of waiting for the next
        /// tick.
        /// </summary>
        private void numericUpDown_DDRselect_ValueChanged(object sender, EventArgs e)
        {
            RefreshDDRRegisters();
        }

        /// <summary>
        /// Reads every register of the selected DDR controller first, then updates the controls
        /// with the write-back handlers detached. FormLoading is also raised, so any handler still
        /// attached returns without writing.
        /// </summary>
        void RefreshDDRRegisters()
        {
            FormLoading = true;
            // Controller 1 is based at 0x100 and controller 2 at 0x200. The register offsets are
            // ORed onto this base, which works as addition only while each offset stays below
            // 0x100.
            UInt32 ddrBase = (numericUpDown_DDRselect.Value == 1 ? 0x100u : 0x200u);
            byte status = (byte)device.ReadRegister(ddrBase | FPGARegisterMap.DDR.CSR_0.Address);
            byte control = (byte)device.ReadRegister(ddrBase | FPGARegisterMap.DDR.CSR_1.Address);
            byte bist_control = (byte)device.ReadRegister(ddrBase | FPGARegisterMap.DDR.BIST_CSR.Address);
            byte msize = (byte)device.ReadRegister(ddrBase | FPGARegisterMap.DDR.B_MSize.Address);
            byte type = (byte)device.ReadRegister(ddrBase | FPGARegisterMap.DDR.B_TYPE.Address);
            // Multi-byte values are built from byte registers, highest byte first. For example,
            // bytes 0x12, 0x34, 0x56 and 0x78 give 0x12345678.
            UInt32 wcntr = (UInt32)(device.ReadRegister(ddrBase | FPGARegisterMap.DDR.B_WCNTR3.Address) << 24
                | device.ReadRegister(ddrBase | FPGARegisterMap.DDR.B_WCNTR2.Address) << 16
                | device.ReadRegister(ddrBase | FPGARegisterMap.DDR.B_WCNTR1.Address) << 8
                | device.ReadRegister(ddrBase | FPGARegisterMap.DDR.B_WCNTR0.Address));
            UInt32 rcntr = (UInt32)(device.ReadRegister(ddrBase | FPGARegisterMap.DDR.B_RCNTR3.Address) << 24
                | device.ReadRegister(ddrBase | FPGARegisterMap.DDR.B_RCNTR2.Address) << 16
                | device.ReadRegister(ddrBase | FPGARegisterMap.DDR.B_RCNTR1.Address) << 8
                | device.ReadRegister(ddrBase | FPGARegisterMap.DDR.B_RCNTR0.Address));
            UInt32 eaddr = (UInt32)(device.ReadRegister(ddrBase | FPGARegisterMap.DDR.BE_ADDR3.Address) << 24 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.BE_ADDR2.Address) << 16 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.BE_ADDR1.Address) << 8 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.BE_ADDR0.Address));
            // The 64-bit syndrome needs each byte widened to UInt64 before shifting. An int shift
            // by 32 or more would wrap the shift count instead.
            UInt64 esynd = (UInt64)
                ((UInt64)device.ReadRegister(ddrBase | FPGARegisterMap.DDR.BE_SYND7.Address) << 56 |
                (UInt64)device.ReadRegister(ddrBase | FPGARegisterMap.DDR.BE_SYND6.Address) << 48 |
                (UInt64)device.ReadRegister(ddrBase | FPGARegisterMap.DDR.BE_SYND5.Address) << 40 |
                (UInt64)device.ReadRegister(ddrBase | FPGARegisterMap.DDR.BE_SYND4.Address) << 32 |
                 (UInt64)device.ReadRegister(ddrBase | FPGARegisterMap.DDR.BE_SYND3.Address) << 24 |
                (UInt64)device.ReadRegister(ddrBase | FPGARegisterMap.DDR.BE_SYND2.Address) << 16 |
                (UInt64)device.ReadRegister(ddrBase | FPGARegisterMap.DDR.BE_SYND1.Address) << 8 |
                (UInt64)device.ReadRegister(ddrBase | FPGARegisterMap.DDR.BE_SYND0.Address));
            UInt32 pbuf_0 = (UInt32)(device.ReadRegister(ddrBase | FPGARegisterMap.DDR.PBUF_0_3.Address) << 24 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.PBUF_0_2.Address) << 16 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.PBUF_0_1.Address) << 8 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.PBUF_0_0.Address));
            UInt32 pbuf_1 = (UInt32)(device.ReadRegister(ddrBase | FPGARegisterMap.DDR.PBUF_1_3.Address) << 24 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.PBUF_1_2.Address) << 16 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.PBUF_1_1.Address) << 8 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.PBUF_1_0.Address));
            UInt32 pbuf_2 = (UInt32)(device.ReadRegister(ddrBase | FPGARegisterMap.DDR.PBUF_2_3.Address) << 24 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.PBUF_2_2.Address) << 16 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.PBUF_2_1.Address) << 8 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.PBUF_2_0.Address));
            UInt32 pbuf_3 = (UInt32)(device.ReadRegister(ddrBase | FPGARegisterMap.DDR.PBUF_3_3.Address) << 24 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.PBUF_3_2.Address) << 16 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.PBUF_3_1.Address) << 8 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.PBUF_3_0.Address));
            UInt32 dcntr = (UInt32)(device.ReadRegister(ddrBase | FPGARegisterMap.DDR.DCNTR3.Address) << 24 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.DCNTR2.Address) << 16 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.DCNTR1.Address) << 8 |
                device.ReadRegister(ddrBase | FPGARegisterMap.DDR.DCNTR0.Address));

            // Bits 5 down to 0 of the status byte map to the six read-only status boxes. Those
            // boxes have AutoCheck off and no handler, so setting them writes nothing.
            checkBox_F_OFLOW.Checked = ((status & 0x20) != 0 ? true : false);
            checkBox_F_UFLOW.Checked = ((status & 0x10) != 0 ? true : false);
            checkBox_MIG_RST_In.Checked = ((status & 0x08) != 0 ? true : false);
            checkBox_MIG_CAL_Done.Checked = ((status & 0x04) != 0 ? true : false);
            checkBox_MIG_Cmd_FIFO_Rdy.Checked = ((status & 0x02) != 0 ? true : false);
            checkBox_MIG_Wr_FIFO_Rdy.Checked = ((status & 0x01) != 0 ? true : false);

            // Each auto-increment box is updated with its handler removed, so showing the register
            // does not write it back. Bits 3 down to 0 map to PB3 down to PB0.
            checkBox_AINC_PB3.CheckedChanged -= checkBox_AINC_PBx_CheckedChanged;
            checkBox_AINC_PB3.Checked = ((control & 0x08) != 0 ? true : false);
            checkBox_AINC_PB3.CheckedChanged += checkBox_AINC_PBx_CheckedChanged;
            checkBox_AINC_PB2.CheckedChanged -= checkBox_AINC_PBx_CheckedChanged;
            checkBox_AINC_PB2.Checked = ((control & 0x04) != 0 ? true : false);
            checkBox_AINC_PB2.CheckedChanged += checkBox_AINC_PBx_CheckedChanged;
            checkBox_AINC_PB1.CheckedChanged -= checkBox_AINC_PBx_CheckedChanged;
            checkBox_AINC_PB1.Checked = ((control & 0x02) != 0 ? true : false);
            checkBox_AINC_PB1.CheckedChanged += checkBox_AINC_PBx_CheckedChanged;
            checkBox_AINC_PB0.CheckedChanged -= checkBox_AINC_PBx_CheckedChanged;
            checkBox_AINC_PB0.Checked = ((control & 0x01) != 0 ? true : false);
            checkBox_AINC_PB0.CheckedChanged += checkBox_AINC_PBx_CheckedChanged;

            // Bit 7 is the error flag. Bit 4 is read-only mode, bit 1 is continuous mode and bit 0
            // is run.
            checkBox_BIST_ERROR.Checked = ((bist_control & 0x80) != 0 ? true : false);
            checkBox_BIST_RO.CheckedChanged -= checkBox_BIST_CSR_CheckedChanged;
            checkBox_BIST_RO.Checked = ((bist_control & 0x10) != 0 ? true : false);
            checkBox_BIST_RO.CheckedChanged += checkBox_BIST_CSR_CheckedChanged;
            checkBox_BIST_CONT.CheckedChanged -= checkBox_BIST_CSR_CheckedChanged; ;
            checkBox_BIST_CONT.Checked = ((bist_control & 0x02) != 0 ? true : false);
            checkBox_BIST_CONT.CheckedChanged += checkBox_BIST_CSR_CheckedChanged;
            checkBox_BIST_RUN.CheckedChanged -= checkBox_BIST_CSR_CheckedChanged;
            checkBox_BIST_RUN.Checked = ((bist_control & 0x01) != 0 ? true : false);
            checkBox_BIST_RUN.CheckedChanged += checkBox_BIST_CSR_CheckedChanged;
            
            try
            {
                numericUpDown_MSize.ValueChanged -= numericUpDown_MSize_ValueChanged;
                // The register holds log2 of the size in bytes, and the control shows MB. For
                // example, 30 gives 1024. A value whose size exceeds the control's 4096 MB maximum
                // throws, and the catch below takes over.
                numericUpDown_MSize.Value = (decimal)(Math.Pow(2, msize) / 1024.0 / 1024.0);
                numericUpDown_MSize.ValueChanged += numericUpDown_MSize_ValueChanged;
                // The type list is not overwritten while it is dropped down, so the 500 ms refresh
                // does not change the user's view mid-choice. A type above 3 throws and is caught.
                if (!this.comboBox_B_TYPE.DroppedDown)
                    comboBox_B_TYPE.SelectedIndex = type;
                numericUpDown_B_WCNTR.Value = (decimal)wcntr;
                numericUpDown_B_RCNTR.Value = (decimal)rcntr;
                numericUpDown_BE_ADDR.Value = (decimal)eaddr;
                // Cast through long so that a set top bit appears as a negative number. The
                // control's range, set in the designer, spans the full signed 64-bit range.
                numericUpDown_BE_SYND.Value = (decimal)(long)esynd;
                numericUpDown_PBUF_0.ValueChanged -= numericUpDown_PBUF_0_ValueChanged;
                numericUpDown_PBUF_0.Value = (decimal)pbuf_0;
                numericUpDown_PBUF_0.ValueChanged += numericUpDown_PBUF_0_ValueChanged;
                numericUpDown_PBUF_1.ValueChanged -= numericUpDown_PBUF_1_ValueChanged;
                numericUpDown_PBUF_1.Value = (decimal)pbuf_1;
                numericUpDown_PBUF_1.ValueChanged += numericUpDown_PBUF_1_ValueChanged;
                numericUpDown_PBUF_2.ValueChanged -= numericUpDown_PBUF_2_ValueChanged;
                numericUpDown_PBUF_2.Value = (decimal)pbuf_2;
                numericUpDown_PBUF_2.ValueChanged += numericUpDown_PBUF_2_ValueChanged;
                numericUpDown_PBUF_3.ValueChanged -= numericUpDown_PBUF_3_ValueChanged;
                numericUpDown_PBUF_3.Value = (decimal)pbuf_3;
                numericUpDown_PBUF_3.ValueChanged += numericUpDown_PBUF_3_ValueChanged;
            }
            catch (Exception)
            {
                // Any failed assignment above may leave a handler detached. Removing and re-adding
                // each handler leaves exactly one subscription either way, because removing an
                // absent handler does nothing. Controls after the failing one keep their old
                // values until the next tick.
                numericUpDown_MSize.ValueChanged -= numericUpDown_MSize_ValueChanged;
                numericUpDown_MSize.ValueChanged += numericUpDown_MSize_ValueChanged;
                numericUpDown_PBUF_0.ValueChanged -= numericUpDown_PBUF_0_ValueChanged;
                numericUpDown_PBUF_0.ValueChanged += numericUpDown_PBUF_0_ValueChanged;
                numericUpDown_PBUF_1.ValueChanged -= numericUpDown_PBUF_1_ValueChanged;
                numericUpDown_PBUF_1.ValueChanged += numericUpDown_PBUF_1_ValueChanged;
                numericUpDown_PBUF_2.ValueChanged -= numericUpDown_PBUF_2_ValueChanged;
                numericUpDown_PBUF_2.ValueChanged += numericUpDown_PBUF_2_ValueChanged;
                numericUpDown_PBUF_3.ValueChanged -= numericUpDown_PBUF_3_ValueChanged;
                numericUpDown_PBUF_3.ValueChanged += numericUpDown_PBUF_3_ValueChanged;
            }
            // The clock counter is scaled by 10 and shown in MHz. For example, 20,000,000 shows
            // "200 MHz".
            textBox_ddr_dcntr.Text = Math.Round(dcntr * 10.0 / 1000000, 3).ToString() + " MHz";
            FormLoading = false;
        }

        /// <summary>
        /// Only output 2 is read back, as the DDR3 clock in Hz converted to MHz. The other outputs
        /// keep whatever the user last entered.
        /// </summary>
        private void RefreshClockingRegisters()
        {    
            numericUpDown_ad9577_out2.ValueChanged -= numericUpDown_ad9577_out2_ValueChanged;
            numericUpDown_ad9577_out2.Value = (decimal)(device.DDR3Clock / 1000000);
            numericUpDown_ad9577_out2.ValueChanged += numericUpDown_ad9577_out2_ValueChanged;
        }

        /// <summary>
        /// Rebuilds the whole control byte from the four boxes. For example, PB0 and PB2 checked
        /// give 0x05, and bits 4 to 7 are written as 0.
        /// </summary>
        private void checkBox_AINC_PBx_CheckedChanged(object sender, EventArgs e)
        {
            if (FormLoading)
                return;

            UInt32 ddrBase = (numericUpDown_DDRselect.Value == 1 ? 0x100u : 0x200u);
            byte control = (byte)(
                (checkBox_AINC_PB3.Checked ? 0x08 : 0x00) |
                (checkBox_AINC_PB2.Checked ? 0x04 : 0x00) |
                (checkBox_AINC_PB1.Checked ? 0x02 : 0x00) |
                (checkBox_AINC_PB0.Checked ? 0x01 : 0x00));
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.CSR_1.Address, control);
        }

        /// <summary>
        /// Bit 7, the error flag, is never written from here. For example, read-only plus run gives
        /// 0x11, and continuous alone gives 0x02.
        /// </summary>
        private void checkBox_BIST_CSR_CheckedChanged(object sender, EventArgs e)
        {
            if (FormLoading)
                return;

            UInt32 ddrBase = (numericUpDown_DDRselect.Value == 1 ? 0x100u : 0x200u);
            byte control = (byte)(
                (checkBox_BIST_RO.Checked ? 0x10 : 0x00) |
                (checkBox_BIST_CONT.Checked ? 0x02 : 0x00) |
                (checkBox_BIST_RUN.Checked ? 0x01 : 0x00));
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.BIST_CSR.Address, control);
        }

        private void numericUpDown_MSize_ValueChanged(object sender, EventArgs e)
        {
            if (FormLoading)
                return;

            UInt32 ddrBase = (numericUpDown_DDRselect.Value == 1 ? 0x100u : 0x200u);
            // Converts MB back to log2 of bytes, and the byte cast truncates. For example, 1024 MB
            // gives 30, while 1000 MB gives 29.97 and then 29, which reads back as 512 MB.
            byte control = (byte)(Math.Log((double)numericUpDown_MSize.Value * 1024.0 * 1024.0) / Math.Log(2)); //Size:Log2(MB)

            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.B_MSize.Address, control);
            
        }

        /// <summary>
        /// Refreshes only the selected tab, so each tick reads just that tab's registers.
        /// </summary>
        private void timer_refresh_Tick(object sender, EventArgs e)
        {
            if (!this.tabControl_debugControls.Visible)
                return;

            if (tabControl_debugControls.SelectedTab == tabPage_power_V1)
            {
                Refresh_IncomingPower();
                Refresh_12P0V();
                Refresh_ADM1166();
                // The tachometer register is multiplied by 30 and shown with grouping, so 100
                // shows "3,000". The V2 branch also writes this box, although the box sits on the
                // V1 tab.
                textBox_fantach.Text = (device.ReadRegister(FPGARegisterMap.GCSR_1.Address)*30).ToString("N0");
            }
            else if (tabControl_debugControls.SelectedTab == tabPage_power_V2)
            {
                Refresh_V2CurrentsVoltages();
                textBox_fantach.Text = (device.ReadRegister(FPGARegisterMap.GCSR_1.Address) * 30).ToString("N0");
            }
            else if (tabControl_debugControls.SelectedTab == tabPage_clocking)
            {
                RefreshClockingRegisters();
            }
            else if (tabControl_debugControls.SelectedTab == tabPage_DDR3)
            {
                RefreshDDRRegisters();
            }
            else if (tabControl_debugControls.SelectedTab == tabPage_FMC)
            {
                RefreshFMCRegisters();
            }
        }

        /// <summary>
        /// Splits the 32-bit address over four byte registers, highest byte first. For example,
        /// 0x12345678 sends 0x12, 0x1234, 0x123456 and 0x12345678. The shifted values are not
        /// masked to one byte here.
        /// </summary>
        private void numericUpDown_PBUF_0_ValueChanged(object sender, EventArgs e)
        {
            if (FormLoading)
                return;

            UInt32 ddrBase = (numericUpDown_DDRselect.Value == 1 ? 0x100u : 0x200u);
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.PBUF_0_3.Address, (UInt32)((Int32)numericUpDown_PBUF_0.Value >> 24));
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.PBUF_0_2.Address, (UInt32)((Int32)numericUpDown_PBUF_0.Value >> 16));
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.PBUF_0_1.Address, (UInt32)((Int32)numericUpDown_PBUF_0.Value >> 8));
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.PBUF_0_0.Address, (UInt32)(Int32)numericUpDown_PBUF_0.Value);
        }

        private void numericUpDown_PBUF_1_ValueChanged(object sender, EventArgs e)
        {
            if (FormLoading)
                return;

            UInt32 ddrBase = (numericUpDown_DDRselect.Value == 1 ? 0x100u : 0x200u);
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.PBUF_1_3.Address, (UInt32)((Int32)numericUpDown_PBUF_1.Value >> 24));
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.PBUF_1_2.Address, (UInt32)((Int32)numericUpDown_PBUF_1.Value >> 16));
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.PBUF_1_1.Address, (UInt32)((Int32)numericUpDown_PBUF_1.Value >> 8));
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.PBUF_1_0.Address, (UInt32)(Int32)numericUpDown_PBUF_1.Value);
        }

        private void numericUpDown_PBUF_2_ValueChanged(object sender, EventArgs e)
        {
            if (FormLoading)
                return;

            UInt32 ddrBase = (numericUpDown_DDRselect.Value == 1 ? 0x100u : 0x200u);
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.PBUF_2_3.Address, (UInt32)((Int32)numericUpDown_PBUF_2.Value >> 24));
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.PBUF_2_2.Address, (UInt32)((Int32)numericUpDown_PBUF_2.Value >> 16));
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.PBUF_2_1.Address, (UInt32)((Int32)numericUpDown_PBUF_2.Value >> 8));
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.PBUF_2_0.Address, (UInt32)(Int32)numericUpDown_PBUF_2.Value);
        }

        private void numericUpDown_PBUF_3_ValueChanged(object sender, EventArgs e)
        {
            if (FormLoading)
                return;

            UInt32 ddrBase = (numericUpDown_DDRselect.Value == 1 ? 0x100u : 0x200u);
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.PBUF_3_3.Address, (UInt32)((Int32)numericUpDown_PBUF_3.Value >> 24));
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.PBUF_3_2.Address, (UInt32)((Int32)numericUpDown_PBUF_3.Value >> 16));
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.PBUF_3_1.Address, (UInt32)((Int32)numericUpDown_PBUF_3.Value >> 8));
            device.WriteRegister(ddrBase | FPGARegisterMap.DDR.PBUF_3_0.Address, (UInt32)(Int32)numericUpDown_PBUF_3.Value);
        }

        /// <summary>
        /// Works like RefreshDDRRegisters but for the FMC block selected by
        /// numericUpDown_FMCselect. It detaches the DMA handlers and raises FormLoading while it
        /// sets the controls.
        /// </summary>
        void RefreshFMCRegisters()
        {
            FormLoading = true;
            // FMC slot 1 is based at 0x300 and slot 2 at 0x400. The offsets are ORed onto this
            // base in the same way as for the DDR registers.
            UInt32 fmcBase = (numericUpDown_FMCselect.Value == 1 ? 0x300u : 0x400u);
            UInt32 dmaSAddress = (UInt32)(device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_ADDR3.Address) << 24
                | device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_ADDR2.Address) << 16
                | device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_ADDR1.Address) << 8
                | device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_ADDR0.Address));
            UInt32 dmaBC = (UInt32)(device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_BC3.Address) << 24
                | device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_BC2.Address) << 16
                | device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_BC1.Address) << 8
                | device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_BC0.Address));
            UInt32 fcntrVal = (UInt32)(device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.TX_CNTR3.Address) << 24
                | device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.TX_CNTR2.Address) << 16
                | device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.TX_CNTR1.Address) << 8
                | device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.TX_CNTR0.Address));

            numericUpDown_DMA_ADDR.ValueChanged -= numericUpDown_DMA_ADDR_ValueChanged;
            numericUpDown_DMA_ADDR.Value = dmaSAddress;
            numericUpDown_DMA_ADDR.ValueChanged += numericUpDown_DMA_ADDR_ValueChanged;
            numericUpDown_DMA_BC.ValueChanged -= numericUpDown_DMA_BC_ValueChanged;
            numericUpDown_DMA_BC.Value = dmaBC;
            numericUpDown_DMA_BC.ValueChanged += numericUpDown_DMA_BC_ValueChanged;
            // The transmit counter is scaled by 10 and shown in Hz. For example, 25,000,000 shows
            // as 250 MHz in the control's engineering format.
            numericEdit_FCNTR.Value = fcntrVal * 10;

            // The eight bits of this byte map to the eight FMC status boxes, bit 7 down to bit 0.
            // All of these boxes have AutoCheck off and no handler.
            UInt32 csr_1 = (byte)device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.CSR_0.Address);

            checkBox_OFLOW_STKY.Checked = ((csr_1 & 0x80) != 0 ? true : false);
            checkBox_RXPUSH_HI_STKY.Checked = ((csr_1 & 0x40) != 0 ? true : false);
            checkBox_RXPUSH_LO_STKY.Checked = ((csr_1 & 0x20) != 0 ? true : false);
            checkBox_RX_PUSH.Checked = ((csr_1 & 0x10) != 0 ? true : false);
            checkBox_UFLOW_STKY.Checked = ((csr_1 & 0x08) != 0 ? true : false);
            checkBox_TXPOP_HI_STKY.Checked = ((csr_1 & 0x04) != 0 ? true : false);
            checkBox_TXPOP_LO_STKY.Checked = ((csr_1 & 0x02) != 0 ? true : false);
            checkBox_TX_POP.Checked = ((csr_1 & 0x01) != 0 ? true : false);

            // Casting to the enum always succeeds. ToString shows the member name, or the bare
            // number if the value is not a defined member.
            ADS7Device.FMC_ModuleID moduleID = (ADS7Device.FMC_ModuleID)device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.MODULE_ID.Address);
            textBox_moduleID.Text = moduleID.ToString();

            // Only bit 0 of each memory-select register picks the SODIMM list entry, so index 0 is
            // SODIMM 1 and index 1 is SODIMM 2.
            int readSODIMM = device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_MEM_SELECT.Address);
            comboBox_ReadSODIMM.SelectedIndex = readSODIMM & 0x01;

            int writeSODIMM = device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.WDMA_MEM_SELECT.Address);
            comboBox_WriteSODIMM.SelectedIndex = writeSODIMM & 0x01;

            FormLoading = false;
        }

        /// <summary>
        /// Writes a fixed value to the SERDES register of the selected FMC block.
        /// </summary>
        private void button_resetSERDES_Click(object sender, EventArgs e)
        {
            UInt32 fmcBase = (numericUpDown_FMCselect.Value == 1 ? 0x300u : 0x400u);
            device.WriteRegister(fmcBase | FPGARegisterMap.FMC_JESD204.SERDES.Address, 0xAA);
        }

        private void numericUpDown_FMCselect_ValueChanged(object sender, EventArgs e)
        {
            RefreshFMCRegisters();
        }

        /// <summary>
        /// Splits the start address across the four RDMA_ADDR registers, highest byte first, in the
        /// same way as the PBUF handlers.
        /// </summary>
        private void numericUpDown_DMA_ADDR_ValueChanged(object sender, EventArgs e)
        {
            if (FormLoading)
                return;

            UInt32 fmcBase = (numericUpDown_FMCselect.Value == 1 ? 0x300u : 0x400u);
            device.WriteRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_ADDR3.Address, (UInt32)((Int32)numericUpDown_DMA_ADDR.Value >> 24));
            device.WriteRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_ADDR2.Address, (UInt32)((Int32)numericUpDown_DMA_ADDR.Value >> 16));
            device.WriteRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_ADDR1.Address, (UInt32)((Int32)numericUpDown_DMA_ADDR.Value >> 8));
            device.WriteRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_ADDR0.Address, (UInt32)(Int32)numericUpDown_DMA_ADDR.Value);
        }

        /// <summary>
        /// Splits the byte count across the four RDMA_BC registers in the same byte order.
        /// </summary>
        private void numericUpDown_DMA_BC_ValueChanged(object sender, EventArgs e)
        {
            if (FormLoading)
                return;

            UInt32 fmcBase = (numericUpDown_FMCselect.Value == 1 ? 0x300u : 0x400u);
            device.WriteRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_BC3.Address, (UInt32)((Int32)numericUpDown_DMA_BC.Value >> 24));
            device.WriteRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_BC2.Address, (UInt32)((Int32)numericUpDown_DMA_BC.Value >> 16));
            device.WriteRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_BC1.Address, (UInt32)((Int32)numericUpDown_DMA_BC.Value >> 8));
            device.WriteRegister(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_BC0.Address, (UInt32)(Int32)numericUpDown_DMA_BC.Value);
        }

        /// <summary>
        /// Opens a non-modal JESD204 or LVDS debug form for the selected slot, based on the module
        /// ID read at click time. Any other ID does nothing.
        /// </summary>
        private void button_moduleSettings_Click(object sender, EventArgs e)
        {
            UInt32 fmcBase = (numericUpDown_FMCselect.Value == 1 ? 0x300u : 0x400u);

            ADS7Device.FMC_ModuleID moduleID = (ADS7Device.FMC_ModuleID)device.ReadRegister(fmcBase | FPGARegisterMap.FMC_JESD204.MODULE_ID.Address);
            if (moduleID == ADS7Device.FMC_ModuleID.JESD204)
            {
                new Form_XilinxJESD204debug(device, 
                    (numericUpDown_FMCselect.Value == 1 ? 0x300u : 0x400u)).Show();
            }
            else if (moduleID == ADS7Device.FMC_ModuleID.LVDS)
            {
                new Form_LVDSdebug(device,
                    numericUpDown_FMCselect.Value == 1 ? 0x300u : 0x400u).Show();
            }
        }

        /// <summary>
        /// Writes the chosen value to the chosen register address. The designer limits the address
        /// to 0x7FFF and the value to 0xFF.
        /// </summary>
        private void button_SPIwrite_Click(object sender, EventArgs e)
        {
            device.WriteRegister((UInt32)numericUpDown_SPIaddress.Value, (UInt32)numericUpDown_SPIwrite.Value);
        }

        private void button_SPIread_Click(object sender, EventArgs e)
        {
            numericUpDown_SPIread.Value = device.ReadRegister((UInt32)numericUpDown_SPIaddress.Value);
        }

        /// <summary>
        /// Uses the memory interface rather than the register interface. The designer limits the
        /// address to 0 to 31 and the data to 16 bits.
        /// </summary>
        private void button_ParallelWrite_Click(object sender, EventArgs e)
        {
            device.WriteMemory((UInt32)numericUpDown_ParallelAddress.Value, (UInt32)numericUpDown_ParallelWrite.Value);
        }

        private void button_ParallelRead_Click(object sender, EventArgs e)
        {
            numericUpDown_ParallelRead.Value = device.ReadMemory((UInt32)numericUpDown_ParallelAddress.Value);
        }

        /// <summary>
        /// The list index is written directly as the type code, so the entry order 0 to 3 must
        /// match the register's encoding.
        /// </summary>
        private void comboBox_B_TYPE_SelectionChangeCommitted(object sender, EventArgs e)
        {
            UInt32 ddrBase = (numericUpDown_DDRselect.Value == 1 ? 0x100u : 0x200u);
            device.WriteRegister((UInt32)(ddrBase | FPGARegisterMap.DDR.B_TYPE.Address), (UInt32)(this.comboBox_B_TYPE.SelectedIndex));
        }

        /// <summary>
        /// Triggers an FPGA soft reset by writing a fixed value to the SOFT_RESET register.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            device.WriteRegister(FPGARegisterMap.SOFT_RESET.Address, 0xAA);
            
        }

        /// <summary>
        /// Checking the box sends the enable-FMC-supply command. Unchecking sets the box back to
        /// checked, which raises this handler again and resends the enable command, so the box
        /// cannot be turned off from here.
        /// </summary>
        private void checkBox_V2_EnableFMCSupplies_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_V2_EnableFMCSupplies.Checked)
            {
                device.usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_ENABLE_FMC_SUPPLY, 0, 0, false);
            }
            else
            {
                checkBox_V2_EnableFMCSupplies.Checked = true;
            }
        }

        /// <summary>
        /// Writes the chosen SODIMM index, 0 or 1, to the read DMA memory-select register of the
        /// selected FMC block.
        /// </summary>
        private void comboBox_ReadSODIMM_SelectionChangeCommitted(object sender, EventArgs e)
        {
            UInt32 fmcBase = (numericUpDown_FMCselect.Value == 1 ? 0x300u : 0x400u);
            device.WriteRegister((UInt32)(fmcBase | FPGARegisterMap.FMC_JESD204.RDMA_MEM_SELECT.Address), (UInt32)(this.comboBox_ReadSODIMM.SelectedIndex));
        }

        /// <summary>
        /// Writes the chosen SODIMM index to the write DMA memory-select register of the selected
        /// FMC block.
        /// </summary>
        private void comboBox_WriteSODIMM_SelectionChangeCommitted(object sender, EventArgs e)
        {
            UInt32 fmcBase = (numericUpDown_FMCselect.Value == 1 ? 0x300u : 0x400u);
            device.WriteRegister((UInt32)(fmcBase | FPGARegisterMap.FMC_JESD204.WDMA_MEM_SELECT.Address), (UInt32)(this.comboBox_WriteSODIMM.SelectedIndex));

        }
    }
}
