using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using NationalInstruments.VisaNS;
using NationalInstruments.UI;
using DortaTor.Vector.Common;


namespace DortaTor.IXNEBEX.EvalBoard.AD9717
{
    public partial class LegacyUserInterface : DortaTor.IXNEBEX.Interfaces.IEvalBoardDevice
    {
        private List<DataVector> available_filesI = new List<DataVector>();
        private List<DataVector> available_filesQ = new List<DataVector>();
        /// <summary>
        /// Shared by every handler here; its four events are subscribed in the constructor and
        /// unsubscribed in Dispose, so both places must list the same handlers.
        /// </summary>
        private DortaTor.IXNEBEX.Interfaces.IHardwareDevice device;
        /// <summary>
        /// Created only when a non-empty resource name is passed; UID reads its ResourceName.
        /// </summary>
        private UsbRaw eval_board;
        private DortaTor.IXNEBEX.Interfaces.PortConfiguration loaded_config;
        /// <summary>
        /// One NullVector instance appended to both lists and used as the fallback selection; the
        /// DataFiles setters find it by reference, so it must stay the same object.
        /// </summary>
        private DataVector NoneFile = new NullVector();

        public LegacyUserInterface(DortaTor.IXNEBEX.Interfaces.IHardwareDevice ixnebex_device, string resourceName)
        {
            // Controls must exist before anything below touches them, since the event handlers
            // wired next update them.
            this.InitializeComponent();
            this.device = ixnebex_device;
            // An empty resource name leaves eval_board null, so UID has nothing to read for such
            // an instance.
            if (resourceName != "")
            {
                this.eval_board = new UsbRaw(resourceName);
            }
            this.device.DownloadDataVectorAsyncCompleted += new DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes.DownloadDataVectorCompletedEventHandler(this.device_DownloadDataVectorAsyncCompleted);
            this.device.DownloadDataVectorStatusUpdate += new DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes.DownloadDataVectorStatusUpdateEventHandler(this.device_DownloadDataVectorStatusUpdate);
            this.device.DownloadDataVectorError += new DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes.DownloadDataVectorErrorEventHandler(this.device_DownloadDataVectorError);
            this.device.SynchronizationModeChanged += new DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes.SynchronizationModeEventHandler(this.device_SynchronizationModeChanged);
        }

        public override bool CanBlink
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns whatever process_data(false) builds, which in this code is always an empty 0x0
        /// array.
        /// </summary>
        public override double[,] Data
        {
            get
            {
                return this.process_data(false);
            }
        }

        /// <summary>
        /// The getter returns a copy of the backing list, including the trailing NoneFile entry
        /// once the setter has run.
        /// </summary>
        public override DataVector[] DataFilesI
        {
            get
            {
                return this.available_filesI.ToArray();
            }
            set
            {
                // Keeps the current selection across a refresh. If the same object is in the new
                // list it stays selected; otherwise NoneFile is selected. Setting SelectedItem
                // from code does not raise SelectionChangeCommitted, so the download button's
                // enabled state is not recomputed here.
                DataVector selectedItem = null;
                if (this.comboBox_dataVectorI.SelectedItem != null)
                {
                    selectedItem = (DataVector)this.comboBox_dataVectorI.SelectedItem;
                }
                this.available_filesI.Clear();
                this.available_filesI.AddRange(value);
                // Appended after the caller's vectors, so even an empty value array leaves one
                // item to select.
                this.available_filesI.Add(this.NoneFile);
                this.comboBox_dataVectorI.Items.Clear();
                this.comboBox_dataVectorI.Items.AddRange(this.available_filesI.ToArray());
                if (selectedItem == null)
                {
                    this.comboBox_dataVectorI.SelectedItem = this.NoneFile;
                }
                else
                {
                    bool flag = false;
                    foreach (DataVector vector2 in this.comboBox_dataVectorI.Items)
                    {
                        // Compared with ==, so a new DataVector object with the same content does
                        // not count as the old selection.
                        if (vector2 == selectedItem)
                        {
                            flag = true;
                            this.comboBox_dataVectorI.SelectedItem = vector2;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        this.comboBox_dataVectorI.SelectedItem = this.NoneFile;
                    }
                }
            }
        }

        public override DataVector[] DataFilesQ
        {
            get
            {
                return this.available_filesQ.ToArray();
            }
            set
            {
                // Same selection-preserving refresh as DataFilesI, applied to the Q list and combo
                // box.
                DataVector selectedItem = null;
                if (this.comboBox_dataVectorQ.SelectedItem != null)
                {
                    selectedItem = (DataVector)this.comboBox_dataVectorQ.SelectedItem;
                }
                this.available_filesQ.Clear();
                this.available_filesQ.AddRange(value);
                this.available_filesQ.Add(this.NoneFile);
                this.comboBox_dataVectorQ.Items.Clear();
                this.comboBox_dataVectorQ.Items.AddRange(this.available_filesQ.ToArray());
                if (selectedItem == null)
                {
                    this.comboBox_dataVectorQ.SelectedItem = this.NoneFile;
                }
                else
                {
                    bool flag = false;
                    foreach (DataVector vector2 in this.comboBox_dataVectorQ.Items)
                    {
                        if (vector2 == selectedItem)
                        {
                            flag = true;
                            this.comboBox_dataVectorQ.SelectedItem = vector2;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        this.comboBox_dataVectorQ.SelectedItem = this.NoneFile;
                    }
                }
            }
        }

        public override DortaTor.IXNEBEX.Interfaces.PortConfiguration LoadedConfiguration
        {
            set
            {
                // Stores the configuration, then applies the same visibility rule as
                // device_SynchronizationModeChanged: in SLAVE mode the play, pause and stop
                // buttons are hidden.
                this.loaded_config = value;
                if (this.device.SynchronizationMode == DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes.SynchronizationModeE.SLAVE)
                {
                    this.button_play.Visible = false;
                    this.button_pause.Visible = false;
                    this.button_stop.Visible = false;
                }
                else
                {
                    this.button_play.Visible = true;
                    this.button_pause.Visible = true;
                    this.button_stop.Visible = true;
                }
            }
        }

        public override string UID
        {
            get
            {
                return this.eval_board.ResourceName;
            }
        }

        public override DortaTor.IXNEBEX.Interfaces.PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                // Builds a new array on every call with three LVCMOS entries whose FileName and
                // DisplayName are identical.
                return new DortaTor.IXNEBEX.Interfaces.PortConfiguration[] { new DortaTor.IXNEBEX.Interfaces.PortConfiguration() { FileName = "LVCMOS-3.3V (SMA)", DisplayName = "LVCMOS-3.3V (SMA)" }, new DortaTor.IXNEBEX.Interfaces.PortConfiguration() { FileName = "LVCMOS-2.5V (SMA)", DisplayName = "LVCMOS-2.5V (SMA)" }, new DortaTor.IXNEBEX.Interfaces.PortConfiguration() { FileName = "LVCMOS-1.8V (SMA)", DisplayName = "LVCMOS-1.8V (SMA)" } };
            }
        }

        private void button_download_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            // Both combo boxes need a selected item here, because their SelectedItem values are
            // cast and dereferenced; the DataFiles setters make sure of that by falling back to
            // NoneFile.
            if ((((DataVector)this.comboBox_dataVectorI.SelectedItem).Count() == 0) && (((DataVector)this.comboBox_dataVectorQ.SelectedItem).Count() == 0))
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.button_download.Enabled = false;
                this.Cursor = Cursors.Default;
            }
            else
            {
                // Turns off the clock-polling timer and locks the controls for the whole
                // asynchronous download. The wait cursor also stays until the device's completed
                // or error handler runs, or until the catch below restores things.
                this.timer_dcoDetect.Enabled = false;
                this.button_pause.Enabled = false;
                this.button_play.Enabled = false;
                this.button_stop.Enabled = false;
                this.button_download.Enabled = false;
                this.comboBox_dataVectorI.Enabled = false;
                this.comboBox_dataVectorQ.Enabled = false;
                try
                {
                    double[] numArray = ((DataVector)this.comboBox_dataVectorI.SelectedItem).Data;
                    double[] numArray2 = ((DataVector)this.comboBox_dataVectorQ.SelectedItem).Data;
                    // Row count is 2, but num3 never leaves 0, so only row 0 is written and row 1
                    // keeps its default zeros. The width is twice the longer vector, so each pass
                    // of the loop fills one I/Q pair.
                    int[,] numArray3 = new int[2, 2 * Math.Max(numArray.Length, numArray2.Length)];
                    int num = 0;
                    int num3 = 0;
                    for (int i = 0; i < numArray3.GetLength(1); i++)
                    {
                        if (this.comboBox_TX_QFIRST.SelectedIndex == 0)
                        {
                            if (num < numArray2.Length)
                            {
                                // Convert.ToInt32 rounds the double to the nearest integer (ties
                                // to even) and throws OverflowException outside the int range;
                                // such an exception is reported by the catch below.
                                numArray3[num3, i] = this.ShiftBits(Convert.ToInt32(numArray2[num]));
                            }
                            else
                            {
                                numArray3[num3, i] = 0;
                            }
                            i++;
                            if (num < numArray.Length)
                            {
                                numArray3[num3, i] = this.ShiftBits(Convert.ToInt32(numArray[num]));
                            }
                            else
                            {
                                numArray3[num3, i] = 0;
                            }
                        }
                        else
                        {
                            if (num < numArray.Length)
                            {
                                numArray3[num3, i] = this.ShiftBits(Convert.ToInt32(numArray[num]));
                            }
                            else
                            {
                                numArray3[num3, i] = 0;
                            }
                            i++;
                            if (num < numArray2.Length)
                            {
                                numArray3[num3, i] = this.ShiftBits(Convert.ToInt32(numArray2[num]));
                            }
                            else
                            {
                                numArray3[num3, i] = 0;
                            }
                        }
                        num++;
                    }
                    // Returns before the download finishes; the completed, status and error events
                    // carry the rest of the flow.
                    this.device.DownloadDataVectorAsyncInt2D(numArray3, false);
                }
                catch (Exception exception)
                {
                    MessageBox.Show("An error occured while attempting to download vectors into the IXNEBEX:\n\n" + exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    // This restores the controls, cursor and timer after a failure, without
                    // starting playback.
                    this.RestoreControlsAfterFailedDownload();
                }
            }
        }

        private void button_pause_Click(object sender, EventArgs e)
        {
            // Only play and stop stay usable while paused; pressing pause again stays disabled
            // until play runs.
            this.device.PausePlayback();
            this.button_play.Enabled = true;
            this.button_stop.Enabled = true;
            this.button_pause.Enabled = false;
        }

        private void button_play_Click(object sender, EventArgs e)
        {
            // Playback requires a detected data clock; without one, only a warning is shown and no
            // button state changes.
            if (!this.device.DataClockDetected)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                try
                {
                    this.button_play.Enabled = false;
                    this.button_download.Enabled = false;
                    this.Cursor = Cursors.WaitCursor;
                    // Pause and stop are enabled only if StartPlayback returns. On a
                    // TimeoutException play is re-enabled instead; any other exception passes to
                    // the caller.
                    this.device.StartPlayback();
                    this.button_pause.Enabled = true;
                    this.button_stop.Enabled = true;
                }
                catch (TimeoutException exception)
                {
                    MessageBox.Show("A timeout error occured while attempting to start playback!\n\n" + exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    this.button_play.Enabled = true;
                }
                finally
                {
                    // Runs whether or not StartPlayback succeeded, so download is always usable
                    // again afterwards.
                    this.button_download.Enabled = true;
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// A right-click toggles the play button between Standard and Popup styles; the completed
        /// handler reads this style to decide whether to start playback on its own.
        /// </summary>
        private void button_play_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (this.button_play.FlatStyle == FlatStyle.Standard)
                {
                    this.button_play.FlatStyle = FlatStyle.Popup;
                }
                else
                {
                    this.button_play.FlatStyle = FlatStyle.Standard;
                }
            }
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            // Puts the buttons back in the ready-to-play state: play enabled, pause and stop
            // disabled.
            this.device.StopPlayback();
            this.button_pause.Enabled = false;
            this.button_play.Enabled = true;
            this.button_stop.Enabled = false;
        }

        private void checkBox_enableCMOSdelay_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking sends a delay of 0.0 to the device rather than the edit's value; checking
            // sends the current value at once.
            this.numericEdit_CMOSdelay.Enabled = this.checkBox_enableCMOSdelay.Checked;
            if (this.checkBox_enableCMOSdelay.Checked)
            {
                ((DortaTor.IXNEBEX.Hardware.IXNEBEX2.IXNEBEX2Device)this.device).CMOSDelay = this.numericEdit_CMOSdelay.Value;
            }
            else
            {
                ((DortaTor.IXNEBEX.Hardware.IXNEBEX2.IXNEBEX2Device)this.device).CMOSDelay = 0.0;
            }
        }

        /// <summary>
        /// Only reachable while the checkbox keeps the edit enabled. The designer limits the value
        /// to 2.2 ns through 12.43 ns, coerced to 10 ps steps from 2.2 ns.
        /// </summary>
        private void numericEdit_CMOSdelay_ValueChanged(object sender, EventArgs e)
        {
            ((DortaTor.IXNEBEX.Hardware.IXNEBEX2.IXNEBEX2Device)this.device).CMOSDelay = this.numericEdit_CMOSdelay.Value;
        }

        private void comboBox_dataVectorI_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void comboBox_dataVectorI_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Download is allowed when at least one of the two selected vectors has a non-zero
            // Count(); with both empty the button is disabled.
            if ((((DataVector)this.comboBox_dataVectorI.SelectedItem).Count() == 0) && (((DataVector)this.comboBox_dataVectorQ.SelectedItem).Count() == 0))
            {
                this.button_download.Enabled = false;
            }
            else
            {
                this.button_download.Enabled = true;
            }
        }

        private void comboBox_dataVectorQ_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void comboBox_dataVectorQ_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if ((((DataVector)this.comboBox_dataVectorI.SelectedItem).Count() == 0) && (((DataVector)this.comboBox_dataVectorQ.SelectedItem).Count() == 0))
            {
                this.button_download.Enabled = false;
            }
            else
            {
                this.button_download.Enabled = true;
            }
        }

        /// <summary>
        /// Can be raised off the UI thread, so each control update checks InvokeRequired and
        /// marshals through Invoke when needed. The timer is switched back on to resume clock
        /// polling, and the cursor returns to default.
        /// </summary>
        private void device_DownloadDataVectorAsyncCompleted()
        {
            if (base.InvokeRequired)
            {
                base.Invoke(new MethodInvoker(() =>
                {
                    this.timer_dcoDetect.Enabled = true;
                    this.Cursor = Cursors.Default;
                }));
            }
            else
            {
                this.timer_dcoDetect.Enabled = true;
                this.Cursor = Cursors.Default;
            }
            // In slave mode, finishing a download immediately arms playback; a missing data clock
            // only gives a warning, and the buttons and combo boxes are still re-enabled.
            if (this.device.SynchronizationMode == DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes.SynchronizationModeE.SLAVE)
            {
                if (!this.device.DataClockDetected)
                {
                    MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else
                try
                {
                    this.device.StartPlayback();
                }
                catch (TimeoutException exception)
                {
                    MessageBox.Show("A timeout error occured while attempting to enter slave mode!\n\n" + exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            // Play, download and both vector boxes are re-enabled and the progress bar is reset,
            // whether or not slave-mode playback started above.
            if (this.button_play.InvokeRequired)
            {
                this.button_play.Invoke(new MethodInvoker(() =>
                {
                    this.button_play.Enabled = true;
                }));
            }
            else
            {
                this.button_play.Enabled = true;
            }
            if (this.button_download.InvokeRequired)
            {
                this.button_download.Invoke(new MethodInvoker(() =>
                {
                    this.button_download.Enabled = true;
                }));
            }
            else
            {
                this.button_download.Enabled = true;
            }
            if (this.comboBox_dataVectorI.InvokeRequired)
            {
                this.comboBox_dataVectorI.Invoke(new MethodInvoker(() =>
                {
                    this.comboBox_dataVectorI.Enabled = true;
                }));
            }
            else
            {
                this.comboBox_dataVectorI.Enabled = true;
            }
            if (this.comboBox_dataVectorQ.InvokeRequired)
            {
                this.comboBox_dataVectorQ.Invoke(new MethodInvoker(() =>
                {
                    this.comboBox_dataVectorQ.Enabled = true;
                }));
            }
            else
            {
                this.comboBox_dataVectorQ.Enabled = true;
            }
            if (this.progressBar_downloadProgress.InvokeRequired)
            {
                this.progressBar_downloadProgress.Invoke(new MethodInvoker(() =>
                {
                    this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
                }));
            }
            else
            {
                this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
            }
            // A Popup-style play button, toggled by right-clicking it, means auto-play after every
            // download. Exceptions from the posted click are reported to the user, and the timer is
            // still re-enabled below.
            if (this.button_play.FlatStyle == FlatStyle.Popup)
            {
                // Invoke runs button_play_Click on the UI thread and passes its exceptions back
                // here. A TimeoutException is already handled inside the click handler.
                try
                {
                    base.Invoke(new MethodInvoker(() =>
                    {
                        this.button_play_Click(this.button_play, null);
                    }));
                }
                catch (Exception exception)
                {
                    MessageBox.Show("An error occured while attempting to start playback!\n\n" + exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    base.Invoke(new MethodInvoker(() =>
                    {
                        this.button_play.Enabled = true;
                    }));
                }
            }
            // Set a second time, after the auto-play attempt.
            this.timer_dcoDetect.Enabled = true;
        }

        /// <summary>
        /// Re-posts itself through Invoke when called off the UI thread, then restores the cursor,
        /// timer, play, download and vector boxes, and clears the progress bar. Unlike the
        /// completed handler, it never starts playback.
        /// </summary>
        private void RestoreControlsAfterFailedDownload()
        {
            if (base.InvokeRequired)
            {
                base.Invoke(new MethodInvoker(this.RestoreControlsAfterFailedDownload));
                return;
            }
            this.Cursor = Cursors.Default;
            this.timer_dcoDetect.Enabled = true;
            this.button_play.Enabled = true;
            this.button_download.Enabled = true;
            this.comboBox_dataVectorI.Enabled = true;
            this.comboBox_dataVectorQ.Enabled = true;
            this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
        }

        private void device_DownloadDataVectorError(Exception ex)
        {
            // The message box is shown on the thread that raised the event; only the control
            // restore is marshalled.
            MessageBox.Show("An error occured while attempting to download the data vector:\n\n" + ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            this.RestoreControlsAfterFailedDownload();
        }

        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            // The progress value is assigned unchecked; ProgressBar throws
            // ArgumentOutOfRangeException for values outside Minimum..Maximum, 0..100 by default.
            if (this.progressBar_downloadProgress.InvokeRequired)
            {
                this.progressBar_downloadProgress.Invoke(new MethodInvoker(() =>
                {
                    this.progressBar_downloadProgress.Value = percentComplete;
                }));
            }
            else
            {
                this.progressBar_downloadProgress.Value = percentComplete;
            }
        }

        private void device_SynchronizationModeChanged(DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes.SynchronizationModeE NewMode)
        {
            // SLAVE mode hides play, pause and stop; any other mode shows them again.
            if (NewMode == DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes.SynchronizationModeE.SLAVE)
            {
                this.button_play.Visible = false;
                this.button_pause.Visible = false;
                this.button_stop.Visible = false;
            }
            else
            {
                this.button_play.Visible = true;
                this.button_pause.Visible = true;
                this.button_stop.Visible = true;
            }
        }

        private double[,] process_data(bool reportProgress)
        {
            // Ignores reportProgress and always returns an empty 0x0 array.
            return new double[0, 0];
        }

        private int ShiftBits(int data)
        {
            // Left-aligns the sample in 16 bits for the selected part. Indexes 0 and 4 are the
            // 14-bit parts, shifted 2; then 12-bit by 4, 10-bit by 6, 8-bit by 8. Example: 100
            // with a 12-bit part gives 100 << 4 = 1600. Any other index, including -1 before Load,
            // returns the value unshifted.
            if ((this.comboBox_partNumber.SelectedIndex == 0) || (this.comboBox_partNumber.SelectedIndex == 4))
            {
                return (data << 2);
            }
            if ((this.comboBox_partNumber.SelectedIndex == 1) || (this.comboBox_partNumber.SelectedIndex == 5))
            {
                return (data << 4);
            }
            if ((this.comboBox_partNumber.SelectedIndex == 2) || (this.comboBox_partNumber.SelectedIndex == 6))
            {
                return (data << 6);
            }
            if ((this.comboBox_partNumber.SelectedIndex == 3) || (this.comboBox_partNumber.SelectedIndex == 7))
            {
                return (data << 8);
            }
            return data;
        }

        private void thread_process_data()
        {
            // Downloads process_data's result as doubles, then sets the play start address to 0
            // after the asynchronous download call returns.
            double[,] vectors = this.process_data(true);
            this.device.DownloadDataVectorAsyncDouble2D(vectors, false);
            this.device.PlayStartAddress = 0UL;
        }

        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            // Runs every 1000 ms while the timer is on; the download path switches it off, so the
            // device is not polled during a download. Any exception while reading the frequency
            // shows 0 instead.
            if (base.Enabled)
            {
                try
                {
                    this.numericEdit_dataClockFreq.Value = this.device.DataClockFrequency;
                }
                catch (Exception)
                {
                    this.numericEdit_dataClockFreq.Value = 0.0;
                }
            }
        }

        private void UserInterface_Load(object sender, EventArgs e)
        {
            // Sets the defaults the download path depends on: TX order index 1 ("I First") and
            // part index 0 (the first 14-bit entry, shift by 2).
            this.timer_dcoDetect.Enabled = true;
            this.comboBox_TX_QFIRST.SelectedIndex = 1;
            this.comboBox_partNumber.SelectedIndex = 0;
        }
    }
}
