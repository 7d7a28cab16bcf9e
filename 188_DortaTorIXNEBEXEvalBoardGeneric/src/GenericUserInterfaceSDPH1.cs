using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;
using NationalInstruments.UI.WindowsForms;
using NationalInstruments.UI;
using DortaTor.Vector.Common;
using DortaTor.IXNEBEX;
using DortaTor.IXNEBEX.UI;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;

namespace DortaTor.IXNEBEX.EvalBoard.Generic
{
    internal partial class GenericUserInterfaceSDPH1 : IEvalBoardDevice
    {
        /// <summary>
        /// Set once in the constructor. The device's events are subscribed there and unsubscribed
        /// in Dispose.
        /// </summary>
        IHardwareDevice device;
        /// <summary>
        /// The last mode reported through SynchronizationModeChanged. It holds the enum's default
        /// value until the first event arrives, and timer_dcoDetect_Tick reads it to decide whether
        /// slave handling runs.
        /// </summary>
        SynchronizationModeE localSynchronizationMode;

        /// <summary>
        /// InitializeComponent must run first, because it creates the two selection boxes that are
        /// initialized at the end of this constructor.
        /// </summary>
        public GenericUserInterfaceSDPH1(IHardwareDevice device, IndividualUnitControl parent)
        {
            InitializeComponent();

            parent_control = parent;
            this.device = device;
            // The handlers below check InvokeRequired before touching controls, so the device may
            // raise these events from any thread.
            device.DownloadDataVectorAsyncCompleted += new HardwareDeviceTypes.DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            device.DownloadDataVectorStatusUpdate += new HardwareDeviceTypes.DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
            device.DownloadDataVectorError += new HardwareDeviceTypes.DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);
            device.SynchronizationModeChanged +=new SynchronizationModeEventHandler(device_SynchronizationModeChanged);

            // Both boxes get the same device FriendlyName.
            vectorSelectionBoxI.Initialize(device.FriendlyName);
            vectorSelectionBoxQ.Initialize(device.FriendlyName);
        }

        /// <summary>
        /// Backing field for FixedVectorSource. The setter pushes it into both selection boxes.
        /// </summary>
        bool isFixedSource = false;
        private IndividualUnitControl parent_control;

        #region Disposal
        /// <summary>
        /// Removes the device subscriptions with new delegate instances. This works because
        /// delegate equality compares the target and the method. Without it, the device would keep
        /// a reference to this control after disposal.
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
                device.SynchronizationModeChanged -= new SynchronizationModeEventHandler(device_SynchronizationModeChanged);
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Interface Members
        /// <summary>
        /// Returns the constant "Generic".
        /// </summary>
        public override string UID
        {
            get { return "Generic"; }
        }

        public override bool CanBlink
        {
            get { return false; }
        }

        /// <summary>
        /// Builds a new two-element array on every get. In each entry, FileName and DisplayName
        /// carry the same text.
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        {
            get { return new PortConfiguration[]{
                new PortConfiguration() { FileName = "LVCMOS-3.3V (SMA)", DisplayName = "LVCMOS-3.3V (SMA)" },
                new PortConfiguration() { FileName = "LVCMOS-2.5V (SMA)", DisplayName = "LVCMOS-2.5V (SMA)" },
                }; }
        }

        /// <summary>
        /// Only enabling runs nowEnabled. Disabling just sets the base property.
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
                if (value == true)
                {
                    // Invoke blocks until nowEnabled has finished on the UI thread.
                    if (this.InvokeRequired)
                    {
                        this.Invoke(new MethodInvoker(
                            () =>
                            {
                                nowEnabled();
                            }));
                    }
                    else
                    {
                        nowEnabled();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the device's DataWidth into the spin box. The box's range is 0 to 16, and a value
        /// outside it throws. The catch still enables the box and the DCO timer, and finally shows
        /// both vector boxes on every path. Setting Value raises ValueChanged when the value
        /// changes, which writes DataWidth back to the device.
        /// </summary>
        private void nowEnabled()
        {
            try
            {
                numericUpDown_dataWidth.Value = device.DataWidth;
                numericUpDown_dataWidth.Enabled = true;
                timer_dcoDetect.Enabled = true;
            }
            catch (Exception)
            {
                numericUpDown_dataWidth.Enabled = true;
                timer_dcoDetect.Enabled = true;
            }
            finally
            {
                vectorSelectionBoxI.Visible = true;
                vectorSelectionBoxQ.Visible = true;
            }
        }

        /// <summary>
        /// Wired to Load in the designer. It does nothing.
        /// </summary>
        private void GenericUserInterface_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Only the setter is overridden, and it passes straight to the base.
        /// </summary>
        public override PortConfiguration LoadedConfiguration
        {
            set
            {
                base.LoadedConfiguration = value;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// percentComplete goes directly into ProgressBar.Value. The designer leaves the bar at its
        /// default 0–100 range, and values outside that range throw.
        /// </summary>
        void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            if (progressBar_downloadProgress.InvokeRequired)
            {
                progressBar_downloadProgress.Invoke(new MethodInvoker(
                    () =>
                    {
                        progressBar_downloadProgress.Value = percentComplete;
                    }
                    ));
            }
            else
            {
                progressBar_downloadProgress.Value = percentComplete;
            }
        }

        /// <summary>
        /// Restores the UI after a download. It re-enables play, download, both vector boxes, the
        /// data width box, the DCO timer and panel1, and it resets the progress bar to its Minimum.
        /// Pause and stop are not re-enabled here. Each control is marshalled separately.
        /// </summary>
        void device_DownloadDataVectorAsyncCompleted()
        {
            if (button_play.InvokeRequired)
            {
                button_play.Invoke(new MethodInvoker(
                        () =>
                        {
                            button_play.Enabled = true;
                        }));
            }
            else
                button_play.Enabled = true;

            if (button_download.InvokeRequired)
            {
                button_download.Invoke(new MethodInvoker(
                        () =>
                        {
                            button_download.Enabled = true;
                        }));
            }
            else
                button_download.Enabled = true;

            if (vectorSelectionBoxI.InvokeRequired)
            {
                vectorSelectionBoxI.Invoke(new MethodInvoker(
                        () =>
                        {
                            vectorSelectionBoxI.Enabled = true;
                        }));
            }
            else
                vectorSelectionBoxI.Enabled = true;

            if (vectorSelectionBoxQ.InvokeRequired)
            {
                vectorSelectionBoxQ.Invoke(new MethodInvoker(
                        () =>
                        {
                            vectorSelectionBoxQ.Enabled = true;
                        }));
            }
            else
                vectorSelectionBoxQ.Enabled = true;

            if (progressBar_downloadProgress.InvokeRequired)
            {
                progressBar_downloadProgress.Invoke(new MethodInvoker(
                        () =>
                        {
                            progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
                        }));
            }
            else
                progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;

            if (numericUpDown_dataWidth.InvokeRequired)
            {
                numericUpDown_dataWidth.Invoke(new MethodInvoker(
                        () =>
                        {
                            numericUpDown_dataWidth.Enabled = true;
                        }));
            }
            else
                numericUpDown_dataWidth.Enabled = true;

            // The timer is a component, not a control, so the user control's own InvokeRequired is
            // used.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(
                        () =>
                        {

                            timer_dcoDetect.Enabled = true;
                        }));
            }
            else
                timer_dcoDetect.Enabled = true;

            // panel1 holds the whole Data Playback group box, so disabling it in
            // button_download_Click greys out every child. This re-enable must stay.
            if (panel1.InvokeRequired)
            {
                panel1.Invoke(new MethodInvoker(
                        () =>
                        {
                            panel1.Enabled = true;
                        }));
            }
            else
                panel1.Enabled = true;
        }

        /// <summary>
        /// Shows the message on whichever thread raised the event, blocking until the user clicks
        /// OK. It then runs the completion handler so the controls are not left disabled.
        /// </summary>
        void device_DownloadDataVectorError(System.Exception ex)
        {
            MessageBox.Show("An error occurred while attempting to download the data vector:\n\n" + ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            device_DownloadDataVectorAsyncCompleted();
        }
        /// <summary>
        /// The mode is stored before the Invoke so the next timer tick sees it. This Invoke is
        /// unconditional and needs the control's handle to exist.
        /// </summary>
        void device_SynchronizationModeChanged(SynchronizationModeE NewMode)
        {
            localSynchronizationMode = NewMode;
            Invoke(new MethodInvoker(
                () =>
                {
                    // The slave status panel sits at the same location as the play button
                    // (251,164). Hiding the three playback buttons lets it show in their place.
                    if (NewMode == SynchronizationModeE.Slave)
                    {
                        button_play.Visible = false;
                        button_pause.Visible = false;
                        button_stop.Visible = false;

                        panel_slaveStatus.Visible = true;
                    }
                    else if (NewMode == SynchronizationModeE.Master)
                    {
                        // In master mode, play and stop are shown and pause stays hidden.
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
        /// Runs only while the control is enabled and the parent has not set StopCommunicating. The
        /// frequency is divided by 1e6 and formatted with up to two decimals; for example,
        /// 122880000 shows as "122.88 MHz".
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            if (this.Enabled && parent_control.StopCommunicating == false)
            {
                try
                {
                    textBox_dcoFreq.Text = (device.DataClockFrequency / 1e6).ToString("0.##") + " MHz";
                }
                catch (Exception ex)
                {
                    // A null device is reported separately from other exceptions.
                    if (device == null)
                        textBox_dcoFreq.Text = "device is null";
                    else
                        textBox_dcoFreq.Text = "Error: " + ex.Message;
                }

                // When the device is not Playing, a slave shows the stop image and issues
                // StopPlayback then StartPlayback. This repeats every 500 ms tick until PlayStatus
                // reports Playing. These calls sit outside the try, so their exceptions escape the
                // tick.
                if (localSynchronizationMode == SynchronizationModeE.Slave)
                {
                    if (device.PlayStatus == PlayStatusE.Playing)
                    {
                        pictureBox_slaveStatus.Image = IXNEBEX.EvalBoard.Generic.Properties.Resources.playhs;
                    }
                    else
                    {
                        pictureBox_slaveStatus.Image = IXNEBEX.EvalBoard.Generic.Properties.Resources.stophs;
                        device.StopPlayback();
                        device.StartPlayback();
                    }
                }
            }
        }

        /// <summary>
        /// Pushes every change straight to the device, including the one caused by nowEnabled
        /// setting Value.
        /// </summary>
        private void numericUpDown_dataWidth_ValueChanged(object sender, EventArgs e)
        {
            device.DataWidth = (int)numericUpDown_dataWidth.Value;
        }

        /// <summary>
        /// Continues only if at least one selected vector has a nonzero Count. Otherwise it warns
        /// and disables the download button until a selection change re-enables it.
        /// </summary>
        private void button_download_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            if ((vectorSelectionBoxI.SelectedVector.Count() == 0) && (vectorSelectionBoxQ.SelectedVector.Count() == 0))
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                button_download.Enabled = false;
                Cursor = Cursors.Default;
                return;
            }

            // Stops the frequency poll and locks every input for the duration of the transfer.
            // device_DownloadDataVectorAsyncCompleted undoes this, except for pause and stop.
            timer_dcoDetect.Enabled = false;
            button_pause.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;

            button_download.Enabled = false;
            vectorSelectionBoxI.Enabled = false;
            vectorSelectionBoxQ.Enabled = false;
            numericUpDown_dataWidth.Enabled = false;
            panel1.Enabled = false;

            // Refresh repaints synchronously, so the disabled state shows before the download
            // call. The text box selection is cleared on both sides of that repaint.
            textBox_dcoFreq.Select(0, 0);
            Refresh();
            textBox_dcoFreq.Select(0, 0);

            Cursor = Cursors.Default;

            try
            {
                // Returns before the transfer finishes. Progress, completion and errors arrive
                // through the device events. If the call itself throws, the catch restores the UI
                // directly.
                device.DownloadDataVectorAsync(vectorSelectionBoxI.SelectedVector, vectorSelectionBoxQ.SelectedVector);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                device_DownloadDataVectorAsyncCompleted();
            }
        }
        /// <summary>
        /// Playback is refused when no data clock is detected.
        /// </summary>
        private void button_play_Click(object sender, EventArgs e)
        {
            if (!device.DataClockDetected)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Only TimeoutException is caught. Any other exception still runs finally and then
            // propagates. Because finally re-enables download on success too, a new download can
            // be started during playback.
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
            catch (System.TimeoutException to)
            {
                MessageBox.Show("A timeout error occured while attempting to start playback!\n\n" +
                    to.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                button_play.Enabled = true;
            }
            finally
            {
                button_download.Enabled = true;
                Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// After a pause, play resumes and stop stays available.
        /// </summary>
        private void button_pause_Click(object sender, EventArgs e)
        {
            device.PausePlayback();
            button_play.Enabled = true;
            button_stop.Enabled = true;
            button_pause.Enabled = false;
        }
        /// <summary>
        /// After a stop, only play stays enabled.
        /// </summary>
        private void button_stop_Click(object sender, EventArgs e)
        {
            device.StopPlayback();
            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }
        #endregion

        /// <summary>
        /// A direct pass-through to BackColor.
        /// </summary>
        public System.Drawing.Color BackgroundColor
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

        #region Overridden Properties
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

        public override String FixedVectorSourceILabel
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

        public override String FixedVectorSourceQLabel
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
        /// The getter reports only the play button, while the setter applies to all three buttons.
        /// A later synchronization-mode change overrides this visibility.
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
            }
        }

        public override double[,] Data
        {
            get 
            {
                double[] dI = vectorSelectionBoxI.SelectedVector.Data;
                double[] dQ = vectorSelectionBoxQ.SelectedVector.Data;
                int maxLength = Math.Max(dI.Length, dQ.Length);

                double[,] result = new double[2, maxLength];
                for (int i = 0; i < maxLength; i++)
                {
                    if (dI.Length > i) result[0, i] = dI[i];
                    else result[0, i] = 0;
                    
                    if (dQ.Length > i) result[1, i] = dQ[i];
                    else result[1, i] = 0;
                }

                return result;
            }
        }

        #endregion

        #region Member Functionality
        /// <summary>
        /// Enables download unless both boxes have the None vector selected. This uses the same
        /// test as vectorSelectionBox_VectorChangeCommitted.
        /// </summary>
        private void comboBox_dataVector_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if ((vectorSelectionBoxI.NoneVectorSelected) && (vectorSelectionBoxQ.NoneVectorSelected))
            {
                button_download.Enabled = false;
            }
            else
                button_download.Enabled = true;
        }

        private void timer_pollPlaybackDone_Tick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Owner-draws one combo item. An index of -1 draws nothing. A red cross marks vectors
        /// whose Count is not a multiple of 256, and a green tick marks the rest; for example, 384
        /// gives 384 % 256 = 128 and a cross, while 512 gives a tick. The text is offset 14 px to
        /// clear the mark and is white when selected or hot, black otherwise. The font is created
        /// and disposed per item.
        /// </summary>
        private void comboBox_dataVector_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index == -1) return;

            DataVector filename = (DataVector)((ComboBox)sender).Items[e.Index];

            if ((e.State & DrawItemState.Disabled) != DrawItemState.Disabled)
            {
                e.DrawBackground();
            }

            if (filename.Count() % 256 > 0)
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


            Font f = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            if ((e.State & DrawItemState.HotLight) == DrawItemState.HotLight
                || (e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                e.Graphics.DrawString(filename.ToString(), f, Brushes.White, new RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            }
            else
            {
                e.Graphics.DrawString(filename.ToString(), f, Brushes.Black, new RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            }
            f.Dispose();
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Wired in the designer to both selection boxes. This check uses NoneVectorSelected, while
        /// button_download_Click tests Count() == 0, so an enabled button can still lead to the
        /// warning.
        /// </summary>
        private void vectorSelectionBox_VectorChangeCommitted(DataVector NewSelectedVector)
        {
            if ((vectorSelectionBoxI.NoneVectorSelected) && (vectorSelectionBoxQ.NoneVectorSelected))
            {
                button_download.Enabled = false;
            }
            else
                button_download.Enabled = true;
        }

       
        #endregion
    }
}
