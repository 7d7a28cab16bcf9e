/*
 * Drives one evaluation board's DAC device through evalBoardDeviceModel, with downloads, status
 * polls and setting changes each run on their own BackgroundWorker. backgroundWorker1 sends the
 * chunked vectors built from the two VectorSelectionArray selectors, backgroundWorker2 gathers
 * link, PLL and trigger status on timer1 ticks, and backgroundWorker3 applies one setting carried
 * in a CommandModel. timer1 is the shared throttle: it is switched off before each worker starts
 * and switched back on in the completion handlers, so status polls never overlap. UpdateView
 * pushes a DeviceStatusViewModel snapshot into every control, and setting Enabled to true is what
 * initializes the board and starts polling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;

using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.EvalBoard.AD9172
{
    public partial class EvalBoardDeviceUserControl : IEvalBoardDevice
    {
        //-----------------------------------------------------------------------------------------------
        #region Private Fields
        private const string IsDualLink = "IsDualLink";
        /// <summary>
        /// These command names, with IsDualLink above, travel in CommandModel.Command and are
        /// compared in backgroundWorker3_DoWork and its completion handler; CurrentDacMode is also
        /// compared with a PropertyChanged name.
        /// </summary>
        private const string CurrentDacMode = "CurrentDacMode";
        private const string ComplexRealMode = "ComplexRealMode";
        private const string Subclass = "Subclass";
        private const string SubclassTrigger = "SubclassTrigger";
        private const string TrigOutEnable = "TrigOutEnable";

        /// <summary>
        /// Only its FriendlyName is read, to initialize both vector selectors.
        /// </summary>
        private IHardwareDevice ixnebexDevice;
        /// <summary>
        /// Only its Font is read, in the constructor.
        /// </summary>
        private IndividualUnitControl parentControl;

        private EvalBoardDeviceModel evalBoardDeviceModel = null;

        /// <summary>
        /// Countdown, in timer1 ticks, before the progress bar is hidden after a download;
        /// holdProgressPending arms it.
        /// </summary>
        private int holdProgress;
        private bool holdProgressPending;

        #endregion
        //-----------------------------------------------------------------------------------------------
        #region Constructors
        /// <summary>
        /// Eval board display implementation for ad9172 device.
        /// </summary>
        /// <param name="parentControl"></param>
        /// <param name="evalBoardDeviceModel"></param>
        public EvalBoardDeviceUserControl(IndividualUnitControl parentControl,
                                          EvalBoardRef evalBoard,
                                         EvalBoardDeviceModel evalBoardDeviceModel)
        {

            // Must run first, since every control configured below is created here.
            InitializeComponent();

            this.Font = parentControl.Font;

            ixnebexDevice = evalBoard.IXNEBEX;
            this.parentControl = parentControl;
            this.evalBoardDeviceModel = evalBoardDeviceModel;

            // Both selectors are bound to the same device name, and a committed change in either
            // one runs VectorSelectionHadChanged.
            vectorSelectionArray1.Initialize(ixnebexDevice.FriendlyName);  /// initialize when device is selected
            vectorSelectionArray1.VectorChangeCommitted += new EventHandler(vectorSelectionArray1_VectorChangeCommitted);
            vectorSelectionArray2.Initialize(ixnebexDevice.FriendlyName);  /// initialize when device is selected
            vectorSelectionArray2.VectorChangeCommitted += new EventHandler(vectorSelectionArray2_VectorChangeCommitted);
            label_statusInfo.Text = "";

            // These replace the designer's Mode/Mode members, so the list shows each item's
            // Description and SelectedValue yields its Id, which
            // comboBox_jesdMode_SelectionChangeCommitted casts to int.
            comboBox_jesdMode.DisplayMember = "Description";
            comboBox_jesdMode.ValueMember = "Id";

            // comboBox_Subclass is hidden in the designer and sits where
            // comboBox_SubclassTriggerOption is, yet UpdateView and the status poll still keep its
            // index in step.
            comboBox_Subclass.SelectedIndex = 0;

            // Only backgroundWorker1 reports progress; workers 2 and 3 just hand a result to their
            // completion handlers, which run on the UI thread.
            backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(backgroundWorker1_DoWork);
            backgroundWorker1.WorkerReportsProgress = true;
            backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(backgroundWorker1_ProgressChanged);
            backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(backgroundWorker1_RunWorkerCompleted);
            backgroundWorker2.DoWork += new System.ComponentModel.DoWorkEventHandler(backgroundWorker2_DoWork);
            backgroundWorker2.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(backgroundWorker2_RunWorkerCompleted);
            backgroundWorker3.DoWork += new System.ComponentModel.DoWorkEventHandler(backgroundWorker3_DoWork);
            backgroundWorker3.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(backgroundWorker3_RunWorkerCompleted);


            // Overrides the designer's 1000 ms, so a new status poll can start about four times a
            // second once the previous one has finished.
            timer1.Interval = 250;

        }

        /// <summary>
        /// Binds the trigger options before base.OnLoad raises Load, so
        /// EvalBoardDeviceUserControl_Load runs with them in place. DisplayMember and ValueMember
        /// are set before DataSource so the first binding already uses them; SelectedIndex 0 throws
        /// if SubclassTriggerOptions is empty.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            comboBox_SubclassTriggerOption.DisplayMember = "Description";
            comboBox_SubclassTriggerOption.ValueMember = "Mode";
            comboBox_SubclassTriggerOption.DataSource = evalBoardDeviceModel.SubclassTriggerOptions;
            comboBox_SubclassTriggerOption.SelectedIndex = 0;
            base.OnLoad(e);
        }

        #endregion
        //---------------------------------------------------------------------------------------
        #region Private Methods

        void backgroundWorker1_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Runs on the UI thread. ProgressPercentage must lie between the bar's Minimum and
            // Maximum, 0 to 100 by default, or the setter throws; a UserState must be a string and
            // replaces the status text, while null keeps the current text.
            progressBar1.Value = e.ProgressPercentage;
            if (e.UserState != null)
            {
                label_statusInfo.Text = (string)e.UserState;
            }
        }

        /// <summary>
        /// Hides the progress bar until a download shows it.
        /// </summary>
        private void EvalBoardDeviceUserControl_Load(object sender, EventArgs e)
        {
            DeviceStatusViewModel dsmv = new DeviceStatusViewModel();
            dsmv.CurrentDacParmas = null;
            dsmv.CurrentDacModeId = 0;
            dsmv.IsDac0Enabled = false;
            dsmv.IsDac1Enabled = false;
            dsmv.JESD204Params = "?";
            dsmv.IsDualLink = false;
            dsmv.IsDualLinkSelectable = false;
            dsmv.IsComplex = false;
            dsmv.IsComplexRealSelectable = false;
            dsmv.NumActiveChansPerLink = 0;
            progressBar1.Visible = false;
        }

        #endregion
        //-----------------------------------------------------------------------------------------------
        #region Base Implementations
        //-----------------------------------------------------------------------------------------------
        #region Overrides of UsrControl_IHardwareDevice

        /// <summary>
        /// Get or sets the enable when form is connected to eval board
        /// </summary>
        public override bool Enabled
        {
            // Only the setter is overridden, so reading Enabled uses the base property. True
            // brings the board up and starts polling; false stops polling before greying out the
            // panel.
            set
            {
                if (value)
                {
                    panel_base.Enabled = true;
                    // InitEvalBoard runs on the UI thread before the status read, so the first
                    // UpdateView shows the board as initialized.
                    evalBoardDeviceModel.InitEvalBoard();
                    // read up-to-date status
                    DeviceStatusViewModel dsmv = evalBoardDeviceModel.DeviceStatus;
                    UpdateView(dsmv);
                    // Starting timer1 begins the poll cycle in timer1_Tick.
                    timer1.Enabled = true;
                }
                else
                {
                    // Stopping the timer first means no new poll starts; a poll already running
                    // still completes, and its handler turns timer1 back on if workers 1 and 3 are
                    // idle.
                    timer1.Enabled = false;
                    panel_base.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Forces an FPGA image download, except for DRFV2 boards.
        /// </summary>
        public override bool ForceFpgaImageLoad
        {
            get
            {
                // Case-insensitive test: a display name such as "Eval-drfv2" upper-cases to
                // "EVAL-DRFV2", contains DRFV2 and yields false; any other name yields true.
                if (evalBoardDeviceModel.EvalBoardDisplayName.ToUpperInvariant().Contains("DRFV2"))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Copies the per-link channel count into both selectors when the DAC mode changes, and the
        /// sync text when SyncStatus changes; other property names are ignored.
        /// </summary>
        private void evalBoardDeviceModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == CurrentDacMode)
            {
                vectorSelectionArray1.NumActiveChans = evalBoardDeviceModel.CurrentNumActiveChansPerLink;
                vectorSelectionArray2.NumActiveChans = evalBoardDeviceModel.CurrentNumActiveChansPerLink;
            }
            else if (e.PropertyName == "SyncStatus")
            {
                textBox_syncStatus.Text = evalBoardDeviceModel.SyncStatus;
            }
        }

        public override DataVector[] DataFilesI
        {
            get
            {
                // ToArray gives the caller a new array, so replacing its slots leaves the model's
                // list unchanged.
                return evalBoardDeviceModel.DataVectorXs.ToArray();
            }
            set
            {
                // The model decides whether the incoming list calls for a rebuild; if not, both
                // selectors are only repainted.
                if (evalBoardDeviceModel.DataVectorListNeedsRefresh(value))
                {
                    // Selections are saved as indexes before the lists are replaced and reapplied
                    // by position afterwards, so the user's picks carry over the rebuild.
                    int[] indexes1 = vectorSelectionArray1.SaveCurrentSelections();
                    int[] indexes2 = vectorSelectionArray2.SaveCurrentSelections();

                    // CurrentDacModeParams must be set here, as its IsComplex flag is read.
                    this.evalBoardDeviceModel.SetDataVectors(value, this.evalBoardDeviceModel.CurrentDacModeParams.IsComplex);

                    // Each selector gets its own array copy of DataVectorXs.
                    vectorSelectionArray1.DataVectors = this.evalBoardDeviceModel.DataVectorXs.ToArray();
                    vectorSelectionArray2.DataVectors = this.evalBoardDeviceModel.DataVectorXs.ToArray();

                    vectorSelectionArray1.RestoreCurrentSelections(indexes1);
                    vectorSelectionArray2.RestoreCurrentSelections(indexes2);
                }
                else
                {
                    vectorSelectionArray1.Refresh();
                    vectorSelectionArray2.Refresh();
                }
            }
        }

        public override bool CanBlink { get { return false; } }

        public override PortConfiguration[] ValidPortConfigurations { get { return evalBoardDeviceModel.ValidPortConfigurations; } }

        #endregion
        //-----------------------------------------------------------------------------------------------
        #region VectorSelectionArray events

        private void vectorSelectionArray1_VectorChangeCommitted(object sender, EventArgs e)
        {
            VectorSelectionHadChanged();
        }

        private void vectorSelectionArray2_VectorChangeCommitted(object sender, EventArgs e)
        {
            VectorSelectionHadChanged();
        }

        /// <summary>
        /// Both selectors are checked against one shared length: if array 1's selections peak at
        /// 1000 samples and array 2's at 4096, Math.Max gives 4096 and both CheckForPadWarning
        /// calls receive 4096.
        /// </summary>
        private void VectorSelectionHadChanged()
        {
            // Determine the maximum length of a vector, then pass that parameter to the vectorSelectionArray's
            // check for pad warning method.  The again, this tells the user that one particular vector
            // is been padded.

            int lenght1 = evalBoardDeviceModel.GetMaxVectorLength(vectorSelectionArray1.SelectedDataVectors);
            int lenght2 = evalBoardDeviceModel.GetMaxVectorLength(vectorSelectionArray2.SelectedDataVectors);
            int maxlength = Math.Max(lenght1, lenght2);

            vectorSelectionArray1.CheckForPadWarning(maxlength);
            vectorSelectionArray2.CheckForPadWarning(maxlength);
        }
        #endregion
        //-----------------------------------------------------------------------------------------------
        #region comboBox_jesdMode events

        private void SetJesdParamStatus()
        {
            textBox_jesdParamsHw.Text = evalBoardDeviceModel.DeviceStatusSnapShot.JESD204Params;
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the comboBox_jesdMode control.
        /// Mode changes are applied by the comboBox_jesdMode_SelectionChangeCommitted event.
        /// </summary>
        private void comboBox_jesdMode_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        #endregion
        //-----------------------------------------------------------------------------------------------
        #region Play Control events

        /// <summary>
        /// Initiates a play request on the HW ad9172 class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void button_play_Click(object sender, EventArgs e)
        {
            // Play, stop and sync call the model directly on the UI thread, so the control does
            // not respond until each call returns.
            evalBoardDeviceModel.PlayRequest();
        }

        /// <summary>
        /// Initiates a stop request on the HW ad9172 class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void button_stop_Click(object sender, EventArgs e)
        {
            evalBoardDeviceModel.StopRequest();
        }



        /// <summary>
        /// Re-syncs JESD204 interface and renders them up.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void button_sync_Click(object sender, EventArgs e)
        {
            evalBoardDeviceModel.SyncRequest();
        }

        /// <summary>
        /// Initiates a download request on the HW ad9172 class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void button_download_Click(object sender, EventArgs e)
        {
            // A click while a download is running is ignored, not queued.
            if (!backgroundWorker1.IsBusy)
            {
                // No new status poll starts during the download;
                // backgroundWorker1_RunWorkerCompleted turns the timer back on.
                timer1.Enabled = false;
                // The bar starts at 33 while the chunks are calculated;
                // backgroundWorker1_ProgressChanged sets it from then on whenever the download
                // reports progress.
                progressBar1.Value = 33;
                progressBar1.Visible = true;
                // Disabling panel_base blocks further edits during the download; UpdateView is
                // what enables it again.
                panel_base.Enabled = false;
                label_statusInfo.Text = "Calculating vector...";
                // DoEvents lets the bar and label repaint before the chunk calculation below
                // blocks the UI thread.
                System.Windows.Forms.Application.DoEvents();

                DataVector[] vectors1 = vectorSelectionArray1.SelectedDataVectors;
                DataVector[] vectors2 = vectorSelectionArray2.SelectedDataVectors;
                try
                {
                    // Chunking runs here on the UI thread and only the transfer goes to the
                    // worker. The list is wrapped as element 0 of an object array, the layout
                    // backgroundWorker1_DoWork unpacks.
                    List<VectorChunker.IVectorChunker[]> listSignal = evalBoardDeviceModel.GetDataToDownloadInChunks(vectors1, vectors2);
                    object[] arg = new object[1];
                    arg.SetValue(listSignal, 0);
                    backgroundWorker1.RunWorkerAsync(arg);
                    label_statusInfo.Text = "Downloading vector...";
                }
                catch (Exception ex)
                {
                    // On this path the worker never starts. UpdateView re-enables the panel, and
                    // the bar is hidden and timer1 restarted here.
                    MessageBox.Show(ex.Message, "IXNEBEXDownloader", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    DeviceStatusViewModel dsmv = evalBoardDeviceModel.DeviceStatus;
                    UpdateView(dsmv);
                    label_statusInfo.Text = ex.Message;
                    progressBar1.Visible = false;
                    progressBar1.Value = progressBar1.Minimum;
                    timer1.Enabled = true;
                }
            }

        }
        #endregion

        #region backgroundWorker1 events
        /// <summary>
        /// Runs on a worker thread. A failure inside DownloadRequest becomes the message text, so
        /// it reaches the completion handler as a result rather than as e.Error; the string "OK"
        /// marks success.
        /// </summary>
        void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            //parameters
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;

            object[] args = (object[])e.Argument;
            List<VectorChunker.IVectorChunker[]> listSignal = args[0] as List<VectorChunker.IVectorChunker[]>;

            // do work job
            string msg = "OK";
            try
            {
                // The worker is handed to the model; because WorkerReportsProgress is on,
                // ReportProgress calls on it reach backgroundWorker1_ProgressChanged on the UI
                // thread.
                this.evalBoardDeviceModel.DownloadRequest(listSignal, worker);
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            // return results
            DownloadStatus downloadStatus = new DownloadStatus() {Message = msg, DeviceStatusVM = this.evalBoardDeviceModel.DeviceStatusSnapShot};
            // The snapshot is read after the download and outside the try, so an exception from it
            // surfaces as e.Error in the completion handler.
            e.Result = downloadStatus;
        }

        void backgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // set to final value
            progressBar1.Value = progressBar1.Maximum;
            // 0.0 divided by 250 is 0 and its ceiling is 0, so holdProgress is 0; timer1_Tick then
            // hides the bar and clears the label on its first tick, about 250 ms after the bar
            // fills.
            holdProgress = (int)Math.Ceiling(0.0 / timer1.Interval);
            holdProgressPending = true;
            // Only the success branch calls UpdateView, which is what re-enables panel_base.
            if (e.Cancelled)
            {
                label_statusInfo.Text = "Canceled!";
            }
            else if (e.Error != null)
            {
                label_statusInfo.Text = "Error: " + e.Error.Message;
            }
            else
            {
                DownloadStatus downloadStatus = e.Result as DownloadStatus;
                // A failed download still refreshes the view from the snapshot taken after it,
                // once the message box is closed.
                if (downloadStatus.Message != "OK")
                {
                    MessageBox.Show(downloadStatus.Message, "IXNEBEXDownloader", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                UpdateView(downloadStatus.DeviceStatusVM);
                label_statusInfo.Text = "Download finished.";
            }
            // Runs on every branch, resuming the status poll.
            timer1.Enabled = true;
        }
        #endregion
        #region background1 events
        void backgroundWorker2_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // Runs on a worker thread and calls CheckIfJiggleNeeded on every poll before
                // gathering status; the GetStatusViewModel from timer1_Tick arrives as element 0
                // and is filled from the model.
                evalBoardDeviceModel.CheckIfJiggleNeeded();
                object[] arg = e.Argument as object[];
                GetStatusViewModel gsvm = arg[0] as GetStatusViewModel;
                DeviceStatusViewModel dsmv = evalBoardDeviceModel.DeviceStatusSnapShot;

                gsvm.SLR = evalBoardDeviceModel.SerialLineRateText;
                gsvm.SyncStatus = evalBoardDeviceModel.SyncStatus;
                gsvm.IsDualLink = evalBoardDeviceModel.IsDualLink;
                gsvm.Subclass = evalBoardDeviceModel.Subclass;
                gsvm.SubclassTrigger = evalBoardDeviceModel.SubclassTrigger;
                gsvm.TriggerInStatus = evalBoardDeviceModel.TriggerInStatus;
                gsvm.TriggerInIsTriggered = evalBoardDeviceModel.TriggerInIsTriggered;
                gsvm.TriggerOut = evalBoardDeviceModel.TriggerOutMode;
                gsvm.SyncState0 = evalBoardDeviceModel.SyncState0;
                // The second link's state is read only in dual-link mode; otherwise it is reported
                // as not_OK.
                gsvm.SyncState1 = gsvm.IsDualLink ? evalBoardDeviceModel.SyncState1 : JESD204Framer.eSyncState.not_OK;
                gsvm.IsAutoPll = evalBoardDeviceModel.IsAutoPllEnabled;

                // Order matters: the completion handler reads the status model at index 0 and the
                // snapshot at index 1.
                object[] args = { gsvm, dsmv };
                e.Result = args;
            }
            catch (Exception)
            {
                // Rethrowing keeps the exception, which BackgroundWorker then delivers as e.Error.
                throw;
            }
        }
       
        void backgroundWorker2_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // The early return skips the timer restart at the end, so polling stays off until a
            // download or command finishes or Enabled is set true.
            if (e.Error != null)
            {
                label_statusInfo.Text = "Error: " + e.Error.Message;
                return;
            }
            else if (e.Cancelled)
            {
                label_statusInfo.Text = "Canceled!";
            }
            else
            {
                //set JESD204 Params in two places
                // 1 userControl
                // 2 device param display usercontrol
                object[] args = e.Result as object[];
                GetStatusViewModel gsvm = args[0] as GetStatusViewModel;
                DeviceStatusViewModel dsmv = args[1] as DeviceStatusViewModel;

                if (gsvm != null)
                {
                    textBox_serialLineRate.Text = gsvm.SLR;
                    textBox_syncStatus.Text = gsvm.SyncStatus;
                    checkBox1.Checked = gsvm.IsAutoPll;
                    // The trigger label shows only when a trigger-in mode is set; its text is
                    // "Trg'd" or "---", then a space and the trigger-in status.
                    label_TriggerStatus.Visible = gsvm.SubclassTrigger.TrigMode != JESD204CoreInterface.TriggerInMode.None;
                    label_TriggerStatus.Text = (gsvm.TriggerInIsTriggered  ? "Trg'd":"---") + " " + gsvm.TriggerInStatus;
                    // A poll never changes a combo while the user has its drop-down open. Setting
                    // SelectedIndex or SelectedItem in code does not raise
                    // SelectionChangeCommitted, so no command is sent back.
                    if (!comboBox_Subclass.DroppedDown)
                    {
                        // Values past the three items, such as 3, are skipped; 1 selects "Subclass
                        // 1", and -1 passes the check and clears the selection.
                        if (gsvm.Subclass < comboBox_Subclass.Items.Count)
                        {
                            comboBox_Subclass.SelectedIndex = gsvm.Subclass;
                        }
                    }
                    if (!comboBox_SubclassTriggerOption.DroppedDown)
                    {
                        // Matched against the items bound from SubclassTriggerOptions in OnLoad.
                        comboBox_SubclassTriggerOption.SelectedItem = gsvm.SubclassTrigger;
                    }
                    // Link icons are refreshed on every successful poll.
                    UpdateSyncStatus(gsvm.IsDualLink, gsvm.SyncState0, gsvm.SyncState1);
                }
                if (dsmv != null)
                {
                    textBox_jesdParamsHw.Text = dsmv.JESD204Params;
                }
            }
            // Workers 1 and 3 restart the timer themselves when they finish, so a poll that ends
            // during their run leaves it off.
            if (!backgroundWorker1.IsBusy && !backgroundWorker3.IsBusy)
            {
                timer1.Enabled = true;
            }
        }

        /// <summary>
        /// Runs on a worker thread and applies the one setting named by cm.Command; an unknown
        /// command changes nothing but still returns a snapshot.
        /// </summary>
        void backgroundWorker3_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            object[] args = e.Argument as object[];
            CommandModel cm = args[0] as CommandModel;
            string command = cm.Command;
            if (command == IsDualLink)
            {
                evalBoardDeviceModel.IsDualLink = (bool)cm.Paramater0;
            }
            else if (command == CurrentDacMode)
            {
                evalBoardDeviceModel.CurrentDacModeId = (int)cm.Paramater0;
            }
            else if (command == ComplexRealMode)
            {
                // ComplexRealMode carries the mode id in Paramater0 and the complex flag in
                // Paramater1, and only the flag is applied; it is read before Paramater1 is
                // overwritten below.
                evalBoardDeviceModel.IsComplex = (bool)cm.Paramater1;
            }
            else if (command == Subclass)
            {
                evalBoardDeviceModel.Subclass = (int)cm.Paramater0;
            }
            else if (command == SubclassTrigger)
            {
                // Paramater0 holds the combo's SelectedItem, so the bound items must be
                // SubclassTriggerOption objects or this cast throws and reaches the completion
                // handler as e.Error.
                evalBoardDeviceModel.SubclassTrigger = (SubclassTriggerOption)cm.Paramater0;
            }
            else if (command == TrigOutEnable)
            {
                evalBoardDeviceModel.TriggerOutMode = (JESD204CoreInterface.TriggerOutMode)cm.Paramater0;
            }
            // The same CommandModel is returned with Paramater1 replaced by the post-change
            // snapshot, so the completion handler gets both the command name and the resulting
            // state.
            cm.Paramater1 = evalBoardDeviceModel.DeviceStatusSnapShot;
            e.Result = cm;
        }
        
        void backgroundWorker3_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                label_statusInfo.Text = "Canceled!";
            }
            else if (e.Error != null)
            {
                label_statusInfo.Text = "Error: " + e.Error.Message;
            }
            else
            {
                label_statusInfo.Text = "";
                CommandModel cm = e.Result as CommandModel;
                DeviceStatusViewModel dsmv = cm.Paramater1 as DeviceStatusViewModel;
                // Only these three commands refresh the view and the vector lists; subclass and
                // trigger commands just clear the status text.
                if(cm.Command == IsDualLink  ||
                   cm.Command == ComplexRealMode ||
                   cm.Command == CurrentDacMode)
                {
                    // Indexes are saved before UpdateView and the list swap, and restored by
                    // position after them.
                    int[] indexes1 = vectorSelectionArray1.SaveCurrentSelections();
                    int[] indexes2 = vectorSelectionArray2.SaveCurrentSelections();
                    // UpdateView also rebinds comboBox_jesdMode, which
                    // checkBox_dualLink_CheckedChanged emptied before this command ran.
                    UpdateView(dsmv);
                    vectorSelectionArray1.DataVectors = this.evalBoardDeviceModel.DataVectorXs.ToArray();
                    vectorSelectionArray2.DataVectors = this.evalBoardDeviceModel.DataVectorXs.ToArray();
                    vectorSelectionArray1.RestoreCurrentSelections(indexes1);
                    vectorSelectionArray2.RestoreCurrentSelections(indexes2);
                }
            }
            // Every branch resumes polling.
            timer1.Enabled = true;
        }        
        #endregion

        #region control events
        private void timer1_Tick(object sender, EventArgs e)
        {
            // A poll starts only when the previous one has finished; the timer stays off during it
            // and backgroundWorker2_RunWorkerCompleted turns it back on.
            if (!backgroundWorker2.IsBusy)
            {
                GetStatusViewModel gsmv = new GetStatusViewModel()
                {
                    SLR = "?",
                    SyncStatus = "?",
                    Subclass = -1,
                    SyncState0 = JESD204Framer.eSyncState.not_OK,
                    SyncState1 = JESD204Framer.eSyncState.not_OK,
                    IsDualLink = false
                };

                object[] args = { gsmv };
                timer1.Enabled = false;
                backgroundWorker2.RunWorkerAsync(args);
            }

            // The hold countdown runs only once no download is in progress, and it still runs on a
            // tick that has just started a poll.
            if (!backgroundWorker1.IsBusy)
            {
                if (holdProgressPending)
                {
                    // Post-decrement: the test sees the old value, so a count of 0 fires on the
                    // first tick and a count of n on tick n+1.
                    if (holdProgress-- == 0)
                    {
                        progressBar1.Visible = false;
                        progressBar1.Value = progressBar1.Minimum;
                        label_statusInfo.Text = "";
                        holdProgressPending = false;
                    }
                }
            }
        }
        #endregion
        #endregion
        //-----------------------------------------------------------------------------------------------
        #region Private Methods

        private void UpdateSyncStatus(bool isDualLink,
                                     JESD204Framer.eSyncState s0,
                                     JESD204Framer.eSyncState s1)
        {

            // The second link's icon and label show only in dual-link mode, and the loop covers
            // one or two links to match.
            pictureBox_linkStatus2.Visible = isDualLink;
            label_link2.Visible = isDualLink;

            int zeroOne = 0;
            while (zeroOne < (isDualLink ? 2 : 1))
            {
                PictureBox pb = zeroOne == 0 ? pictureBox_linkStatus1 : pictureBox_linkStatus2;
                JESD204Framer.eSyncState s = (zeroOne == 0) ? s0 : s1;

                try
                {
                    // Visible is false when the icon or any of its parents is hidden, and then the
                    // icon is left as it was.
                    if (pb.Visible)
                    {
                        if (s == JESD204Framer.eSyncState.OK)
                        {
                            pb.Image = DortaTor.IXNEBEX.EvalBoard.AD9172.Properties.Resources.OK_24x24_72;
                            pb.Enabled = true;
                        }
                        else if (s == JESD204Framer.eSyncState.Fail)
                        {
                            pb.Image = DortaTor.IXNEBEX.EvalBoard.AD9172.Properties.Resources.Error_24x24_72;
                            pb.Enabled = true;
                        }
                        else if (s == JESD204Framer.eSyncState.TryingSync)
                        {
                            pb.Image = DortaTor.IXNEBEX.EvalBoard.AD9172.Properties.Resources.Warning_24x24_72;
                            pb.Enabled = true;
                        }
                        else
                        {
                            // Any other state, such as not_OK, clears the icon.
                            pb.Image = null;
                            pb.Enabled = false;
                        }
                        // This line settles Enabled: on only when an image is set, whatever the
                        // branch above assigned.
                        pb.Enabled = pb.Image != null;
                    }
                }
                catch (Exception)
                {
                    // A failure while swapping images leaves that icon disabled, and the loop
                    // carries on with the next link.
                    pb.Enabled = false;
                }
                zeroOne++;
            }
        }




        private void comboBox1_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // A subclass index from 0 to 2 is sent as is. As in every setting handler here, a
            // request made while backgroundWorker3 is busy is dropped rather than queued, and
            // timer1 stays off until backgroundWorker3_RunWorkerCompleted restarts it.
            if (!backgroundWorker3.IsBusy)
            {
                Object[] args = { new CommandModel() { Command = Subclass, Paramater0 = comboBox_Subclass.SelectedIndex } };
                timer1.Enabled = false;
                backgroundWorker3.RunWorkerAsync(args);
            }
        }
        private void checkBox_dualLink_CheckedChanged(object sender, EventArgs e)
        {
            if (!backgroundWorker3.IsBusy)
            {
                Object[] args = { new CommandModel() { Command = IsDualLink, Paramater0 = checkBox_dualLink.Checked } };
                timer1.Enabled = false;
                // The mode list is unbound while the dual-link change runs, and UpdateView rebinds
                // it to the model's mode list when the command completes.
                comboBox_jesdMode.DataSource = null;  // hack
                backgroundWorker3.RunWorkerAsync(args);
            }
        }

        /// <summary>
        /// Called by the user request to change the JESD mode.
        /// This calls the like method within the model.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBox_jesdMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!backgroundWorker3.IsBusy)
            {
                // SelectionChangeCommitted fires only for user picks, so the rebinding in
                // UpdateView sends no command. The unboxing cast needs a selected item whose Id is
                // an int; a null SelectedValue throws.
                Object[] args = { new CommandModel() { Command = CurrentDacMode, Paramater0 = (int)comboBox_jesdMode.SelectedValue } };
                timer1.Enabled = false;
                backgroundWorker3.RunWorkerAsync(args);
            }
        }

        private void radioButton_complex_or_real_CheckedChanged(object sender, EventArgs e)
        {
            if (!backgroundWorker3.IsBusy)
            {
                // Both radio buttons route here, so one click raises this twice, for the button
                // checked and the one cleared; the first starts the worker and the second is
                // dropped while it is busy. The same SelectedValue cast applies.
                Object[] args = { new CommandModel() { Command = ComplexRealMode, Paramater0 = (int)comboBox_jesdMode.SelectedValue , Paramater1 = radioButton_complex.Checked} };
                timer1.Enabled = false;
                backgroundWorker3.RunWorkerAsync(args);
            }
        }

        /// <summary>
        /// Called from Dispose when disposing. The timer is stopped first so no new poll starts;
        /// removing handlers with fresh delegate instances works because delegates compare equal by
        /// target and method.
        /// </summary>
        private void TearDown()
        {
            timer1.Enabled = false;
            // remove events
            backgroundWorker1.DoWork -= new System.ComponentModel.DoWorkEventHandler(backgroundWorker1_DoWork);
            backgroundWorker1.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(backgroundWorker1_RunWorkerCompleted);

            backgroundWorker2.DoWork -= new System.ComponentModel.DoWorkEventHandler(backgroundWorker2_DoWork);
            backgroundWorker2.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(backgroundWorker2_RunWorkerCompleted);

            backgroundWorker3.DoWork -= new System.ComponentModel.DoWorkEventHandler(backgroundWorker3_DoWork);
            backgroundWorker3.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(backgroundWorker3_RunWorkerCompleted);

        }

        private void radioButton_complex_CheckedChanged(object sender, EventArgs e)
        {
            radioButton_complex_or_real_CheckedChanged(sender, e);
        }

        private void radioButton_real_CheckedChanged(object sender, EventArgs e)
        {
            radioButton_complex_or_real_CheckedChanged(sender, e);
        }

        #endregion


        /// <summary>
        /// Pushes a full snapshot into the controls and re-enables panel_base, including after a
        /// download or a failed chunk calculation.
        /// </summary>
        private void UpdateView(DeviceStatusViewModel dsvm)
        {

            panel_base.Enabled = true;

            textBox_jesdParamsHw.Text = dsvm.JESD204Params;

            vectorSelectionArray1.NumActiveChans = dsvm.NumActiveChansPerLink;
            vectorSelectionArray2.NumActiveChans = dsvm.NumActiveChansPerLink;

            vectorSelectionArray1.Enabled = dsvm.IsDac0Enabled;
            vectorSelectionArray2.Enabled = dsvm.IsDac1Enabled;

            // Rebinding replaces the mode list, and SelectedValue then picks the mode by Id.
            comboBox_jesdMode.DataSource = dsvm.CurrentDacParmas;
            comboBox_jesdMode.SelectedValue = dsvm.CurrentDacModeId;

            checkBox_dualLink.Enabled = dsvm.IsDualLinkSelectable;
            // Checked raises CheckedChanged only when the value changes; if it does while
            // backgroundWorker3 is idle, the handler sends that value as a command. The radio
            // buttons and checkBox_SobOut below behave the same way.
            checkBox_dualLink.Checked = dsvm.IsDualLink;

            radioButton_complex.Enabled = dsvm.IsComplexRealSelectable;
            radioButton_real.Enabled = dsvm.IsComplexRealSelectable;
            radioButton_complex.Checked = dsvm.IsComplex;
            radioButton_real.Checked = !dsvm.IsComplex;

            // Subclass must lie from -1 to 2, the range of the three items, or the setter throws.
            comboBox_Subclass.SelectedIndex = dsvm.Subclass;
            // Any trigger-out mode other than SOB shows as unchecked.
            checkBox_SobOut.Checked = dsvm.TriggerOutMode == JESD204CoreInterface.TriggerOutMode.SOB;
    
            UpdateSyncStatus(dsvm.IsDualLink, dsvm.SyncState0, dsvm.SyncState1);

        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Applied directly on the UI thread, not through backgroundWorker3. The status poll
            // also assigns checkBox1.Checked, so a polled change in IsAutoPll raises this handler
            // and writes the same value back.
            evalBoardDeviceModel.IsAutoPllEnabled = checkBox1.Checked;
        }

        private void comboBox_SubclassTriggerOption_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!backgroundWorker3.IsBusy)
            {
                // SelectedItem is sent whole; backgroundWorker3_DoWork casts it to
                // SubclassTriggerOption.
                Object[] args = { new CommandModel() { Command = SubclassTrigger, Paramater0 = comboBox_SubclassTriggerOption.SelectedItem } };
                timer1.Enabled = false;
                backgroundWorker3.RunWorkerAsync(args);
            }
        }

        private void checkBox_SobOut_CheckedChanged(object sender, EventArgs e)
        {
            if (!backgroundWorker3.IsBusy)
            {
                // Checked maps to SOB, unchecked to Disabled.
                Object[] args = { new CommandModel() { Command = TrigOutEnable, Paramater0 = checkBox_SobOut.Checked ? JESD204CoreInterface.TriggerOutMode.SOB : JESD204CoreInterface.TriggerOutMode.Disabled } };
                timer1.Enabled = false;
                backgroundWorker3.RunWorkerAsync(args);
            }
        }
    }
}
