/*
 * Shows an SDP-H1 device's firmware version, serial number and FMC module, and offers firmware
 * reprogramming, an LED flash, raw register reads and writes, and the device's debug stream
 * settings. Load fills each field on its own, with fallback text when a read throws. It then hides
 * the tab control, and while it is hidden the 500 ms timer does nothing. The FormLoading flag is
 * raised whenever code sets register-backed controls, so their change handlers do not write back
 * to the device. Debug stream settings are copied from the device on load and copied back when a
 * folder is chosen and when the form closes.
 */
using DortaTor.IXNEBEX.Interfaces;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.Hardware.SDPH1
{
    public partial class Form_advancedDebug : Form
    {
        /// <summary>
        /// The constructor's cast throws InvalidCastException if the device passed in is not an
        /// SDPH1Device.
        /// </summary>
        SDPH1Device device;
        /// <summary>
        /// Starts true so that change events raised during startup are ignored; the refresh methods
        /// raise it again while they set values.
        /// </summary>
        private bool FormLoading = true;

        public Form_advancedDebug(IControllerDevice device)
        {
            this.device = (SDPH1Device)device;
            InitializeComponent();
            // Defaults to the user's documents folder; LoadDebugStreamSettings replaces it only if
            // the device already holds a non-empty folder.
            textBox_ChooseFolder.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        private void Form_advancedDebug_Load(object sender, EventArgs e)
        {
            // Firmware version
            try
            {
                textBox_currentFirmwareVersion.Text = device.Firmware.Version.ToString();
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
            

            // Identify if P1 is present
            try
            {
                textBox_P1module.Text = device.GetFmc1BoardPartNumber();
            }
            catch
            {
                textBox_P1module.Text = "None / Unknown";
            }
            
            // Hides the debug tabs and sets the height so the form ends just under the FMC row;
            // timer_refresh_Tick returns early while the tabs are hidden.
            button_refreshFMC.Height = 20;
            tabControl_debugControls.Visible = false;
            this.Height = 253;
            // The designer creates this button disabled, so firmware update is offered only once
            // Load has run.
            button_updateFirmware.Enabled = true;
            // Settings are loaded while FormLoading is still true, and only then is the flag
            // cleared.
            LoadDebugStreamSettings();
            FormLoading = false;
        }

        /// <summary>
        /// Runs device.programSdram on a worker thread. ConfigureAwait(true) resumes on the UI
        /// thread, so the finally block and Close can touch controls. A thrown exception skips the
        /// success message and Close.
        /// </summary>
        private async void button_updateFirmware_Click(object sender, EventArgs e)
        {
            DialogResult dr = System.Windows.Forms.MessageBox.Show("The firmware is about to be updated. Do not power off the IXNEBEX while the firmware update is in progress.\n\nContinue programming firmware?", "Firmware Update", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);

            if (dr != DialogResult.Yes)
            {
                return;
            }

            try
            {
                // Flash SD-RAM
                device.ProgrammingSdRam = true;

                // Stopping the timer keeps periodic register reads from running during
                // programming; the finally block does not start it again.
                timer_refresh.Enabled = false;
                // The progress bar sits almost exactly where the button is, so the button is
                // hidden and repainted before the bar appears and the long await begins.
                button_updateFirmware.Visible = false;
                button_updateFirmware.Refresh();
                this.Refresh();
                progressBar_firmwareUpdate.Visible = true;
                await Task.Run(() => device.programSdram()).ConfigureAwait(true);

                // Check for correct firmware version
                bool versionCorrect = device.IsFirmwareVersionValid();

                if (versionCorrect == false)
                {
                    throw new Exception("SDP-H1 firmware version was incorrect after reprogramming the SDRAM");
                }
            }
            finally
            {
                device.ProgrammingSdRam = false;
                progressBar_firmwareUpdate.Visible = false;
                button_updateFirmware.Visible = true;
            }

            System.Windows.Forms.MessageBox.Show("Firmware update complete! The SDP-H1 has been rebooted.", "Firmware Update", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            Close();
        }

        private void button_refreshFMC_Click(object sender, EventArgs e)
        {
            // Identify if P1 is present
            try
            {
                textBox_P1module.Text = device.GetFmc1BoardPartNumber();
            }
            catch
            {
                textBox_P1module.Text = "None / Unknown";
            }
        }

        private void timer_powerMonitor_Tick(object sender, EventArgs e)
        {

        }

        private void button_flashLED_Click(object sender, EventArgs e)
        {
            device.FlashLed();
        }

        private void Form_advancedDebug_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Settings are written back on close, so edits on the Debug Stream tab reach the
            // device even if no folder was chosen.
            timer_refresh.Enabled = false; // disable the timer during closing
            ApplyDebugStreamSettings(); // save debug stream settings
        }

        /// <summary>
        /// Builds the 32-bit buffer address from four byte registers in the 0x100 domain, highest
        /// byte first. For example, reads of 0x12, 0x34, 0x56 and 0x78 give 0x12345678. The
        /// control's maximum is 0xFFFFFFFF, so any uint fits.
        /// </summary>
        private void RefreshDDRRegisters()
        {
            FormLoading = true;
            uint domain_offset = 0x100;
            uint val = 0;

            val = device.ReadRegister(domain_offset | FPGARegisterMap.DDR.PBUF_0_3.Address) << 24;
            val |= device.ReadRegister(domain_offset | FPGARegisterMap.DDR.PBUF_0_2.Address) << 16;
            val |= device.ReadRegister(domain_offset | FPGARegisterMap.DDR.PBUF_0_1.Address) << 8;
            val |= device.ReadRegister(domain_offset | FPGARegisterMap.DDR.PBUF_0_0.Address);
            
            try
            {
                // The handler is detached while Value is set, so showing a value read from the
                // device does not write it straight back.
                numericUpDown_PBUF_0.ValueChanged -= numericUpDown_PBUF_0_ValueChanged;
                numericUpDown_PBUF_0.Value = val;
                numericUpDown_PBUF_0.ValueChanged += numericUpDown_PBUF_0_ValueChanged;
            }
            catch(Exception)
            {

            }
            FormLoading = false;
        }

        /// <summary>
        /// Refreshes only the selected tab: DDR3 or FMC. The SPI and Debug Stream tabs are never
        /// polled. Exceptions are swallowed so that one failed read does not surface on every tick.
        /// </summary>
        private void timer_refresh_Tick(object sender, EventArgs e)
        {
            try
            {
                if (tabControl_debugControls.Visible == false)
                {
                    return;
                }
                if (tabControl_debugControls.SelectedTab == tabPage_DDR3)
                {
                    RefreshDDRRegisters();
                }
                else if (tabControl_debugControls.SelectedTab == tabPage_FMC)
                {
                    RefreshFMCRegisters();
                }
                
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends the value shifted right by 24, 16, 8 and 0 bits to PBUF_0_3 down to PBUF_0_0,
        /// mirroring the byte order RefreshDDRRegisters reads.
        /// </summary>
        private void numericUpDown_PBUF_0_ValueChanged(object sender, EventArgs e)
        {
            if (FormLoading)
            {
                return;
            }
            uint domain_offset = 0x100;
            device.WriteRegister(domain_offset | FPGARegisterMap.DDR.PBUF_0_3.Address, (uint)((int)numericUpDown_PBUF_0.Value >> 24));
            device.WriteRegister(domain_offset | FPGARegisterMap.DDR.PBUF_0_2.Address, (uint)((int)numericUpDown_PBUF_0.Value >> 16));
            device.WriteRegister(domain_offset | FPGARegisterMap.DDR.PBUF_0_1.Address, (uint)((int)numericUpDown_PBUF_0.Value >> 8));
            device.WriteRegister(domain_offset | FPGARegisterMap.DDR.PBUF_0_0.Address, (uint)((int)numericUpDown_PBUF_0.Value));
        }

        /// <summary>
        /// Assembles the play length from four byte registers in the 0x300 domain, in the same way
        /// RefreshDDRRegisters does. It then updates the port text and shows the module ID as an
        /// enum name; an undefined value prints as its number.
        /// </summary>
        private void RefreshFMCRegisters()
        { 
            FormLoading = true;
            uint domain_offset = 0x300;
            uint val = 0;
            val = device.ReadRegister(0x300 | FPGARegisterMap.FMC_LVDS.RDMA_BC3.Address) << 24;
            val |= device.ReadRegister(0x300 | FPGARegisterMap.FMC_LVDS.RDMA_BC2.Address) << 16;
            val |= device.ReadRegister(0x300 | FPGARegisterMap.FMC_LVDS.RDMA_BC1.Address) << 8;
            val |= device.ReadRegister(0x300 | FPGARegisterMap.FMC_LVDS.RDMA_BC0.Address);
            numericUpDown_PlayLength.Value = val;     
         
            // Called directly with null arguments, because the method is only a reader and ignores
            // them.
            GetLVDSPortConfig(null, null);
            SetSinglePort.Visible = false;
            SetDualPort.Visible = false;

            numericUpDown_PBUF_0.ReadOnly = true;

            uint regValue = device.ReadRegister(domain_offset | FPGARegisterMap.FMC_LVDS.MODULE_ID.Address);
            textBox_moduleID.Text = ((SDPH1Device.FMC_ModuleID)((int)regValue)).ToString();
            FormLoading = false;
        }

        /// <summary>
        /// Writes the raw address and value as typed; the designer limits the address to 0x7FFF and
        /// the value to 0xFF.
        /// </summary>
        private void button_SPIwrite_Click(object sender, EventArgs e)
        {
            device.WriteRegister((uint)numericUpDown_SPIaddress.Value, (uint)numericUpDown_SPIwrite.Value);
        }

        private void button_SPIread_Click(object sender, EventArgs e)
        {
            // The read box's maximum is 255, so a register value above that makes the Value setter
            // throw ArgumentOutOfRangeException.
            numericUpDown_SPIread.Value = device.ReadRegister((uint)numericUpDown_SPIaddress.Value);
        }

        /// <summary>
        /// Writes 0 to register 0x388 and then shows the value read back, not the value requested.
        /// A read-back of 0 shows Single-port, 4 shows Dual-port, and anything else shows Not
        /// applicable. Errors leave the text unchanged.
        /// </summary>
        private void SetSinglePort_Click(object sender, EventArgs e)
        {                       
            try
            {
                uint offset;
                uint val;

                offset = 0x388;
                val = 0x00;
                UInt32 val_r = device.ReadRegister(offset);
                device.WriteRegister(offset,val);
                val_r = device.ReadRegister(offset);

                switch (val_r) 
                      {
                          case 0: 
                                  textBox_PortType.Text = "Single-port"; 
                                  break;
                         
                          case 4: 
                                textBox_PortType.Text = "Dual-port";
                                break;
                         
                          default:
                                 textBox_PortType.Text = "Not applicable";
                                 break;
                     }  
            }
            catch (Exception)
            { 
            }
        }

        /// <summary>
        /// Same sequence as SetSinglePort_Click, but it writes 4 to register 0x388.
        /// </summary>
        private void SetDualPort_Click(object sender, EventArgs e)
        {
            try
            {

                uint offset;
                uint val;

                offset = 0x388;
                val = 0x04;
                UInt32 val_r = device.ReadRegister(offset);
                device.WriteRegister(offset,val);
                val_r = device.ReadRegister(offset);

                switch (val_r) 
                      {
                          case 0: 
                                  textBox_PortType.Text = "Single-port"; 
                                  break;
                         
                          case 4: 
                                textBox_PortType.Text = "Dual-port";
                                break;
                         
                          default:
                                 textBox_PortType.Text = "Not applicable";
                                 break;
                     }
            }           
            catch (Exception)
            { 
            }
        }

        /// <summary>
        /// Read-only version of the port check. Unlike the two setters, it shows "Error" when the
        /// read throws.
        /// </summary>
        private void GetLVDSPortConfig (object sender, EventArgs e)
        {
            try
            {
                uint offset;

                offset = 0x388;
                UInt32 val_r = device.ReadRegister(offset);

                switch (val_r) 
                      {
                          case 0: 
                                  textBox_PortType.Text = "Single-port"; 
                                  break;
                         
                          case 4: 
                                textBox_PortType.Text = "Dual-port";
                                break;
                         
                          default:
                                 textBox_PortType.Text = "Not applicable";
                                 break;
                     }
            }           
            catch (Exception)
            { 
                textBox_PortType.Text = "Error";
            }
        }

        private void button_ChooseFolder_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog_ChooseFolder.ShowDialog() == DialogResult.OK)
            {
                textBox_ChooseFolder.Text = folderBrowserDialog_ChooseFolder.SelectedPath;
                // The folder is saved to the device at once, as well as on closing.
                ApplyDebugStreamSettings(); // save the folder path
            }
        }

        private void ApplyDebugStreamSettings()
        {
            device.DebugStreamSettings.UseDebugStream = checkBox_EnableDebugStream.Checked;
            device.DebugStreamSettings.EnableOverwrite = checkBox_OverwriteStream.Checked;
            device.DebugStreamSettings.OutputAsHex = checkBox_OutputAsHex.Checked;
            device.DebugStreamSettings.BaseFileName = textBox_BaseFileName.Text;
            device.DebugStreamSettings.OutputFolder = textBox_ChooseFolder.Text;
        }

        private void LoadDebugStreamSettings()
        {
            // Populate the settings with the current state from the device
            checkBox_EnableDebugStream.Checked = device.DebugStreamSettings.UseDebugStream;
            checkBox_OverwriteStream.Checked = device.DebugStreamSettings.EnableOverwrite;
            checkBox_OutputAsHex.Checked = device.DebugStreamSettings.OutputAsHex;
            // A null base name keeps the designer default, FpgaDownloadStream.bin. The hex flag is
            // set on the line before, so a loaded name replaces whatever extension that flag's
            // change handler produced.
            textBox_BaseFileName.Text = device.DebugStreamSettings.BaseFileName ?? textBox_BaseFileName.Text;
            if (!string.IsNullOrEmpty(device.DebugStreamSettings.OutputFolder))
            {
                folderBrowserDialog_ChooseFolder.SelectedPath = device.DebugStreamSettings.OutputFolder;
                textBox_ChooseFolder.Text = device.DebugStreamSettings.OutputFolder;
            }
        }

        private void checkBox_OutputAsHex_CheckedChanged(object sender, EventArgs e)
        {
            // Swaps only the extension, for example FpgaDownloadStream.bin becomes
            // FpgaDownloadStream.hex. A name with no extension gains one.
            textBox_BaseFileName.Text = Path.ChangeExtension(textBox_BaseFileName.Text, checkBox_OutputAsHex.Checked ? "hex" : "bin");
        }
    }
}
