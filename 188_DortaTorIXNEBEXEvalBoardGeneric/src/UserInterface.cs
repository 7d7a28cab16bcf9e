using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DortaTor.Vector.Common;
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.IdlePatternTool;
using DortaTor.IXNEBEX.Interfaces.Enumerations;

namespace DortaTor.IXNEBEX.EvalBoard.Generic
{
    public partial class UserInterface : EvalBoardDeviceUserControl
    {
        private IControllerDevice device;
        /// <summary>
        /// Null until InitializePanelAfterFpgaImageIsLoaded succeeds; the timer, download and
        /// playback handlers all dereference it.
        /// </summary>
        private ILvds lvdsInterface;

        private List<IDataVector> availableFilesI = new List<IDataVector>();
        private List<IDataVector> availableFilesQ = new List<IDataVector>();
        private IDataVector noneFile = new NullVector();
        /// <summary>
        /// Last synchronization mode seen by the timer. It starts at the enum's default value, so
        /// the first tick calls device_SynchronizationModeChanged only if the board reports a
        /// different mode.
        /// </summary>
        private SynchronizationMode syncMode;

        private string resourceName;

        /// <summary>
        /// InitializeComponent runs first so the designer's controls exist before anything touches
        /// them. The device's converter interface is not read here but later, in
        /// InitializePanelAfterFpgaImageIsLoaded.
        /// </summary>
        public UserInterface(IControllerDevice ixnebexDevice, String resourceName)
        {
            InitializeComponent();
            device = ixnebexDevice;
            this.resourceName = resourceName;
        }

        #region EvalBoardDeviceUserControl Overrides

        /// <summary>
        /// Offers exactly one port configuration, whose file name and display name are the same
        /// string.
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                return new PortConfiguration[]{new PortConfiguration{
                    FileName = "LVCMOS-3.3V",
                    DisplayName = "LVCMOS-3.3V"
                }};
            }
        }

        public override IDataVector[] DataFilesI
        {
            get
            {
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

        /// <summary>
        /// Detaches the three LVDS handlers whether or not disposing is true, so the interface no
        /// longer holds delegates into this control. If the panel was never initialized,
        /// lvdsInterface is null and this step is skipped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribe from events
            if (lvdsInterface != null)
            {
                lvdsInterface.DownloadDataVectorAsyncCompleted -= device_DownloadDataVectorAsyncCompleted;
                lvdsInterface.DownloadDataVectorStatusUpdate -= device_DownloadDataVectorStatusUpdate;
                lvdsInterface.DownloadDataVectorError -= device_DownloadDataVectorError;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Event Handlers
        #region Form control Events

        /// <summary>
        /// Initializes the panel with information that should only be available after the IXNEBEX FPGA image is downloaded.
        /// </summary>
        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            // The as cast yields null when the converter interface is not ILvds. The method then
            // shows a message and throws, leaving the events unsubscribed and the timer off.
            lvdsInterface = device.ConverterInterface as ILvds;
            if (lvdsInterface == null)
            {
                MessageBox.Show("LVDS Converter Interface is not supported by the controller board");
                throw new NotSupportedException("LVDS Converter Interface is not supported by the controller board");
            }

            // Subscribe to events
            lvdsInterface.DownloadDataVectorAsyncCompleted += device_DownloadDataVectorAsyncCompleted;
            lvdsInterface.DownloadDataVectorStatusUpdate += device_DownloadDataVectorStatusUpdate;
            lvdsInterface.DownloadDataVectorError += device_DownloadDataVectorError;

            // Applies the same visibility rule as device_SynchronizationModeChanged, but does not
            // update syncMode, so the first timer tick may call that handler again with an
            // unchanged mode.
            device.RunIfType<IDPGControllerDevice>(d =>
            {
                bool visible = d.SynchronizationMode != SynchronizationMode.Slave;
                this.button_pause.Visible = visible;
                this.button_play.Visible = visible;
                this.button_stop.Visible = visible;                
            });

            lvdsInterface.FrameSyncMode = FrameSyncMode.Frame_Sync;
            timer_dcoDetect.Enabled = true;  //detect when the DCO is available from the converter card
        }
        #endregion

        /// <summary>
        /// Called only from the timer tick when the polled mode changes. Slave hides play, pause
        /// and stop, and any other mode shows them; their Enabled state is left as it is.
        /// </summary>
        private void device_SynchronizationModeChanged(DortaTor.IXNEBEX.Interfaces.Enumerations.SynchronizationMode newMode)
        {
            // Hide/Show the play buttons depending on the board's synchronization mode
            bool visible = newMode != DortaTor.IXNEBEX.Interfaces.Enumerations.SynchronizationMode.Slave;
            this.button_pause.Visible = visible;
            this.button_play.Visible = visible;
            this.button_stop.Visible = visible;
        }

        #region Download File Event Handler(s)

        /// <summary>
        /// The percentage goes straight into the progress bar, through Invoke when raised off the
        /// UI thread. It must lie within the bar's Minimum..Maximum, which are left at the WinForms
        /// defaults of 0..100, or setting Value throws.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            if (progressBar_downloadProgress.InvokeRequired)
            {
                progressBar_downloadProgress.Invoke(new Action(() =>
                {
                    progressBar_downloadProgress.Value = percentComplete;
                }));
            }
            else
            {
                progressBar_downloadProgress.Value = percentComplete;
            }
        }

        /// <summary>
        /// The completion event can arrive off the UI thread, so it re-enters itself on the UI
        /// thread before touching any controls.
        /// </summary>
        private void device_DownloadDataVectorAsyncCompleted()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() =>
                {
                    device_DownloadDataVectorAsyncCompleted();
                }));

                return;
            }

            // In slave mode the playback buttons are hidden, so playback is started here as soon
            // as the download finishes. Without a detected data clock, a warning is shown and
            // playback stays off.
            device.RunIfType<IDPGControllerDevice>(d =>
            {
                if (d.SynchronizationMode == SynchronizationMode.Slave)
                {
                    if (!lvdsInterface.DataClockDetected)
                    {
                        MessageBox.Show("No Data Clock was detected. Slave download cannot finish.",
                            "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        try
                        {
                            lvdsInterface.StartPlayback();
                        }
                        catch (TimeoutException ex)
                        {
                            MessageBox.Show("A timeout error occurred while attempting to enter slave mode!\n\n" +
                               ex.Message,
                               "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            });

            // Play and download come back on, while pause and stop stay disabled as the download
            // click left them, even after slave playback has just started.
            button_play.Enabled = true;
            button_download.Enabled = true;
            this.vectorSelectionBoxI.Enabled = true;
            this.vectorSelectionBoxQ.Enabled = true;
            this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
            button_idlePattern.Enabled = true;
            this.timer_dcoDetect.Enabled = true;  //detect when the DCO is available from the converter card
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Re-enables the controls disabled at the start of the download after reporting, without
        /// starting playback.
        /// </summary>
        void device_DownloadDataVectorError(Exception ex)
        {
            // The message box appears on whichever thread raised the event; only the restore step
            // is marshalled to the UI thread.
            MessageBox.Show("An error occured while attempting to download the data vector:\n\n" +
                   ex.Message + "\n\nMany errors can be resolved by re-selecting the Port " +
                   "Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.",
                   "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

            RestoreControlsAfterFailedDownload();
        }

        /// <summary>
        /// Repeats the success path's re-enabling without any slave playback. It re-invokes itself
        /// on the UI thread when needed, so both the error event and the download click's catch
        /// block can call it.
        /// </summary>
        private void RestoreControlsAfterFailedDownload()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(RestoreControlsAfterFailedDownload));
                return;
            }

            button_play.Enabled = true;
            button_download.Enabled = true;
            this.vectorSelectionBoxI.Enabled = true;
            this.vectorSelectionBoxQ.Enabled = true;
            this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
            button_idlePattern.Enabled = true;
            this.timer_dcoDetect.Enabled = true;
            this.Cursor = Cursors.Default;
        }

        #endregion

        #region Form Control Event Handler(s)

        /// <summary>
        /// Does nothing while the panel is disabled, which is the designer's initial state. Any
        /// exception while reading the clock frequency or the sync mode, including a null
        /// lvdsInterface, is swallowed and the display shows 0 instead.
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            if (Enabled)
            {
                //display the result of data clock frequency measurement
                try
                {
                    numericEdit_DCOfreq.Value = lvdsInterface.DataClockFrequency;

                    device.RunIfType<IDPGControllerDevice>(d =>
                    {
                        var newSyncMode = d.SynchronizationMode;
                        if (syncMode != newSyncMode)
                        {
                            syncMode = newSyncMode;
                            device_SynchronizationModeChanged(syncMode);
                        }
                    });
                }
                catch
                {
                    numericEdit_DCOfreq.Value = 0;
                }
            }
        }

        /// <summary>
        /// Shows the idle-pattern dialog modally with the controller as IDPGControllerDevice, and
        /// disposes it through using once it closes.
        /// </summary>
        private void button_idlePattern_Click(object sender, EventArgs e)
        {
            device.RunIfType<IDPGControllerDevice>(d =>
            {
                using (Form_idlePattern f_idlePattern = new Form_idlePattern(d))
                {
                    f_idlePattern.ShowDialog(this);
                }
            });
        }

        private void button_download_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            // The download is refused only when both selected vectors report a Count() of zero.
            // The download button then stays disabled until
            // vectorSelectionBox_VectorChangeCommitted turns it back on.
            if ((vectorSelectionBoxI.SelectedVector.Count() == 0) && (vectorSelectionBoxQ.SelectedVector.Count() == 0))
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;
                this.Cursor = Cursors.Default;

                return;
            }

            timer_dcoDetect.Enabled = false;  //prevent spurious operation during Download

            //Disable the download / play / DataVectorBox controls until the download is complete
            button_pause.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;
            vectorSelectionBoxI.Enabled = false;
            vectorSelectionBoxQ.Enabled = false;

            // The port width is set to 16 bits before every download, matching the Resolution of
            // 16 that the designer gives both selection boxes. After the call the controls stay
            // disabled until the completion or error handler, or the catch below, restores them.
            try
            {
                // Configure the LVDS port to 16-bit mode
                lvdsInterface.LVDSPortWidth = LVDSPortWidth.Bit16;
                lvdsInterface.DownloadDataVectorAsync(this.vectorSelectionBoxI.SelectedVector, this.vectorSelectionBoxQ.SelectedVector);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occured while attempting to download vectors into the IXNEBEX:\n\n" +
                    ex.Message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // If the asynchronous call fails to start, no completion event arrives, so the UI
                // is restored directly, without starting playback.
                RestoreControlsAfterFailedDownload();
            }
        }

        private void button_play_Click(object sender, System.EventArgs e)
        {
            // Playback is refused without a detected data clock, before any button or cursor
            // changes.
            if (!lvdsInterface.DataClockDetected)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.",
                "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return;
            }

            // Download is disabled only while StartPlayback runs, and finally turns it back on
            // whatever happens. On a timeout, play is re-enabled and pause and stop stay off. Any
            // other exception type skips the catch, leaves play disabled and propagates after
            // finally runs.
            try
            {
                button_play.Enabled = false;
                button_download.Enabled = false;
                this.Cursor = Cursors.WaitCursor;

                lvdsInterface.StartPlayback();

                button_pause.Enabled = true;
                button_stop.Enabled = true;
            }
            catch (TimeoutException ex)
            {
                MessageBox.Show("A timeout error occurred while attempting to start playback!\n\n" +
                   ex.Message,
                   "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                button_play.Enabled = true;
            }
            finally
            {
                button_download.Enabled = true;
                this.Cursor = Cursors.Default;
            }
        }

        private void button_pause_Click(object sender, EventArgs e)
        {
            // The button states change only inside the lambda passed to RunIfType, together with
            // the PausePlayback call.
            lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d =>
            {
                d.PausePlayback();
                button_play.Enabled = true;
                button_stop.Enabled = true;
                button_pause.Enabled = false;
            });
        }

        private void button_stop_Click(object sender, System.EventArgs e)
        {
            // Stop re-enables play and disables pause and stop, and leaves download untouched.
            lvdsInterface.StopPlayback();
            this.button_pause.Enabled = false;
            this.button_play.Enabled = true;
            this.button_stop.Enabled = false;
        }

        /// <summary>
        /// Shared by both selection boxes, and newSelectedVector is not used. Download is enabled
        /// when either box has a vector other than none, and disabled when neither does.
        /// </summary>
        private void vectorSelectionBox_VectorChangeCommitted(IDataVector newSelectedVector)
        {
            if (vectorSelectionBoxI.NoneVectorSelected && vectorSelectionBoxQ.NoneVectorSelected)
                button_download.Enabled = false;
            else
                button_download.Enabled = true;
        }
        #endregion

        #endregion
    }
}
