/*
 * A WinForms control that runs a JESD204 transmit link on the connected hardware device. It sets
 * link parameters from the interpolation mode, lane count and subclass selections, downloads one
 * or two selected data vectors, and starts or stops transmission. Enabling the control calls
 * nowEnabled, which loads device state into the controls and starts timer_dcoDetect. Each timer
 * tick shows line rate and sync state, can re-sync the clocks after repeated sync failures, and
 * every second tick copies device settings back into the controls. A download runs on a
 * BackgroundWorker between PreVectorDownloadHandling and PostVectorDownloadHandling, which saves a
 * state key. Later ticks compare that key against the current one to mark the loaded vector as
 * stale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Timers;
using System.Threading;

using DortaTor.IXNEBEX.UI;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.EvalBoard.AD9162.Properties;
using DortaTor.Vector.Common;
using DortaTor.Vector.Common.VectorChunker;


namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    internal partial class GenericUserInterfaceDirect : IEvalBoardDevice
    {
        /// <summary>
        /// Every JESD204 read and write goes through this device, and its FriendlyName selects the
        /// FPGA file extension and whether the triggered subclass options are offered.
        /// </summary>
        private IHardwareDevice device;
        /// <summary>
        /// Only its StopCommunicating flag is read, and that flag stops the timer from polling the
        /// device.
        /// </summary>
        private IndividualUnitControl parentControl;

        string evalBoardDevicePath;
        /// <summary>
        /// Decides whether the SysRef and Auto Pll Select checkboxes are shown and how Auto Pll
        /// Select starts, and has its ConfigureJESDLanes called on every mode change.
        /// </summary>
        EvalBoardDevice evalBoardDevice;
        /// <summary>
        /// Maximum number of times the path enable can have an error condition step before
        /// additional measures will be taken to fix it.
        /// </summary>
        uint maxSyncJiggle = 2;
        /// <summary>
        /// Number of wait time steps before a jiggle of the path enable if it was in an error state.
        /// </summary>
        uint syncJiggle = 0;
        /// <summary>
        /// The element control status refresh interval
        /// </summary>
        uint controlUpdateInterval = 0;
        /// <summary>
        /// The maximum number of wait intervals before the element control status is refreshed
        /// </summary>
        uint controlUpdateIntervalMax = 2;
        /// <summary>
        /// Number of timer ticks the download progress stays shown before it is cleared.
        /// </summary>
        int holdProgress = 0;
        /// <summary>
        /// Set when a download finishes so the timer counts holdProgress down and then clears the
        /// bar and status text; while it is set, PostVectorDownloadHandling leaves the bar alone.
        /// </summary>
        bool holdProgressPending = false;
        /// <summary>
        /// Info or warning text collected before a download. When it is empty after trimming,
        /// PostVectorDownloadHandling shows the OK icon instead of the warning icon.
        /// </summary>
        string downloadStatusMsg = "";
        /// <summary>
        /// Key of the mode, cached framer values and vectors at the last successful download. It
        /// starts empty, so once a mode is selected the stale marker stays on until the first
        /// download succeeds.
        /// </summary>
        string downloadStateKey = "";

        #region Constructor/Dispose
        /// <summary>
        /// InitializeComponent must run first because it creates every control touched below.
        /// </summary>
        public GenericUserInterfaceDirect(IHardwareDevice device, IndividualUnitControl parent, string evalBoardDevicePath, EvalBoardDevice evalBoardDevice)
        {
            InitializeComponent();
            this.evalBoardDevicePath = evalBoardDevicePath;
            this.evalBoardDevice = evalBoardDevice;
            // The SysRef checkbox appears only on boards that report external sysref support.
            this.checkBox_sysref.Visible = this.evalBoardDevice.SupportsExternalSysref;
            this.parentControl = parent;
            this.device = device;
            // Both selection boxes call ValidateVector to judge a candidate vector against the
            // current link configuration.
            this.vectorSelectionBox1.Initialize("ADS7", this.ValidateVector);
            this.vectorSelectionBox2.Initialize("ADS7", this.ValidateVector);
            // Committing a vector enables the download button and refreshes the I/Q
            // length-mismatch warning.
            vectorSelectionBox1.VectorChangeCommitted += new VectorSelectionBox.dVectorChangeCommitted(vectorSelectionBox1_VectorChangeCommitted);
            vectorSelectionBox2.VectorChangeCommitted += new VectorSelectionBox.dVectorChangeCommitted(vectorSelectionBox2_VectorChangeCommitted);
            // Both status icons stay hidden until a download completes or a length mismatch is
            // found.
            this.labelDownloadedVectorStatus.Hide();
            this.labelSelectedVectorsStatus.Hide();
            // This call must come after the device field is assigned, because the option list it
            // builds depends on device.FriendlyName.
            SetupSubclassTriggerOptions();
        }

        /// <summary>
        /// The components container owns the timers, tooltips and image lists from
        /// InitializeComponent, so disposing it stops the timers as well.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion Constructor/Dispose

        /// <summary>
        /// Binds the subclass combo to the option objects. ChangeOperatingMode casts SelectedItem
        /// to SubclassTriggerOption, so this binding must be in place before that cast runs.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            this.comboBox_Subclass.DisplayMember = "Description";
            this.comboBox_Subclass.ValueMember = "Mode";
            this.comboBox_Subclass.DataSource = subclassTriggerOptions;
            // Index 0 is the "Subclass 0" entry with trigger input disabled.
            this.comboBox_Subclass.SelectedIndex = 0;
            base.OnLoad(e);
        }

        #region EvalBoardDevice interface abstract property implementations
        public override string UID
        {
            get { return "AD9162"; }
        }

        public override bool CanBlink
        {
            get{ return false; }
        }

        /// <summary>
        /// The valid port configurations for this evaluation board
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        {
            // Looks for FPGA configuration files in a folder next to the executing assembly and
            // keeps only those whose name starts with "JESD204B." and a capital letter.
            get
            {
                System.Collections.Generic.List<PortConfiguration> portConfigurations = new System.Collections.Generic.List<PortConfiguration>();

                string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                path += "\\FPGA Configurations\\";
                try
                {
                    string[] files = new string[] { };
                    // The file extension depends on the device's FriendlyName. KCU105/FX3 gets one
                    // fixed name with no directory search, and any other name leaves the array
                    // empty.
                    if (device.FriendlyName == "ADS7-V1")
                        files = System.IO.Directory.GetFiles(path, "*.ADS7V1");
                    else if (device.FriendlyName == "ADS7-V2")
                        files = System.IO.Directory.GetFiles(path, "*.ADS7V2");
                    else if (device.FriendlyName == "ADS8-V1")
                        files = System.IO.Directory.GetFiles(path, "*.ADS8V1");
                    else if (device.FriendlyName == "KCU105/FX3")
                        files = new string[] { "JESD204B.B.KCU105" };

                    // Every path shares the same folder prefix, so descending order sorts by file
                    // name; "JESD204B.C..." comes before "JESD204B.B...".
                    foreach (string f in files.OrderByDescending(t => t))
                    {
                        string displayName = System.IO.Path.GetFileNameWithoutExtension(f);
                        // Only the letter right after the prefix is checked.
                        // "JESD204B.C.xyz.ADS7V2" is shown as "JESD204B.C", and files with no
                        // match are skipped.
                        for (char c = 'Z'; c >= 'A'; c--)
                        {
                            if (displayName.StartsWith("JESD204B." + c))
                            {
                                portConfigurations.Add(new PortConfiguration() { FileName = f, DisplayName = "JESD204B." + c });
                                break;
                            }
                        }
                    }
                }
                catch (Exception) { }

                return portConfigurations.ToArray();
            }
        }

        public override bool Enabled
        {
            get { return base.Enabled; }
            // The timer and ValidateVector read this property to skip their work while the control
            // is disabled.
            set
            {
                try
                {
                    base.Enabled = value;

                    // Enabling runs nowEnabled on the UI thread, through Invoke when the setter is
                    // called from another thread; disabling clears the status text and hides three
                    // indicators.
                    if (value)
                    {
                        if (this.InvokeRequired)
                            this.Invoke((MethodInvoker)delegate { nowEnabled(); });
                        else
                            nowEnabled();
                    }
                    else
                    {
                        //Clean up user interface here.
                        this.label8.Text = "";
                        this.label_staleVector.Hide();
                        this.labelDownloadedVectorStatus.Hide();
                        this.labelSelectedVectorsStatus.Hide();
					}
                }
                catch
                {
                    throw;
                }
            }
        }

        public override PortConfiguration LoadedConfiguration
        {
            set
            {
                base.LoadedConfiguration = value;
            }
        }
        public override bool ForceFpgaImageLoad
        {
            get
            {
                return false;
            }
        }
        #endregion EvalBoardDevice interface abstract property implementations

        /// <summary>
        /// Puts the device into a known starting state and loads it into the controls.
        /// InitComboBoxes must run before ChangeOperatingMode because ChangeOperatingMode reads the
        /// combo selections.
        /// </summary>
        private void nowEnabled()
        {
            try
            {
                // Sets LA port signal values by name, then selects subclass 0 with sysref sourcing
                // on, before the combo boxes are read.
                device.JESD204.SetSignalLAPort("SYNC0", 1);
                device.JESD204.SetSignalLAPort("SYSREF", 0);
                device.JESD204.Framers[0].Subclass = JESD204Framer.eSubclass.Subclass0;
                device.JESD204.EnableSysRefSourcing = true;
                InitComboBoxes();
                ChangeOperatingMode();
                checkBox_scrambling.Checked = device.JESD204.Framers[0].Scrambling;
                // The handler is detached while the device value is loaded so that loading it does
                // not write straight back to the device.
                checkBox_sysref.CheckedChanged -= checkBox_sysref_CheckedChanged;
                checkBox_sysref.Checked = device.Jesd204Core.Tx.EnableSysRefSourcing;
                checkBox_sysref.CheckedChanged += checkBox_sysref_CheckedChanged;;
                checkBox_AutoJiggle.Visible = this.evalBoardDevice.EnableAutoPllSelectOption;
                checkBox_AutoJiggle.Checked = this.evalBoardDevice.IntialAutoPllSelect;
                checkBox_EnableTx.Checked = device.Jesd204Core.Tx.Enable;

                // Replaces the 500 ms interval from InitializeComponent with 250 ms and starts
                // polling.
                timer_dcoDetect.Interval = 250;
                timer_dcoDetect.Enabled = true;

                // Trigger output is disabled on the device and the checkbox is cleared to match;
                // the checkbox handler would also write Disabled.
                device.Jesd204Core.Tx.TriggerOutMode = JESD204CoreInterface.TriggerOutMode.Disabled;
                checkBox_SyncOut.Checked = false;
            }
            catch
            {
                // An exception here skips the remaining steps, including starting the timer, but
                // the finally block still enables the first vector box.
                ;//just eat this exception.
            }
            finally
            {
                vectorSelectionBox1.Enabled = true;
            }
        }

        private void GenericUserInterface_Load(object sender, EventArgs e)
        {
            // Clears the "label8" placeholder text set by InitializeComponent.
            this.label8.Text = "";
        }
        /// <summary>
        /// Shows the stale marker when the current state key differs from the key saved at the last
        /// successful download, and greys it out when downloading is disabled.
        /// </summary>
        private void SetVectorIsStaleIndicator()
        {
            if (comboBox_operatingMode.SelectedItem != null)
            {
                string newKey = CreateDownloadStateKey();
                this.label_staleVector.Visible =  newKey != this.downloadStateKey;
                this.label_staleVector.Enabled = this.button_download.Enabled;
            }
            else
                this.label_staleVector.Visible = false;
        }
        /// <summary>
        /// Polls the device on every tick, skipping the tick while the control is disabled or the
        /// parent has stopped communicating.
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            try
            {
                if (this.Enabled == true && !this.parentControl.StopCommunicating)
                {
                    if (this.holdProgressPending == true)
                    {
                        // The post-decrement delays clearing by one tick. With holdProgress at 2,
                        // ticks one and two leave 1 and 0, and the third tick clears; at 250 ms
                        // that is about 750 ms.
                        if (this.holdProgress-- == 0)
                        {
                            this.progressBar_downloadProgress.Value =
                                this.progressBar_downloadProgress.Minimum;
                            this.label8.Text = "";
                            this.holdProgressPending = false;
                        }
                    }

                    try
                    {
                        // Converts bits per second to Gbps with at most two decimals; a line rate
                        // of 9830400000 shows as "9.83 Gbps".
                        this.textBox_dcoFreq.Text =
                            (device.JESD204.Framers[0].LineRate / 1000000000.0).ToString("0.##") + " Gbps";
                    }
                    catch (Exception ex)
                    {

                        // A line-rate read failure is shown in the box and does not stop the
                        // sync-status update below.
                        if (device == null)
                            this.textBox_dcoFreq.Text = "device is null";
                        else
                            this.textBox_dcoFreq.Text = "Error: " + ex.Message;
                    }
                    //sync status
                    try
                    {
                        {
                            //update status
                            DortaTor.IXNEBEX.Interfaces.JESD204Framer.eSyncState syncStatus;

                            // Each sync state sets its own icon and tooltip; an unrecognised state
                            // clears the icon and disables the picture box.
                            syncStatus = device.JESD204.Framers[0].SyncState;
                            if (syncStatus == JESD204Framer.eSyncState.SyncOK)
                            {
                                this.pictureBox_syncStatus.Image = Resources._109_AllAnnotations_Default_24x24_72;
                                toolTip1.SetToolTip(pictureBox_syncStatus, "SYNC is High (Link is up)");
                                this.pictureBox_syncStatus.Enabled = true;
                            }
                            else if (syncStatus == JESD204Framer.eSyncState.SyncError)
                            {
                                this.pictureBox_syncStatus.Image = Resources._109_AllAnnotations_Error_24x24_72;
                                toolTip1.SetToolTip(pictureBox_syncStatus, "SYNC is Low (Link is down)");
                                this.pictureBox_syncStatus.Enabled = true;
                            }
                            else if (syncStatus == JESD204Framer.eSyncState.SyncToggle)
                            {
                                this.pictureBox_syncStatus.Image = Resources._109_AllAnnotations_Warning_24x24_72;
                                toolTip1.SetToolTip(pictureBox_syncStatus, "SYNC is Toggling");
                                this.pictureBox_syncStatus.Enabled = true;
                            }
                            else
                            {
                                this.pictureBox_syncStatus.Image = null;
                                toolTip1.SetToolTip(pictureBox_syncStatus, "Unknown SYNC status");
                                this.pictureBox_syncStatus.Enabled = false;
                            }

                            // Auto re-sync runs only when the Auto Pll Select box is checked.
                            if (checkBox_AutoJiggle.Checked == true)
                            {
                                if (syncStatus == JESD204Framer.eSyncState.SyncOK)
                                {
                                    // The large value makes the first failing tick after a good
                                    // link trigger a re-sync at once, because 1002 > 2.
                                    syncJiggle = maxSyncJiggle + 1000;//this just cause the jiggle to be enabled then turned off
                                }
                                else
                                {
                                    // Starting from 0, the post-increment tests 0, 1, 2 and 3
                                    // against 2, so three failing ticks pass and the fourth
                                    // re-syncs, about one second at 250 ms.
                                    if (syncJiggle++ > maxSyncJiggle)
                                    {
                                        //jiggle the sync out line                                    
                                        bool state = device.JESD204.EnableTx;
                                        // Tx is switched off around SyncClocks(true) and then set
                                        // back to its earlier state. The 100 ms sleep blocks the
                                        // UI thread before SyncClocks(false).
                                        device.JESD204.EnableTx = false;
                                        device.JESD204.SyncClocks(true);
                                        device.JESD204.EnableTx = state;
                                        //reset the jiggle counter.
                                        syncJiggle = 0;
                                        System.Threading.Thread.Sleep(100);
                                        device.JESD204.SyncClocks(false);
                                    }
                                }
                            }

                            //ensure enable and subclass states are aligned with ixnebex.
                            try
                            {
                                // With a maximum of 2, the counter reaches 1 on the first tick and
                                // 2 on the second, so the refresh runs on every second tick and
                                // then resets.
                                controlUpdateInterval++;
                                if (controlUpdateInterval > (controlUpdateIntervalMax - 1))// detect interval number of ticks
                                {
                                    // Setting Checked raises CheckedChanged only when the value
                                    // changes, and that handler then writes the same device value
                                    // back.
                                    checkBox_EnableTx.Checked = device.Jesd204Core.Tx.Enable;
                                    // A device combination missing from the option list shows as
                                    // the first entry, "Subclass 0".
                                    comboBox_Subclass.SelectedItem = GetSubclassTriggerOption();
                                    label_TriggerStatus.Visible = (device.Jesd204Core.Tx.TriggerInMode != JESD204CoreInterface.TriggerInMode.Disabled);
                                    // Gives text such as "Trg'd <status>" or "--- <status>", and
                                    // is visible only while trigger input is not Disabled.
                                    label_TriggerStatus.Text = (device.Jesd204Core.Tx.TriggerInIsTriggered ? "Trg'd" : "---") + " " + device.Jesd204Core.Tx.TriggerInStatus.ToString();
                                    checkBox_scrambling.Checked = device.JESD204.Framers[0].Scrambling;
                                    checkBox_sysref.Checked = device.Jesd204Core.Tx.EnableSysRefSourcing;
                                    checkBox_SyncOut.Checked = device.Jesd204Core.Tx.TriggerOutMode == JESD204CoreInterface.TriggerOutMode.Enabled;
                                    // If any refresh above throws, the counter is not reset, so
                                    // the refresh is tried again on every tick until it succeeds.
                                    SetVectorIsStaleIndicator();
                                    UpdateVectorStatus();
                                    controlUpdateInterval = 0;
                                }
                            }
                            catch { }
                        }
                    }
                    catch (Exception)
                    {
                        // On failure the sync icon is disabled, but the last image stays in place.
                        toolTip1.SetToolTip(pictureBox_syncStatus, "Unknown SYNC status");
                        this.pictureBox_syncStatus.Enabled = false;
                    }
                }
            }
            catch (Exception)
            {
                /* just eat these.  they are typically invalid operations while changing operating modes */
            }
        }

        private void button_download_Click(object sender, EventArgs e)
        {
            // The timer stays off for the whole download so polling does not touch the device or
            // the controls. It is restarted on the invalid-selection path and in
            // PostVectorDownloadHandling.
            this.timer_dcoDetect.Enabled = false;

            string operatingMode = (string)comboBox_operatingMode.SelectedItem;

            if (ValidVectorSelected(operatingMode) == false)
            {
                MessageBox.Show("Please select a valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Cursor = System.Windows.Forms.Cursors.Default;
                this.timer_dcoDetect.Enabled = true;
                return;
            }

            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            // Shows 33 percent and processes pending messages so the bar and text repaint before
            // the blocking setup work below.
            progressBar_downloadProgress.Value = (int)33;
            label8.Text = "Starting download...";
            Application.DoEvents();

            // Locks the controls; every path out of this method, or the worker's completion, must
            // later call PostVectorDownloadHandling to unlock them.
            this.PreVectorDownloadHandling();
            try
            {
                ushort[][] vectors = null;
                int vectorIcount = vectorSelectionBox1.SelectedVector.Count();
                // In 1X mode the second box is hidden and not read, so its count is treated as
                // zero.
                int vectorQcount = (operatingMode == "1X") ? 0 : vectorSelectionBox2.SelectedVector.Count();
                bool userAbort = false;
                bool downloadInfoOrWarning = false;
                string downloadInfoMsg = "";
                string vectorSizeString = "";

                //warn that vector lengths differ, the shorter vector gets padded with zeros
                if (operatingMode != "1X")
                {
                    if (vectorIcount != vectorQcount)//Q is dummy data in 1x mode.
                    {
                        downloadInfoMsg += "Vectors have been padded with zeros due to length mismatches.\n";
                        downloadInfoOrWarning = true;
                    }
                }

                if (userAbort == false)
                {
                    //size the data arrays used for validation
                    if (operatingMode == "1X")
                    {
                        vectors = new ushort[1][] { new ushort[vectorIcount] };
                    }
                    else
                    {
                        vectors = new ushort[2][];
                        int maxVectorLength = Math.Max(vectorIcount, vectorQcount);
                        vectors[0] = new ushort[maxVectorLength];
                        vectors[1] = new ushort[maxVectorLength];

                    }

                    // A size rejection does not stop the download; its message is added to the
                    // info text and later shown as the warning tooltip.
                    if (device.Jesd204Core.Tx.VectorIsValid<ushort>(vectors, ref vectorSizeString) == false)
                    {
                        downloadInfoMsg += vectorSizeString + "\n";
                        downloadInfoOrWarning = true;
                    }
                }

                if (userAbort == true)
                {
                    progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
                    this.holdProgressPending = true;
                    this.holdProgress = 2;
                    label8.Text = "Canceled";
                    this.Cursor = System.Windows.Forms.Cursors.Default;
                    PostVectorDownloadHandling(true);
                    return;
                }

                // This message decides the icon shown after a successful download.
                downloadStatusMsg = (downloadInfoOrWarning == true) ? downloadInfoMsg : "";

                IVectorChunker[] chunkers = null;
                if (operatingMode == "1X")
                {
                    chunkers = CreateVectorChunkers(new DataVector[] { this.vectorSelectionBox1.SelectedVector });
                }
                else
                {
                    chunkers = CreateVectorChunkers(new DataVector[] { this.vectorSelectionBox1.SelectedVector, this.vectorSelectionBox2.SelectedVector });
                }

                // Cancellation is not supported. ProgressChanged and RunWorkerCompleted run on the
                // UI thread because the worker is started from it, so they can update controls
                // directly.
                BackgroundWorker bgw = new BackgroundWorker();
                bgw.WorkerReportsProgress = true;
                bgw.WorkerSupportsCancellation = false;
                bgw.DoWork += new DoWorkEventHandler(bgw_DoWork);
                bgw.ProgressChanged += new ProgressChangedEventHandler(
                    delegate(object sender1, ProgressChangedEventArgs e1)
                    {
                        progressBar_downloadProgress.Value = e1.ProgressPercentage;
                        if (e1.UserState != null)
                            label8.Text = (string)e1.UserState;
                    }
                );
                bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                    delegate(object sender1, RunWorkerCompletedEventArgs e1)
                    {
                        // The worker sets Result to "OK" on success or to the exception message,
                        // which is shown here.
                        bool downloadOk = (string)e1.Result == "OK";
                        if (!downloadOk)
                            MessageBox.Show((string)e1.Result, "IXNEBEXDownloader",
                                MessageBoxButtons.OK, MessageBoxIcon.Hand);

                        // The bar is set to full and held for the hold countdown, then the timer
                        // clears it.
                        this.progressBar_downloadProgress.Value =
                            this.progressBar_downloadProgress.Maximum;
                        this.holdProgressPending = true;
                        this.holdProgress = 2;
                        label8.Text = downloadOk ? "Done" : "Failed";
                        this.Cursor = System.Windows.Forms.Cursors.Default;
                        // A failed download is handled like a cancel, so the state key and the
                        // downloaded-vector icon are not updated.
                        PostVectorDownloadHandling(!downloadOk);
                        return;
                    }
                );
                // The chunkers reach bgw_DoWork as e.Argument.
                bgw.RunWorkerAsync(chunkers);
            }
            catch (Exception ex)
            {
                // This handles failures before the worker starts, such as a Count or chunker
                // error; the controls are unlocked and the state key is left unchanged.
                MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                this.Cursor = System.Windows.Forms.Cursors.Default;
                label8.Text = "";
                PostVectorDownloadHandling(true);
            }
        }

        /// <summary>
        /// background thread procedure that performs the download of data
        /// </summary>
        /// <param name="sender">the BackgroundWorker object</param>
        /// <param name="e">the DoWorkEventArgs object</param>
        void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and must not touch controls; progress reaches the UI only
            // through the worker passed below.
            IVectorChunker[] chunkers = (IVectorChunker[])e.Argument;
            string stat = "OK";

            try
            {
                device.Jesd204Core.Tx.SetupDmaOnDownloadVector = true;
                // The worker is passed so the device can report progress, and 33 matches the value
                // the bar was set to before the worker started.
                device.Jesd204Core.Tx.DownloadVector(0,
                chunkers, (BackgroundWorker)sender, 33, 2 / 3.0);

                // Tx is cycled off and on only when it was already on, so a stopped link stays
                // stopped.
                if (((JESD204CoreInterface)device.Jesd204Core.Tx).Enable == true)
                {
                    ((JESD204CoreInterface)device.Jesd204Core.Tx).Enable = false;
                    ((JESD204CoreInterface)device.Jesd204Core.Tx).Enable = true;
                }
            }
            catch (Exception exc)
            {
                // Returning the message instead of throwing lets the completion handler tell
                // failure from success by comparing with "OK".
                e.Result = exc.Message;
                return;
            }
            e.Result = stat;
        }

        /// <summary>
        /// The first box needs a vector whose DisplayName is not "None"; modes other than 1X need
        /// the same of the second box.
        /// </summary>
        private bool ValidVectorSelected(string operatingMode)
        {
            bool vectorSelectionOk = false;
            vectorSelectionOk =  ( (vectorSelectionBox1.SelectedVector != null) && (vectorSelectionBox1.SelectedVector.DisplayName != "None") );
            if (vectorSelectionOk == true && (operatingMode != "1X") )
            {
                vectorSelectionOk = ( (vectorSelectionBox2.SelectedVector != null) && (vectorSelectionBox2.SelectedVector.DisplayName != "None"));
            }
            return vectorSelectionOk;
        }

        private void PreVectorDownloadHandling()
        {
            // panel1 holds the whole group box, so disabling it disables every child control; the
            // lines below also clear each control's own Enabled flag.
            this.panel1.Enabled = false;
            this.button_play.Enabled = false;
            this.button_stop.Enabled = false;
            this.button_download.Enabled = false;
            vectorSelectionBox1.Enabled = false;
            vectorSelectionBox2.Enabled = false;

        }

        /// <summary>
        /// isCancel is true for a cancel or a failure; only a success saves the state key and
        /// updates the downloaded-vector icon.
        /// </summary>
        private void PostVectorDownloadHandling(bool isCancel)
        {
            // Play and stop follow the device's current Tx state rather than their state before
            // the download.
            if (device.JESD204.EnableTx == false)
            {
                this.button_play.Enabled = true;
                this.button_stop.Enabled = false;
            }
            else
            {
                this.button_play.Enabled = false;
                this.button_stop.Enabled = true;
            }
            this.button_download.Enabled = true;
            this.panel1.Enabled = true;
            vectorSelectionBox1.Enabled = true;
            vectorSelectionBox2.Enabled = true;

            if (isCancel == false)
            {
                // Saving the current key clears the stale marker on the next refresh.
                downloadStateKey = CreateDownloadStateKey();
                if (downloadStatusMsg.Trim().Length == 0)
                {
                    labelDownloadedVectorStatus.Image = Resources.green_check_ok_16x16;
                    toolTip2.ToolTipTitle = "Loaded Vector OK";
                    toolTip2.ToolTipIcon = ToolTipIcon.Info;
                    // A missing selection shows as "?" in the tooltip.
                    string interpRate = comboBox_operatingMode.SelectedItem != null ? comboBox_operatingMode.SelectedItem.ToString() : "?";
                    string laneCount = comboBox_laneCount.SelectedItem != null ? comboBox_laneCount.SelectedItem.ToString() : "?";
                    toolTip2.SetToolTip(labelDownloadedVectorStatus, "The current loaded vector is ok.\nLanes: " + laneCount +" Interp: " + interpRate);
                    labelDownloadedVectorStatus.Show();
                }
                else
                {
                    labelDownloadedVectorStatus.Image = Resources.WarningHS;
                    toolTip2.ToolTipTitle = "Loaded Vector Warning";
                    toolTip2.ToolTipIcon = ToolTipIcon.Warning;
                    toolTip2.SetToolTip(labelDownloadedVectorStatus, downloadStatusMsg);
                    labelDownloadedVectorStatus.Show();
                }
            }



            // After a worker completion the hold is pending, so the full bar stays until the
            // timer's countdown clears it.
            if (this.holdProgressPending == false)
                this.progressBar_downloadProgress.Value =
                    this.progressBar_downloadProgress.Minimum;

            this.timer_dcoDetect.Enabled = true;
        }

        private void button_play_Click(object sender, EventArgs e)
        {
            // Playback is refused when the framer reports a line rate of exactly zero.
            if (device.JESD204.Framers[0].LineRate == 0.0)
            {
                MessageBox.Show("No JESD204 clock was detected. Playback cannot start.", "Data Clock Error",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            device.JESD204.EnableTx = true;

            this.button_play.Enabled = false;
            this.button_stop.Enabled = true;
        }

        private void button_pause_Click(object sender, EventArgs e)
        {
            // Both buttons are left enabled after pausing.
            device.PausePlayback();
            this.button_play.Enabled = true;
            this.button_stop.Enabled = true;
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            device.JESD204.EnableTx = false;
            this.button_play.Enabled = true;
            this.button_stop.Enabled = false;
        }

        #region IPlaybackDevice implementation

        /// <summary>
        /// Passes through to the control's BackColor.
        /// </summary>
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

        /// <summary>
        /// Fixed vector sources are not supported: the getters return constants and the setters
        /// ignore their value.
        /// </summary>
        public override bool FixedVectorSource
        {
            get
            {
                return false;
            }
            set
            {
                ;//do nothing
            }
        }

        public override string FixedVectorSourceILabel
        {
            get
            {
                return "";
            }
            set {   ;//do nothing
            }
        }

        public override string FixedVectorSourceQLabel
        {
            get
            {
                return "";
            }
            set { ;//do nothing
            }
        }


        public override DataVector[] DataFilesI
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                this.vectorSelectionBox1.DataVectors = value;
                this.vectorSelectionBox2.DataVectors = value;
            }
        }

        public override DataVector[] DataFilesQ
        {
            get
            {
                throw new NotSupportedException();
            }
            set { ;//do nothing
            }
        }

        /// <summary>
        /// Controls visibility of playback related controls. 
        /// </summary>
        public override bool PlayControlsVisible
        {
            get
            {
                // Reports the play button's visibility only, while the setter changes both
                // buttons.
                return this.button_play.Visible;
            }
            set
            {
                this.button_play.Visible = value;
                this.button_stop.Visible = value;
            }
        }

        /// <summary>
        /// Controls visibility of download button
        /// </summary>
        public override bool DownloadButtonVisible
        {
            get
            {
                return this.button_download.Visible;
            }
            set
            {
                this.button_download.Visible = value;
            }
        }

        /// <summary>
        /// Always reports two channels; setting it throws.
        /// </summary>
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
                throw new NotSupportedException();
            }
        }

        #endregion IPlaybackDevice implementation

        private void timer_pollPlaybackDone_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The download button is enabled once box 1 has any vector; ValidVectorSelected rejects
        /// "None" later, at click time.
        /// </summary>
        private void vectorSelectionBox1_VectorChangeCommitted(DataVector NewSelectedVector)
        {
            if (vectorSelectionBox1.SelectedVector != null)
                button_download.Enabled = true;

            UpdateVectorStatus();
        }

        private void vectorSelectionBox2_VectorChangeCommitted(DataVector NewSelectedVector)
        {
            if (vectorSelectionBox1.SelectedVector != null)
                button_download.Enabled = true;

            UpdateVectorStatus();
        }

        /// <summary>
        /// Compares the two selected lengths and shows a warning icon when they differ; in 1X mode
        /// only one vector is used, so the icon is hidden.
        /// </summary>
        private void UpdateVectorStatus()
        {
            string operatingMode = (string)comboBox_operatingMode.SelectedItem;
            if (operatingMode == "1X")
            {
                labelSelectedVectorsStatus.Hide();
                return;
            }

            int vectorIcount = vectorSelectionBox1.SelectedVector.Count();
            int vectorQcount = vectorSelectionBox2.SelectedVector.Count();
            int maxVectorLength = Math.Max(vectorIcount, vectorQcount);

            if (vectorIcount != vectorQcount)
            {
                labelSelectedVectorsStatus.Show();
                toolTip3.ToolTipIcon = ToolTipIcon.Warning;
                toolTip3.ToolTipTitle = "Vector Length Mismatch";
                toolTip3.SetToolTip(labelSelectedVectorsStatus,
                    "Selected vectors are not the same length and will be padded with zeros when downloaded.\n" +
                    "All vectors will contain " + maxVectorLength + " samples.");
            }
            else
            {
                labelSelectedVectorsStatus.Hide();
            }
        }

        /// <summary>
        /// InitializeComponent also wires the lane-count combo to this handler.
        /// SelectionChangeCommitted fires only for user changes, so selections set in code do not
        /// call it.
        /// </summary>
        private void comboBox_operatingMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            ChangeOperatingMode();
        }

        private void comboBox_Subclass_SelectionChangeCommitted(object sender, EventArgs e)
        {
            ChangeOperatingMode();
        }


        /// <summary>
        /// Writes the subclass option and the framer fields for the selected mode. It caches the
        /// same values in M, L, F, S and Np, which ValidateVector and CreateDownloadStateKey read.
        /// </summary>
        private void ChangeOperatingMode()
        {
            SetSubclassTriggerOption((SubclassTriggerOption)this.comboBox_Subclass.SelectedItem);
            this.evalBoardDevice.ConfigureJESDLanes();
            switch ((string)comboBox_operatingMode.SelectedItem)
            {
                // 1X mode fixes the lanes at 8 and hides the second vector box. Fields are stored
                // as count minus one, so 8 lanes are stored as 7.
                case "1X":
                    comboBox_laneCount.Enabled = false;
                    comboBox_laneCount.SelectedItem = "8";
                    device.JESD204.Framers[0].L = L = 7; //lanes = 8
                    device.JESD204.Framers[0].M = M = 0; //data is from converter 0
                    device.JESD204.Framers[0].F = F = 0; //octets per frame = 1
                    device.JESD204.Framers[0].S = S = 3; //samples per frame = 4
                    device.JESD204.Framers[0].K = 31;    //frames per multiframe = 32
                    device.JESD204.Framers[0].N = 15;    //dac has 16 bit resolution
                    device.JESD204.Framers[0].Np = Np = 15;  //each dac has 16 bits of data

                    vectorSelectionBox2.Visible = false;
                    this.label1.Visible = false;

                    break;

                case ">1X":
                    comboBox_laneCount.Enabled = true;
                    // Lane count 6 gives f=2 and s=3 from the table, so L=5, F=1 and S=2 are
                    // stored.
                    int laneCount = Convert.ToInt32(comboBox_laneCount.SelectedItem.ToString());
                    int f, s;
                    this.FindFandSFromLaneCount(laneCount, out f, out s);
                    device.JESD204.Framers[0].L = L = laneCount - 1; //lanes = laneCount
                    device.JESD204.Framers[0].M = M = 1; //data is from converter 0,1
                    device.JESD204.Framers[0].F = F = f - 1; //octets per frame = f
                    device.JESD204.Framers[0].S = S = s - 1; //samples per frame = s
                    device.JESD204.Framers[0].K = 31;    //frames per multiframe = 32
                    device.JESD204.Framers[0].N = 15;    //dac has 16 bit resolution
                    device.JESD204.Framers[0].Np = Np = 15;  //each dac has 16 bits of data

                    vectorSelectionBox2.Visible = true;
                    this.label1.Visible = true;

                    break;
            }

            // Tx is cycled only if it is on, so a stopped link is not started by a mode change.
            if (device.JESD204.EnableTx)
            {
                device.JESD204.EnableTx = false;
                device.JESD204.EnableTx = true;
            }


            // Redraws both selection boxes and their children after the visibility and
            // configuration changes.
            vectorSelectionBox1.Invalidate(true);
            vectorSelectionBox2.Invalidate(true);
        }

        private void checkBox_scrambling_CheckedChanged(object sender, EventArgs e)
        {
            device.JESD204.Framers[0].Scrambling = checkBox_scrambling.Checked;
        }

        private void checkBox_sysref_CheckedChanged(object sender, EventArgs e)
        {
            device.Jesd204Core.Tx.EnableSysRefSourcing = checkBox_sysref.Checked;
        }

        /// <summary>
        /// Mode index 0 is "1X". The lane combo gets the framer's stored value plus one, so a
        /// stored 7 selects "8".
        /// </summary>
        private void InitComboBoxes()
        {
            comboBox_operatingMode.SelectedIndex = 0;//default to 1x interpolation
            string lanes = (device.JESD204.Framers[0].L + 1).ToString();
            comboBox_laneCount.SelectedItem = lanes;
            // Any subclass other than Subclass0 selects index 1, the "Subclass 1" entry.
            comboBox_Subclass.SelectedIndex = device.JESD204.Framers[0].Subclass == JESD204Framer.eSubclass.Subclass0 ?  0 : 1;
        }

        /// <summary>
        /// Maps a lane count to f and s. The lane combo offers exactly 8, 6, 4, 3, 2 and 1; any
        /// other count leaves both at 0, which ChangeOperatingMode would store as -1.
        /// </summary>
        private void FindFandSFromLaneCount(int laneCount, out int f, out int s)
        {
            f = 0;
            s = 0;
            switch (laneCount)
            {
                case 1:
                    f = 4;
                    s = 1;
                    break;
                case 2:
                    f = 2;
                    s = 1;
                    break;
                case 3:
                    f = 4;
                    s = 3;
                    break;
                case 4:
                    f = 1;
                    s = 1;
                    break;
                case 6:
                    f = 2;
                    s = 3;
                    break;
                case 8:
                    f = 1;
                    s = 2;
                    break;
            }
        }

        /// <summary>
        /// Unlike the timer's auto re-sync, this calls only SyncClocks(true) and leaves Tx as it
        /// is.
        /// </summary>
        private void button_Resync_Click(object sender, EventArgs e)
        {
            device.Jesd204Core.Tx.SyncClocks(true);
        }

        /// <summary>
        /// The timer also sets this box from the device, which raises this handler with the value
        /// the device already holds.
        /// </summary>
        private void checkBox_EnableTx_CheckedChanged(object sender, EventArgs e)
        {
            device.Jesd204Core.Tx.Enable = checkBox_EnableTx.Checked;
        }

        /// <summary>
        /// While a drop-down is open the timer is paused, so its periodic SelectedItem updates
        /// cannot change a list the user is choosing from; closing it resumes polling.
        /// </summary>
        private void comboBox_laneCount_DropDown(object sender, EventArgs e)
        {
            this.timer_dcoDetect.Enabled = false;
        }

        private void comboBox_laneCount_DropDownClosed(object sender, EventArgs e)
        {
            this.timer_dcoDetect.Enabled = true;
        }

        private void comboBox_operatingMode_DropDown(object sender, EventArgs e)
        {
            this.timer_dcoDetect.Enabled = false;
        }

        private void comboBox_operatingMode_DropDownClosed(object sender, EventArgs e)
        {
            this.timer_dcoDetect.Enabled = true;
        }

        private void comboBox_Subclass_DropDown(object sender, EventArgs e)
        {
            this.timer_dcoDetect.Enabled = false;
        }

        private void comboBox_Subclass_DropDownClosed(object sender, EventArgs e)
        {
            this.timer_dcoDetect.Enabled = true;
        }

        private void checkBox_AutoJiggle_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns null while the control is disabled. Otherwise it asks the device for the
        /// required sample multiple and minimum, using the cached fields plus one.
        /// </summary>
        private VectorSelectionBox.ClientData ValidateVector(VectorSelectionBox vsb, DataVector dv, string txt)
        {
            if (this.Enabled == false)
                return null;

            string mode = (string)comboBox_operatingMode.SelectedItem;
            int finalVectorCount = dv.Count();
            int samplesPerDac;
            int minSamplesPerDac;
            device.Jesd204Core.Tx.GetVectorSamplesPerDac(this.M + 1, this.L + 1, this.S + 1, this.F + 1, this.Np + 1,
                out samplesPerDac, out minSamplesPerDac);
            // "None" is always accepted. With a multiple of 64 and a minimum of 128, 1000 samples
            // fail because 1000 % 64 = 40, and exactly 128 fails because the test is strictly
            // greater.
            bool isOk = (dv.DisplayName == "None" || (finalVectorCount > minSamplesPerDac && (finalVectorCount % samplesPerDac) == 0));
            VectorSelectionBox.ClientData cd = new VectorSelectionBox.ClientData()
            {
                IsOK = isOk,
                Text = "",
                ToolTipIcon = ToolTipIcon.None,
                Level = "",
                Title = ""
            };
            if (isOk == false)
            {
                // Suggests the next multiple above the current count: (1000 / 64 + 1) * 64 = 16 *
                // 64 = 1024.
                int optimalLength = ((finalVectorCount / samplesPerDac) + 1) * samplesPerDac;
                cd.ToolTipIcon = ToolTipIcon.Info;
                cd.Level = "Serious";
                cd.Title = "Vector Discontinuity";
                cd.Text = "The number of DAC samples (" + finalVectorCount + ") for the vector is non-ideal based on the current JESD204 link configuration and " +
                    device.FriendlyName + " constraints. \nIt could result in a bad spectrum due to the discontinuity at the end of the vector.\n\n" +
                    "For this JESD204 configuration, the number of samples per dac should be a multiple of " + samplesPerDac +
                    ". Minimum sample size is " + minSamplesPerDac + ".\n\n" +
                    "Consider using a Record Length of " + optimalLength;
            }
            return cd;
        }

        /// <summary>
        /// Joins mode, cached framer values and both vector keys with no separators between parts.
        /// 1X mode gives "1X0,7,0,3,15" followed by the vector keys. Scrambling and subclass are
        /// not included, so changing them does not mark the vector stale.
        /// </summary>
        private string CreateDownloadStateKey()
        {
            StringBuilder sb = new StringBuilder();
            string operatingMode = (string)comboBox_operatingMode.SelectedItem;
            sb.Append(operatingMode);
            // Appends each cached framer field separately.
            sb.Append(this.M + "," + this.L + "," + this.F + "," + this.S + "," + this.Np);
            DataVector dm1V1 = vectorSelectionBox1.SelectedVector;
            sb.Append(CreateDataVectorStateKey(dm1V1));
            DataVector dmV2 = vectorSelectionBox2.SelectedVector;
            sb.Append(CreateDataVectorStateKey(dmV2));
            return sb.ToString();
        }
        /// <summary>
        /// A null vector gives "NullDataVector" and a "None" vector gives "None". If any property
        /// read throws, "?" is appended after whatever was already added.
        /// </summary>
        private string CreateDataVectorStateKey(DataVector dv)
        {
            if (dv == null) return "NullDataVector";
            if (dv.DisplayName == "None") return "None";

            StringBuilder sb = new StringBuilder();
            try
            {
                sb.Append(dv.ToString());
                sb.Append(dv.Count());
                sb.Append(dv.SampleRate);
                sb.Append(dv.NumberFormat);
                sb.Append(dv.DataFormat.ToString());
            }
            catch
            { sb.Append("?"); }

            return sb.ToString();
        }

        /// <summary>
        /// A null vector counts as 0. Deferred-count vectors are measured through Data.Length, with
        /// a wait cursor shown while that runs.
        /// </summary>
        private int DataVectorCount(DataVector dv)
        {
            int retVal = 0;
            if (dv != null)
            {
                if (VectorHasDeferredCount(dv) == true)
                {
                    this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    retVal = dv.Data.Length;
                    this.Cursor = System.Windows.Forms.Cursors.Default;
                }
                else
                    retVal = dv.Count();
            }
            return retVal;
        }

        /// <summary>
        /// The name prefixes are matched after lower-casing and trimming; the two legacy file types
        /// always count as deferred.
        /// </summary>
        private bool VectorHasDeferredCount(DataVector dv)
        {
            return (dv != null && (
                dv.DisplayName.ToLowerInvariant().Trim().StartsWith("ptp") ||
                dv.DisplayName.ToLowerInvariant().Trim().StartsWith("cifr") ||
                dv.DisplayName.ToLowerInvariant().Trim().StartsWith("wifr") ||
                dv is LegacyTxtFile ||
                dv is LegacyHexFile));
        }

        private void checkBox_SyncOut_CheckedChanged(object sender, EventArgs e)
        {
            device.Jesd204Core.Tx.TriggerOutMode = this.checkBox_SyncOut.Checked ?
                JESD204CoreInterface.TriggerOutMode.Enabled : JESD204CoreInterface.TriggerOutMode.Disabled;
        }

        /// <summary>
        /// Built in the constructor, bound to the subclass combo in OnLoad, and searched by
        /// GetSubclassTriggerOption.
        /// </summary>
        private System.Collections.Generic.List<SubclassTriggerOption> subclassTriggerOptions;
        /// <summary>
        /// Two base options with trigger input disabled; ADS7-V2 devices add two more with trigger
        /// input enabled on the positive edge or high level.
        /// </summary>
        private void SetupSubclassTriggerOptions()
        {
            subclassTriggerOptions = new System.Collections.Generic.List<SubclassTriggerOption>()
            {
                new SubclassTriggerOption()
                {
                    Mode = SubclassOption.Subclass0, TrigMode = JESD204CoreInterface.TriggerInMode.Disabled, Description = "Subclass 0"
                },
                new SubclassTriggerOption()
                {
                    Mode = SubclassOption.Subclass1, TrigMode = JESD204CoreInterface.TriggerInMode.Disabled, Description = "Subclass 1"
                }
            };

            // Only the exact FriendlyName "ADS7-V2" gets the triggered options.
            if (device.FriendlyName == "ADS7-V2")
            {
                subclassTriggerOptions.Add(new SubclassTriggerOption()
                {
                    Mode = SubclassOption.Subclass0,
                    TrigMode = JESD204CoreInterface.TriggerInMode.Enabled,
                    TrigPolarity = JESD204CoreInterface.TriggerInPolarity.PositiveEdgeOrHighLevel,
                    Description = "Subclass 0 (Trg-Hi)"
                });
                subclassTriggerOptions.Add(new SubclassTriggerOption()
                {
                    Mode = SubclassOption.Subclass1,
                    TrigMode = JESD204CoreInterface.TriggerInMode.Enabled,
                    TrigPolarity = JESD204CoreInterface.TriggerInPolarity.PositiveEdgeOrHighLevel,
                    Description = "Subclass 1 (Trg-Hi)"
                });
            }
        }
        /// <summary>
        /// An entry matches only if subclass, trigger mode and polarity all equal the device's
        /// values. The base entries never set TrigPolarity, so they match only when the device
        /// polarity equals that property's default.
        /// </summary>
        private SubclassTriggerOption GetSubclassTriggerOption()
        {
            var subclass = (int)device.Jesd204Core.Tx.Subclass;
            var triggerIn = device.Jesd204Core.Tx.TriggerInMode;
            var triggerPolarity = device.Jesd204Core.Tx.TriggerInPolarity;
            SubclassTriggerOption o = subclassTriggerOptions.FirstOrDefault(
                t => (int)t.Mode == subclass && t.TrigMode == triggerIn && t.TrigPolarity == triggerPolarity);
            // With no match, for example trigger input enabled on a device that lacks the
            // triggered entries, the first entry is returned.
            return o != null ? o : subclassTriggerOptions.First();
        }
        /// <summary>
        /// Writes all three fields, so choosing a base option also sets trigger input to Disabled.
        /// </summary>
        private void SetSubclassTriggerOption(SubclassTriggerOption option)
        {
            device.Jesd204Core.Tx.Subclass = option.Mode;
            device.Jesd204Core.Tx.TriggerInMode = option.TrigMode;
            device.Jesd204Core.Tx.TriggerInPolarity = option.TrigPolarity;
        }

        /// <summary>
        /// Cached minus-one framer values written by ChangeOperatingMode; they are zero until it
        /// first runs.
        /// </summary>
        private int M { get; set; }
        private int L { get; set; }
        private int S { get; set; }
        private int F { get; set; }
        private int Np { get; set; }
    }
}
