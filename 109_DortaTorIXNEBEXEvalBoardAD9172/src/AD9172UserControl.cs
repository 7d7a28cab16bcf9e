/*
 * Runs the panel for an AD9172 evaluation board. User choices go to an EvalBoardDeviceModel, and
 * the model's device status comes back into the controls. Device work runs on three
 * BackgroundWorkers: backgroundWorker1 downloads chunked vector data and reports progress,
 * backgroundWorker2 polls status, and backgroundWorker3 applies one setting command at a time.
 * timer1 ticks every 250 ms and starts a poll only when none of the three workers is busy. Each
 * handler that starts a worker first switches the timer off, and the completion handlers switch it
 * back on. UpdateView is the shared path that rewrites the settings controls from a
 * DeviceStatusViewModel snapshot.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Csa;
using DortaTor.IXNEBEX.UI;
using DortaTor.IXNEBEX.EvalBoard.AD9172.Properties;
using System.Linq;
using System.ComponentModel;
using DortaTor.Vector.Common;
using VectorChunker = DortaTor.Vector.Common.VectorChunker;


namespace DortaTor.IXNEBEX.EvalBoard.AD9172
{
    public partial class AD9172UserControl :EvalBoardDeviceUserControl
    {
        // worker strings for process models
        private const string IsDualLink = "IsDualLink";
        /// <summary>
        /// These keys name the commands that backgroundWorker3_DoWork dispatches on. Its completion
        /// handler compares the same keys to decide whether the vector lists must be rebuilt.
        /// </summary>
        private const string CurrentDacMode = "CurrentDacMode";
        private const string ComplexRealMode = "ComplexRealMode";
        private const string Subclass = "Subclass";
        private const string SubclassTrigger = "SubclassTrigger";
        private const string TrigOutEnable = "TrigOutEnable";

        /// <summary>
        /// Taken from the eval board at construction. Its FriendlyName seeds both vector selection
        /// arrays.
        /// </summary>
        private IControllerDevice ixnebexDevice;
        private IndividualUnitControl parentControl;
        private EvalBoardDeviceModel evalBoardDeviceModel;
        /// <summary>
        /// Counts timer ticks to wait after a download before the progress bar and status text are
        /// cleared. It is only consulted while holdProgressPending is true.
        /// </summary>
        private int holdProgress = 0;
        private bool holdProgressPending = false;

        /// <summary>
        /// Builds the controls, wires the workers and binds the subclass trigger list. Polling does
        /// not start here, because timer1 is first enabled by InitializePanelAfterFpgaImageIsLoaded
        /// or by a worker completion.
        /// </summary>
        public AD9172UserControl(IndividualUnitControl parentControl, EvalBoardRef evalBoard, EvalBoardDeviceModel evalBoardDeviceModel)
        {
            InitializeComponent();
            this.Font = parentControl.Font;
            ixnebexDevice = evalBoard.IXNEBEX;
 
            this.parentControl = parentControl;
            this.evalBoardDeviceModel = evalBoardDeviceModel;

            // Both arrays start from the same device name. Only the change-committed events are
            // hooked, so intermediate edits do not trigger the pad check.
            vectorSelectionArray1.Initialize(ixnebexDevice.FriendlyName);
            vectorSelectionArray1.VectorChangeCommitted += vectorSelectionArray1_VectorChangeCommitted;
            vectorSelectionArray2.Initialize(ixnebexDevice.FriendlyName);
            vectorSelectionArray2.VectorChangeCommitted += vectorSelectionArray2_VectorChangeCommitted;
            label_statusInfo.Text = string.Empty;
            // These bindings replace the designer's "Mode" members. SelectedValue therefore yields
            // the mode Id, which comboBox_jesdMode_SelectionChangeCommitted casts to int and
            // UpdateView assigns from CurrentDacModeId.
            comboBox_jesdMode.DisplayMember = "Description";
            comboBox_jesdMode.ValueMember = "Id";
            // Gives the hidden subclass combo a valid selection before any device status exists.
            comboBox_Subclass.SelectedIndex = 0;
    
            backgroundWorker1.DoWork += backgroundWorker1_DoWork;
            // Progress reporting is enabled only on the download worker, because DownloadRequest
            // receives the worker and drives the bar through ProgressChanged.
            backgroundWorker1.WorkerReportsProgress = true;
            backgroundWorker1.ProgressChanged += backgroundWorker1_ProgressChanged;
            backgroundWorker1.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;

            backgroundWorker2.DoWork += backgroundWorker2_DoWork;
            backgroundWorker2.RunWorkerCompleted += backgroundWorker2_RunWorkerCompleted;

            backgroundWorker3.DoWork += backgroundWorker3_DoWork;
            backgroundWorker3.RunWorkerCompleted += backgroundWorker3_RunWorkerCompleted;

            // This overrides the designer's 1000 ms, so a status poll is attempted four times a
            // second.
            timer1.Interval = 250;

            comboBox_SubclassTriggerOption.DisplayMember = "Description";
            comboBox_SubclassTriggerOption.ValueMember = "Mode";
            // The trigger options list comes from the model. Polls later select an entry by
            // object, through SelectedItem, from this same list.
            comboBox_SubclassTriggerOption.DataSource = evalBoardDeviceModel.SubclassTriggerOptions;
            comboBox_SubclassTriggerOption.SelectedIndex = 0;

        }

        /// <summary>
        /// Init on main thread
        /// </summary>
        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            // The model initialises the board first. Its status snapshot then fills every settings
            // control before polling starts, so the first poll finds the controls already
            // consistent.
            panel_base.Enabled = true;
            evalBoardDeviceModel.InitEvalBoard();
            DeviceStatusViewModel dsvm = evalBoardDeviceModel.DeviceStatus;
            UpdateView(dsvm);

            timer1.Enabled = true;
        }

        /// <summary>
        /// Reading returns the model's current vector list as a fresh array.
        /// </summary>
        public override IDataVector[] DataFilesI
        {
            get
            {
                return evalBoardDeviceModel.DataVectorXs.ToArray();
            }
            set
            {
                // The lists are rebuilt only when the model reports a change. Otherwise the arrays
                // are just repainted.
                if (evalBoardDeviceModel.DataVectorListNeedsRefresh(value))
                {
                    // Selections are saved as indices before the DataVectors are replaced, and
                    // they are restored by index afterwards. If the new list is reordered, the
                    // same index may point to a different vector.
                    int[] col1SelectionIn = vectorSelectionArray1.SaveCurrentSelections();
                    int[] col2SelectionIn = vectorSelectionArray2.SaveCurrentSelections();

                    // The current mode's IsComplex flag is passed along with the vectors. Both
                    // arrays then receive copies of the same resulting list.
                    evalBoardDeviceModel.SetDataVectors(value, evalBoardDeviceModel.CurrentDacModeParams.IsComplex);
                    vectorSelectionArray1.DataVectors = evalBoardDeviceModel.DataVectorXs.ToArray();
                    vectorSelectionArray2.DataVectors = evalBoardDeviceModel.DataVectorXs.ToArray();
                    vectorSelectionArray1.RestoreCurrentSelections(col1SelectionIn);
                    vectorSelectionArray2.RestoreCurrentSelections(col2SelectionIn);
                }
                else
                {
                    vectorSelectionArray1.Refresh();
                    vectorSelectionArray2.Refresh();
                }
            }
        }

        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                // A single configuration named "JESD" is offered, and a new array is built on
                // every read.
                var pc = new PortConfiguration()
                {
                    FileName = "JESD",
                    DisplayName = "JESD"
                };
                return new PortConfiguration[] { pc };
            }
        }

        /// <summary>
        /// Process Report Progress From Background Worker
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The worker reports a percentage for the bar. A non-null UserState is treated as a
            // string and shown as the status text, so any other type would fail the cast.
            progressBar1.Value = e.ProgressPercentage;
            if (e.UserState != null)
            {
                label_statusInfo.Text = (string)e.UserState;
            }
        }

        private void EvalBoardDeviceUserControl_Load(object sender, EventArgs e)
        {
            // make sure all check boxes and such are properly initialized
            var vm = new DeviceStatusViewModel()
            {
                CurrentDacParmas = null,
                CurrentDacModeId = 0,
                IsDac0Enabled = false,
                IsDac1Enabled = false,
                JESD204Params = "?",
                IsDualLink = false,
                IsDualLinkSelectable = false,
                IsComplex = false,
                IsComplexRealSelectable = false,
                NumActiveChansPerLink = 0
            };

            // The bar stays hidden until a download starts.
            progressBar1.Visible = false;
        }

        private void vectorSelectionArray1_VectorChangeCommitted(object sender, EventArgs e)
        {
            VectorSelectionHadChanged();
        }

        private void vectorSelectionArray2_VectorChangeCommitted(object sender, EventArgs e)
        {
            VectorSelectionHadChanged();
        }

        /// <summary>
        /// Both DAC columns are checked against the same length, which is the longest selected
        /// vector in either column. For example, if DAC 0 selects vectors of up to 1000 samples and
        /// DAC 1 selects up to 4096, both arrays check padding against 4096.
        /// </summary>
        private void VectorSelectionHadChanged()
        {
            int count1 = evalBoardDeviceModel.GetMaxVectorLength(vectorSelectionArray1.SelectedDataVectors);
            int count2 = evalBoardDeviceModel.GetMaxVectorLength(vectorSelectionArray2.SelectedDataVectors);
            int max = Math.Max(count1, count2);
            vectorSelectionArray1.CheckForPadWarning(max);
            vectorSelectionArray2.CheckForPadWarning(max);
        }

        private void button_play_Click(object sender, EventArgs e)
        {
            // Play, stop and sync run synchronously on the UI thread. They do not pass through
            // backgroundWorker3 and do not pause the timer.
            evalBoardDeviceModel.PlayRequest();
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            evalBoardDeviceModel.StopRequest();
        }

        private void button_sync_Click(object sender, EventArgs e)
        {
            evalBoardDeviceModel.SyncRequest();
        }

        private void button_download_Click(object sender, EventArgs e)
        {
            // A click while a download is running is ignored.
            if(!backgroundWorker1.IsBusy)
            {
                // Polling is paused and the panel is locked for the whole download. DoEvents
                // repaints the bar at 33% and the status text before the chunk calculation blocks
                // the UI thread.
                timer1.Enabled = false;
                progressBar1.Value = 33;
                progressBar1.Visible = true;
                panel_base.Enabled = false;
                label_statusInfo.Text = "Calculating vector...";
                Application.DoEvents();

                IDataVector[] di1 = vectorSelectionArray1.SelectedDataVectors;
                IDataVector[] di2 = vectorSelectionArray2.SelectedDataVectors;

                try
                {
                    // The chunks are calculated on the UI thread. Only the transfer runs on the
                    // worker, and the chunk list is passed to it as the first element of the
                    // argument array.
                    List<VectorChunker.IVectorChunker[]> schArrayCh = evalBoardDeviceModel.GetDataToDownloadInChunks(di1, di2);

                    object[] arguments = new object[] 
                    {
                        schArrayCh
                    };
                    backgroundWorker1.RunWorkerAsync(arguments);
                    label_statusInfo.Text = "Downloading vector...";

                }
                catch (Exception ex)
                {
                    // If the calculation fails, the worker never starts. The bar, timer and
                    // controls are restored here directly, because no completion handler will run.
                    MessageBox.Show(ex.Message, "IXNEBEXDownloader", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    progressBar1.Visible = false;
                    progressBar1.Value = progressBar1.Minimum;
                    timer1.Enabled = true;
                    DeviceStatusViewModel dsvm = evalBoardDeviceModel.DeviceStatus;
                    UpdateView(dsvm);
                    label_statusInfo.Text = ex.Message;
                }
            }
        }

        /// <summary>
        /// Download Sample Data
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // Unpacks the chunk list packed by button_download_Click.
            BackgroundWorker bw = sender as BackgroundWorker;
            List<VectorChunker.IVectorChunker[]> dataIBurstSet = (e.Argument as object[])[0] as List<VectorChunker.IVectorChunker[]>;
            string msg = "OK";
            try
            {
                // try to download
                evalBoardDeviceModel.DownloadRequest(dataIBurstSet, bw);
            }
            catch (Exception ex)
            {
                // Device errors are caught and returned as the result message, so e.Error stays
                // null and the completion handler shows the message in a box. Any message other
                // than "OK" counts as a failure.
                msg = ex.Message;
            }


            // The snapshot is taken on the worker thread and applied later by UpdateView on the UI
            // thread.
            e.Result = new DownloadStatus() { Message = msg, DeviceStatusVM = evalBoardDeviceModel.DeviceStatusSnapShot };

        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // make sure bar is at the max
            progressBar1.Value = progressBar1.Maximum;
            // With a 0 numerator this always gives 0 ticks, so the first timer tick after
            // completion hides the bar and clears the status text.
            holdProgress = (int)Math.Ceiling(0 / (double)timer1.Interval);
            holdProgressPending = true;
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

                // The result is rebuilt from the snapshot even when the download failed, so the
                // controls show the device state after the attempt. UpdateView also re-enables
                // panel_base, which the download had locked.
                DownloadStatus ds = e.Result as DownloadStatus;
                if (ds.Message != "OK")
                {
                    MessageBox.Show(ds.Message, "IXNEBEXDownloader", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                UpdateView(ds.DeviceStatusVM);
                label_statusInfo.Text = "Download finished.";
            }
            // Polling resumes on every outcome of the download.
            timer1.Enabled = true;
        }

        private void backgroundWorker2_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Runs before the status is read, so the values gathered below reflect any action
                // this check takes.
                evalBoardDeviceModel.CheckIfJiggleNeeded();

                // The tick handler passes a GetStatusViewModel pre-filled with "?" and NotEnabled
                // placeholders, and every field is overwritten here from the model.
                var vm = (e.Argument as object[])[0] as GetStatusViewModel;

                if (vm == null)
                    {
                        throw new InvalidOperationException("Invalid view model!");
                    }

                DeviceStatusViewModel dsvm = evalBoardDeviceModel.DeviceStatusSnapShot;
                vm.SLR = evalBoardDeviceModel.SerialLineRateText;
                vm.SyncStatus = evalBoardDeviceModel.SyncStatus;
                vm.IsDualLink = evalBoardDeviceModel.IsDualLink;
                vm.Subclass = evalBoardDeviceModel.Subclass;

                vm.SubclassTrigger = evalBoardDeviceModel.SubclassTrigger;
                vm.TriggerInStatus = evalBoardDeviceModel.TriggerInStatus;
                vm.TriggerInIsTriggered = evalBoardDeviceModel.TriggerInIsTriggered;
                vm.TriggerOut = evalBoardDeviceModel.TriggerOutMode;

                vm.SyncState0 = evalBoardDeviceModel.SyncState0;
                // Link 1 is reported as NotEnabled in single-link mode, so UpdateSyncStatus never
                // shows a stale state for it.
                vm.SyncState1 = (vm.IsDualLink) ? evalBoardDeviceModel.SyncState1 : SyncState.NotEnabled;

                vm.IsAutoPll = evalBoardDeviceModel.IsAutoPllEnabled;

                object[] os = new object[] { vm, dsvm };
                e.Result = os;


            }
            catch (Exception)
            {

                // The rethrow surfaces as e.Error in the completion handler, which shows it and
                // restarts the timer.
                throw;
            }
        }

        private void backgroundWorker2_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                label_statusInfo.Text = "Error: " + e.Error.Message;
                timer1.Enabled = true;
                return;
            }
            else if (e.Cancelled)
            {
                label_statusInfo.Text = "Canceled!";
            }
            else
            {
                // The result is a two-element array holding the status view model and the device
                // snapshot. RunIfType applies each part only if it has the expected type.
                object[] os = e.Result as object[];
                os[0].RunIfType<GetStatusViewModel>((vm) =>
                    {
                        textBox_serialLineRate.Text = vm.SLR;
                        textBox_syncStatus.Text = vm.SyncStatus;
                        checkBox1.Checked = vm.IsAutoPll;
                        // The trigger label is shown only when the selected trigger option has a
                        // non-zero TrigMode.
                        label_TriggerStatus.Visible = vm.SubclassTrigger.TrigMode != 0;
                        label_TriggerStatus.Text = (vm.TriggerInIsTriggered ? "Trg'd" : "---") + " " + vm.TriggerInStatus.ToString();
                        // if the combo box is open, ignore update
                        if (!comboBox_Subclass.DroppedDown)
                        {
                            // An index outside the three subclass items is ignored rather than
                            // assigned.
                            if (vm.Subclass < comboBox_Subclass.Items.Count)
                            {
                                comboBox_Subclass.SelectedIndex = vm.Subclass;
                            }
                        }
                        // An open drop-down is left alone, so a poll cannot replace an entry the
                        // user is still choosing.
                        if (!comboBox_SubclassTriggerOption.DroppedDown)
                        {
                            comboBox_SubclassTriggerOption.SelectedItem = vm.SubclassTrigger;
                        }

                        UpdateSyncStatus(vm.IsDualLink, vm.SyncState0, vm.SyncState1);
                    });
                os[1].RunIfType<DeviceStatusViewModel>((dsvm) =>
                    {
                        textBox_jesdParamsHw.Text = dsvm.JESD204Params;
                    });
            }
            // The timer is also restarted on error, so a failed poll does not end background polling.
            timer1.Enabled = true;
        }

        /// <summary>
        /// Background worker process for multi-threading
        /// </summary>
        private void backgroundWorker3_DoWork(object sender, DoWorkEventArgs e)
        {
            // Takes one CommandModel from the argument array and applies the single setting that
            // its Command key names. An unknown key changes nothing, but a snapshot is still
            // returned.
            var model = (e.Argument as object[])[0] as CommandModel;
            if(model == null)
            {
                throw new InvalidOperationException("Unexpected parameter!");
            }
            string cmd = model.Command;
            if (cmd == IsDualLink)
            {
                evalBoardDeviceModel.IsDualLink = (bool)model.Paramater0;
            }
            else if (cmd == CurrentDacMode)
            {
                evalBoardDeviceModel.CurrentDacModeId = (int)model.Paramater0;
            }
            else if (cmd == ComplexRealMode)
            {
                // This command carries the complex flag in Paramater1. Paramater0 holds the
                // current mode Id, and it is not used here.
                evalBoardDeviceModel.IsComplex = (bool)model.Paramater1;
            }
            else if (cmd == Subclass)
            {
                evalBoardDeviceModel.Subclass = (int)model.Paramater0;
            }
            else if (cmd == SubclassTrigger)
            {
                evalBoardDeviceModel.SubclassTrigger =(SubclassTriggerOption)model.Paramater0;
            }
            else if (cmd == TrigOutEnable)
            {
                evalBoardDeviceModel.TriggerOutMode =(TriggerOutMode)model.Paramater0;
            }

            // Paramater1 is reused to carry the post-command device snapshot back to the
            // completion handler, which replaces the ComplexRealMode flag it held.
            model.Paramater1 = evalBoardDeviceModel.DeviceStatusSnapShot;
            e.Result = model;
        }

        private void backgroundWorker3_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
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
                label_statusInfo.Text = string.Empty;
                CommandModel model = e.Result as CommandModel;

                if (model == null)
                {
                    throw new InvalidOperationException("Unexpected parameter!");
                }

                DeviceStatusViewModel dsvm = model.Paramater1 as DeviceStatusViewModel;

                // Link, mode and complex/real changes can alter the model's vector list and
                // channel counts. The selections are therefore saved, the view and lists are
                // rebuilt, and the selections are restored by index.
                if ((model.Command == IsDualLink) ||
                    (model.Command == ComplexRealMode) ||
                    (model.Command == CurrentDacMode))
                {
                    int[] col1SelectionIn = vectorSelectionArray1.SaveCurrentSelections();
                    int[] col2SelectionIn = vectorSelectionArray2.SaveCurrentSelections();

                    // UpdateView sets Checked and SelectedIndex on controls whose own handlers
                    // send commands. Any such handler starts a new command only if
                    // backgroundWorker3 is not busy.
                    UpdateView(dsvm);
                    vectorSelectionArray1.DataVectors = evalBoardDeviceModel.DataVectorXs.ToArray();
                    vectorSelectionArray2.DataVectors = evalBoardDeviceModel.DataVectorXs.ToArray();
                    vectorSelectionArray1.RestoreCurrentSelections(col1SelectionIn);
                    vectorSelectionArray2.RestoreCurrentSelections(col2SelectionIn);
                }
                else if (model.Command == Subclass)
                {
                    // do not refresh the data for subclass mode change, because 
                    // if other setting had changed, the loaded data may be invalid
                    // for the new settings, such as over running the vector that
                    // has been loaded.  if a user can't guess that the vector needs to
                    // be reloaded for the subclass change, then it does not help to reload
                    // all the data here.
                }

            }
            // The timer restarts on every outcome except when the null-result exception above is
            // thrown.
            timer1.Enabled = true;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Ticks are ignored while the whole control is disabled, which the designer sets as
            // its initial state.
            if (this.Enabled)
            {
                // A poll starts only when all three workers are idle. The timer is switched off
                // until backgroundWorker2_RunWorkerCompleted turns it back on.
                if (!backgroundWorker2.IsBusy && !backgroundWorker1.IsBusy && !backgroundWorker3.IsBusy)
                {
                    var vm = new GetStatusViewModel()
                    {
                        SLR = "?",
                        SyncStatus = "?",
                        Subclass = -1,
                        SyncState0 = SyncState.NotEnabled,
                        SyncState1 = SyncState.NotEnabled,
                        IsDualLink = false
                    };

                    object[] arguments = new object[] { vm };
                    timer1.Enabled = false;
                    backgroundWorker2.RunWorkerAsync(arguments);
                }

                // The post-download hold countdown runs only once the download worker has
                // finished. For example, with holdProgress at 0 the first tick compares 0 == 0,
                // clears the bar and ends the hold.
                if (!backgroundWorker1.IsBusy)
                {
                    if (holdProgressPending)
                    {
                        if (holdProgress-- == 0)
                        {
                            progressBar1.Visible = false;
                            progressBar1.Value = progressBar1.Minimum;
                            label_statusInfo.Text = string.Empty;
                            holdProgressPending = false;
                        }
                    }
                }
            }
        }

        private void UpdateSyncStatus(bool isDualLink, SyncState s0, SyncState s1)
        {
            // In single-link mode the loop visits only link 0, and the link 1 icon and label are
            // hidden.
            pictureBox_linkStatus2.Visible = isDualLink;
            label_link2.Visible = isDualLink;
            for (int k = 0; k < (isDualLink ? 2 : 1); k++)
            {
                var pic = (k == 0) ? pictureBox_linkStatus1 : pictureBox_linkStatus2;
                SyncState ss = (k == 0) ? s0 : s1;
                try
                {
                    if (pic.Visible)
                    {
                        // Sync states map to icons: High shows OK, Low shows Error, Toggling shows
                        // Warning, and any other state clears the image.
                        if (ss == SyncState.High)
                        {
                            pic.Image = Resources.OK_24x24_72;
                            pic.Enabled = true;
                        }
                        else if (ss == SyncState.Low)
                        {
                            pic.Image = Resources.Error_24x24_72;
                            pic.Enabled = true;
                        }
                        else if (ss == SyncState.Toggling)
                        {
                            pic.Image = Resources.Warning_24x24_72;
                            pic.Enabled = true;
                        }
                        else
                        {
                            pic.Image = null;
                            pic.Enabled = false;
                        }
                        pic.Enabled = true;
                    }
                }
                catch (Exception)
                {
                    pic.Enabled = false;
                }

            }
        }

        private void comboBox1_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!backgroundWorker3.IsBusy)
            {
                // The combo's item index is sent as the subclass number. Its items are "Subclass
                // 0", "Subclass 1" and "Subclass 1 + Trig".
                object[] ins = new object[] { new CommandModel() { Command = Subclass, Paramater0 = comboBox_Subclass.SelectedIndex } };
                timer1.Enabled = false;
                backgroundWorker3.RunWorkerAsync(ins);
            }
        }

        private void checkBox_dualLink_CheckedChanged(object sender, EventArgs e)
        {
            if (!backgroundWorker3.IsBusy)
            {
                // A change made while a command is running is not sent to the device.
                object[] ins = new object[] { new CommandModel() { Command = IsDualLink, Paramater0 = checkBox_dualLink.Checked } };
                timer1.Enabled = false;
                // The mode list is cleared before the link change is applied. UpdateView rebinds
                // it from CurrentDacParmas in the completion handler.
                comboBox_jesdMode.DataSource = null;
                backgroundWorker3.RunWorkerAsync(ins);
            }
        }

        private void comboBox_jesdMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!backgroundWorker3.IsBusy)
            {
                // SelectedValue is the mode Id, because ValueMember was set to "Id" in the
                // constructor.
                object[] ins = new object[] { new CommandModel() { Command = CurrentDacMode, 
                    Paramater0 = (int)comboBox_jesdMode.SelectedValue } };
                timer1.Enabled = false;
                backgroundWorker3.RunWorkerAsync(ins);
            }
        }

        /// <summary>
        /// Shared by both radio buttons. Checking one unchecks the other, so two events fire, and
        /// whichever arrives while the first command is still running is skipped by the IsBusy
        /// guard.
        /// </summary>
        private void radioButton_complex_or_real_CheckedChanged(object sender, EventArgs e)
        {
            if (!backgroundWorker3.IsBusy)
            {
                // Paramater1 carries whether Complex is checked. Paramater0 carries the current
                // mode Id, which requires a selected mode because of the int cast.
                object[] ins = new object[] {
                    new CommandModel() 
                    { 
                        Command = ComplexRealMode, 
                        Paramater0 = (int)comboBox_jesdMode.SelectedValue,
                        Paramater1 = radioButton_complex.Checked
                    } 
                };
                timer1.Enabled = false;
                backgroundWorker3.RunWorkerAsync(ins);
            }
        }

        /// <summary>
        /// Called from Dispose. It stops polling and detaches the DoWork and completion handlers,
        /// so a worker finishing afterwards does not reach this control's handlers.
        /// </summary>
        private void TearDown()
        {
            timer1.Enabled = false;
            // disable background workers
            backgroundWorker1.DoWork -= backgroundWorker1_DoWork;
            backgroundWorker1.RunWorkerCompleted -= backgroundWorker1_RunWorkerCompleted;
            backgroundWorker2.DoWork -= backgroundWorker2_DoWork;
            backgroundWorker2.RunWorkerCompleted -= backgroundWorker2_RunWorkerCompleted;
            backgroundWorker3.DoWork -= backgroundWorker3_DoWork;
            backgroundWorker3.RunWorkerCompleted -= backgroundWorker3_RunWorkerCompleted;

        }


        private void radioButton_complex_CheckedChanged(object sender, EventArgs e)
        {
            radioButton_complex_or_real_CheckedChanged(sender, e);
        }

        private void radioButton_real_CheckedChanged(object sender, EventArgs e)
        {
            radioButton_complex_or_real_CheckedChanged(sender, e);
        }

        /// <summary>
        /// Must run on the UI thread. It re-enables panel_base, binds the mode list before
        /// selecting the current Id, and then sets the link, complex/real, subclass and trigger-out
        /// controls from the snapshot.
        /// </summary>
        private void UpdateView(DeviceStatusViewModel dsvm)
        {
            panel_base.Enabled = true;

            textBox_jesdParamsHw.Text = dsvm.JESD204Params;

            vectorSelectionArray1.NumActiveChans = dsvm.NumActiveChansPerLink;
            vectorSelectionArray2.NumActiveChans = dsvm.NumActiveChansPerLink;
            vectorSelectionArray1.Enabled = dsvm.IsDac0Enabled;
            vectorSelectionArray2.Enabled = dsvm.IsDac1Enabled;

            comboBox_jesdMode.DataSource = dsvm.CurrentDacParmas;
            comboBox_jesdMode.SelectedValue = dsvm.CurrentDacModeId;

            checkBox_dualLink.Enabled = dsvm.IsDualLinkSelectable;
            checkBox_dualLink.Checked = dsvm.IsDualLink;

            radioButton_complex.Enabled = dsvm.IsComplexRealSelectable;
            radioButton_real.Enabled = dsvm.IsComplexRealSelectable;
            radioButton_complex.Checked = dsvm.IsComplex;
            radioButton_real.Checked = !dsvm.IsComplex;

            // The subclass number is used directly as the combo index, so it must lie between 0
            // and 2.
            comboBox_Subclass.SelectedIndex = dsvm.Subclass;
            // Only Periodic mode shows as checked. Any other trigger-out mode shows as unchecked.
            checkBox_SobOut.Checked = (dsvm.TriggerOutMode == TriggerOutMode.Periodic);

            UpdateSyncStatus(dsvm.IsDualLink, dsvm.SyncState0, dsvm.SyncState1);
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Auto PLL is written to the model on the UI thread, without a worker. Polls then set
            // checkBox1 from IsAutoPllEnabled, which raises this handler again only when the value
            // differs.
            evalBoardDeviceModel.IsAutoPllEnabled = checkBox1.Checked;
        }

        private void comboBox_SubclassTriggerOption_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!backgroundWorker3.IsBusy)
            {
                // The selected item itself, an option from the model's SubclassTriggerOptions, is
                // sent, and the worker casts it to SubclassTriggerOption.
                object[] ins = new object[] { new CommandModel() { Command = SubclassTrigger, Paramater0 = comboBox_SubclassTriggerOption.SelectedItem} };
                timer1.Enabled = false;
                backgroundWorker3.RunWorkerAsync(ins);
            }
        }

        private void checkBox_SobOut_CheckedChanged(object sender, EventArgs e)
        {
            if (!backgroundWorker3.IsBusy)
            {
                // Checked selects Periodic trigger output and unchecked selects Pulse, the reverse
                // of the mapping in UpdateView.
                object[] ins = new object[] { new CommandModel() { Command = TrigOutEnable, Paramater0 = (checkBox_SobOut.Checked)?TriggerOutMode.Periodic:TriggerOutMode.Pulse } };
                timer1.Enabled = false;
                backgroundWorker3.RunWorkerAsync(ins);
            }
        }
    }
}
