/*
 * Drives a JESD204 transmit core from a WinForms panel: it sets the link parameters (lanes,
 * interpolation mode, subclass and trigger input), downloads the selected data vectors, starts and
 * stops playback, and polls hardware status. The constructor wires the vector boxes and subclass
 * options, but every hardware call goes through jesd204Core, which exists only after
 * InitializePanelAfterFpgaImageIsLoaded succeeds. ChangeOperatingMode writes the link parameters
 * to the core and caches m, l, s, f and np, which ValidateVector and CreateDownloadStateKey then
 * read. A timer reads line rate and SYNC state on each tick, can re-sync clocks when SYNC stays
 * down, and refreshes the controls from hardware every second tick. A download stops the timer,
 * runs DownloadVector on a BackgroundWorker, and on success stores a key of mode, link values and
 * vectors; the stale marker compares later keys against it.
 */
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using DortaTor.Vector.Common;
using DortaTor.Vector.Common.VectorChunker;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    internal partial class UserInterface : EvalBoardDeviceUserControl
    {
        /// <summary>
        /// Its ConverterInterface supplies jesd204Core, and its FriendlyName feeds the subclass
        /// options and the validation tooltip text.
        /// </summary>
        private IControllerDevice device;
        /// <summary>
        /// Null until InitializePanelAfterFpgaImageIsLoaded succeeds, yet almost every handler
        /// dereferences it.
        /// </summary>
        private IJESD204Core jesd204Core;
        /// <summary>
        /// Its StopCommunicating flag suppresses all polling in timer_dcoDetect_Tick.
        /// </summary>
        private IndividualUnitControl parentControl;
        private string evalBoardDevicePath;
        private EvalBoardDevice evalBoardDevice;
        /// <summary>
        /// Counts timer ticks with SYNC not High while auto PLL select is on. When SYNC is High it
        /// is set to 1002, so the first non-High tick afterwards (1002 &gt; 2) re-syncs at once.
        /// After a re-sync it restarts at 0, and the fourth non-High tick (0, 1 and 2 are not
        /// greater than 2; 3 is) triggers the next one.
        /// </summary>
        private uint syncJiggle;
        private uint maxSyncJiggle = 2;
        /// <summary>
        /// Tick counter for the control refresh. With a maximum of 2 it reaches 1 (not above 1) and
        /// then 2 (above 1), so the refresh runs on every second tick before being reset to 0.
        /// </summary>
        private uint controlUpdateInterval;
        private uint controlUpdateIntervalMax = 2;
        /// <summary>
        /// Ticks to keep the finished progress bar visible. Set to 2 on completion, the
        /// post-decrement test sees 2, then 1, then 0, so the bar clears on the third tick.
        /// </summary>
        private int holdProgress;
        private bool holdProgressPending;
        /// <summary>
        /// Warnings gathered during the last download. PostVectorDownloadHandling shows them in the
        /// tooltip, and an empty or blank value counts as a clean download.
        /// </summary>
        private string downloadStatusMsg = string.Empty;
        /// <summary>
        /// Key recorded after the last successful download. It stays empty until then, so the stale
        /// marker shows as soon as an operating mode is selected.
        /// </summary>
        private string downloadStateKey = string.Empty;

        // Jesd paramters
        private int m;
        /// <summary>
        /// These link values, together with m, hold what ChangeOperatingMode last wrote to the
        /// core. They stay zero until its first call.
        /// </summary>
        private int l;
        private int s;
        private int f;
        private int np;

        /// <summary>
        /// Built by SetupSubclassTriggerOptions and bound to comboBox_Subclass. Each entry pairs a
        /// subclass with a trigger-in mode and polarity, and the first entry is the fallback when
        /// the hardware state matches none of them.
        /// </summary>
        private List<SubclassTriggerOption> subclassTriggerOptions;

        /// <summary>
        /// Only the UI is prepared here; no member of jesd204Core is touched, because it does not
        /// exist yet.
        /// </summary>
        public UserInterface(IControllerDevice device, IndividualUnitControl parent, string evalBoardDevicePath, EvalBoardDevice evalBoardDevice)
        {
            this.InitializeComponent();
            this.evalBoardDevicePath = evalBoardDevicePath;
            this.evalBoardDevice = evalBoardDevice;
            // The SysRef checkbox appears only for boards that report external SYSREF support.
            this.checkBox_sysref.Visible = this.evalBoardDevice.SupportsExternalSysref;
            this.parentControl = parent;
            this.device = device;
            // Both boxes validate through ValidateVector, which returns null while this control is
            // disabled (it starts disabled in the designer).
            this.vectorSelectionBox1.Initialize("ADS7", ValidateVector);
            this.vectorSelectionBox2.Initialize("ADS7", ValidateVector);
            this.vectorSelectionBox1.VectorChangeCommitted += vectorSelectionBox1_VectorChangeCommitted;
            this.vectorSelectionBox2.VectorChangeCommitted += vectorSelectionBox2_VectorChangeCommitted;

            // The indicators stay hidden until a download, a length mismatch or a configuration
            // change shows them.
            labelDownloadedVectorStatus.Visible = false;
            this.labelSelectedVectorsStatus.Visible = false;
            this.label_staleVector.Visible = false;

            // Must run before the DataSource is assigned, and after device is set, because it
            // reads device.FriendlyName.
            SetupSubclassTriggerOptions();

            // The display and value members are set before DataSource, so the list shows each
            // option's Description rather than the type name.
            this.comboBox_Subclass.DisplayMember = "Description";
            this.comboBox_Subclass.ValueMember = "Mode";
            this.comboBox_Subclass.DataSource = subclassTriggerOptions;
            // Index 0 is the continuous "Subclass 0" option.
            this.comboBox_Subclass.SelectedIndex = 0;
            this.lDownloadProgress.Text = string.Empty;
        }

        public override PortConfiguration[] ValidPortConfigurations => new PortConfiguration[] { new PortConfiguration { FileName = "JESD", DisplayName = "JESD" } };

        /// <summary>
        /// All the files loaded into the IXNEBEX for playback
        /// </summary>
        public override IDataVector[] DataFilesI
        {
            get => throw new NotSupportedException();
            set
            {
                vectorSelectionBox1.DataVectors = value;
                vectorSelectionBox2.DataVectors = value;
            }
        }

        /// <summary>
        /// Ignored: the Q box draws its choices from the list passed to DataFilesI.
        /// </summary>
        public override IDataVector[] DataFilesQ
        {
            get { throw new NotSupportedException(); }
            set { }
        }

        /// <summary>
        /// Initializes the device UI after an FPGA image is loaded
        /// </summary>
        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            // Read in the finally block to decide whether the first vector box becomes usable.
            bool initialized = false;
            try
            {
                // A controller without a JESD204 interface yields null here. The user sees a
                // message, and the throw lands in the catch below, which only traces it.
                this.jesd204Core = this.device.ConverterInterface as IJESD204Core;
                if (this.jesd204Core == null)
                {
                    MessageBox.Show("JESD Converter Interface is not supported by the controller board");
                    throw new NotSupportedException("JESD Converter Interface is not supported by the controller board");
                }

                jesd204Core.Tx.SetSignalLAPort("SYNC0", 1);
                jesd204Core.Tx.SetSignalLAPort("SYSREF", 0);
                // One framer. The timer reads SYNC from Framers[0] only.
                this.jesd204Core.Tx.FramerCount = 1;
                this.jesd204Core.Tx.Subclass = SubclassMode.Zero;
                this.jesd204Core.Tx.EnableSysRefSourcing = true;

                // Must precede ChangeOperatingMode, which reads the mode, lane count and subclass
                // selections that this call sets.
                InitComboBoxes();
                this.ChangeOperatingMode();
                checkBox_scrambling.Checked = this.jesd204Core.Tx.Scrambling;
                // The handler is detached so that copying the hardware value into the box does not
                // write back to EnableSysRefSourcing.
                this.checkBox_sysref.CheckedChanged -= this.checkBox_sysref_CheckedChanged;
                this.checkBox_sysref.Checked = jesd204Core.Tx.EnableSysRefSourcing;
                this.checkBox_sysref.CheckedChanged += this.checkBox_sysref_CheckedChanged;
                this.checkBox_AutoJiggle.Visible = evalBoardDevice.EnableAutoPllSelectOption;
                this.checkBox_AutoJiggle.Checked = evalBoardDevice.IntialAutoPllSelect;
                this.checkBox_EnableTx.Checked = jesd204Core.Tx.Enable;
                // The board's refresh interval replaces the 500 ms set in the designer; enabling
                // the timer starts polling.
                this.timer_dcoDetect.Interval = evalBoardDevice.RefreshInterval;
                this.timer_dcoDetect.Enabled = true;

                // Pulse matches the unchecked Trig Out box on the next line. The timer later keeps
                // the box in step with the hardware mode.
                jesd204Core.Tx.TriggerOutMode = TriggerOutMode.Pulse;
                checkBox_SyncOut.Checked = false;
                initialized = true;
            }
            catch (Exception ex)
            {
                // Failures are only traced: the panel stays up, and vector box 1 remains disabled.
                Trace.WriteLine("Error occurred enabling eval board\n" + ex.Message);
            }
            finally
            {
                // The first vector box is enabled only when initialization succeeded.
                this.vectorSelectionBox1.Enabled = initialized;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Shows the "*" marker when the current mode, link values or vectors differ from the key
        /// stored at the last successful download. The marker is greyed out whenever the download
        /// button is disabled.
        /// </summary>
        private void SetVectorIsStaleIndicator()
        {
            if (this.comboBox_operatingMode.SelectedItem != null)
            {
                var newKey = CreateDownloadStateKey();
                this.label_staleVector.Visible = newKey != this.downloadStateKey;
                this.label_staleVector.Enabled = this.button_download.Enabled;
            }
            else
            {
                this.label_staleVector.Visible = false;
            }
        }

        /// <summary>
        /// Timer tick event that polls the hardware devices for status. It is
        /// enabled from when the FPGA is downloaded until the device is disconnected
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            try
            {
                // Polling is skipped while this control is disabled or the parent has asked to
                // stop communicating.
                if (this.Enabled && !this.parentControl.StopCommunicating)
                {
                    if (this.holdProgressPending)
                    {
                        // The post-decrement means the clear happens on the tick when the value
                        // reaches 0 (see holdProgress).
                        if (this.holdProgress-- == 0)
                        {
                            this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
                            this.lDownloadProgress.Text = string.Empty;
                            this.holdProgressPending = false;
                        }
                    }

                    // Read the DCO clock frequency to determine if the MasterClock has been changed
                    try
                    {
                        // The line rate is divided by 1e9 and shown with up to two decimals. For
                        // example, 12500000000 becomes "12.5 Gbps".
                        this.textBox_dcoFreq.Text = (jesd204Core.Tx.LineRate / (double)1.0e9).ToString("0.##") + " Gbps";
                    }
                    catch (Exception ex)
                    {
                        // A failed read is shown in the text box itself instead of ending the
                        // tick.
                        if (this.device == null)
                        {
                            this.textBox_dcoFreq.Text = "device is null";
                        }
                        else
                        {
                            this.textBox_dcoFreq.Text = "Error: " + ex.Message;
                        }
                    }

                    try
                    {
                        var syncState = jesd204Core.Tx.Framers[0].SyncState;
                        // Maps High, Low and Toggling to the OK, error and warning icons. Any
                        // other state clears the image and disables the box.
                        if (syncState == SyncState.High)
                        {
                            this.pictureBox_syncStatus.Image = AD9162.Properties.Resources._109_AllAnnotations_Default_24x24_72;
                            toolTip1.SetToolTip(pictureBox_syncStatus, "SYNC is High (Link is up)");
                            this.pictureBox_syncStatus.Enabled = true;
                        }
                        else if (syncState == SyncState.Low)
                        {
                            this.pictureBox_syncStatus.Image = AD9162.Properties.Resources._109_AllAnnotations_Error_24x24_72;
                            toolTip1.SetToolTip(pictureBox_syncStatus, "SYNC is Low (Link is down)");
                            this.pictureBox_syncStatus.Enabled = true;
                        }
                        else if (syncState == SyncState.Toggling)
                        {
                            this.pictureBox_syncStatus.Image = AD9162.Properties.Resources._109_AllAnnotations_Warning_24x24_72;
                            toolTip1.SetToolTip(pictureBox_syncStatus, "SYNC is Toggling");
                            this.pictureBox_syncStatus.Enabled = true;
                        }
                        else
                        {
                            this.pictureBox_syncStatus.Image = null;
                            toolTip1.SetToolTip(pictureBox_syncStatus, "Unknown SYNC status");
                            this.pictureBox_syncStatus.Enabled = false;
                        }


                        // Auto PLL select: after enough non-High ticks (see syncJiggle), Tx is
                        // disabled, clocks are re-synced, and Tx is restored to its previous
                        // enable state.
                        if (checkBox_AutoJiggle.Checked)
                        {
                            if (syncState == SyncState.High)
                            {
                                this.syncJiggle = maxSyncJiggle + 1000;
                            }
                            else if (this.syncJiggle++ > maxSyncJiggle)
                            {
                                var isTxEnabled = jesd204Core.Tx.Enable;
                                jesd204Core.Tx.Enable = false;
                                jesd204Core.Tx.SyncClocks(true);    
                                jesd204Core.Tx.Enable = isTxEnabled;
                                this.syncJiggle = 0;

                                // Blocks the UI thread for 100 ms between SyncClocks(true) and
                                // SyncClocks(false).
                                System.Threading.Thread.Sleep(100);

                                jesd204Core.Tx.SyncClocks(false);
                            }
                        }
                        // A failure anywhere in this refresh skips the rest of it. Because the
                        // counter reset is skipped too, the refresh is retried on every following
                        // tick until it completes.
                        try
                        {
                            ++controlUpdateInterval;
                            if (controlUpdateInterval > (controlUpdateIntervalMax - 1))
                            {
                                // Assigning Checked values raises the CheckedChanged handlers,
                                // which write these same values back to the core.
                                checkBox_EnableTx.Checked = jesd204Core.Tx.Enable;
                                // A SelectedItem assignment in code does not raise
                                // SelectionChangeCommitted, so this refresh does not rerun
                                // ChangeOperatingMode.
                                comboBox_Subclass.SelectedItem = GetSubclassTriggerOption();
                                // The trigger status appears only when trigger-in is not
                                // continuous. It reads "Trg'd" or "---" followed by the status
                                // value.
                                label_TriggerStatus.Visible = jesd204Core.Tx.TriggerInMode != TriggerInMode.Continuous;
                                label_TriggerStatus.Text = (jesd204Core.Tx.TriggerInIsTriggered ? "Trg'd" : "---")
                                    + " " + jesd204Core.Tx.TriggerInStatus.ToString();
                                checkBox_scrambling.Checked = jesd204Core.Tx.Scrambling;
                                checkBox_sysref.Checked = jesd204Core.Tx.EnableSysRefSourcing;
                                checkBox_SyncOut.Checked = jesd204Core.Tx.TriggerOutMode == TriggerOutMode.Periodic;
                                SetVectorIsStaleIndicator();
                                UpdateVectorStatus();
                                controlUpdateInterval = 0;
                            }
                        }
                        catch { }
                    }
                    catch (Exception)
                    {
                        // If the SYNC read fails, the icon keeps its last image but is disabled.
                        toolTip1.SetToolTip(this.pictureBox_syncStatus, "Unknown SYNC status");
                        this.pictureBox_syncStatus.Enabled = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Event that occurs when the "Download" button is clicked. This event it responsible for validating the selected data files
        /// and collecting them into a VectorChunking array before distibuting them to the JESD204Core for downloading via DMA to external
        /// SRAM
        /// </summary>
        private void button_download_Click(object sender, EventArgs e)
        {

            // The status timer is stopped for the whole download. It is restarted in
            // PostVectorDownloadHandling, both on success and on error. If validation fails it
            // restarts the timer before returning early.
            this.timer_dcoDetect.Enabled = false;
            // "1X" sends the single vector from box 1. ">1X" sends two vectors, with box 1 first
            // and box 2 second.
            string operatingMode = (string)this.comboBox_operatingMode.SelectedItem; // 1X or >1X

            // Returns early with the cursor reset and the timer restarted, because
            // PostVectorDownloadHandling is not reached on this path.
            if (!this.ValidVectorSelected(operatingMode))
            {
                MessageBox.Show("Please select a valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Cursor = Cursors.Default;
                this.timer_dcoDetect.Enabled = true;
                return;
            }

            this.Cursor = Cursors.WaitCursor;
            this.progressBar_downloadProgress.Value = 33;
            this.lDownloadProgress.Text = "Starting download...";
            // Lets the bar and label repaint before the blocking preparation below.
            Application.DoEvents();

            // Disables all controls during the download. PostVectorDownloadHandling re-enables
            // them and restarts the timer.
            this.PreVectorDownloadHandling();

            try
            {
                ushort[][] dataVector = null;
                var vectorI = this.vectorSelectionBox1.SelectedVector.Count();
                // In 1X the Q count is 0, so the mismatch check below is skipped.
                var vectorQ = operatingMode == "1X" ? 0 : this.vectorSelectionBox2.SelectedVector.Count();
                bool hasVectorWarning = false;
                string downloadStatusMessages = string.Empty;
                string vectorValidationError;
                if (operatingMode != "1X" && vectorI != vectorQ)
                {
                    downloadStatusMessages = downloadStatusMessages + "Vectors have been padded with zeros due to length mismatches." + Environment.NewLine;
                    hasVectorWarning = true;
                }

                if (operatingMode == "1X")
                {
                    // These zero-filled arrays only give VectorIsValid the right shape and length;
                    // the real samples travel through the chunkers.
                    dataVector = new ushort[1][];
                    dataVector[0] = new ushort[vectorI];
                }
                else
                {
                    dataVector = new ushort[2][];
                    var vectorLength = Math.Max(vectorI, vectorQ);
                    dataVector[0] = new ushort[vectorLength];
                    dataVector[1] = new ushort[vectorLength];
                }

                // A failed check adds a warning but does not stop the download.
                if (!jesd204Core.Tx.VectorIsValid(dataVector, out vectorValidationError))
                {
                    downloadStatusMessages = downloadStatusMessages + vectorValidationError + Environment.NewLine;
                    hasVectorWarning = true;
                }

                this.downloadStatusMsg = hasVectorWarning ? downloadStatusMessages : string.Empty;

                IVectorChunker[] dataFiles = null;
                if (operatingMode == "1X")
                {
                    dataFiles = this.CreateVectorChunkers(new[] { vectorSelectionBox1.SelectedVector });
                }
                else
                {
                    dataFiles = this.CreateVectorChunkers(new[] { vectorSelectionBox1.SelectedVector, vectorSelectionBox2.SelectedVector });
                }

                // Cancellation is not supported, so the worker always runs until DownloadVector
                // returns or throws.
                BackgroundWorker bgw = new BackgroundWorker()
                {
                    WorkerReportsProgress = true,
                    WorkerSupportsCancellation = false
                };

                bgw.DoWork += new DoWorkEventHandler(bgw_DoWork);
                // Created on the UI thread, the worker raises ProgressChanged and
                // RunWorkerCompleted there, so these lambdas may touch controls.
                bgw.ProgressChanged += (sender1, e1) =>
                {
                    this.progressBar_downloadProgress.Value = e1.ProgressPercentage;
                    if (e1.UserState != null)
                    {
                        this.lDownloadProgress.Text = (string)e1.UserState;
                    }
                };
                // A Result of "OK" means success. Anything else is the exception text from
                // bgw_DoWork, which is shown to the user and marks the download as failed.
                bgw.RunWorkerCompleted += (sender1, e1) =>
                {
                    if ((string)e1.Result != "OK")
                    {
                        MessageBox.Show((string)e1.Result, "IXNEBEXDownloader", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Maximum;
                    this.holdProgressPending = true;
                    // Keeps the full bar on screen for a few ticks (see holdProgress) before the
                    // timer clears it.
                    this.holdProgress = 2;
                    this.lDownloadProgress.Text = (string)e1.Result != "OK" ? "Failed" : "Done";
                    this.Cursor = Cursors.Default;
                    // Passing true on failure leaves downloadStateKey and the loaded-vector icon
                    // unchanged.
                    this.PostVectorDownloadHandling((string)e1.Result != "OK");
                };
                bgw.RunWorkerAsync(dataFiles);
            }
            catch (Exception ex)
            {
                // Covers errors raised before the worker starts, such as during chunker creation.
                MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.PostVectorDownloadHandling(true);
            }
        }

        /// <summary>
        /// Handles the execution of the background worked TxDacCore.DownloadVector(dataFiles, bgw);
        /// Any exceptions will be captured here and then assigned to the BGW Result which will then also be checked
        /// in the completed event
        /// </summary>
        /// <remarks>
        /// This method is needed because DownloadVector call uses Sleep funcationality which will hang the main application thread
        /// causing it to come off as non-responsive by the OS.  BGW doesn't have exception handling by bad exceptions can bring down the entire
        /// application.  This keeps the main application alive and allows the exceptions to be handled in a consistant manner.
        /// </remarks>
        private void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread, so it touches no controls and reports only through the
            // worker and e.Result.
            IVectorChunker[] dataFiles = (IVectorChunker[])e.Argument;

            string downloadResult = "OK";
            try
            {
                jesd204Core.Tx.SetupDmaOnDownloadVector = true;
                // The worker is passed so DownloadVector can report progress. 33 matches the bar
                // value set before the worker started.
                jesd204Core.Tx.DownloadVector(dataFiles, (BackgroundWorker)sender, 33, 2.0 / 3.0, 0);
            }
            catch (Exception ex)
            {
                // The message becomes the result, and the completed handler shows it in an error
                // box.
                e.Result = ex.Message;
                return;
            }

            // A Tx that was running is disabled and enabled again after the download; a stopped Tx
            // stays stopped.
            if (jesd204Core.Tx.Enable)
            {
                jesd204Core.Tx.Enable = false;
                jesd204Core.Tx.Enable = true;
            }

            e.Result = downloadResult;
        }

        /// <summary>
        /// A vector counts as selected only if it is non-null and its DisplayName is not "None".
        /// Box 2 is checked only outside 1X mode.
        /// </summary>
        private bool ValidVectorSelected(string operatingMode)
        {
            bool valid = false;

            valid = this.vectorSelectionBox1.SelectedVector != null && this.vectorSelectionBox1.SelectedVector.DisplayName != "None";

            if (valid && operatingMode != "1X")
            {
                valid = this.vectorSelectionBox2.SelectedVector != null && this.vectorSelectionBox2.SelectedVector.DisplayName != "None";
            }

            return valid;
        }

        private void PreVectorDownloadHandling()
        {
            // panel1 holds the whole group box, so this disables every control in it.
            this.panel1.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;
            this.vectorSelectionBox1.Enabled = false;
            this.vectorSelectionBox2.Enabled = false;
        }

        /// <summary>
        /// isCancel is true on any failure. Play and stop are set from the live Tx.Enable, while
        /// download and the vector boxes are always re-enabled.
        /// </summary>
        private void PostVectorDownloadHandling(bool isCancel)
        {
            if (!jesd204Core.Tx.Enable)
            {
                button_play.Enabled = true;
                button_stop.Enabled = false;
            }
            else
            {
                button_play.Enabled = false;
                button_stop.Enabled = true;
            }

            button_download.Enabled = true;
            this.panel1.Enabled = true;
            this.vectorSelectionBox1.Enabled = true;
            this.vectorSelectionBox2.Enabled = true;

            if (!isCancel)
            {
                // Recording the key clears the stale marker until the mode, link values or vectors
                // change again.
                this.downloadStateKey = CreateDownloadStateKey();
                // A blank message gets the green check and a tooltip listing lanes and
                // interpolation mode. Otherwise the warning icon shows the collected messages.
                if (this.downloadStatusMsg.Trim().Length == 0)
                {
                    this.labelDownloadedVectorStatus.Image = AD9162.Properties.Resources.green_check_ok_16x16;
                    this.toolTip2.ToolTipTitle = "Loaded Vector OK";
                    toolTip2.ToolTipIcon = ToolTipIcon.Info;
                    var interpolation = this.comboBox_operatingMode.SelectedItem != null ? (string)this.comboBox_operatingMode.SelectedItem : "?";
                    var lanes = this.comboBox_laneCount.SelectedItem != null ? (string)this.comboBox_laneCount.SelectedItem : "?";

                    this.toolTip2.SetToolTip(this.labelDownloadedVectorStatus,
                         $"The current loaded vector is ok.\nLanes: {lanes} Interp: {interpolation}");
                    this.labelDownloadedVectorStatus.Show();
                }
                else
                {
                    this.labelDownloadedVectorStatus.Image = AD9162.Properties.Resources.WarningHS;
                    this.toolTip2.ToolTipTitle = "Loaded Vector Warning";
                    toolTip2.ToolTipIcon = ToolTipIcon.Warning;
                    this.toolTip2.SetToolTip(this.labelDownloadedVectorStatus, this.downloadStatusMsg);
                    this.labelDownloadedVectorStatus.Show();
                }
            }

            // After a worker completion holdProgressPending is already true, so the full bar stays
            // until the timer clears it.
            if (!holdProgressPending)
            {
                this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
            }
            this.timer_dcoDetect.Enabled = true;
        }

        private void button_play_Click(object sender, EventArgs e)
        {
            // Test DCO frequency
            if (jesd204Core.Tx.LineRate == 0)
            {
                // A line rate of 0 means no JESD204 clock, so Tx is not enabled.
                MessageBox.Show("No JESD204 clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            jesd204Core.Tx.Enable = true;
            button_play.Enabled = false;
            button_stop.Enabled = true;
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            jesd204Core.Tx.Enable = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        /// <summary>
        /// Selecting any vector in box 1 enables download; these handlers never disable it.
        /// </summary>
        private void vectorSelectionBox1_VectorChangeCommitted(IDataVector newSelectedVector)
        {
            if (this.vectorSelectionBox1.SelectedVector != null)
            {
                button_download.Enabled = true;
            }

            this.UpdateVectorStatus();
        }

        private void vectorSelectionBox2_VectorChangeCommitted(IDataVector newSelectedVector)
        {
            // Box 1 is checked here as well, because it is required in both modes.
            if (this.vectorSelectionBox1.SelectedVector != null)
            {
                button_download.Enabled = true;
            }

            this.UpdateVectorStatus();
        }

        /// <summary>
        /// Shows the mismatch warning only in "&gt;1X" with both vectors present and of different
        /// lengths. For example, 1000 and 1200 samples produce a tooltip saying both will hold 1200
        /// samples.
        /// </summary>
        private void UpdateVectorStatus()
        {
            // In ">1X" mode Count() is called on both only when both selection boxes have a
            // SelectedVector.
            if ((string)this.comboBox_operatingMode.SelectedItem == "1X")
            {
                this.labelSelectedVectorsStatus.Hide();
            }
            else if (this.vectorSelectionBox1.SelectedVector == null || this.vectorSelectionBox2.SelectedVector == null)
            {
                this.labelSelectedVectorsStatus.Hide();
            }
            else
            {
                var lengthI = this.vectorSelectionBox1.SelectedVector.Count();
                var lengthQ = this.vectorSelectionBox2.SelectedVector.Count();
                var lengthMax = Math.Max(lengthI, lengthQ);
                if (lengthI != lengthQ)
                {
                    this.labelSelectedVectorsStatus.Show();
                    this.toolTip3.ToolTipIcon = ToolTipIcon.Warning;
                    this.toolTip3.ToolTipTitle = "Vector Length Mismatch";
                    this.toolTip3.SetToolTip(this.labelSelectedVectorsStatus,
                        "Selected vectors are not the same length and will be padded with zeros when downloaded.\nAll vectors will contain " + lengthMax.ToString() + " samples.");
                }
                else
                {
                    this.labelSelectedVectorsStatus.Hide();
                }
            }
        }

        private void comboBox_operatingMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            this.ChangeOperatingMode();
        }

        private void comboBox_Subclass_SelectionChangeCommitted(object sender, EventArgs e)
        {
            this.ChangeOperatingMode();
        }

        /// <summary>
        /// Applies the subclass and trigger option first, then the board's lane setup, then the
        /// link parameters for the selected mode. Both mode and subclass changes come here.
        /// </summary>
        private void ChangeOperatingMode()
        {
            SetSubclassTriggerOption((SubclassTriggerOption)comboBox_Subclass.SelectedItem);

            evalBoardDevice.ConfigureJESDLanes(jesd204Core);

            switch ((string)this.comboBox_operatingMode.SelectedItem)
            {
                case "1X":
                    this.comboBox_laneCount.Enabled = false;
                    // 1X always uses 8 lanes, and the lane box is locked to match.
                    comboBox_laneCount.SelectedItem = "8";
                    this.jesd204Core.Tx.L = l = 8;
                    this.jesd204Core.Tx.M = m = 1;
                    this.jesd204Core.Tx.F = f = 1;
                    this.jesd204Core.Tx.S = s = 4;
                    this.jesd204Core.Tx.K = 32;
                    this.jesd204Core.Tx.N = 16; // Bits/Sample
                    this.jesd204Core.Tx.Np = np = 16;

                    this.vectorSelectionBox2.Visible = false;
                    label1.Visible = false;

                    break;
                case ">1X":
                    this.comboBox_laneCount.Enabled = true;
                    // Requires a lane-count selection, which InitComboBoxes sets.
                    int laneCountValue = System.Convert.ToInt32(this.comboBox_laneCount.SelectedItem.ToString());
                    int newF = 0;
                    int newS = 0;

                    // For example, 4 lanes gives F = 1 and S = 1, and 6 lanes gives F = 2 and S =
                    // 3.
                    this.FindFandSFromLaneCount(laneCountValue, out newF, out newS);
                    this.jesd204Core.Tx.L = l = laneCountValue;
                    this.jesd204Core.Tx.M = m = 2;
                    this.jesd204Core.Tx.F = f = newF;
                    this.jesd204Core.Tx.S = s = newS;
                    this.jesd204Core.Tx.K = 32;
                    this.jesd204Core.Tx.N = 16; // Bits / Sample
                    this.jesd204Core.Tx.Np = np = 16;
                    this.vectorSelectionBox2.Visible = true;
                    this.label1.Visible = true;
                    break;
            }

            // A running Tx is disabled and re-enabled after the new parameters are written; a
            // stopped one stays off.
            if (jesd204Core.Tx.Enable)
            {
                jesd204Core.Tx.Enable = false;
                jesd204Core.Tx.Enable = true;
            }

            this.vectorSelectionBox1.Invalidate(true); //this causes it to re-validate the vector
            this.vectorSelectionBox2.Invalidate(true);
        }

        private void checkBox_scrambling_CheckedChanged(object sender, EventArgs e)
        {
            this.jesd204Core.Tx.Scrambling = this.checkBox_scrambling.Checked;
        }

        private void checkBox_sysref_CheckedChanged(object sender, EventArgs e)
        {
            this.jesd204Core.Tx.EnableSysRefSourcing = checkBox_sysref.Checked;
        }

        private void InitComboBoxes()
        {
            // Index 0 is "1X".
            this.comboBox_operatingMode.SelectedIndex = 0;
            // The core's L is raised by one before it is matched against the list. For example, an
            // L of 7 selects "8".
            string lString = (this.jesd204Core.Tx.L + 1).ToString();
            this.comboBox_laneCount.SelectedItem = lString;
            // Any subclass other than Zero selects index 1.
            this.comboBox_Subclass.SelectedIndex = jesd204Core.Tx.Subclass == SubclassMode.Zero ? 0 : 1;
        }

        /// <summary>
        /// Lookup table from lane count to F and S, covering the six counts the lane box offers.
        /// Any other count leaves both at 0.
        /// </summary>
        private void FindFandSFromLaneCount(int laneCount, out int f, out int s)
        {
            f = 0;
            s = 0;

            switch (laneCount)
            {
                case 8:
                    f = 1;
                    s = 2;
                    break;

                case 6:
                    f = 2;
                    s = 3;
                    break;

                case 4:
                    f = 1;
                    s = 1;
                    break;

                case 3:
                    f = 4;
                    s = 3;
                    break;

                case 2:
                    f = 2;
                    s = 1;
                    break;

                case 1:
                    f = 4;
                    s = 1;
                    break;

                default:
                    break;
            }
        }

        private void button_Resync_Click(object sender, EventArgs e)
        {
            // Only SyncClocks(true) is issued here, unlike the auto path in the timer, which
            // follows it with SyncClocks(false) after 100 ms.
            jesd204Core.Tx.SyncClocks(true);
        }

        private void checkBox_EnableTx_CheckedChanged(object sender, EventArgs e)
        {
            jesd204Core.Tx.Enable = checkBox_EnableTx.Checked;
        }

        private void comboBox_laneCount_DropDown(object sender, EventArgs e)
        {
            // Polling pauses while this list is open and resumes when it closes.
            timer_dcoDetect.Enabled = false;
        }

        private void comboBox_laneCount_DropDownClosed(object sender, EventArgs e)
        {
            timer_dcoDetect.Enabled = true;
        }

        private void comboBox_operatingMode_DropDown(object sender, EventArgs e)
        {
            timer_dcoDetect.Enabled = false;
        }

        private void comboBox_operatingMode_DropDownClosed(object sender, EventArgs e)
        {
            timer_dcoDetect.Enabled = true;
        }

        private void comboBox_Subclass_DropDown(object sender, EventArgs e)
        {
            // Pausing the timer also stops its refresh from reassigning the subclass selection
            // while the list is open.
            timer_dcoDetect.Enabled = false;
        }

        private void comboBox_Subclass_DropDownClosed(object sender, EventArgs e)
        {
            timer_dcoDetect.Enabled = true;
        }

        /// <summary>
        /// Returns null while the control is disabled. Otherwise it checks the sample count against
        /// limits that GetVectorSamplesPerDac derives from the cached link values.
        /// </summary>
        private ClientData ValidateVector(VectorSelectionBox vsb, IDataVector dv, string txt)
        {
            if (!Enabled)
                return null;

            // Ensure sample count is a multiple of the samples per DAC and is larger than the minimum sample count.
            string opMode = (string)this.comboBox_operatingMode.SelectedItem;  // 1X or >1X
            var sampleCount = dv.Count();
            int samplesPerDac, minSamples;

            jesd204Core.Tx.GetVectorSamplesPerDac(m, l, s, f, np, out samplesPerDac, out minSamples);

            // The count must be strictly above the minimum and a multiple of samplesPerDac. "None"
            // always passes.
            bool isOK = dv.DisplayName.EqualsIgnoreCase("None") || (sampleCount > minSamples && (sampleCount % samplesPerDac) == 0);
            var toolTipTxt = new ClientData { IsOK = isOK, Text = string.Empty, ToolTipIcon = ToolTipIcon.None, Level = string.Empty, Title = string.Empty };

            if (!isOK)
            {
                // Next multiple above the current count. For example, 1000 samples with
                // samplesPerDac 32 gives (31 + 1) × 32 = 1024.
                var possibleSampleCount = (sampleCount / samplesPerDac + 1) * samplesPerDac;
                toolTipTxt.ToolTipIcon = ToolTipIcon.Info;
                toolTipTxt.Level = "Serious";
                toolTipTxt.Title = "Vector Discontinuity";
                toolTipTxt.Text = "The number of DAC samples (" + sampleCount.ToString() + ") for the vector is non-ideal based on the current JESD204 link configuration and " +
                device.FriendlyName + " constraints. " +
                "\nIt could result in a bad spectrum due to the discontinuity at the end of the vector.\n" +
                "\nFor this JESD204 configuration, the number of samples per dac should be a multiple of " + samplesPerDac.ToString() + ". Minimum sample size is " + minSamples.ToString() + "." +
                "\n\nConsider using a Record Length of " + possibleSampleCount.ToString();
            }

            return toolTipTxt;
        }

        /// <summary>
        /// The key covers the mode string, the cached link values in the order m, l, f, s, np (for
        /// example "1X|1,8,1,4,16|"), and both vectors. Box 2 is included even in 1X, so changing
        /// the hidden Q selection also marks the download stale.
        /// </summary>
        private string CreateDownloadStateKey()
        {
            var stateBuilder = new System.Text.StringBuilder();
            var opMode = (string)this.comboBox_operatingMode.SelectedItem;
            stateBuilder.Append(opMode); // 1X or >1X
            // The link values are appended separated by commas, so different link settings give
            // different keys.
            stateBuilder.Append("|" + string.Join(",", m, l, f, s, np) + "|");

            var dvI = vectorSelectionBox1.SelectedVector;
            stateBuilder.Append(CreateDataVectorStateKey(dvI));

            var dvQ = vectorSelectionBox2.SelectedVector;
            stateBuilder.Append(CreateDataVectorStateKey(dvQ));

            return stateBuilder.ToString();
        }

        /// <summary>
        /// Returns "NullDataVector" for null and "None" for the empty choice. Otherwise it
        /// concatenates the name, count, rate and formats; if any read throws, "?" is appended
        /// after whatever was already added.
        /// </summary>
        private string CreateDataVectorStateKey(IDataVector dv)
        {
            if (dv == null)
            {
                return "NullDataVector";
            }

            if (dv.DisplayName.EqualsIgnoreCase("None"))
            {
                return "None";
            }

            var stateBuilder = new System.Text.StringBuilder();
            try
            {
                stateBuilder.Append(dv.ToString());
                stateBuilder.Append(dv.Count());
                stateBuilder.Append(dv.SampleRate);
                stateBuilder.Append(dv.NumberFormat);
                stateBuilder.Append(dv.DataFormat.ToString());
            }
            catch
            {
                stateBuilder.Append("?");
            }

            return stateBuilder.ToString();
        }

        private void checkBox_SyncOut_CheckedChanged(object sender, EventArgs e)
        {
            // Checked selects the Periodic trigger-out mode; unchecked selects Pulse.
            jesd204Core.Tx.TriggerOutMode = checkBox_SyncOut.Checked ? TriggerOutMode.Periodic : TriggerOutMode.Pulse;
        }

        private void SetupSubclassTriggerOptions()
        {
            // The two base options leave TrigPolarity at its default value, and that value still
            // takes part in the match in GetSubclassTriggerOption.
            subclassTriggerOptions = new List<SubclassTriggerOption>
            {
                new SubclassTriggerOption { Mode = SubclassMode.Zero, TrigMode = TriggerInMode.Continuous, Description = "Subclass 0" },
                new SubclassTriggerOption { Mode = SubclassMode.One, TrigMode = TriggerInMode.Continuous, Description = "Subclass 1" }
            };
            // Two extra one-shot, positive-polarity options are added only for this FriendlyName.
            if (device.FriendlyName == "ADS7-V2")
            {
                subclassTriggerOptions.Add(new SubclassTriggerOption { Mode = SubclassMode.Zero, TrigMode = TriggerInMode.OneShot, TrigPolarity = TriggerInPolarity.Positive, Description = "Subclass 0 (Trg-Hi)" });
                subclassTriggerOptions.Add(new SubclassTriggerOption { Mode = SubclassMode.One, TrigMode = TriggerInMode.OneShot, TrigPolarity = TriggerInPolarity.Positive, Description = "Subclass 1 (Trg-Hi)" });
            }
        }

        /// <summary>
        /// Finds the option whose subclass, trigger mode and polarity all match the hardware. If
        /// none matches, it returns the first option ("Subclass 0").
        /// </summary>
        private SubclassTriggerOption GetSubclassTriggerOption()
        {
            var subclass = (int)jesd204Core.Tx.Subclass;
            var triggerIn = jesd204Core.Tx.TriggerInMode;
            var triggerPolarity = jesd204Core.Tx.TriggerInPolarity;
            var option = subclassTriggerOptions.FirstOrDefault(t => ((int)t.Mode == subclass) && t.TrigMode == triggerIn && t.TrigPolarity == triggerPolarity);
            if (option != null)
                return option;

            return subclassTriggerOptions.First();
        }

        /// <summary>
        /// Writes the option's subclass, trigger mode and polarity to the core. It is called by
        /// ChangeOperatingMode with the combo box's current item.
        /// </summary>
        private void SetSubclassTriggerOption(SubclassTriggerOption option)
        {
            jesd204Core.Tx.Subclass = option.Mode;
            jesd204Core.Tx.TriggerInMode = option.TrigMode;
            jesd204Core.Tx.TriggerInPolarity = option.TrigPolarity;
        }
    }
}
