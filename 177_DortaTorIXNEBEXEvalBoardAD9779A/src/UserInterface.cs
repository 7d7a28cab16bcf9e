using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using Enumerations = DortaTor.IXNEBEX.Interfaces.Enumerations;
using NationalInstruments.UI.WindowsForms;
using DortaTor.IXNEBEX.IdlePatternTool;
using DortaTor.Vector.Common;
using DortaTor.Csa;

namespace DortaTor.IXNEBEX.EvalBoard.AD9779A
{
    public partial class UserInterface : EvalBoardDeviceUserControl
    {
        /// <summary>
        /// Controller passed to the constructor; each check for a DPG controller is made through
        /// RunIfType on it.
        /// </summary>
        IControllerDevice device;
        /// <summary>
        /// Stays null until InitializePanelAfterFpgaImageIsLoaded succeeds, and the play, stop,
        /// pause and completion handlers dereference it without a check.
        /// </summary>
        private ILvds lvdsInterface;
        /// <summary>
        /// Last synchronization mode seen by the timer. It starts at the enum's default value, so
        /// the first tick that reads a different mode calls device_SynchronizationModeChanged.
        /// </summary>
        private Enumerations.SynchronizationMode syncMode;
        List<IDataVector> availableFilesI = new List<IDataVector>();
        List<IDataVector> availableFilesQ = new List<IDataVector>();
        IDataVector noneFile = new NullVector();

        public UserInterface(IControllerDevice ixnebexDevice, string resourceName)
        {
            // Must run first, because it creates the buttons and selection boxes used below.
            this.InitializeComponent();

            device = ixnebexDevice;

            // Pause and idle pattern buttons are hidden by the designer; only a DPG controller
            // shows them.
            device.RunIfType<IDPGControllerDevice>(d =>
            {
                this.button_pause.Visible = true;
                this.button_idlePattern.Visible = true;
            });

            this.vectorSelectionBoxI.Initialize(device.FriendlyName);
            this.vectorSelectionBoxQ.Initialize(device.FriendlyName);
        }

        #region Properties

        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                // Builds a new one-entry array on every read.
                return new PortConfiguration[] { new PortConfiguration() { FileName = "LVCMOS-3.3V", DisplayName = "3.3V CMOS" } };
            }
        }

        public override IDataVector[] DataFilesI
        {
            get
            {
                // Passes straight through to the selection box; this class keeps no list of its
                // own.
                return this.vectorSelectionBoxI.DataVectors;
            }
            set
            {
                this.vectorSelectionBoxI.DataVectors = value;
            }
        }

        public override IDataVector[] DataFilesQ
        {
            get
            {
                return this.vectorSelectionBoxQ.DataVectors;
            }
            set
            {
                this.vectorSelectionBoxQ.DataVectors = value;
            }
        }

        #endregion Properties

        #region Public Methods

        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            // Any interface that is not ILvds is rejected: the user sees a message, then a
            // NotSupportedException leaves the panel with no event subscriptions and no running
            // timer.
            this.lvdsInterface = device.ConverterInterface as ILvds;
            if (lvdsInterface == null)
            {
                MessageBox.Show("LVDS Converter Interface is not supported by the controller board");
                throw new NotSupportedException("LVDS Converter Interface is not supported by the controller board");
            }

            // Subscribes before any download can start, so the asynchronous download reports
            // progress, completion and errors back to this control.
            this.lvdsInterface.DownloadDataVectorAsyncCompleted += this.device_DownloadDataVectorAsyncCompleted;
            this.lvdsInterface.DownloadDataVectorStatusUpdate += this.device_DownloadDataVectorStatusUpdate;
            this.lvdsInterface.DownloadDataVectorError += this.device_DownloadDataVectorError;

            device.RunIfType<IDPGControllerDevice>(d =>
            {
                // In slave mode the playback buttons are hidden, because the completion handler
                // starts playback itself.
                var visible = d.SynchronizationMode != Enumerations.SynchronizationMode.Slave;
                this.button_pause.Visible = visible;
                this.button_play.Visible = visible;
                this.button_stop.Visible = visible;
            });

            this.SetFrameSyncMode(this.lvdsInterface);

            // Started last, once lvdsInterface is set, because each tick reads it.
            this.timer_dcoDetect.Enabled = true;
        }

        #endregion Public Methods

        /// <summary>
        /// Sets the unit's frame sync mode for the board.
        /// </summary>
        protected virtual void SetFrameSyncMode(ILvds lvds)
        {
            // Virtual, so a derived board can choose another frame sync mode.
            lvds.FrameSyncMode = Enumerations.FrameSyncMode.Frame_Sync;
        }

        /// <summary>
        /// Sets the port width and starts the download of the I and Q vectors (an empty channel as zeros).
        /// </summary>
        protected virtual void DownloadVectors(ILvds lvds, IDataVector vectorI, IDataVector vectorQ)
        {
            // The port width is set before any data is sent.
            lvds.LVDSPortWidth = Enumerations.LVDSPortWidth.Bit8;

            var vectorDataI = vectorI.Data;
            var vectorDataQ = vectorQ.Data;
            int[,] data = new int[2, Math.Max(vectorDataI.Length, vectorDataQ.Length)];
            for (int k = 0; k < data.GetLength(1); k++)
            {
                if (k < vectorDataQ.Length)
                {
                    data[1, k] = Convert.ToInt32(vectorDataQ[k]);
                }
                else
                {
                    data[1, k] = 0;
                }
                if (k < vectorDataI.Length)
                {
                    data[0, k] = Convert.ToInt32(vectorDataI[k]);
                }
                else
                {
                    data[0, k] = 0;
                }
            }
            // Returns before the transfer ends; the outcome arrives through the three events
            // subscribed in InitializePanelAfterFpgaImageIsLoaded.
            lvds.DownloadDataVectorAsync<int>(data);
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes so the interface no longer calls into a disposed control; lvdsInterface
            // is null when initialization never ran.
            if (this.lvdsInterface != null)
            {
                this.lvdsInterface.DownloadDataVectorAsyncCompleted -= this.device_DownloadDataVectorAsyncCompleted;
                this.lvdsInterface.DownloadDataVectorStatusUpdate -= this.device_DownloadDataVectorStatusUpdate;
                this.lvdsInterface.DownloadDataVectorError -= this.device_DownloadDataVectorError;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Called from the timer only when the polled mode differs from the last one seen.
        /// </summary>
        void device_SynchronizationModeChanged(Enumerations.SynchronizationMode newMode)
        {
            var visible = newMode != Enumerations.SynchronizationMode.Slave;
            this.button_pause.Visible = visible;
            this.button_play.Visible = visible;
            this.button_stop.Visible = visible;
        }

        #region Event Handlers

        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            // The event can arrive off the UI thread, so the update is marshalled with Invoke. The
            // value must lie within the bar's range, which the designer leaves at the default 0 to
            // 100.
            if (this.progressBar_downloadProgress.InvokeRequired)
            {
                this.progressBar_downloadProgress.Invoke(() => { this.progressBar_downloadProgress.Value = percentComplete; });
                return;
            }

            this.progressBar_downloadProgress.Value = percentComplete;
        }

        private void device_DownloadDataVectorAsyncCompleted()
        {
            if (this.InvokeRequired)
            {
                // Re-enters itself on the UI thread, so everything below runs there.
                this.Invoke(() => { this.device_DownloadDataVectorAsyncCompleted(); });
                return;
            }

            this.device.RunIfType<IDPGControllerDevice>(d =>
            {
                if (d.SynchronizationMode == Enumerations.SynchronizationMode.Slave)
                {
                    if (this.lvdsInterface.DataClockDetected == false)
                    {
                        MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // This return leaves only the lambda, so the controls below are still
                        // restored even though slave playback never started.
                        return;
                    }

                    try
                    {
                        this.lvdsInterface.StartPlayback();
                    }
                    catch (TimeoutException ex)
                    {
                        // Only a timeout is caught here; any other exception from StartPlayback
                        // propagates out of the handler.
                        MessageBox.Show("A timeout error occurred while attempting to enter slave mode!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            });

            // Only play and download are re-enabled; pause and stop stay disabled until playback
            // starts.
            this.button_play.Enabled = true;
            this.button_download.Enabled = true;
            this.vectorSelectionBoxI.Enabled = true;
            this.vectorSelectionBoxQ.Enabled = true;

            this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
            this.button_idlePattern.Enabled = true;

            // Restarts the clock poll that button_download_Click stopped.
            this.timer_dcoDetect.Enabled = true;
            this.Cursor = Cursors.Default;
        }

        void device_DownloadDataVectorError(Exception ex)
        {
            MessageBox.Show("An error occurred while attempting to download the data vector:\n\n" + ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Restores the controls and cursor that the download disabled, without starting
            // playback.
            this.RestoreControlsAfterFailedDownload();
        }

        private void RestoreControlsAfterFailedDownload()
        {
            if (this.InvokeRequired)
            {
                // The error event may be raised off the UI thread, so the restore is re-run there.
                this.Invoke(() => { this.RestoreControlsAfterFailedDownload(); });
                return;
            }

            this.button_play.Enabled = true;
            this.button_download.Enabled = true;
            this.vectorSelectionBoxI.Enabled = true;
            this.vectorSelectionBoxQ.Enabled = true;

            this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
            this.button_idlePattern.Enabled = true;

            this.timer_dcoDetect.Enabled = true;
            this.Cursor = Cursors.Default;
        }

        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            // Skips polling while the whole control is disabled, which is its state when the
            // designer creates it.
            if (this.Enabled)
            {
                try
                {
                    // Any exception while reading the frequency or the mode is swallowed, and the
                    // display shows 0 Hz instead.
                    numericEdit_DCOfreq.Value = lvdsInterface.DataClockFrequency;

                    device.RunIfType<IDPGControllerDevice>(d =>
                    {
                        var dcoDetectedNewSyncMode = d.SynchronizationMode;
                        if (this.syncMode != dcoDetectedNewSyncMode)
                        {
                            this.syncMode = dcoDetectedNewSyncMode;
                            this.device_SynchronizationModeChanged(this.syncMode);
                        }
                    });
                }
                catch
                {
                    numericEdit_DCOfreq.Value = 0;
                }
            }
        }

        private void button_idlePattern_Click(object sender, EventArgs e)
        {
            device.RunIfType<IDPGControllerDevice>(d =>
                {
                    // Modal dialog owned by this control, disposed when it closes.
                    using (var form = new Form_idlePattern(d))
                    {
                        form.ShowDialog(this);
                    }
                });
        }

        private void button_download_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            // Both selections are empty: the user is warned and download is disabled until a new
            // selection re-enables it through vectorSelectionBox_VectorChangeCommitted.
            if (this.vectorSelectionBoxI.SelectedVector.Count() == 0 && this.vectorSelectionBoxQ.SelectedVector.Count() == 0)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.button_download.Enabled = false;
                this.Cursor = Cursors.Default;
                return;
            }

            // The clock poll is stopped for the whole download; only the completion handler or
            // the error path turns it back on.
            timer_dcoDetect.Enabled = false;

            // Every transport button and both selection boxes stay disabled until the completion
            // or error path restores them.
            this.button_pause.Enabled = false;
            this.button_play.Enabled = false;
            this.button_stop.Enabled = false;
            this.button_download.Enabled = false;
            this.vectorSelectionBoxI.Enabled = false;
            this.vectorSelectionBoxQ.Enabled = false;

            try
            {
                this.DownloadVectors(this.lvdsInterface, this.vectorSelectionBoxI.SelectedVector, this.vectorSelectionBoxQ.SelectedVector);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A failure before the async download starts never raises the completion event, so
                // the disabled state is undone here, without starting playback.
                this.RestoreControlsAfterFailedDownload();
            }
        }

        private void button_play_Click(object sender, EventArgs e)
        {
            // Playback needs a detected data clock; without one nothing changes.
            if (this.lvdsInterface.DataClockDetected == false)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                this.button_play.Enabled = false;
                this.button_download.Enabled = false;
                this.Cursor = Cursors.WaitCursor;

                this.lvdsInterface.StartPlayback();

                // Pause and stop are enabled only after StartPlayback returns without an
                // exception.
                this.button_pause.Enabled = true;
                this.button_stop.Enabled = true;
            }
            catch (TimeoutException ex)
            {
                // After a timeout only play is re-enabled; other exception types propagate once
                // the finally block has run.
                MessageBox.Show("A timeout error occured while attempting to start playback!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.button_play.Enabled = true;
            }
            finally
            {
                // Runs on every path, so download becomes available again whether or not playback
                // started.
                this.button_download.Enabled = true;
                this.Cursor = Cursors.Default;
            }
        }

        private void button_pause_Click(object sender, EventArgs e)
        {
            // Does nothing when the interface lacks the extended pause support.
            this.lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d =>
            {
                d.PausePlayback();
                this.button_play.Enabled = true;
                this.button_stop.Enabled = true;
                this.button_pause.Enabled = false;
            });
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            this.lvdsInterface.StopPlayback();
            this.button_pause.Enabled = false;
            this.button_play.Enabled = true;
            this.button_stop.Enabled = false;
        }

        private void vectorSelectionBox_VectorChangeCommitted(IDataVector newSelectedVector)
        {
            // Download is allowed when at least one of the two boxes holds a real vector, not the
            // none entry.
            this.button_download.Enabled = !this.vectorSelectionBoxI.NoneVectorSelected || !this.vectorSelectionBoxQ.NoneVectorSelected;
        }

        #endregion Event Handlers
    }
}
