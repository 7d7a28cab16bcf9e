/*
 * Runs a modal debug dialog for an ADS7 V1 or V2 board. It reads and writes FPGA registers, power
 * monitors and clock outputs through the device object and its ADS7Driver. Load fills the identity
 * fields. A 500 ms timer then refreshes only the tab that is selected, and only while the tab
 * control is visible. Refresh methods set formLoading and detach handlers, so that setting
 * controls from hardware values does not write those values back. User edits go through the
 * handlers, which write to registers. Restart, power-cycle and firmware update set
 * AdvDebugReturnCode, which ShowDialog2 returns to the caller when the dialog closes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Hardware.ADS72.AdvDebug;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7;
using DortaTor.IXNEBEX.Interfaces;
using IFirmwareUpdater = DortaTor.IXNEBEX.Interfaces.IFirmwareUpdater;

namespace DortaTor.IXNEBEX.Hardware.ADS72.AdvDbg.ADS7Vx
{
	public partial class Form_advancedDebug : Form
	{
		#region Private Data

		/// <summary>
		/// Device passed to the constructor. Register reads and writes, firmware data, FMC supply
		/// enable and firmware update all go through it.
		/// </summary>
		private readonly Ads7SeriesDevice device;
		/// <summary>
		/// The device's driver, cast once to ADS7Driver. It is used for the hardware model, clock
		/// setting, LED and USB supply calls, and is further cast to V1 or V2 drivers by the power
		/// refresh methods.
		/// </summary>
		private readonly ADS7Driver driverAds7;
		/// <summary>
		/// Starts true, so change handlers that check it do nothing until Load finishes. The
		/// refresh methods set it true while they load hardware values into controls and false when
		/// they are done.
		/// </summary>
		private bool formLoading = true;
		#endregion

		#region Constructor

		/// <summary>
		/// Expects a device whose Ads7SeriesDriver is an ADS7Driver; the cast throws
		/// InvalidCastException for any other driver type.
		/// </summary>
		public Form_advancedDebug(Ads7SeriesDevice device)
		{
			// Controls must exist before the constructor hides the FMC power checkboxes below.
			InitializeComponent();
			this.device = device;

			// Cached so the handlers need not cast again on every call.
			driverAds7 = (ADS7Driver)device.Ads7SeriesDriver;
			AdvDebugReturnCode = AdvancedDebugReturnEnum.Default;

			// Both FMC supply checkboxes stay hidden; FMC power is switched on through
			// button_FmcPowerOn instead.
			checkBox_PD02.Hide();
			checkBox_V2_EnableFMCSupplies.Hide();
		}
		#endregion

		/// <summary>
		/// Result the caller reads after the dialog closes. Restart and power-cycle set it before
		/// closing, and firmware update sets it to ResetRequested.
		/// </summary>
		internal AdvancedDebugReturnEnum AdvDebugReturnCode { get; set; }

		/// <summary>
		/// Resets the code to Default before each showing, so a value left from an earlier session
		/// is not returned. ShowDialog blocks until the form closes, and the code set by the
		/// buttons meanwhile is then returned.
		/// </summary>
		internal AdvancedDebugReturnEnum ShowDialog2(IndividualUnitPlugin individualUnitPlugin)
		{
			this.AdvDebugReturnCode = AdvancedDebugReturnEnum.Default;
			this.ShowDialog();
			return AdvDebugReturnCode;
		}

		#region Control Event Handlers

		/// <summary>
		/// Each identity read has its own try block, so one failed read shows a placeholder text
		/// without stopping the others.
		/// </summary>
		private void Form_advancedDebug_Load(object sender, EventArgs e)
		{
			//Check the hw revision
			try
			{
				// A failure reading the hardware version shows "Unknown" instead of aborting Load.
				textBox_hwrev.Text = driverAds7.HardwareVersion;
			}
			catch (Exception)
			{
				textBox_hwrev.Text = "Unknown";
			}

			//Check the firmware revision
			try
			{
				// The build time is shown as two-digit year.month.day.hour.minute; for example,
				// 2021-03-05 14:07 gives "21.03.05.14.07".
				textBox_currentFirmwareVersion.Text = device.Firmware.BuildDateTime.ToString("yy.MM.dd.HH.mm");
			}
			catch (Exception)
			{
				textBox_currentFirmwareVersion.Text = "Could not read firmware rev";
			}

			//Device serial number
			try
			{
				// A failure reading the serial number shows "Unavailable".
				textBox_serialNumber.Text = device.Firmware.SerialNumber;
			}
			catch (Exception)
			{
				textBox_serialNumber.Text = "Unavailable";
			}

			//Check fmc modules
			try
			{
				// A missing "P1" key or a failed read both fall into the catch and show "None /
				// Unknown".
				textBox_P1module.Text = device.EvalBoardInfos["P1"].PartNumber;
			}
			catch
			{
				textBox_P1module.Text = "None / Unknown";
			}

			//Check fmc modules
			if (driverAds7.HardwareModel == AdsHardwareModel.ADS7V1)
			{
				// Only the V1 model reads a P2 slot; other models take the else branch.
				try
				{
					// A missing "P2" entry or a failed read shows "None / Unknown".
					textBox_P2module.Text = device.EvalBoardInfos["P2"].PartNumber;
				}
				catch
				{
					textBox_P2module.Text = "None / Unknown";
				}
			}
			else
			{
				//One FMC, hide P2 FMC option
				textBox_P2module.Visible = false;
				// For boards other than V1, the P2 label and text box are hidden, the refresh
				// button is shortened to fit the single P1 row, and the power-cycle button is
				// removed.
				label8.Visible = false;
				// Shortens the refresh button to fit beside the single P1 row.
				button_refreshFMC.Height = 20;
				// The power-cycle button is hidden on boards other than V1.
				button_powercycle.Hide();
			}

			//Hide all control tabs, and expand dialog to minimum size
			tabControl_debugControls.Visible = false;
			// Shrinks the form to the identity area and firmware group. With the tab control
			// hidden, the timer tick returns at once.
			this.Height = 270;
			// The update button is created disabled and enabled only here, after the device info
			// has been read.
			button_updateFirmware.Enabled = true;

			// Cleared last, so the guarded handlers ignore any events raised while Load ran.
			formLoading = false;
		}

		/// <summary>
		/// Async so the long firmware write runs off the UI thread while the marquee progress bar
		/// animates.
		/// </summary>
		private async void button_updateFirmware_Click(object sender, EventArgs e)
		{
			// firmwarePath is computed here but not read again in this method.
			string firmwarePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Firmware");
			// Overwritten below for V1 and V2. Any other model throws before this value is used.
			string filename = device.FirmwareFileName;


			// Only V1 and V2 boards go on to find a firmware file; any other model ends the
			// handler with NotSupportedException.
			if (driverAds7.HardwareModel == AdsHardwareModel.ADS7V1 || driverAds7.HardwareModel == AdsHardwareModel.ADS7V2)
			{
				// Replaces the default file name with the path that FindFirmwarePath locates for
				// this device.
				filename = DortaTor.IXNEBEX.Interfaces.FirmwareExtensions.FindFirmwarePath(device);
			}
			else
			{
				throw new NotSupportedException("Expecting an ADS7-Vx IXNEBEX device.");
			}

			// A missing file ends the handler with an error box, before anything is changed on the
			// device.
			if (!File.Exists(filename))
			{
				// Shows an error box and leaves the device untouched.
				MessageBox.Show("Firmware file was not found", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Returns early, so the return code stays as it was.
				return;
			}

			//Confirmation Window
			if (MessageBox.Show("The firmware is about to be updated. Do not power off the IXNEBEX while the firmware update is in progress.\n\nContinue programming firmware?", "Firmware Update", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
				return;

			//Display progress bar
			button_updateFirmware.Enabled = false;
			// The timer is stopped so no refresh reads registers while the firmware is being
			// written.
			timer_refresh.Enabled = false;
			// The marquee bar sits at the same place as the Update button, so it covers the button
			// during the update.
			progressBar_firmwareUpdate.Visible = true;

			//Update firmware in background thread
			var success = false;
			// Any exception from the update is caught below and counted as failure.
			try
			{
				// ConfigureAwait(true) resumes on the UI thread, which the lines after the await
				// need in order to touch the controls and show message boxes.
				var result = await Task.Run(() => device.UpdateFirmware(filename, false, false)).
					ConfigureAwait(true);
				// A return value of 0 counts as success; any other value, or an exception, leaves
				// success false.
				success = (result == 0);
			}
			catch (Exception fe)
			{
				// The exception is only written to the trace; the user sees the generic error box
				// below.
				Trace.WriteLine("Something went wrong during firmware update:" + Environment.NewLine + fe.Message);
			}

			//Hide progress bar
			progressBar_firmwareUpdate.Visible = false;
			// The button is re-enabled on both success and failure.
			button_updateFirmware.Enabled = true;

			// The text and icon of the box both follow the success flag.
			MessageBox.Show(success ? "Firmware update was successful." : "Error occurred while updating firmware. Try resetting device.", "Firmware Update", MessageBoxButtons.OK, success ? MessageBoxIcon.Information : MessageBoxIcon.Error);

			// Set whether or not the update succeeded, so the caller always receives
			// ResetRequested after an update attempt.
			AdvDebugReturnCode = AdvancedDebugReturnEnum.ResetRequested;
			// Restarts the timer that was stopped before the update.
			timer_refresh.Enabled = true;
		}

		/// <summary>
		/// Stops the timer before closing so no tick reaches the device during shutdown; the caller
		/// acts on ResetRequested after ShowDialog2 returns.
		/// </summary>
		private void button_restartDevice_Click(object sender, EventArgs e)
		{
			// Disabled before Close so no tick reads the device while the form shuts down.
			timer_refresh.Enabled = false;
			// Read by ShowDialog2 after the dialog closes.
			AdvDebugReturnCode = AdvancedDebugReturnEnum.ResetRequested;
			Close();
		}

		/// <summary>
		/// Repeats the FMC module lookup from Load. The P2 field is updated only on V1, since other
		/// models hide it.
		/// </summary>
		private void button_refreshFMC_Click(object sender, EventArgs e)
		{
			//Check fmc modules
			try
			{
				// A missing entry or a failed read shows "None / Unknown".
				textBox_P1module.Text = device.EvalBoardInfos["P1"].PartNumber;
			}
			catch
			{
				textBox_P1module.Text = "None / Unknown";
			}

			//Check fmc modules
			if (driverAds7.HardwareModel == AdsHardwareModel.ADS7V1)
			{
				// P2 is queried only on V1 boards, matching Load.
				try
				{
					// A missing "P2" entry or a failed read shows "None / Unknown".
					textBox_P2module.Text = device.EvalBoardInfos["P2"].PartNumber;
				}
				catch
				{
					textBox_P2module.Text = "None / Unknown";
				}
			}
		}

		/// <summary>
		/// V1-only helper for the timer's V1 power tab. On any other driver type it throws
		/// InvalidOperationException.
		/// </summary>
		void Refresh_IncomingPower()
		{
			ADS7V1Driver v1Driver = driverAds7 as ADS7V1Driver;
			if (v1Driver == null)
			{
				throw new InvalidOperationException("Unexpected controller board!");
			}

			var result = v1Driver.InputPower_Status();
			// Voltage is shown with one decimal and current with two; for example, 12.04 V and
			// 1.236 A display as "12.0V / 1.24A".
			textBox_inputVoltage_V1.Text = result.input_voltage.ToString("0.0") + "V / " + result.current.ToString("0.00") + "A";
		}

		/// <summary>
		/// V1-only. It shows the FMC 12 V rail and builds a status string from its fault flags.
		/// </summary>
		void Refresh_12P0V()
		{
			ADS7V1Driver v1Driver = driverAds7 as ADS7V1Driver;
			if (v1Driver == null)
			{
				throw new InvalidOperationException("Unexpected controller board!");
			}

			var result = v1Driver.FMC12P0V_Status();
			// Current is converted to milliamps and rounded; for example, 0.1234 A gives "123 mA".
			textBox_12p0vVoltage_V1.Text = Math.Round(result.Voltage, 2).ToString("0.00") + " V / " + Math.Round((result.Current * 1000), 0).ToString("0") + " mA";

			// Cleared first so flags from the previous tick do not build up.
			textBox_12p0vStatus_V1.Text = string.Empty;
			if (result.ADC_OC)
				textBox_12p0vStatus_V1.Text += "ADC_OC ";
			if (result.ADC_ALERT)
				textBox_12p0vStatus_V1.Text += "ADC_ALERT ";
			if (result.HS_OC)
				textBox_12p0vStatus_V1.Text += "HS_OC ";
			if (result.HS_ALERT)
				textBox_12p0vStatus_V1.Text += "HS_ALERT ";
			if (result.OFF_STATUS)
				textBox_12p0vStatus_V1.Text += "Off ";
			if (result.OFF_ALERT)
				textBox_12p0vStatus_V1.Text += "OFF_ALERT ";

			// If no flag was set the string is still empty, and it is shown as "Normal".
			if (String.IsNullOrEmpty(textBox_12p0vStatus_V1.Text))
				textBox_12p0vStatus_V1.Text = "Normal";

		}

		/// <summary>
		/// V1-only. It copies each rail's voltage and sense current from one ADM1166_ReadADC call
		/// into its text box.
		/// </summary>
		void Refresh_ADM1166()
		{
			ADS7V1Driver v1Driver = driverAds7 as ADS7V1Driver;
			if (v1Driver == null)
			{
				throw new InvalidOperationException("Unexpected controller board!");
			}

			// A single read gives all rails, so every box shows values from the same read.
			var result = v1Driver.ADM1166_ReadADC();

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
		/// V2-only. It fills the V2 power tab from one power-monitor read and marks in red any rail
		/// whose current is above the limit written in its text.
		/// </summary>
		private void Refresh_V2CurrentsVoltages()
		{
			// Throws InvalidOperationException when the driver is not a V2 driver.
			ADS7V2Driver v2Driver = driverAds7 as ADS7V2Driver;
			if (v2Driver == null)
			{
				throw new InvalidOperationException("Unexpected controller board!");
			}

			// The result is indexed by PsuName; every rail shown below must be present in it.
			var result = v2Driver.GetPowerMonitoringValues();

			// Input power is shown as voltage times current; for example, 12.0 V and 2.5 A give
			// "30.00 W".
			textBox_inputVoltage_V2.Text =
				result[ADS7V2Driver.PsuName.VIN_12V].Voltage.ToString("0.0") + "V / " +
				result[ADS7V2Driver.PsuName.VIN_12V].Current.ToString("0.000") + "A ("+
				(result[ADS7V2Driver.PsuName.VIN_12V].Voltage * result[ADS7V2Driver.PsuName.VIN_12V].Current).ToString("0.00")+" W)";

			// The FMC 12 V rail is shown without a current limit or color check.
			textBox_12p0vVoltage_V2.Text = result[ADS7V2Driver.PsuName.FMC_12V].Voltage.ToString("0.0") + "V / " + result[ADS7V2Driver.PsuName.FMC_12V].Current.ToString("0.000") + "A";

			// The limit in the text matches the threshold in the test just below; keep the two in
			// step if either changes.
			textBox_fmc_3p3v_V2.Text = result[ADS7V2Driver.PsuName.FMC_3V3].Voltage.ToString("0.0") + "V / " + result[ADS7V2Driver.PsuName.FMC_3V3].Current.ToString("0.000") + "A (3.0A limit)";
			// The test is strictly greater than: 3.000 A stays the normal color and 3.001 A turns
			// red.
			if (result[ADS7V2Driver.PsuName.FMC_3V3].Current > 3.0)
				textBox_fmc_3p3v_V2.BackColor = Color.Red;
			else
				textBox_fmc_3p3v_V2.BackColor = Color.FromName("Control");


			// Same text-and-threshold pair as the other rails, here 5.2 A.
			textBox_fmc_1v8_V2.Text = result[ADS7V2Driver.PsuName.FMC_1V8].Voltage.ToString("0.0") + "V / " + result[ADS7V2Driver.PsuName.FMC_1V8].Current.ToString("0.000") + "A (5.2A limit)";
			if (result[ADS7V2Driver.PsuName.FMC_1V8].Current > 5.2)
				textBox_fmc_1v8_V2.BackColor = Color.Red;
			else
				textBox_fmc_1v8_V2.BackColor = Color.FromName("Control");

			// Same pattern, with a 12.0 A threshold.
			textBox_fpga_1v0_V2.Text = result[ADS7V2Driver.PsuName.FPGA_1V0].Voltage.ToString("0.0") + "V / " + result[ADS7V2Driver.PsuName.FPGA_1V0].Current.ToString("0.000") + "A (12.0A limit)";
			if (result[ADS7V2Driver.PsuName.FPGA_1V0].Current > 12.0)
				textBox_fpga_1v0_V2.BackColor = Color.Red;
			else
				textBox_fpga_1v0_V2.BackColor = Color.FromName("Control");

			// Same pattern, with a 1.2 A threshold.
			textBox_fpga_1v8_V2.Text = result[ADS7V2Driver.PsuName.FPGA_1V8].Voltage.ToString("0.0") + "V / " + result[ADS7V2Driver.PsuName.FPGA_1V8].Current.ToString("0.000") + "A (1.2A limit)";
			if (result[ADS7V2Driver.PsuName.FPGA_1V8].Current > 1.2)
				textBox_fpga_1v8_V2.BackColor = Color.Red;
			else
				textBox_fpga_1v8_V2.BackColor = Color.FromName("Control");

			// Same pattern, with a 2.0 A threshold.
			textBox_fpga_2v0_V2.Text = result[ADS7V2Driver.PsuName.FPGA_2V0].Voltage.ToString("0.0") + "V / " + result[ADS7V2Driver.PsuName.FPGA_2V0].Current.ToString("0.000") + "A (2.0A limit)";
			if (result[ADS7V2Driver.PsuName.FPGA_2V0].Current > 2.0)
				textBox_fpga_2v0_V2.BackColor = Color.Red;
			else
				textBox_fpga_2v0_V2.BackColor = Color.FromName("Control");

			// Same pattern, with a 0.8 A threshold.
			textBox_fpga_1v2_mgt_V2.Text = result[ADS7V2Driver.PsuName.FPGA_1V2_MGT].Voltage.ToString("0.0") + "V / " + result[ADS7V2Driver.PsuName.FPGA_1V2_MGT].Current.ToString("0.000") + "A (0.8A limit)";
			if (result[ADS7V2Driver.PsuName.FPGA_1V2_MGT].Current > 0.8)
				textBox_fpga_1v2_mgt_V2.BackColor = Color.Red;
			else
				textBox_fpga_1v2_mgt_V2.BackColor = Color.FromName("Control");

			// Same pattern, with a 3.0 A threshold.
			textBox_fpga_1v0_mgt_V2.Text = result[ADS7V2Driver.PsuName.FPGA_1V0_MGT].Voltage.ToString("0.0") + "V / " + result[ADS7V2Driver.PsuName.FPGA_1V0_MGT].Current.ToString("0.000") + "A (3.0A limit)";
			if (result[ADS7V2Driver.PsuName.FPGA_1V0_MGT].Current > 3.0)
				textBox_fpga_1v0_mgt_V2.BackColor = Color.Red;
			else
				textBox_fpga_1v0_mgt_V2.BackColor = Color.FromName("Control");
		
			// Same pattern, with a 1.2 A threshold.
			textBox_vcc3v3_V2.Text = result[ADS7V2Driver.PsuName.VCC3V3].Voltage.ToString("0.0") + "V / " + result[ADS7V2Driver.PsuName.VCC3V3].Current.ToString("0.000") + "A (1.2A limit)";
			if (result[ADS7V2Driver.PsuName.VCC3V3].Current > 1.2)
				textBox_vcc3v3_V2.BackColor = Color.Red;
			else
				textBox_vcc3v3_V2.BackColor = Color.FromName("Control");

			// Same pattern, with a 7.0 A threshold.
			textBox_vcc1v5_V2.Text = result[ADS7V2Driver.PsuName.VCC1V5].Voltage.ToString("0.0") + "V / " + result[ADS7V2Driver.PsuName.VCC1V5].Current.ToString("0.000") + "A (7.0A limit)";
			if (result[ADS7V2Driver.PsuName.VCC1V5].Current > 7.0)
				textBox_vcc1v5_V2.BackColor = Color.Red;
			else
				textBox_vcc1v5_V2.BackColor = Color.FromName("Control");
		}

		/// <summary>
		/// Turning supplies on goes through the device, and turning them off goes through the
		/// driver. This checkbox is hidden by the constructor.
		/// </summary>
		private void checkBox_PD02_CheckedChanged(object sender, EventArgs e)
		{
			if (((CheckBox)sender).Checked)
				device.EnableFMCSupply();
			else
				driverAds7.DisableFMCSupply();
		}

		/// <summary>
		/// The call is sent straight to the driver's USB interface.
		/// </summary>
		private void button_flashLED_Click(object sender, EventArgs e)
		{
			driverAds7.CsaUsb.FlashLed();
		}

		/// <summary>
		/// Works like restart but returns PowerCycleRequested; the button is hidden on boards other
		/// than V1.
		/// </summary>
		private void button_powercycle_Click(object sender, EventArgs e)
		{
			timer_refresh.Enabled = false;
			AdvDebugReturnCode = AdvancedDebugReturnEnum.PowerCycleRequested;
			Close();
		}

		/// <summary>
		/// The control holds MHz and the driver takes Hz, so 200 becomes 200,000,000. Output 0 is
		/// set directly by index.
		/// </summary>
		private void numericUpDown_ad9577_out0_ValueChanged(object sender, EventArgs e)
		{
			driverAds7.AD9577_SetFrequency(0, (double)numericUpDown_ad9577_out0.Value * 1e6);
		}

		/// <summary>
		/// Sets output 1 in Hz; for example, 33 becomes 33,000,000.
		/// </summary>
		private void numericUpDown_ad9577_out1_ValueChanged(object sender, EventArgs e)
		{
			driverAds7.AD9577_SetFrequency(1, (double)numericUpDown_ad9577_out1.Value * 1e6);
		}

		/// <summary>
		/// Output 2 is set through the DDR3Clock property rather than AD9577_SetFrequency.
		/// RefreshClockingRegisters reads the same property back into this control.
		/// </summary>
		private void numericUpDown_ad9577_out2_ValueChanged(object sender, EventArgs e)
		{
			driverAds7.DDR3Clock = (double)numericUpDown_ad9577_out2.Value * 1e6;
		}

		/// <summary>
		/// Sets output 3 in Hz, using the same MHz-to-Hz step as outputs 0 and 1.
		/// </summary>
		private void numericUpDown_ad9577_out3_ValueChanged(object sender, EventArgs e)
		{
			driverAds7.AD9577_SetFrequency(3, (double)numericUpDown_ad9577_out3.Value * 1e6);
		}

		/// <summary>
		/// Stops the timer on every close path, including the window's close box, so no tick runs
		/// on a closing form.
		/// </summary>
		private void Form_advancedDebug_FormClosing(object sender, FormClosingEventArgs e)
		{
			timer_refresh.Enabled = false;
		}

		/// <summary>
		/// Read-modify-write of bit 0 of GCSR2, so the register's other bits keep their values.
		/// </summary>
		private void checkBox_fpgaFan_CheckedChanged(object sender, EventArgs e)
		{
			// The current value is read first so the write below changes only bit 0.
			uint value = device.ReadRegister(FPGARegisterMap.GCSR2.Address);
			if (checkBox_fpgaFan.Checked)
			{
				// Sets bit 0; for example, 0x06 becomes 0x07.
				device.WriteRegister(FPGARegisterMap.GCSR2.Address, value | 0x01);
			}
			else
			{
				// Clears bit 0; for example, 0x07 becomes 0x06.
				device.WriteRegister(FPGARegisterMap.GCSR2.Address, value & ~0x01u);
			}
		}

		/// <summary>
		/// Switching between DDR 1 and 2 reloads every DDR control from the newly selected register
		/// block.
		/// </summary>
		private void numericUpDown_DDRselect_ValueChanged(object sender, EventArgs e)
		{
			RefreshDDRRegisters();
		}

		#region Helper Functions
		/// <summary>
		/// Reads the whole DDR register block of the selected module, then loads it into the DDR3
		/// tab. formLoading is true throughout, so user-write handlers stay quiet.
		/// </summary>
		private void RefreshDDRRegisters()
		{
			// Set first, so handlers that check formLoading ignore the Checked and Value changes
			// made below.
			formLoading = true;
			// Module 1 uses base 0x100 and module 2 uses 0x200. The base is ORed into each DDR
			// register address.
			uint select = (uint)(numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
			byte csr0 = (byte)device.ReadRegister(select | FPGARegisterMap.DDR.CSR_0.Address);
			byte csr1 = (byte)device.ReadRegister(select | FPGARegisterMap.DDR.CSR_1.Address);
			byte bist_csr = (byte)device.ReadRegister(select | FPGARegisterMap.DDR.BIST_CSR.Address);
			byte msize = (byte)device.ReadRegister(select | FPGARegisterMap.DDR.B_MSize.Address);
			byte btype = (byte)device.ReadRegister(select | FPGARegisterMap.DDR.B_TYPE.Address);
			// Four byte registers are combined, most significant first; for example, reads of
			// 0x12, 0x34, 0x56 and 0x78 give 0x12345678.
			uint bwcntr = (device.ReadRegister(select | FPGARegisterMap.DDR.B_WCNTR3.Address) << 24) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.B_WCNTR2.Address) << 16) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.B_WCNTR1.Address) << 8) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.B_WCNTR0.Address));
			// The read counter is put together the same way, from four byte registers, most
			// significant first.
			uint brcntr = (device.ReadRegister(select | FPGARegisterMap.DDR.B_RCNTR3.Address) << 24) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.B_RCNTR2.Address) << 16) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.B_RCNTR1.Address) << 8) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.B_RCNTR0.Address));
			// The error address is put together the same way.
			uint beaddr = (device.ReadRegister(select | FPGARegisterMap.DDR.BE_ADDR3.Address) << 24) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.BE_ADDR2.Address) << 16) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.BE_ADDR1.Address) << 8) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.BE_ADDR0.Address));
			// The syndrome has eight byte registers. Each is widened to ulong before shifting, so
			// the 32-to-56-bit shifts do not wrap.
			ulong besyn = ((ulong)device.ReadRegister(select | FPGARegisterMap.DDR.BE_SYND7.Address) << 56) |
							((ulong)device.ReadRegister(select | FPGARegisterMap.DDR.BE_SYND6.Address) << 48) |
							((ulong)device.ReadRegister(select | FPGARegisterMap.DDR.BE_SYND5.Address) << 40) |
							((ulong)device.ReadRegister(select | FPGARegisterMap.DDR.BE_SYND4.Address) << 32) |
							((ulong)device.ReadRegister(select | FPGARegisterMap.DDR.BE_SYND3.Address) << 24) |
							((ulong)device.ReadRegister(select | FPGARegisterMap.DDR.BE_SYND2.Address) << 16) |
							((ulong)device.ReadRegister(select | FPGARegisterMap.DDR.BE_SYND1.Address) << 8) |
                            device.ReadRegister(select | FPGARegisterMap.DDR.BE_SYND0.Address);

			// The four parallel-buffer addresses are each put together from four byte registers,
			// most significant first.
			uint pbuf_0 = (device.ReadRegister(select | FPGARegisterMap.DDR.PBUF_0_3.Address) << 24) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.PBUF_0_2.Address) << 16) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.PBUF_0_1.Address) << 8) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.PBUF_0_0.Address));
			uint pbuf_1 = (device.ReadRegister(select | FPGARegisterMap.DDR.PBUF_1_3.Address) << 24) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.PBUF_1_2.Address) << 16) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.PBUF_1_1.Address) << 8) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.PBUF_1_0.Address));
			uint pbuf_2 = (device.ReadRegister(select | FPGARegisterMap.DDR.PBUF_2_3.Address) << 24) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.PBUF_2_2.Address) << 16) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.PBUF_2_1.Address) << 8) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.PBUF_2_0.Address));
			uint pbuf_3 = (device.ReadRegister(select | FPGARegisterMap.DDR.PBUF_3_3.Address) << 24) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.PBUF_3_2.Address) << 16) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.PBUF_3_1.Address) << 8) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.PBUF_3_0.Address));

			// This counter feeds only the clock text at the end of the method.
			uint dcntr = (device.ReadRegister(select | FPGARegisterMap.DDR.DCNTR3.Address) << 24) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.DCNTR2.Address) << 16) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.DCNTR1.Address) << 8) |
							(device.ReadRegister(select | FPGARegisterMap.DDR.DCNTR0.Address));

			//Parse the individual bits of CSR0 and populate the relevant checkboxes
			checkBox_F_OFLOW.Checked = (csr0 & 0x20) != 0;
			// CSR0 holds status flags only; these checkboxes have AutoCheck off and no handler, so
			// setting them writes nothing back.
			checkBox_F_UFLOW.Checked = (csr0 & 0x10) != 0;
			checkBox_MIG_RST_In.Checked = (csr0 & 0x08) != 0;
			checkBox_MIG_CAL_Done.Checked = (csr0 & 0x04) != 0;
			checkBox_MIG_Cmd_FIFO_Rdy.Checked = (csr0 & 0x02) != 0;
			checkBox_MIG_Wr_FIFO_Rdy.Checked = (csr0 & 0x01) != 0;
			//CSR1
			checkBox_AINC_PB3.CheckedChanged -= checkBox_AINC_PBx_CheckedChanged;
			checkBox_AINC_PB3.Checked = (csr1 & 0x08) != 0;
			checkBox_AINC_PB3.CheckedChanged += checkBox_AINC_PBx_CheckedChanged;
			checkBox_AINC_PB2.CheckedChanged -= checkBox_AINC_PBx_CheckedChanged;
			checkBox_AINC_PB2.Checked = (csr1 & 0x04) != 0;
			checkBox_AINC_PB2.CheckedChanged += checkBox_AINC_PBx_CheckedChanged;
			checkBox_AINC_PB1.CheckedChanged -= checkBox_AINC_PBx_CheckedChanged;
			checkBox_AINC_PB1.Checked = (csr1 & 0x02) != 0;
			checkBox_AINC_PB1.CheckedChanged += checkBox_AINC_PBx_CheckedChanged;
			checkBox_AINC_PB0.CheckedChanged -= checkBox_AINC_PBx_CheckedChanged;
			checkBox_AINC_PB0.Checked = (csr1 & 0x01) != 0;
			checkBox_AINC_PB0.CheckedChanged += checkBox_AINC_PBx_CheckedChanged;
			//BIST_CSR
			checkBox_BIST_ERROR.Checked = (bist_csr & 0x80) != 0;
			// The RO, CONT and RUN handlers are detached around their assignments so BIST_CSR is
			// not rewritten during refresh.
			checkBox_BIST_RO.CheckedChanged -= checkBox_BIST_CSR_CheckedChanged;
			checkBox_BIST_RO.Checked = (bist_csr & 0x10) != 0;
			checkBox_BIST_RO.CheckedChanged += checkBox_BIST_CSR_CheckedChanged;
			checkBox_BIST_CONT.CheckedChanged -= checkBox_BIST_CSR_CheckedChanged;
			checkBox_BIST_CONT.Checked = (bist_csr & 0x02) != 0;
			checkBox_BIST_CONT.CheckedChanged += checkBox_BIST_CSR_CheckedChanged;
			checkBox_BIST_RUN.CheckedChanged -= checkBox_BIST_CSR_CheckedChanged;
			checkBox_BIST_RUN.Checked = (bist_csr & 0x01) != 0;
			checkBox_BIST_RUN.CheckedChanged += checkBox_BIST_CSR_CheckedChanged;
			
			//other registers
			try
			{
				// The MSize handler is detached so the converted value is not written back to
				// B_MSize.
				numericUpDown_MSize.ValueChanged -= numericUpDown_MSize_ValueChanged;
				// The register holds the memory size as a power of two in bytes. Here it is
				// converted to MB: 30 gives 2^30 / 2^20 = 1024. A result above the control's 4096
				// maximum throws, which lands in the catch.
				numericUpDown_MSize.Value = (decimal)(Math.Pow(2.0, msize) / 1024.0 / 1024.0);
				numericUpDown_MSize.ValueChanged += numericUpDown_MSize_ValueChanged;
				// Skipped while the list is open, so the user's pending choice is not overwritten.
				// A btype outside the four items throws into the catch.
				if(!comboBox_B_TYPE.DroppedDown) comboBox_B_TYPE.SelectedIndex = btype;
				// The counters and error address are read-only views, so no handler needs
				// detaching.
				numericUpDown_B_WCNTR.Value = bwcntr;
				numericUpDown_B_RCNTR.Value = brcntr;
				numericUpDown_BE_ADDR.Value = beaddr;
				// The syndrome is cast to long so it fits the BE_SYND control's decimal range.
				numericUpDown_BE_SYND.Value = (long)besyn;
				// The PBUF controls are set with a handler detached around each assignment.
				numericUpDown_PBUF_0.ValueChanged -= numericUpDown_PBUF_0_ValueChanged;
				numericUpDown_PBUF_0.Value = pbuf_0;
				numericUpDown_PBUF_0.ValueChanged += numericUpDown_PBUF_0_ValueChanged;
				numericUpDown_PBUF_1.ValueChanged -= numericUpDown_PBUF_0_ValueChanged;
				numericUpDown_PBUF_1.Value = pbuf_1;
				numericUpDown_PBUF_1.ValueChanged += numericUpDown_PBUF_0_ValueChanged;
				numericUpDown_PBUF_2.ValueChanged -= numericUpDown_PBUF_0_ValueChanged;
				numericUpDown_PBUF_2.Value = pbuf_2;
				numericUpDown_PBUF_2.ValueChanged += numericUpDown_PBUF_0_ValueChanged;
				numericUpDown_PBUF_3.ValueChanged -= numericUpDown_PBUF_0_ValueChanged;
				numericUpDown_PBUF_3.Value = pbuf_3;
				numericUpDown_PBUF_3.ValueChanged += numericUpDown_PBUF_0_ValueChanged;
			}
			catch (Exception) //Something is wrong and the board is not properly configured
			{
				// The handler was detached before the throw, so it is attached again here. Any
				// assignments after the failing one are skipped for this tick.
				numericUpDown_MSize.ValueChanged -= numericUpDown_MSize_ValueChanged;
				numericUpDown_MSize.ValueChanged += numericUpDown_MSize_ValueChanged;
			}

			// The counter is scaled by 10 and shown in MHz; for example, 20,000,000 gives 200 MHz.
			textBox_ddr_dcntr.Text = Math.Round(dcntr * 10.0 / 1e6, 3).ToString() + " MHz";

			// Cleared so that later user edits reach the write handlers again.
			formLoading = false;
		}

		/// <summary>
		/// Only output 2 can be read back, through DDR3Clock. It is shown in MHz with its handler
		/// detached, so the refresh does not set the clock again.
		/// </summary>
		private void RefreshClockingRegisters()
		{
			numericUpDown_ad9577_out2.ValueChanged -= numericUpDown_ad9577_out2_ValueChanged;
			numericUpDown_ad9577_out2.Value = (decimal)(driverAds7.DDR3Clock / 1e6);
			numericUpDown_ad9577_out2.ValueChanged += numericUpDown_ad9577_out2_ValueChanged;
		}

		/// <summary>
		/// Shared by all four AINC checkboxes. It rebuilds CSR_1 from all four boxes, so each write
		/// covers all four bits together.
		/// </summary>
		private void checkBox_AINC_PBx_CheckedChanged(object sender, EventArgs e)
		{
			// Ignores changes made by the refresh code.
			if (formLoading)
				return;

			// Uses the same module base as RefreshDDRRegisters, so the write goes to the DDR
			// module currently selected.
			uint select = (uint)(numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
			// PB3 to PB0 map to bits 3 to 0; for example, only PB2 and PB0 checked gives 0x05.
			byte value = (byte)(( checkBox_AINC_PB3.Checked ? 0x08 : 0) |
								( checkBox_AINC_PB2.Checked ? 0x04 : 0) |
								( checkBox_AINC_PB1.Checked ? 0x02 : 0) |
								( checkBox_AINC_PB0.Checked ? 0x01 : 0));
			device.WriteRegister(select | FPGARegisterMap.DDR.CSR_1.Address, value);
		}

		/// <summary>
		/// Shared by the RO, CONT and RUN checkboxes. It rebuilds BIST_CSR from the three boxes.
		/// </summary>
		private void checkBox_BIST_CSR_CheckedChanged(object sender, EventArgs e)
		{
			// Ignores changes made by the refresh code.
			if (formLoading)
				return;

			uint select = (uint)(numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
			// RO is bit 4, CONT bit 1 and RUN bit 0. The error bit 7 is read-only and always
			// written as 0 here.
			byte value = (byte)(( checkBox_BIST_RO.Checked ? 0x10 : 0) |
								( checkBox_BIST_CONT.Checked ? 0x02 : 0) |
								( checkBox_BIST_RUN.Checked ? 0x01 : 0));
			device.WriteRegister(select | FPGARegisterMap.DDR.BIST_CSR.Address, value);
		}

		/// <summary>
		/// Turns the MB value back into the power-of-two exponent that RefreshDDRRegisters reads.
		/// </summary>
		private void numericUpDown_MSize_ValueChanged(object sender, EventArgs e)
		{
			// Skips writes while a refresh is loading the control.
			if (formLoading)
				return;

			uint select = (uint)(numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
			// log2 of the size in bytes, truncated by the byte cast. 1024 MB gives 30, and 3000 MB
			// gives 31.55, stored as 31, which reads back as 2048.
			byte value = (byte)(Math.Log((double)numericUpDown_MSize.Value * 1024 * 1024) / Math.Log(2));
			device.WriteRegister(select | FPGARegisterMap.DDR.B_MSize.Address, value);
		}
		#endregion

		/// <summary>
		/// Fires every 500 ms. Only the selected tab is refreshed, so each tick reads only the
		/// registers that tab shows. The SPI and FPGA tabs are never refreshed here.
		/// </summary>
		private void timer_refresh_Tick(object sender, EventArgs e)
		{
			// Returns at once while the tab control is hidden, as Load leaves it.
			if (tabControl_debugControls.Visible == false)
				return;

			// The V1 power tab calls the V1-only helpers, which throw on a V2 driver.
			if (tabControl_debugControls.SelectedTab == tabPage_power_V1) //Power tab
			{
				Refresh_IncomingPower();
				Refresh_12P0V();
				Refresh_ADM1166();
				// The tachometer register is multiplied by 30 and shown with group separators; for
				// example, 100 shows as "3,000".
				textBox_fantach.Text = (device.ReadRegister(FPGARegisterMap.GCSR1.Address) * 30).ToString("N0");
			}
			else if (tabControl_debugControls.SelectedTab == tabPage_power_V2) //Power tab V2
			{
				// The V2 tab uses the V2 helper, which throws on any other driver type.
				Refresh_V2CurrentsVoltages();
				// The fan text box is on the V1 tab, so on the V2 tab this value is written to a
				// box that is not in view.
				textBox_fantach.Text = (device.ReadRegister(FPGARegisterMap.GCSR1.Address) * 30).ToString("N0");
			}
			else if (tabControl_debugControls.SelectedTab == tabPage_clocking) //Clocking
			{
				// Reads the DDR clock back into output 2.
				RefreshClockingRegisters();
			}
			else if (tabControl_debugControls.SelectedTab == tabPage_DDR3)
			{
				// Runs the same refresh as a DDR module change.
				RefreshDDRRegisters();
			}
			else if (tabControl_debugControls.SelectedTab == tabPage_FMC)
			{
				// Runs the same refresh as an FMC module change.
				RefreshFMCRegisters();
			}
		}

		/// <summary>
		/// Writes the 32-bit address to the four byte registers, most significant first. Each call
		/// passes the whole value shifted right without masking; for example, for 0x12345678 the
		/// byte-1 write gets 0x123456.
		/// </summary>
		private void numericUpDown_PBUF_0_ValueChanged(object sender, EventArgs e)
		{
			// Skips writes while a refresh is loading the control.
			if (formLoading)
				return;

			uint select = (uint)(numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
			device.WriteRegister(select | FPGARegisterMap.DDR.PBUF_0_3.Address, (uint)numericUpDown_PBUF_0.Value >> (3 * 8));
			device.WriteRegister(select | FPGARegisterMap.DDR.PBUF_0_2.Address, (uint)numericUpDown_PBUF_0.Value >> (2 * 8));
			device.WriteRegister(select | FPGARegisterMap.DDR.PBUF_0_1.Address, (uint)numericUpDown_PBUF_0.Value >> (1 * 8));
			device.WriteRegister(select | FPGARegisterMap.DDR.PBUF_0_0.Address, (uint)numericUpDown_PBUF_0.Value >> (0 * 8));
		}
		/// <summary>
		/// Same byte-split write for parallel buffer 1.
		/// </summary>
		private void numericUpDown_PBUF_1_ValueChanged(object sender, EventArgs e)
		{
			// Skips writes while a refresh is loading the control.
			if (formLoading)
				return;

			uint select = (uint)(numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
			device.WriteRegister(select | FPGARegisterMap.DDR.PBUF_1_3.Address, (uint)numericUpDown_PBUF_1.Value >> (3 * 8));
			device.WriteRegister(select | FPGARegisterMap.DDR.PBUF_1_2.Address, (uint)numericUpDown_PBUF_1.Value >> (2 * 8));
			device.WriteRegister(select | FPGARegisterMap.DDR.PBUF_1_1.Address, (uint)numericUpDown_PBUF_1.Value >> (1 * 8));
			device.WriteRegister(select | FPGARegisterMap.DDR.PBUF_1_0.Address, (uint)numericUpDown_PBUF_1.Value >> (0 * 8));
		}
		/// <summary>
		/// Same byte-split write for parallel buffer 2.
		/// </summary>
		private void numericUpDown_PBUF_2_ValueChanged(object sender, EventArgs e)
		{
			// Skips writes while a refresh is loading the control.
			if (formLoading)
				return;

			uint select = (uint)(numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
			device.WriteRegister(select | FPGARegisterMap.DDR.PBUF_2_3.Address, (uint)numericUpDown_PBUF_2.Value >> (3 * 8));
			device.WriteRegister(select | FPGARegisterMap.DDR.PBUF_2_2.Address, (uint)numericUpDown_PBUF_2.Value >> (2 * 8));
			device.WriteRegister(select | FPGARegisterMap.DDR.PBUF_2_1.Address, (uint)numericUpDown_PBUF_2.Value >> (1 * 8));
			device.WriteRegister(select | FPGARegisterMap.DDR.PBUF_2_0.Address, (uint)numericUpDown_PBUF_2.Value >> (0 * 8));
		}
		/// <summary>
		/// Same byte-split write for parallel buffer 3.
		/// </summary>
		private void numericUpDown_PBUF_3_ValueChanged(object sender, EventArgs e)
		{
			// Skips writes while a refresh is loading the control.
			if (formLoading)
				return;

			uint select = (uint)(numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
			device.WriteRegister(select | FPGARegisterMap.DDR.PBUF_3_3.Address, (uint)numericUpDown_PBUF_3.Value >> (3 * 8));
			device.WriteRegister(select | FPGARegisterMap.DDR.PBUF_3_2.Address, (uint)numericUpDown_PBUF_3.Value >> (2 * 8));
			device.WriteRegister(select | FPGARegisterMap.DDR.PBUF_3_1.Address, (uint)numericUpDown_PBUF_3.Value >> (1 * 8));
			device.WriteRegister(select | FPGARegisterMap.DDR.PBUF_3_0.Address, (uint)numericUpDown_PBUF_3.Value >> (0 * 8));
		}

		/// <summary>
		/// Reads the DMA, counter, status, module ID and memory-select registers of the selected
		/// FMC block into the FMC tab. formLoading is true while it runs.
		/// </summary>
		void RefreshFMCRegisters()
		{
			// Set first, so the guarded DMA handlers ignore the assignments below.
			formLoading = true;
			// FMC 1 uses base 0x300 and FMC 2 uses 0x400. The base is ORed into each register
			// address.
			uint select = (uint)(numericUpDown_FMCselect.Value == 1 ? 0x300 : 0x400);
			// Each 32-bit value is put together from four byte registers, most significant first.
			uint addr = (device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_ADDR3.Address) << 24) |
							(device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_ADDR2.Address) << 16) |
							(device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_ADDR1.Address) << 8) |
							(device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_ADDR0.Address));

			uint bc = (device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_BC3.Address) << 24) |
							(device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_BC2.Address) << 16) |
							(device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_BC1.Address) << 8) |
							(device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_BC0.Address));

			uint fcntr = (device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.TX_CNTR3.Address) << 24) |
							(device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.TX_CNTR2.Address) << 16) |
							(device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.TX_CNTR1.Address) << 8) |
							(device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.TX_CNTR0.Address));

			// The handlers are detached too, so the change from hardware does not write back.
			numericUpDown_DMA_ADDR.ValueChanged -= numericUpDown_DMA_ADDR_ValueChanged;
			numericUpDown_DMA_ADDR.Value = addr;
			numericUpDown_DMA_ADDR.ValueChanged += numericUpDown_DMA_ADDR_ValueChanged;

			numericUpDown_DMA_BC.ValueChanged -= numericUpDown_DMA_BC_ValueChanged;
			numericUpDown_DMA_BC.Value = bc;
			numericUpDown_DMA_BC.ValueChanged += numericUpDown_DMA_BC_ValueChanged;

			// For example, a count of 1,000,000 shows as 10,000,000 Hz, which the engineering
			// format displays as 10 MHz.
			numericEdit_FCNTR.Value = fcntr * 10; //in Hz, clock is 10 Mhz

			//CSR
			uint csr0 = (byte)device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.CSR_0.Address);
			// These flags are display-only (AutoCheck off, no handler), so setting them writes
			// nothing.
			checkBox_OFLOW_STKY.Checked = (csr0 & 0x80) != 0;
			checkBox_RXPUSH_HI_STKY.Checked = (csr0 & 0x40) != 0;
			checkBox_RXPUSH_LO_STKY.Checked = (csr0 & 0x20) != 0;
			checkBox_RX_PUSH.Checked = (csr0 & 0x10) != 0;
			checkBox_UFLOW_STKY.Checked = (csr0 & 0x08) != 0;
			checkBox_TXPOP_HI_STKY.Checked = (csr0 & 0x04) != 0;
			checkBox_TXPOP_LO_STKY.Checked = (csr0 & 0x02) != 0;
			checkBox_TX_POP.Checked = (csr0 & 0x01) != 0;

			//Module ID
			uint modId = (device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.MODULE_ID.Address));
			// A value with no FmcModuleID name prints as its number, because Enum.ToString falls
			// back to the numeric value.
			textBox_moduleID.Text = ((FmcModuleID)(modId)).ToString();

			//DMEMSEL0
			int dmemsel0 = (byte)device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_MEM_SELECT.Address);
			// Only bit 0 is used, so the index is always 0 or 1, matching the two SODIMM items.
			comboBox_ReadSODIMM.SelectedIndex = (dmemsel0 & 0x01);
			//DMEMSEL1
			int dmemsel1 = (byte)device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.WDMA_MEM_SELECT.Address);
			// Same low-bit mapping for the write SODIMM.
			comboBox_WriteSODIMM.SelectedIndex = (dmemsel1 & 0x01);
			// Cleared so that later user edits reach the write handlers again.
			formLoading = false;
		}
		/// <summary>
		/// Switching FMC slots reloads the FMC tab from the other register block.
		/// </summary>
		private void numericUpDown_FMCselect_ValueChanged(object sender, EventArgs e)
		{
			RefreshFMCRegisters();
		}

		/// <summary>
		/// Byte-split write of the DMA start address, most significant byte first, in the same way
		/// as the PBUF handlers.
		/// </summary>
		private void numericUpDown_DMA_ADDR_ValueChanged(object sender, EventArgs e)
		{
			// Skips writes while a refresh is loading the control.
			if (formLoading)
				return;

			uint select = (uint)(numericUpDown_FMCselect.Value == 1 ? 0x300 : 0x400);
			device.WriteRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_ADDR3.Address, (uint)numericUpDown_DMA_ADDR.Value >> (3 * 8));
			device.WriteRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_ADDR2.Address, (uint)numericUpDown_DMA_ADDR.Value >> (2 * 8));
			device.WriteRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_ADDR1.Address, (uint)numericUpDown_DMA_ADDR.Value >> (1 * 8));
			device.WriteRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_ADDR0.Address, (uint)numericUpDown_DMA_ADDR.Value >> (0 * 8));
		}

		/// <summary>
		/// Byte-split write of the DMA byte count, most significant byte first.
		/// </summary>
		private void numericUpDown_DMA_BC_ValueChanged(object sender, EventArgs e)
		{
			// Skips writes while a refresh is loading the control.
			if (formLoading)
				return;

			uint select = (uint)(numericUpDown_FMCselect.Value == 1 ? 0x300 : 0x400);
			device.WriteRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_BC3.Address, (uint)numericUpDown_DMA_BC.Value >> (3 * 8));
			device.WriteRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_BC2.Address, (uint)numericUpDown_DMA_BC.Value >> (2 * 8));
			device.WriteRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_BC1.Address, (uint)numericUpDown_DMA_BC.Value >> (1 * 8));
			device.WriteRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_BC0.Address, (uint)numericUpDown_DMA_BC.Value >> (0 * 8));
		}

		/// <summary>
		/// Reads the module ID again at click time rather than using the text box, so a stale or
		/// edited text does not decide which dialog opens.
		/// </summary>
		private void button_moduleSettings_Click(object sender, EventArgs e)
		{

			uint select = (uint)(numericUpDown_FMCselect.Value == 1 ? 0x300 : 0x400);
			var modid = (FmcModuleID)device.ReadRegister(select | FPGARegisterMap.FMC_JESD204.MODULE_ID.Address);
			switch (modid)
			{
				// For JESD204, a modeless dialog opens with the same slot base, so it works on the
				// FMC block selected here.
				case FmcModuleID.JESD204:
					//Open AD7768 Module specific advanced debug dialog as a modeless dialog
					new Form_XilinxJESD204debug(device, (uint)(numericUpDown_FMCselect.Value == 1 ? 0x300 : 0x400)).Show();
					break;
				// An LVDS module only shows a message box.
				case FmcModuleID.LVDS:
					MessageBox.Show("BUNK - need to implement for lvds");
					break;
				// Any other ID opens nothing.
				default:
					//Module not supported or not detected
					break;
			}
		}

		/// <summary>
		/// Writes a raw value (up to 0xFF) to a raw address (up to 0x7FFF) taken from the SPI tab,
		/// with no register-map lookup.
		/// </summary>
		private void button_SPIwrite_Click(object sender, EventArgs e)
		{
			device.WriteRegister((uint)numericUpDown_SPIaddress.Value, (uint)numericUpDown_SPIwrite.Value);
		}

		/// <summary>
		/// Shows the register value at the given address in the read-only box.
		/// </summary>
		private void button_SPIread_Click(object sender, EventArgs e)
		{
			numericUpDown_SPIread.Value = device.ReadRegister((uint)numericUpDown_SPIaddress.Value);
		}

		/// <summary>
		/// SelectionChangeCommitted is raised only by user choice, not by the refresh setting
		/// SelectedIndex, so no formLoading check is needed. The item index 0 to 3 is written as
		/// B_TYPE.
		/// </summary>
		private void comboBox_B_TYPE_SelectionChangeCommitted(object sender, EventArgs e)
		{
			uint select = (uint)(numericUpDown_DDRselect.Value == 1 ? 0x100 : 0x200);
			uint value = (uint)(comboBox_B_TYPE.SelectedIndex);
			device.WriteRegister(select | FPGARegisterMap.DDR.B_TYPE.Address, value);
		}

		/// <summary>
		/// Writes a fixed value to the SOFTRESET register; the value is written exactly as given.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			device.WriteRegister(FPGARegisterMap.SOFTRESET.Address, 0xAA);
		}

		/// <summary>
		/// Once on, the supplies stay on: unchecking sets Checked back to true, which raises this
		/// handler again and calls TurnOnFmcSupplies once more. The checkbox itself is hidden by
		/// the constructor.
		/// </summary>
		private void checkBox_V2_EnableFMCSupplies_CheckedChanged(object sender, EventArgs e)
		{
			if (checkBox_V2_EnableFMCSupplies.Checked)
				driverAds7.CsaUsb.TurnOnFmcSupplies();
			else
				checkBox_V2_EnableFMCSupplies.Checked = true; //Can't turn them back off from software, must power-cycle board
		}

		/// <summary>
		/// Writes the chosen index, 0 or 1, to the read-DMA memory select of the chosen FMC.
		/// Refresh reads back only bit 0.
		/// </summary>
		private void comboBox_ReadSODIMM_SelectionChangeCommitted(object sender, EventArgs e)
		{
			uint select = (uint)(numericUpDown_FMCselect.Value == 1 ? 0x300 : 0x400);
			device.WriteRegister(select | FPGARegisterMap.FMC_JESD204.RDMA_MEM_SELECT.Address, (uint)comboBox_ReadSODIMM.SelectedIndex);
		}

		/// <summary>
		/// Same as the read mapping, for the write-DMA memory select.
		/// </summary>
		private void comboBox_WriteSODIMM_SelectionChangeCommitted(object sender, EventArgs e)
		{
			uint select = (uint)(numericUpDown_FMCselect.Value == 1 ? 0x300 : 0x400);
			device.WriteRegister(select | FPGARegisterMap.FMC_JESD204.WDMA_MEM_SELECT.Address, (uint)comboBox_WriteSODIMM.SelectedIndex);
		}

		/// <summary>
		/// Visible replacement for the hidden supply checkboxes. It only switches FMC power on; the
		/// dialog gives no way to switch it off.
		/// </summary>
		private void button_FmcPowerOn_Click(object sender, EventArgs e)
		{
			device.EnableFMCSupply();
		}

		#endregion
	}
}
