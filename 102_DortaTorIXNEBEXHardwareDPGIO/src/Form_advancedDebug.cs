/*
 * Shows debug details for the device passed to the constructor and works on it directly. Loading
 * fills in the firmware build time and serial number. The Get and Set buttons read or write one
 * SPI register byte by casting the device to DPGIODevice. The Update button patches the chosen
 * firmware image with the shown serial number and writes it to the device in 64-byte chunks.
 */
using System;
using System.Text;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using System.IO;

namespace DortaTor.IXNEBEX.Hardware.DPGIO
{
    public partial class Form_advancedDebug : Form
    {
        IHardwareDevice device;
        public Form_advancedDebug(IHardwareDevice device)
        {
            this.device = device;
            InitializeComponent();
        }

        private void Form_advancedDebug_Load(object sender, EventArgs e)
        {
            // Shrinks the window so that the Debug group, placed at y=183 in the layout, sits
            // outside the visible area.
            this.Height = 207;
            try
            {
                // Any failure, including a missing Firmware, leaves a fallback message instead of
                // stopping the load.
                textBox_currentFirmwareVersion.Text = device.Firmware.BuildDateTime.ToString("yy.MM.dd.HH.mm");
            }
            catch (Exception)
            {
                textBox_currentFirmwareVersion.Text = "Could not read firmware rev";
            }
            try
            {
                // The cast only works when Firmware is an EVALCFirmware; otherwise the catch shows
                // "Unavailable", and that text is what a later firmware update inserts.
                textBox_serialNumber.Text = ((EVALCFirmware)((device)).Firmware).SerialNumber;
            }
            catch (Exception)
            {
                textBox_serialNumber.Text = "Unavailable";
            }	
        }
		
        private void button_getRegister_Click(object sender, EventArgs e)
        {
            // Reads one byte at the chosen address and shows it in unpadded hex, so 5 appears as
            // 0x5.
            textBox_readRegister.Text = "0x" + ((DPGIODevice)device).SPI_Read((short)numericUpDown_registerAddress.Value, 1)[0].ToString("X");
        }

        private void button_setRegister_Click(object sender, EventArgs e)
        {
            textBox_readRegister.Text = "";
            ((DPGIODevice)device).SPI_Write((short)numericUpDown_registerAddress.Value, new byte[] { Convert.ToByte(numericUpDown_writeRegister.Value) }, 1);
        }

        private void button_updateFirmware_Click(object sender, EventArgs e)
        {
		
			// Width of the run of ASCII '0' bytes that marks the serial number field in the image.
			int serialNumLen = 32;
            
			//Read firmware file into array
			OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "IIC Files|*.iic|All Files|*.*";
            if (dialog.ShowDialog() != DialogResult.OK)
                return;

            //Write firmware file to EEPROM
            button_updateFirmware.Visible = false;
            // The write loop below blocks the UI thread, so the form is repainted now.
            button_updateFirmware.Refresh();
            Refresh();

            FileStream fs = new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read);
            BinaryReader r = new BinaryReader(fs);
            Byte[] fileBytes = r.ReadBytes((int)fs.Length);
            fs.Close();
			
			//Scan array for seq of serialNumLen '0' characters
			for(int i = 0; i < fileBytes.Length; i++)
			{
				bool isSNMatch = true;
				// A match needs serialNumLen consecutive 0x30 bytes, and the run must not reach
				// the file's last byte.
				for(int j = 0; j < serialNumLen; j++)
				{
					if(fileBytes[i+j] != 0x30)
					{
						isSNMatch = false;
						break;
					}
					if(i+j == fileBytes.Length-1)
					{
						isSNMatch = false;
						break;
					}					
				}
				
				if(isSNMatch)
				{
					//Insert serial number text
					Byte[] SNTextArr = System.Text.Encoding.ASCII.GetBytes(textBox_serialNumber.Text);
					// For serial "AB12", four ASCII bytes are copied and the other 28 bytes of the
					// field are zeroed.
					for(int q = 0; q < SNTextArr.Length; q++)
					{
						fileBytes[i+q] = SNTextArr[q];
					}
					
					//Null rest of array
					for(int q = SNTextArr.Length; q < serialNumLen; q++)
					{
						fileBytes[i+q] = 0x00;
					}
					
					// Only the first matching field is patched.
					break;
				}
			}

            progressBar_firmwareUpdate.Maximum = fileBytes.Length;
            progressBar_firmwareUpdate.Value = 0;
            progressBar_firmwareUpdate.Visible = true;
            for (int i = 0; i < fileBytes.Length; i += 64)
            {
                // For a 150-byte file, this writes chunks of 64, 64 and 22 bytes at offsets 0, 64
                // and 128.
                int bytesToWrite = Math.Min(64, fileBytes.Length - i);
                Byte[] buffer = new Byte[bytesToWrite];
                Array.Copy(fileBytes, i, buffer, 0, bytesToWrite);
                device.Firmware.Write(i, buffer);
                device.Firmware.Write(i, buffer);
                progressBar_firmwareUpdate.Value = i;
            }

            progressBar_firmwareUpdate.Visible = false;
            button_updateFirmware.Visible = true;
            MessageBox.Show("Firmware update complete! Please power-cycle the DPGI/O before continuing.");
            this.Close();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            MessageBox.Show(device.ConfigurationBuildDate.ToShortDateString());
        }	
    }
}
