using System;
using System.Collections.Generic;

using DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;
using DortaTor.Vector.Common;
using System.Drawing;
using System.Windows.Forms;

using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;


namespace DortaTor.IXNEBEX.EvalBoard.Generic
{
    internal partial class GenericUserInterfaceADS7 : IEvalBoardDevice
    {
        private readonly List<DataVector> available_filesI = new List<DataVector>();
        private readonly List<DataVector> available_filesQ = new List<DataVector>();
        private readonly DataVector NoneFile = new NullVector();

        /// <summary>
        /// Receives every setting and command from this control. The constructor attaches four
        /// event handlers to it and Dispose removes them.
        /// </summary>
        private IHardwareDevice device;
        /// <summary>
        /// Holds the last mode reported by SynchronizationModeChanged. The timer reads it, and it
        /// keeps the enum's default value until the first event arrives.
        /// </summary>
        private SynchronizationModeE localSynchronizationMode;

        /// <summary>
        /// Read on each timer tick. While its StopCommunicating is true, the tick does not query
        /// the device at all.
        /// </summary>
        private IndividualUnitControl parent_control;



        /// <summary>
        /// InitializeComponent must run first, because the selection boxes it creates are used by
        /// the Initialize calls below. Both boxes are set up with the device's friendly name.
        /// </summary>
        public GenericUserInterfaceADS7(IHardwareDevice device, IndividualUnitControl parent)
        {
            InitializeComponent();
            parent_control = parent;

            this.device = device;
            device.DownloadDataVectorAsyncCompleted += new HardwareDeviceTypes.DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            device.DownloadDataVectorStatusUpdate += new HardwareDeviceTypes.DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
            device.DownloadDataVectorError += new HardwareDeviceTypes.DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);

            device.SynchronizationModeChanged += new HardwareDeviceTypes.SynchronizationModeEventHandler(device_SynchronizationModeChanged);
            vectorSelectionBoxI.Initialize(device.FriendlyName);
            vectorSelectionBoxQ.Initialize(device.FriendlyName);
        }


        /// <summary>
        /// Detaches the same four device handlers that the constructor attached. Removal works
        /// because delegate equality compares target and method, so the device stops calling into
        /// this control after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && device != null)
            {
                device.DownloadDataVectorAsyncCompleted -= new HardwareDeviceTypes.DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
                device.DownloadDataVectorStatusUpdate -= new HardwareDeviceTypes.DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
                device.DownloadDataVectorError -= new HardwareDeviceTypes.DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);
                device.SynchronizationModeChanged -= new HardwareDeviceTypes.SynchronizationModeEventHandler(device_SynchronizationModeChanged);
            }
            base.Dispose(disposing);
        }

        public override string UID
        {
            get { return "Generic"; }
        }

        public override bool CanBlink
        {
            get { return false; }
        }

        /// <summary>
        /// Builds a new array on each call. It holds one entry with an empty file name, shown as
        /// "Browse...".
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        { get { return new PortConfiguration[] { new PortConfiguration() { FileName = "", DisplayName = "Browse..." } }; } }

        /// <summary>
        /// The base value is set first. Only enabling reloads state from the device, and disabling
        /// changes nothing else here. nowEnabled is marshalled with Invoke when the caller is not
        /// on the UI thread, because it writes to controls.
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
                    if (this.InvokeRequired)
                    {
                        this.Invoke(new MethodInvoker(() =>
                        {
                            nowEnabled();
                        }));
                    }
                    else { nowEnabled(); }
                }
            }
        }

        /// <summary>
        /// Loads the device's data width, play mode and play count into the controls and switches
        /// the timer on. Setting a NumericUpDown Value raises ValueChanged, so the handlers write
        /// the same values back to the device. Setting SelectedIndex does not raise
        /// SelectionChangeCommitted, so play mode is not written back. A value outside a control's
        /// range throws and lands in the catch: a width above 16, or a count of 0 or above
        /// 4,294,967,296, ends up with the defaults.
        /// </summary>
        private void nowEnabled()
        {
            try
            {
                // Update user interface
                numericUpDown_dataWidth.Value = device.DataWidth;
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
                // The count box accepts 1 through 4,294,967,296, since its Maximum decimal has 1
                // in the middle word, which is 2^32.
                numericUpDown_playModeCount.Value = device.PlayCount;

                comboBox_dataAlignment.Enabled = true;
                numericUpDown_dataWidth.Enabled = true;
                timer_dcoDetect.Enabled = true;
            }
            catch (Exception)
            {
                // Happens if the device was not enabled (i.e., not present). so there is no Mode.
                // Set defaults
                comboBox_playMode.SelectedIndex = 0;
                label_playModeCount.Enabled = false;
                numericUpDown_playModeCount.Enabled = false;
                // Resets the count to 1, which is the control's Minimum, so the assignment itself
                // cannot throw.
                numericUpDown_playModeCount.Value = 1;
                comboBox_dataAlignment.Enabled = true;
                numericUpDown_dataWidth.Enabled = true;
                timer_dcoDetect.Enabled = true;
            }
            finally
            {
                // Runs on both paths, so the selection boxes always become visible once the
                // control is enabled.
                vectorSelectionBoxI.Visible = true;
                vectorSelectionBoxQ.Visible = true;
            }

        }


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

        #region DEVICE FUNCTIONS
        /// <summary>
        /// Writes the reported percentage straight into the bar. The bar's Minimum and Maximum are
        /// left at 0 and 100, so values must fall in that range.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            if (progressBar_downloadProgress.InvokeRequired)
            {
                progressBar_downloadProgress.Invoke(new MethodInvoker(() =>
                {
                    progressBar_downloadProgress.Value = percentComplete;
                }));
            }
            else { progressBar_downloadProgress.Value = percentComplete; }

        }

        /// <summary>
        /// Restores the UI after a download. It re-enables everything button_download_Click
        /// disabled except pause and stop, clears the progress bar and restarts the frequency
        /// timer. Each control is marshalled separately, and Invoke blocks until the UI thread has
        /// run the change. This handler also runs after errors, so it must stay correct when no
        /// download ever started.
        /// </summary>
        private void device_DownloadDataVectorAsyncCompleted()
        {
            if (button_play.InvokeRequired) { button_play.Invoke(new MethodInvoker(() => { button_play.Enabled = true; })); }
            else { button_play.Enabled = true; }

            if (button_download.InvokeRequired) { button_download.Invoke(new MethodInvoker(() => { button_download.Enabled = true; })); }
            else { button_download.Enabled = true; }

            if (vectorSelectionBoxI.InvokeRequired) { vectorSelectionBoxI.Invoke(new MethodInvoker(() => { vectorSelectionBoxI.Enabled = true; })); }
            else { vectorSelectionBoxI.Enabled = true; }

            if (vectorSelectionBoxQ.InvokeRequired) { vectorSelectionBoxQ.Invoke(new MethodInvoker(() => { vectorSelectionBoxQ.Enabled = true; })); }
            else { vectorSelectionBoxQ.Enabled = true; }

            if (progressBar_downloadProgress.InvokeRequired) { progressBar_downloadProgress.Invoke(new MethodInvoker(() => { progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum; })); }
            else { progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum; }

            if (comboBox_playMode.InvokeRequired) { comboBox_playMode.Invoke(new MethodInvoker(() => { comboBox_playMode.Enabled = true; })); }
            else { comboBox_playMode.Enabled = true; }

            if (button_idlePattern.InvokeRequired) { button_idlePattern.Invoke(new MethodInvoker(() => { button_idlePattern.Enabled = true; })); }
            else { button_idlePattern.Enabled = true; }

            if (numericUpDown_dataWidth.InvokeRequired) { numericUpDown_dataWidth.Invoke(new MethodInvoker(() => { numericUpDown_dataWidth.Enabled = true; })); }
            else { numericUpDown_dataWidth.Enabled = true; }

            if (comboBox_dataAlignment.InvokeRequired) { comboBox_dataAlignment.Invoke(new MethodInvoker(() => { comboBox_dataAlignment.Enabled = true; })); }
            else { comboBox_dataAlignment.Enabled = true; }

            if (this.InvokeRequired) { this.Invoke(new MethodInvoker(() => { timer_dcoDetect.Enabled = true; })); }
            else { timer_dcoDetect.Enabled = true; }

            if (this.panel1.InvokeRequired) { this.panel1.Invoke(new MethodInvoker(() => { this.panel1.Enabled = true; })); }
            else { this.panel1.Enabled = true; }

        }

        /// <summary>
        /// Shows the error message, then runs the completion path so the inputs disabled for the
        /// download are not left disabled.
        /// </summary>
        private void device_DownloadDataVectorError(Exception ex)
        {
            MessageBox.Show("An error occurred while attempting to download the data vector:\n\n" + ex.Message + "\n\n"
                + "Many errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.",
                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            this.device_DownloadDataVectorAsyncCompleted();
        }

        /// <summary>
        /// Stores the mode before marshalling so the timer sees it at once. Invoke is called
        /// without an InvokeRequired check, so the control's handle must already exist when the
        /// device raises this event.
        /// </summary>
        private void device_SynchronizationModeChanged(SynchronizationModeE NewMode)
        {
            localSynchronizationMode = NewMode;
            this.Invoke(new MethodInvoker(() =>
            {
                // In slave mode the status panel takes the place of the play controls, since it
                // sits at the same position. Master mode shows play and stop without pause. Any
                // other mode shows all three buttons.
                if (NewMode == SynchronizationModeE.Slave_Sync)
                {
                    button_play.Visible = false;
                    button_pause.Visible = false;
                    button_stop.Visible = false;
                    panel_slaveStatus.Visible = true;
                }
                else if (NewMode == SynchronizationModeE.Master_Sync)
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


        /// <summary>
        /// Runs every 500 ms while enabled. The frequency is treated as hertz and shown in MHz with
        /// at most two decimals; for example, 122880000 becomes "122.88 MHz".
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            if (this.Enabled && !(parent_control.StopCommunicating))
            {
                // Update the Data CLock Frequency display
                try { textBox_dcoFreq.Text = (device.DataClockFrequency / 1000000.0).ToString("0.##") + " MHz"; }
                catch (Exception ex)
                {
                    // When the read fails, the text tells a null device apart from a failing read.
                    if (device == null)
                        textBox_dcoFreq.Text = "device is null";
                    else
                        textBox_dcoFreq.Text = "Error: " + ex.Message;

                }

                // In slave mode, any status other than Playing shows the stop icon and issues a
                // stop followed by a start. This repeats on each tick until the device reports
                // Playing.
                if (localSynchronizationMode == HardwareDeviceTypes.SynchronizationModeE.Slave_Sync)
                {
                    // need to ensure that the playback hasn't stopped to empty. 
                    if (device.PlayStatus == HardwareDeviceTypes.PlayStatusE.Playing)
                        pictureBox_slaveStatus.Image = Properties.Resources.playhs;
                    else
                    {
                        pictureBox_slaveStatus.Image = Properties.Resources.stophs;
                        device.StopPlayback();
                        device.StartPlayback();
                    }
                }
            }
        }
        #endregion //DEVICE FUNCTIONS


        #region USER COMMANDS
        private void button_idlePattern_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Decides by the item text. Any item other than "Loop" selects Count mode and enables the
        /// count entry.
        /// </summary>
        private void comboBox_playMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (comboBox_playMode.SelectedItem.ToString() == "Loop")
            {
                label_playModeCount.Enabled = false;
                numericUpDown_playModeCount.Enabled = false;
                device.PlayMode = HardwareDeviceTypes.PlayModeE.Loop;

            }
            else
            {
                label_playModeCount.Enabled = true;
                numericUpDown_playModeCount.Enabled = true;
                device.PlayMode = HardwareDeviceTypes.PlayModeE.Count;
            }
        }


        /// <summary>
        /// The box's range of 1 to 4,294,967,296 has no fraction digits, so the cast to ulong keeps
        /// the value exactly. This handler also runs when nowEnabled loads the count.
        /// </summary>
        private void numericUpDown_playModeCount_ValueChanged(object sender, EventArgs e)
        {
            device.PlayCount = (ulong)numericUpDown_playModeCount.Value;
        }

        /// <summary>
        /// The width box allows 0 to 16 bits, so the cast to int keeps the value exactly.
        /// </summary>
        private void numericUpDown_dataWidth_ValueChanged(object sender, EventArgs e)
        {
            device.DataWidth = (int)numericUpDown_dataWidth.Value;
        }

        /// <summary>
        /// Only the exact text "LSB Justified" selects LSB. Every other selection maps to MSB.
        /// </summary>
        private void comboBox_dataAlignment_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (comboBox_dataAlignment.SelectedItem.ToString() == "LSB Justified")
            {
                device.DataAlignment = HardwareDeviceTypes.DataAlignmentE.LSB_justified;
            }
            else
            {
                device.DataAlignment = HardwareDeviceTypes.DataAlignmentE.MSB_justified;
            }
        }

        private void button_download_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;

            // Check parameters
            if ((vectorSelectionBoxI.SelectedVector.Count() == 0) && (vectorSelectionBoxQ.SelectedVector.Count() == 0))
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;
                Cursor = Cursors.Default;
                return;
            }

            // Prepare UI for the download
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
            // Clears any text selection in the read-only frequency box, once before the forced
            // repaint and once after it.
            textBox_dcoFreq.Select(0, 0);
            // Repaints now so the disabled state shows before the download call.
            this.Refresh();
            textBox_dcoFreq.Select(0, 0);

            Cursor = Cursors.Default;
            try
            {
                // Tell the IXNEBEX to download the data vector(s)
                device.DownloadDataVectorAsync(vectorSelectionBoxI.SelectedVector, vectorSelectionBoxQ.SelectedVector);
            }
            catch (Exception ex) { MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); device_DownloadDataVectorAsyncCompleted(); }
        }

        /// <summary>
        /// Refuses to start without a detected data clock. Only TimeoutException is caught: on a
        /// timeout, play is turned back on. Any other exception propagates, but the finally block
        /// still restores the download button and the cursor.
        /// </summary>
        private void button_play_Click(object sender, EventArgs e)
        {
            // Check for Data Clock
            if (!device.DataClockDetected)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Prepare UI for the download and startup
            try
            {
                button_play.Enabled = false;
                button_download.Enabled = false;
                Cursor = Cursors.WaitCursor;

                // Tell the IXNEBEX to start playback.  This could be a blocking call.
                device.StartPlayback();
                // Its Interval is not set, so the WinForms default of 100 ms applies.
                timer_pollPlaybackDone.Enabled = true;

                // User Interface update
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

        /// <summary>
        /// After a pause, both play and stop stay available.
        /// </summary>
        private void button_pause_Click(object sender, EventArgs e)
        {

            device.PausePlayback();

            // User Interface update
            button_play.Enabled = true;
            button_stop.Enabled = true;
            button_pause.Enabled = false;

        }

        /// <summary>
        /// After a stop, only play can be pressed, and download is left as it was.
        /// </summary>
        private void button_stop_Click(object sender, EventArgs e)
        {

            device.StopPlayback();

            // User Interface update
            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;

        }
        #endregion

        public Color BackgroundColor
        {
            get { return this.BackColor; }
            set { this.BackColor = value; }
        }



        #region ICONTROL FUNCTIONS

        internal delegate void dDataChanged();


        /// <summary>
        /// The setter pushes the flag to both boxes. The getter returns this cached copy, not the
        /// boxes' values.
        /// </summary>
        private bool isFixedSource = false;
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
            { return vectorSelectionBoxI.DataVectors; }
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
        /// The getter reflects only the play button, while the setter sets all three. The
        /// synchronization handler can later change them separately.
        /// </summary>
        public override bool PlayControlsVisible
        {
            get { return button_play.Visible; }
            set
            {
                button_play.Visible = value;
                button_pause.Visible = value;
                button_stop.Visible = value;
            }
        }

        public override bool DownloadButtonVisible
        {
            get { return button_download.Visible; }
            set
            {
                button_download.Visible = value;
            }
        }

        public override int NumberOfChannels
        {
            get { return 2; }
            set { throw new NotSupportedException(); }
        }

        public override double[,] Data
        {
            get
            {
                double[] I = vectorSelectionBoxI.SelectedVector.Data;
                double[] Q = vectorSelectionBoxQ.SelectedVector.Data;

                int MaxLength = Math.Max(I.Length, Q.Length);
                double[,] _data = new double[2, MaxLength];
                for (int i = 0; i < MaxLength; i++)
                {
                    if (I.Length > i) _data[0, i] = I[i];
                    else _data[0, i] = 0;

                    if (Q.Length > i) _data[1, i] = Q[i];
                    else _data[1, i] = 0;
                }

                return _data;
            }
        }



        #endregion

        #region VECTORS SELECTION EVENTS

        /// <summary>
        /// Same rule as vectorSelectionBox_VectorChangeCommitted. Download is enabled unless both
        /// boxes have nothing selected.
        /// </summary>
        private void comboBox_dataVector_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!(vectorSelectionBoxI.NoneVectorSelected && vectorSelectionBoxQ.NoneVectorSelected))
                button_download.Enabled = true;
            else
                button_download.Enabled = false;
        }



        #endregion



        private void timer_pollPlaybackDone_Tick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Owner-draws one vector entry. An index of -1 means there is no item, so nothing is
        /// drawn. The mark reflects whether the sample count is a multiple of 256: 1024 gives 0 and
        /// a green check, while 1000 gives a remainder of 232 and a red cross. The text starts 14
        /// px to the right to leave room for the mark.
        /// </summary>
        private void comboBox_dataVector_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index == -1) return;

            DataVector vector = (DataVector)((ComboBox)sender).Items[e.Index];

            // Draw the background of the item.    
            if (!e.State.HasFlag(DrawItemState.Disabled)) e.DrawBackground();

            // Align check marks
            if (vector.Count() % 256 > 0)
            {
                using (Pen pen = new Pen(Color.Red, 2))
                {
                    e.Graphics.DrawLine(pen, 2, e.Bounds.Top + 1, 12, e.Bounds.Top + 14);
                    e.Graphics.DrawLine(pen, 2, e.Bounds.Top + 14, 12, e.Bounds.Top + 1);
                }
            }
            else
            {
                using (Pen pen = new Pen(Color.LimeGreen, 2))
                {
                    e.Graphics.DrawLine(pen, 1, e.Bounds.Top + 8, 6, e.Bounds.Top + 14);
                    e.Graphics.DrawLine(pen, 6, e.Bounds.Top + 14, 12, e.Bounds.Top + 1);
                }
            }

            // Draw the current item text  
            Font font = new Font("Microsoft Sans Serif", 8.0f, FontStyle.Regular);
            // Hot or selected items are drawn in white text, all others in black.
            if (e.State.HasFlag(DrawItemState.HotLight) || e.State.HasFlag(DrawItemState.Selected))
            {
                e.Graphics.DrawString(vector.ToString(), font, Brushes.White, new RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            }
            else
            {
                e.Graphics.DrawString(vector.ToString(), font, Brushes.Black, new RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            }

            // Draw a focus rectangle around the selected item.  
            font.Dispose();
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Raised by both selection boxes. It enables download when at least one box has a vector
        /// selected. This checks only selection, not sample count; the download click checks the
        /// counts again.
        /// </summary>
        private void vectorSelectionBox_VectorChangeCommitted(DataVector NewSelectedVector)
        {
            if (!(vectorSelectionBoxI.NoneVectorSelected && vectorSelectionBoxQ.NoneVectorSelected))
                button_download.Enabled = true;
            else
                button_download.Enabled = false;
        }
    }
}
