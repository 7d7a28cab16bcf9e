using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DortaTor.Vector.Common;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.EvalBoard.Generic
{
    internal partial class GenericUserInterfaceIXNEBEX3 : IEvalBoardDevice
    {
        /// <summary>
        /// Receives every setting and playback command; nowEnabled, the timer and the click
        /// handlers dereference it, so it must be assigned before any of them run.
        /// </summary>
        private IHardwareDevice device;      
        private List<DataVector> available_filesI;
        private List<DataVector> available_filesQ;
        private DataVector NoneFile;
        /// <summary>
        /// Last mode reported by device_SynchronizationModeChanged; the timer reads it to decide
        /// whether to poll play status and restart playback.
        /// </summary>
        private SynchronizationModeE localSynchronizationMode = SynchronizationModeE.None;
        /// <summary>
        /// Its StopCommunicating flag stops the timer from polling the device.
        /// </summary>
        private IndividualUnitControl parent_control;
        /// <summary>
        /// Backing value for FixedVectorSource, which also pushes it into both vector boxes.
        /// </summary>
        private bool isFixedSource = false;
        #region Properties

        public override string UID
        {
            get { return "Generic"; }
        }

        public override bool CanBlink
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a new array on every get, so callers never share an instance; the final entry has
        /// an empty FileName and the display text "Browse...".
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                return new PortConfiguration[]
                {
                    new PortConfiguration()
                    {   
                        FileName = "LVDS",
                        DisplayName = "LVDS"
                    },
                    new PortConfiguration()
                    {   
                        FileName = "LVDS_PLL",
                        DisplayName = "High-Speed LVDS"
                    },
                    new PortConfiguration()
                    {   
                        FileName = "LVCMOS-3.3V",
                        DisplayName = "3.3V CMOS"
                    },
                    new PortConfiguration()
                    {   
                        FileName = "LVCMOS-2.5V",
                        DisplayName = "2.5V CMOS"
                    },
                    new PortConfiguration()
                    {   
                        FileName = "LVCMOS-1.8V",
                        DisplayName = "1.8V CMOS"
                    },
                    new PortConfiguration()
                    {   
                        FileName = "",
                        DisplayName = "Browse..."
                    }
                };
            }
        }
                
        internal delegate void dDataChanged();

        /// <summary>
        /// Only enabling triggers extra work: the controls are reloaded from the device through
        /// nowEnabled, marshalled to the UI thread when the setter runs on another thread.
        /// Disabling only calls the base setter.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
                if (value)
                {
                    if (InvokeRequired)
                    {
                        Invoke((System.Windows.Forms.MethodInvoker)delegate() { nowEnabled(); });
                    }
                    else
                    {
                        nowEnabled();
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Copies DataWidth, PlayMode and PlayCount from the device into the controls. Setting a
        /// NumericUpDown Value raises ValueChanged when the value differs, and those handlers write
        /// the value back to the device. Setting SelectedIndex in code does not raise
        /// SelectionChangeCommitted, so this method enables the count controls itself.
        /// </summary>
        private void nowEnabled()
        {
            try
            {
                // The width box allows 0 to 16, so a device width of 18 throws
                // ArgumentOutOfRangeException here and the catch path resets the play-mode
                // controls to Loop with count 1.
                numericUpDown_dataWidth.Value = device.DataWidth;
                // Loop maps to item 0 ("Loop"); every other mode maps to item 1 ("Count"), which
                // needs the count input.
                if (device.PlayMode == PlayModeE.Loop)
                {
                    comboBox_playMode.SelectedIndex = 0;
                    label_playModeCount.Enabled = false;
                    numericUpDown_playModeCount.Enabled = false;
                }
                else
                {
                    comboBox_playMode.SelectedIndex = 1;
                    label_playModeCount.Enabled = true;
                    numericUpDown_playModeCount.Enabled = true;
                }
                numericUpDown_playModeCount.Value = device.PlayCount;
                comboBox_dataAlignment.Enabled = true;
                numericUpDown_dataWidth.Enabled = true;
                timer_dcoDetect.Enabled = true;
            }
            catch (Exception)
            {
                // Fallback when any device read or value set above throws: Loop mode, count 1,
                // with the count input disabled.
                comboBox_playMode.SelectedIndex = 0;
                label_playModeCount.Enabled = false;
                numericUpDown_playModeCount.Enabled = false;
                numericUpDown_playModeCount.Value = 1;
                comboBox_dataAlignment.Enabled = true;
                numericUpDown_dataWidth.Enabled = true;
                timer_dcoDetect.Enabled = true;
            }
            finally
            {
                // Both vector boxes are shown whether or not the device could be read.
                vectorSelectionBoxI.Visible = true;
                vectorSelectionBoxQ.Visible = true;
            }
        }

        #endregion

        private void GenericUserInterface_Load(object sender, EventArgs e)
        {
            
        }

        public override PortConfiguration LoadedConfiguration
        {
            set
            {
                base.LoadedConfiguration = value;
            }
        }
        #region Private Methods and Local Event Handlers...

        /// <summary>
        /// Progress callback; the bar keeps its default range of 0 to 100, so percentComplete is
        /// written through directly.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            if (progressBar_downloadProgress.InvokeRequired)
            {
                progressBar_downloadProgress.Invoke((System.Windows.Forms.MethodInvoker)delegate()
                { progressBar_downloadProgress.Value = percentComplete; });
            }
            else
            {
                progressBar_downloadProgress.Value = percentComplete;
            }
        }

        /// <summary>
        /// Undoes the lockout made by button_download_Click and resets the progress bar to its
        /// Minimum. Each control is marshalled on its own when called off the UI thread. Play
        /// becomes usable again, but pause and stop keep whatever state they had.
        /// </summary>
        private void device_DownloadDataVectorAsyncCompleted()
        {
            if (button_play.InvokeRequired)
            {
                button_play.Invoke((System.Windows.Forms.MethodInvoker)(delegate() { button_play.Enabled = true; }));
            }
            else
            {
                button_play.Enabled = true;
            }

            if (button_download.InvokeRequired)
            {
                button_download.Invoke((System.Windows.Forms.MethodInvoker)(delegate() { button_download.Enabled = true; }));
            }
            else
            {
                button_download.Enabled = true;
            }

            if (vectorSelectionBoxI.InvokeRequired)
            {
                vectorSelectionBoxI.Invoke((System.Windows.Forms.MethodInvoker)(delegate() { vectorSelectionBoxI.Enabled = true; }));
            }
            else
            {
                vectorSelectionBoxI.Enabled = true;
            }

            if (vectorSelectionBoxQ.InvokeRequired)
            {
                vectorSelectionBoxQ.Invoke((System.Windows.Forms.MethodInvoker)(delegate() { vectorSelectionBoxQ.Enabled = true; }));
            }
            else
            {
                vectorSelectionBoxQ.Enabled = true;
            }

            if (progressBar_downloadProgress.InvokeRequired)
            {
                progressBar_downloadProgress.Invoke((System.Windows.Forms.MethodInvoker)(delegate() { progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum; }));
            }
            else
            {
                progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
            }

            if (comboBox_playMode.InvokeRequired)
            {
                comboBox_playMode.Invoke((System.Windows.Forms.MethodInvoker)(delegate() { comboBox_playMode.Enabled = true; }));
            }
            else
            {
                comboBox_playMode.Enabled = true;
            }
            
            if (button_idlePattern.InvokeRequired)
            {
                button_idlePattern.Invoke((System.Windows.Forms.MethodInvoker)(delegate() { button_idlePattern.Enabled = true; }));
            }
            else
            {
                button_idlePattern.Enabled = true;
            }

            if (numericUpDown_dataWidth.InvokeRequired)
            {
                numericUpDown_dataWidth.Invoke((System.Windows.Forms.MethodInvoker)(delegate() { numericUpDown_dataWidth.Enabled = true; }));
            }
            else
            {
                numericUpDown_dataWidth.Enabled = true;
            }

            if (comboBox_dataAlignment.InvokeRequired)
            {
                comboBox_dataAlignment.Invoke((System.Windows.Forms.MethodInvoker)(delegate() { comboBox_dataAlignment.Enabled = true; }));
            }
            else
            {
                comboBox_dataAlignment.Enabled = true;
            }

            // A Timer is not a control, so the user control's own Invoke is used to reach the UI
            // thread.
            if (InvokeRequired)
            {
                Invoke((System.Windows.Forms.MethodInvoker)(delegate() { timer_dcoDetect.Enabled = true; }));
            }
            else
            {
                timer_dcoDetect.Enabled = true;
            }

            if (panel1.InvokeRequired)
            {
                panel1.Invoke((System.Windows.Forms.MethodInvoker)(delegate() { panel1.Enabled = true; }));
            }
            else
            {
                panel1.Enabled = true;
            }

        }

        /// <summary>
        /// After reporting the failure, reuses the completion path so the controls disabled for the
        /// download become usable again.
        /// </summary>
        private void device_DownloadDataVectorError(Exception ex)
        {
            System.Windows.Forms.MessageBox.Show("An error occurred while attempting to download the data vector:\n\n" + ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            device_DownloadDataVectorAsyncCompleted();
        }


        /// <summary>
        /// The field is stored before the UI update so the next timer tick sees the new mode.
        /// Control.Invoke also runs directly when already on the UI thread, so no InvokeRequired
        /// check is needed. Slave mode hides all three transport buttons and shows the status panel
        /// in their place; Master_Soft hides only pause; every other mode shows play, pause and
        /// stop.
        /// </summary>
        private void device_SynchronizationModeChanged(SynchronizationModeE NewMode)
        {
            localSynchronizationMode = NewMode;
            Invoke((System.Windows.Forms.MethodInvoker)(delegate()
            {
                if (NewMode == SynchronizationModeE.Slave)
                {
                    button_play.Visible = false;
                    button_pause.Visible = false;
                    button_stop.Visible = false;
                    panel_slaveStatus.Visible = true;
                }
                else if (NewMode == SynchronizationModeE.Master_Soft)
                {
                    button_play.Visible = true;
                    button_pause.Visible = false;
                    button_stop.Visible = true;
                    panel_slaveStatus.Visible = false;
                }
                else
                {
                    button_play.Visible = true;
                    button_pause.Visible = true;
                    button_stop.Visible = true;
                    panel_slaveStatus.Visible = false;
                }
            }));
        }
        #endregion

        public Color BackgroundColor
        {
            get
            {
                return this.BackColor;
            }
            set
            {
                this.BackColor = value;
            }
        }

        public override bool FixedVectorSource
        {
            get
            {
                return isFixedSource;
            }
            set
            {
                isFixedSource = value;
                vectorSelectionBoxI.FixedVector = isFixedSource;
                vectorSelectionBoxQ.FixedVector = isFixedSource;
            }
        }

        public override string FixedVectorSourceILabel
        {
            get
            {
                return vectorSelectionBoxI.FixedVectorText;
            }
            set
            {
                vectorSelectionBoxI.FixedVectorText = value;
            }
        }

        public override string FixedVectorSourceQLabel
        {
            get
            {
                return vectorSelectionBoxQ.FixedVectorText;
            }
            set
            {
                vectorSelectionBoxQ.FixedVectorText = value;
            }
        }

        public override DataVector[] DataFilesI
        {
            get
            {
                return vectorSelectionBoxI.DataVectors;
            }
            set
            {
                vectorSelectionBoxI.DataVectors = value;
            }
        }

        public override DataVector[] DataFilesQ
        {
            get
            {
                return vectorSelectionBoxQ.DataVectors;
            }
            set
            {
                vectorSelectionBoxQ.DataVectors = value;
            }
        }

        /// <summary>
        /// The getter reports only the play button, although the setter changes all three buttons.
        /// </summary>
        public override bool PlayControlsVisible
        {
            get
            {
                return button_play.Visible;
            }
            set
            {
                button_play.Visible = value;
                button_pause.Visible = value;
                button_stop.Visible = value;
            }
        }

        public override bool DownloadButtonVisible
        {
            get
            {
                return button_download.Visible;
            }
            set
            {
                button_download.Visible = value;
            }
        }

        public override int NumberOfChannels
        {
            get
            {
                return 2;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public override double[,] Data
        {
            get 
            {
                double[] dataI = vectorSelectionBoxI.SelectedVector.Data;
                double[] dataQ = vectorSelectionBoxQ.SelectedVector.Data;
                int maxLength = Math.Max(dataI.Length, dataQ.Length);
                double[,] dataOut = new double[2, maxLength];

                for (int a = 0; a < maxLength; a++)
                {
                    if (dataI.Length > a)
                        dataOut[0, a] = dataI[a];
                    else
                        dataOut[0, a] = 0;

                    if (dataQ.Length > a)
                        dataOut[1, a] = dataQ[a];
                    else
                        dataOut[1, a] = 0;
                }
                return dataOut;
            }
        }

        /// <summary>
        /// Download becomes available as soon as either box holds a real vector; it is disabled
        /// only when both show the none entry.
        /// </summary>
        private void comboBox_dataVector_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!vectorSelectionBoxI.NoneVectorSelected || !vectorSelectionBoxQ.NoneVectorSelected)
            {
                button_download.Enabled = true;
            }
            else
            {
                button_download.Enabled = false;
            }
        }

        /// <summary>
        /// Runs every 500 ms while the control is enabled and the parent allows communication.
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            if (Enabled && !parent_control.StopCommunicating)
            {
                try
                {
                    // The frequency is divided by 1e6 and shown with up to two decimals, dropping
                    // trailing zeros: 122880000 Hz gives "122.88 MHz" and 100000000 Hz gives "100
                    // MHz".
                    textBox_dcoFreq.Text = (device.DataClockFrequency / 1e6).ToString("0.##") + " MHz";
                }
                catch (Exception ex)
                {
                    // Separates a null device from other read failures in the text shown.
                    if (device == null)
                    {
                        textBox_dcoFreq.Text = "device is null";
                    }
                    else
                    {
                        textBox_dcoFreq.Text = "Error: " + ex.Message;
                    }
                }
                // In slave mode, any state other than Playing shows the stop icon and issues a
                // stop followed by a start. This repeats on every tick until the device reports
                // Playing.
                try
                {
                    if (localSynchronizationMode == SynchronizationModeE.Slave)
                    {
                        if (device.PlayStatus == PlayStatusE.Playing)
                        {
                            pictureBox_slaveStatus.Image = global::DortaTor.IXNEBEX.EvalBoard.Generic.Properties.Resources.playhs;
                        }
                        else
                        {
                            pictureBox_slaveStatus.Image = global::DortaTor.IXNEBEX.EvalBoard.Generic.Properties.Resources.stophs;
                            device.StopPlayback();
                            device.StartPlayback();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors from the slave-status block are written into the same frequency text
                    // box.
                    textBox_dcoFreq.Text = device == null ? "device is null" : "Error: " + ex.Message;
                }
            }
        }

        private void timer_pollPlaybackDone_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Rejects the request when both selected vectors are empty. Otherwise it disables the
        /// controls that could change the device during the transfer, repaints, and starts the
        /// asynchronous download. The completion or error callback enables the controls again; a
        /// synchronous exception runs that same completion path directly.
        /// </summary>
        private void button_download_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            if (vectorSelectionBoxI.SelectedVector.Count() == 0 && vectorSelectionBoxQ.SelectedVector.Count() == 0)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;
                Cursor = Cursors.Default;
            }
            else
            {
                // Stops frequency polling during the transfer;
                // device_DownloadDataVectorAsyncCompleted starts it again.
                timer_dcoDetect.Enabled = false;
                button_pause.Enabled = false;
                button_play.Enabled = false;
                button_stop.Enabled = false;
                button_download.Enabled = false;
                vectorSelectionBoxI.Enabled = false;
                vectorSelectionBoxQ.Enabled = false;
                button_idlePattern.Enabled = false;
                comboBox_playMode.Enabled = false;
                numericUpDown_dataWidth.Enabled = false;
                comboBox_dataAlignment.Enabled = false;
                panel1.Enabled = false;
                textBox_dcoFreq.Select(0, 0);
                // Forces a repaint so the disabled state is visible before the download call
                // starts.
                this.Refresh();
                textBox_dcoFreq.Select(0, 0);
                Cursor = Cursors.Default;
                try
                {
                        device.DownloadDataVectorAsync(vectorSelectionBoxI.SelectedVector, vectorSelectionBoxQ.SelectedVector);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    device_DownloadDataVectorAsyncCompleted();
                }
            }
        }

        /// <summary>
        /// Playback is refused when the device reports no data clock. On success, pause, stop and
        /// the polling timer are enabled. A TimeoutException restores play; other exceptions
        /// propagate, but the finally block still enables download and restores the cursor.
        /// </summary>
        private void button_play_Click(object sender, EventArgs e)
        {

            if (!device.DataClockDetected)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                try
                {
                    button_play.Enabled = false;
                    button_download.Enabled = false;
                    Cursor = Cursors.WaitCursor;
                    device.StartPlayback();
                    timer_pollPlaybackDone.Enabled = true;
                    button_pause.Enabled = true;
                    button_stop.Enabled = true;
                }
                catch (TimeoutException ex)
                {
                    MessageBox.Show("A timeout error occured while attempting to start playback!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    button_play.Enabled = true;
                }
                finally
                {
                    button_download.Enabled = true;
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// After a pause, play can resume and stop is still allowed.
        /// </summary>
        private void button_pause_Click(object sender, EventArgs e)
        {
            device.PausePlayback();
            button_play.Enabled = true;
            button_stop.Enabled = true;
            button_pause.Enabled = false;
        }

        /// <summary>
        /// After a stop, only play is enabled again.
        /// </summary>
        private void button_stop_Click(object sender, EventArgs e)
        {
            device.StopPlayback();
            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        private void button_idlePattern_Click(object sender, EventArgs e)
        {
        }

        
        

        /// <summary>
        /// Also fires when nowEnabled sets the value, so the device receives a write-back of the
        /// width it just reported.
        /// </summary>
        private void numericUpDown_dataWidth_ValueChanged(object sender, EventArgs e)
        {
            device.DataWidth = (int)numericUpDown_dataWidth.Value;
        }

        /// <summary>
        /// Matches on the item text; only "Loop" selects loop mode, and any other item selects
        /// Count and enables the count input.
        /// </summary>
        private void comboBox_playMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (comboBox_playMode.SelectedItem.ToString() == "Loop")
            {
                label_playModeCount.Enabled = false;
                numericUpDown_playModeCount.Enabled = false;
                device.PlayMode = PlayModeE.Loop;
            }
            else
            { 
                label_playModeCount.Enabled = true;
                numericUpDown_playModeCount.Enabled = true;
                device.PlayMode = PlayModeE.Count;
            }
        }

        /// <summary>
        /// Only the exact text "LSB Justified" selects LSB; every other selection selects MSB.
        /// </summary>
        private void comboBox_dataAlignment_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (comboBox_dataAlignment.SelectedItem.ToString() == "LSB Justified")
                device.DataAlignment = DataAlignmentE.LSB;
            else
                device.DataAlignment = DataAlignmentE.MSB;

        }

        private void numericUpDown_playModeCount_ValueChanged(object sender, EventArgs e)
        {
            // The designer limits this value to 1 through 2^32, so the decimal-to-ulong cast keeps
            // the whole value.
            device.PlayCount = (ulong)numericUpDown_playModeCount.Value;
        }

        /// <summary>
        /// Owner-draw routine for vector combo items. It draws a red cross when the vector length
        /// is not a multiple of 256 (1000 % 256 = 232) and a green check when it is (1024 % 256 =
        /// 0). The text is offset 14 pixels to clear the mark and is drawn white when the item is
        /// hot or selected.
        /// </summary>
        private void comboBox_dataVector_DrawItem(object sender, DrawItemEventArgs e)
        {

            // Index -1 is drawn when the combo has no item to show, so there is nothing to paint.
            if (e.Index == -1) { return; }

            DataVector vector = ((ComboBox)sender).Items[e.Index] as DataVector;

            // The background is painted only for enabled items.
            if ((e.State & DrawItemState.Disabled) != DrawItemState.Disabled)
            {
                e.DrawBackground();
            }

            if (vector.Count() % 256 > 0)
            {
                //DataVector is not multiple of 256
                using (Pen pen = new Pen(System.Drawing.Color.Red, 2))
                {
                    e.Graphics.DrawLine(pen, 2, e.Bounds.Top + 1, 2 + 10, e.Bounds.Top + 1 + 13);
                    e.Graphics.DrawLine(pen, 2, e.Bounds.Top + 1 + 13, 2 + 10, e.Bounds.Top + 1);
                }
            }
            else
            {
                //DataVector is multiple of 256
                using (Pen pen = new Pen(System.Drawing.Color.LimeGreen, 2))
                {
                    e.Graphics.DrawLine(pen, 1, e.Bounds.Top + 8, 6, e.Bounds.Top + 1 + 13);
                    e.Graphics.DrawLine(pen, 6, e.Bounds.Top + 1 + 13, 2 + 10, e.Bounds.Top + 1);
                }
            }

            // A font is created for each item draw and disposed before the method returns.
            Font font = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);

            if ((e.State & DrawItemState.HotLight) == DrawItemState.HotLight || (e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                e.Graphics.DrawString(vector.ToString(), font,
                    System.Drawing.Brushes.White, new RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            }
            else
            {
                e.Graphics.DrawString(vector.ToString(), font,
                    System.Drawing.Brushes.Black, new RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            }

            font.Dispose();
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// The delay label and delay value are usable only while the checkbox is ticked.
        /// </summary>
        private void checkBox_enableCMOSdelay_CheckedChanged(object sender, EventArgs e)
        {
            label1.Enabled = checkBox_enableCMOSdelay.Checked;
            numericEdit_CMOSdelay.Enabled = checkBox_enableCMOSdelay.Checked;
        }

        private void numericEdit_CMOSdelay_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
        }

        /// <summary>
        /// Uses the same rule as comboBox_dataVector_SelectionChangeCommitted and is raised by both
        /// vector boxes: at least one non-none selection enables download.
        /// </summary>
        private void vectorSelectionBox_VectorChangeCommitted(DataVector NewSelectedVector)
        {
            if (!vectorSelectionBoxI.NoneVectorSelected || !vectorSelectionBoxQ.NoneVectorSelected)
            {
                button_download.Enabled = true;
            }
            else
            {
                button_download.Enabled = false;
            }
        }

    }
}
