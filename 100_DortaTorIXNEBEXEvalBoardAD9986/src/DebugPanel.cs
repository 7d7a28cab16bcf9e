/*
 * Drives an Ads9SeriesDevice from a debug panel: FPGA image loading, raw register reads and writes
 * at a map offset, and byte-wide SPI transfers through an FPGA SPI master to one of two chips
 * picked by radio buttons. readSpiReg and writeSpiReg reprogram the SPI master's configuration
 * registers on every call and then trigger one transfer. The repeat buttons run those helpers in a
 * loop on a BackgroundWorker, reporting each value back to the UI, while the UID button calls
 * readSpiReg fifteen times on the UI thread. currentBgw allows one repeat loop at a time and is
 * what Cancel stops; isAd9986Selected picks the chip for every transfer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Hardware.ADS9;
using DortaTor.IXNEBEX.EvalBoard.AD9986.RegDump;
using DortaTor.IXNEBEX.HardwareControl;

namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
	public partial class DebugPanel : UserControl
	{
		/// <summary>
		/// Stays null after the parameterless constructor until Device is set; OnLoad then skips
		/// the labels, but the click handlers call it without a check.
		/// </summary>
		Ads9SeriesDevice device;
		/// <summary>
		/// Holds the running repeat worker so a second start is refused and Cancel knows what to
		/// stop; cleared in each worker's completion handler.
		/// </summary>
		private BackgroundWorker currentBgw;
		/// <summary>
		/// Read by both SPI helpers to write 0 (AD9986) or 1 (the other chip) to the select
		/// register before each transfer.
		/// </summary>
		private bool isAd9986Selected;

		public DebugPanel()
		{
			this.InitializeComponent();
		}

		public DebugPanel(Ads9SeriesDevice device)
		{
			this.device = device;
			this.InitializeComponent();
		}

		public Ads9SeriesDevice Device
		{
			get => this.device;
			set => this.device = value;
		}

		public RegDumpForm RegDumpForm { get; set; }
		#region Event Handlers

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!DesignMode && device != null)
			{
				label1.Text = device.FriendlyName + " " + device.DevicePath;
				label_unitIndex.Text = "Unit #" + (device.DeviceIndex + 1);
			}
			fpgaLoadProgressBar.Enabled = false;
			progressBar_SpiRdWrRepeat.Enabled = false;
			button_spiRdWrRepeatCancel.Hide();
			// Starts every load with the AD9986 chosen so the flag and the radio buttons agree.
			isAd9986Selected = true;
			radioButton_ad9986.Checked = isAd9986Selected;
		}

		private async void buttonConfigureFpga_Click(object sender, EventArgs e)
		{
			string configFile;
			OpenFileDialog f = new OpenFileDialog();
			f.CheckFileExists = true;
			f.CheckPathExists = true;
			f.DefaultExt = ".bin";
			f.Filter = "Configuration Files|*.bin|All Files|*.*";
			f.Multiselect = false;
			f.Title = "Select Configuration File";
			if (f.ShowDialog() == DialogResult.OK)
			{
				configFile = f.FileName;
				lFpgaLoadSuccess.Visible = false;
				fpgaLoadProgressBar.Visible = true;
				// Disabling the whole control blocks every other button while the image loads off
				// the UI thread.
				this.Enabled = false;
				bool success = false;

				try
				{
					// ConfigureAwait(true) resumes on the UI thread, so the label and progress bar
					// below can be touched; an exception leaves success false and shows "Failed!".
					success = await Task.Run(() =>
						device.LoadFpgaImage(configFile)).ConfigureAwait(true);
				}
				catch (Exception aggrEx)
				{
					System.Diagnostics.Trace.WriteLine("Something went wrong during firmware update:" + Environment.NewLine + aggrEx.Message);
				}

				lFpgaLoadSuccess.Text = success ? "Success!" : "Failed!";
				lFpgaLoadSuccess.ForeColor = success ? Color.Green : Color.Red;
				lFpgaLoadSuccess.Visible = true;

				fpgaLoadProgressBar.Visible = false;
				this.Enabled = true;
			}
		}

		private void button_FlashLed_Click(object sender, EventArgs e)
		{
			device.FlashLed(2);
		}

		private void button_ReadRegister_Click(object sender, EventArgs e)
		{
			uint readAddr, mapOffset;
			uint readValue;

			try
			{
				// Base 16 parsing accepts an optional 0x prefix, so the default "0x08000000"
				// offset parses; bad text jumps to the message box.
				readAddr = Convert.ToUInt32(textBox_registerAddress.Text, 16);
				mapOffset = Convert.ToUInt32(textBox_mapOffset.Text, 16);
			}
			catch
			{
				MessageBox.Show("Number format entry error", "caption",
								MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			// The address is offset plus register, e.g. 0x08000000 + 0x100 gives 0x08000100.
			readValue = this.device.ReadRegister(mapOffset + readAddr);
			label_RegVal.Text = "0x" + readValue.ToString("X08");
		}

		private void button_WriteReg_Click(object sender, EventArgs e)
		{
			uint writeAddr, writeValue, mapOffset;
			try
			{
				writeAddr = Convert.ToUInt32(textBox_registerAddress.Text, 16);
				writeValue = Convert.ToUInt32(textBox_registerWriteVal.Text, 16);
				mapOffset = Convert.ToUInt32(textBox_mapOffset.Text, 16);
			}
			catch
			{
				MessageBox.Show("Number format entry error", "caption",
								MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			// Same hex parsing and offset addition as the read handler.
			this.device.WriteRegister(mapOffset + writeAddr, writeValue);
		}

		private void button_readEeprom_Click(object sender, EventArgs e)
		{
			var eeprominfo = device.EvalBoardInfos;
			// Falls back to "none, ?" when there is no board info or no "P1" entry.
			label_evalBoardName.Text = (eeprominfo != null && eeprominfo["P1"] != null ? eeprominfo["P1"].PartNumber : "none") + ", " +
									   (eeprominfo != null && eeprominfo["P1"] != null ? eeprominfo["P1"].ManufacturingDate.ToString() : "?");
		}

		/// <summary>
		/// Configures the SPI master for a 32-bit readback, sets bit 15 of the register address as
		/// the read flag, starts the transfer, then returns bits 15..8 of the register at +0x201; a
		/// raw read of 0x0000AB12 yields 0xAB.
		/// </summary>
		private void readSpiReg(uint reg, out uint val)
		{
			const uint spiMasterMapOfsDec = 287834112;
			device.WriteRegister(0x08000901, (uint)(isAd9986Selected ? 0 : 1)); // select 0=ad9986,  1=hcs

			//SCLK Control Register
			device.WriteRegister(spiMasterMapOfsDec + 0x220, 0x140);

			// All SPI configruation parameters are stored in registers located in the SPI clock domain
			// CPOL = CPHA = 0 (MODE = "00")
			// Full -duplex mode (BDEN = 0 (SPI_CONFIG_A[7]))

			device.WriteRegister(spiMasterMapOfsDec + 0x221, 0x0001);//SPI Configuration Register A
			device.WriteRegister(spiMasterMapOfsDec + 0x222, 0x0000);//SPI Configuration Register B
			device.WriteRegister(spiMasterMapOfsDec + 0x223, 0x0001);//SPI Clock Divider

			device.WriteRegister(spiMasterMapOfsDec + 0x224, 0x0008);// SPI_LENGTH Register

			device.WriteRegister(spiMasterMapOfsDec + 0x225, 0x0020); // 32-bit transfer length

			device.WriteRegister(spiMasterMapOfsDec + 0x226, 0x0000);// SPI_TRANSFER_GAP_LENGTH[7:0] Register
			device.WriteRegister(spiMasterMapOfsDec + 0x227, 0x0002);// SPI_CONFIG_C[1] (PAACTSEL)

			device.WriteRegister(spiMasterMapOfsDec + 0x228, 0x0010);// SPI_CONFIG_D[7:0] Register

			device.WriteRegister(spiMasterMapOfsDec + 0x229, 0x0002); // SPI_CONFIG_E[2] (RENDABEX = 1 to select Device_1 (Cascade_Device))

			//Readback command
			device.WriteRegister(spiMasterMapOfsDec + 0x22a, 0x8000 | reg); // Set MSB for readback
			device.WriteRegister(spiMasterMapOfsDec + 0x22b, 0x0001);

			// The readback is taken straight after the start write, with no wait or status poll in
			// between.
			uint readVal = (device.ReadRegister(spiMasterMapOfsDec + 0x201) >> 8) & 0xFF;
			val = readVal;
		}

		/// <summary>
		/// Configures the SPI master for a 24-bit write and starts it; both the register address
		/// and the value, shifted left 8 bits, are written to +0x22a before the start write at
		/// +0x22b.
		/// </summary>
		private void writeSpiReg(uint reg, uint val)
		{
			const uint spiMasterMapOfsDec = 287834112;
			device.WriteRegister(0x08000901, (uint)(isAd9986Selected ? 0 : 1)); // select 0=ad9986,  1=hcs

			//SCLK Control Register
			device.WriteRegister(spiMasterMapOfsDec + 0x220, 0x140);

			// All SPI configruation parameters are stored in registers located in the SPI clock domain
			// CPOL = CPHA = 0 (MODE = "00")
			// Full -duplex mode (BDEN = 0 (SPI_CONFIG_A[7]))

			device.WriteRegister(spiMasterMapOfsDec + 0x221, 0x0001);//SPI Configuration Register A
			device.WriteRegister(spiMasterMapOfsDec + 0x222, 0x0000);//SPI Configuration Register B
			device.WriteRegister(spiMasterMapOfsDec + 0x223, 0x0001);//SPI Clock Divider

			device.WriteRegister(spiMasterMapOfsDec + 0x224, 0x0008); // SPI_LENGTH Register

			device.WriteRegister(spiMasterMapOfsDec + 0x225, 0x0018); // 24-bit transfer length

			device.WriteRegister(spiMasterMapOfsDec + 0x226, 0x0000); // SPI_TRANSFER_GAP_LENGTH[7:0] Register
			device.WriteRegister(spiMasterMapOfsDec + 0x227, 0x0003); // SPI_CONFIG_C[1] (PAACTSEL) RENDABEX = 1 (chip select on ss_b[1]) and PAACT = 1
			device.WriteRegister(spiMasterMapOfsDec + 0x228, 0x0018); // SPI_CONFIG_D[7:0] Register

			device.WriteRegister(spiMasterMapOfsDec + 0x229, 0x0000); // SPI_CONFIG_E[2] (RENDABEX = 0 to select Device_0 (CPU_interface))

			//Transfer 24 bits
			device.WriteRegister(spiMasterMapOfsDec + 0x22a, reg);
			// A byte value 0x18 becomes 0x1800 here.
			device.WriteRegister(spiMasterMapOfsDec + 0x22a, (val << 8)); // << 8 if writing a byte
			device.WriteRegister(spiMasterMapOfsDec + 0x22b, 0x0001);
		}

		private void button_initSpiMaster_Click(object sender, EventArgs e)
		{
			// Writes 0x81 then 0x18 to SPI register 0x00 with a 50 ms pause between, blocking the
			// UI thread for that time.
			this.writeSpiReg(0x00, 0x81);
			System.Threading.Thread.Sleep(50);
			this.writeSpiReg(0x00, 0x18);
		}

		private void button_fmcSuppliesOn_Click(object sender, EventArgs e)
		{
			this.device.TurnOnFmcSupplies();
		}

		private void button_readSpiReg_Click(object sender, EventArgs e)
		{
			uint rdAddr, repeatCount;
			try
			{
				rdAddr = Convert.ToUInt32(textBox_spiRegAddr.Text, 16);
				// The repeat count is parsed as decimal, unlike the hex address.
				repeatCount = Convert.ToUInt32(textBox_repeatLastRdWrCount.Text);
			}
			catch
			{
				MessageBox.Show("Number format entry error", "caption",
								MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			var worker = new BackgroundWorker
			{
				WorkerReportsProgress = true,
				WorkerSupportsCancellation = true
			};

			progressBar_SpiRdWrRepeat.Enabled = true;
			worker.ProgressChanged += (s, ev) =>
			{
				progressBar_SpiRdWrRepeat.Value = ev.ProgressPercentage;
				label_readScratchVal.Text = "0x" + ((uint)ev.UserState).ToString("X08");
				button_spiRdWrRepeatCancel.Show();
			};

			worker.RunWorkerCompleted += (s, ev) =>
			{
				progressBar_SpiRdWrRepeat.Value = 0;
				progressBar_SpiRdWrRepeat.Enabled = false;
				// Clears the field only when this worker is still the current one.
				if (this.currentBgw == s)
					this.currentBgw = null;
				button_spiRdWrRepeatCancel.Hide();
			};
			worker.DoWork += this.Bgw_DoSpiRdRepeat;

			var rdWrParams = new SpiRdWrParams
			{
				RepeatCount = repeatCount,
				Address = rdAddr
			};

			// When a loop is already running the newly built worker is dropped without starting.
			if (this.currentBgw != null)
				return;
			this.currentBgw = worker;
			worker.RunWorkerAsync(rdWrParams);
		}

		private void button_writeSpiReg_Click(object sender, EventArgs e)
		{
			uint wrAddr, wrValue, repeatCount;
			try
			{
				wrAddr = Convert.ToUInt32(textBox_spiRegAddr.Text, 16);
				wrValue = Convert.ToUInt32(textBox_spiRegVal.Text, 16);
				repeatCount = Convert.ToUInt32(textBox_repeatLastRdWrCount.Text);
			}
			catch
			{
				MessageBox.Show("Number Format entry error", "caption",
								MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			var worker = new BackgroundWorker
			{
				WorkerReportsProgress = true,
				WorkerSupportsCancellation = true
			};

			progressBar_SpiRdWrRepeat.Enabled = true;
			worker.ProgressChanged += (s, ev) =>
			{
				progressBar_SpiRdWrRepeat.Value = ev.ProgressPercentage;
				label_writeScratchVal.Text = "0x" + ((uint)ev.UserState).ToString("X08");
				button_spiRdWrRepeatCancel.Show();
			};

			worker.RunWorkerCompleted += (s, ev) =>
			{
				progressBar_SpiRdWrRepeat.Value = 0;
				progressBar_SpiRdWrRepeat.Enabled = false;
				// Unlike the read handler, this clears currentBgw without checking which worker
				// finished.
				this.currentBgw = null;
				button_spiRdWrRepeatCancel.Hide();
			};
			worker.DoWork += this.Bgw_DoSpiWrRepeat;

			var rdWrParams = new SpiRdWrParams
			{
				RepeatCount = repeatCount,
				Address = wrAddr,
				WrVal = wrValue
			};

			if (this.currentBgw != null)
				return;
			this.currentBgw = worker;
			worker.RunWorkerAsync(rdWrParams);
		}

		/// <summary>
		/// Runs on a worker thread; ProgressChanged marshals each read value back to the UI thread
		/// as UserState.
		/// </summary>
		private void Bgw_DoSpiRdRepeat(object sender, DoWorkEventArgs e)
		{
			var rdWrParams = e.Argument as SpiRdWrParams;
			var worker = sender as BackgroundWorker;

			uint readVal;
			for (int i = 0; i < rdWrParams.RepeatCount; i++)
			{
				this.readSpiReg(rdWrParams.Address, out readVal);
				// Progress is the share done before this pass, so with a count of 4 it reports 0,
				// 25, 50, 75 and never 100; a count of 0 skips the loop entirely.
				worker.ReportProgress((int)((i * 1.0 / rdWrParams.RepeatCount) * 100), readVal);
				// Cancellation is checked only after a transfer and its report, so one more
				// transfer always completes after Cancel.
				if (worker.CancellationPending)
				{
					break;
				}
			}
		}

		private void Bgw_DoSpiWrRepeat(object sender, DoWorkEventArgs e)
		{
			var rdWrParams = e.Argument as SpiRdWrParams;
			var worker = sender as BackgroundWorker;

			for (int i = 0; i < rdWrParams.RepeatCount; i++)
			{
				this.writeSpiReg(rdWrParams.Address, rdWrParams.WrVal);
				// Reports the value written, not a readback, so the WR label shows what was sent.
				worker.ReportProgress((int)((i * 1.0 / rdWrParams.RepeatCount) * 100), rdWrParams.WrVal);
				if (worker.CancellationPending)
				{
					break;
				}
			}
		}

		private void button_spiRdWrRepeatCancel_Click(object sender, EventArgs e)
		{
			if (this.currentBgw != null)
			{
				// Only requests a stop; the loop sees CancellationPending on its next pass.
				this.currentBgw.CancelAsync();
			}
		}

		/// <summary>
		/// Wired to Click, and both handlers read the AD9986 button, so the flag follows whichever
		/// button ends up checked.
		/// </summary>
		private void radioButton_hc7044_CheckedChanged(object sender, EventArgs e)
		{
			isAd9986Selected = this.radioButton_ad9986.Checked;
		}
		private void radioButton_ad9986_CheckedChanged(object sender, EventArgs e)
		{
			isAd9986Selected = this.radioButton_ad9986.Checked;
		}

		private void button_regDump_Click(object sender, EventArgs e)
		{
			// Does nothing when no RegDumpForm was assigned.
			if (this.RegDumpForm != null)
				this.RegDumpForm.ShowDialog();
		}

		private void button_uid_Click(object sender, EventArgs e)
		{
			uint val;
			byte[] uid = new byte[15];
			StringBuilder sb = new StringBuilder();
			for(uint I = 0; I < 15; I++)
			{
				// Reads SPI addresses 0xf00 to 0xf0e and keeps the low byte of each as two hex
				// digits, giving a 30-character string.
				this.readSpiReg(0xf00 + I, out val);
				uid[I] = (byte)val;
				sb.Append(val.ToString("X02"));
			}
			this.textBox_uid.Text = sb.ToString();
		}
		#endregion

		/// <summary>
		/// Carries the inputs of one repeat run as the RunWorkerAsync argument; reads leave WrVal
		/// at 0.
		/// </summary>
		class SpiRdWrParams
		{
			public uint Address { get; set; }
			public uint WrVal { get; set; }
			public uint RepeatCount { get; set; }
		}
	}
}
