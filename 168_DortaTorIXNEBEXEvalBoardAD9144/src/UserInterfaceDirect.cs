/*
 * Configures and monitors the JESD204 transmit core of the controller device for one evaluation
 * board. The constructor only stores references. InitializePanelAfterFpgaImageIsLoaded must run
 * before any handler, because it fetches jesd204Core and writes the starting link, mode, K,
 * subclass and lane setup. After that, UI handlers write their values straight into
 * jesd204Core.Tx. A polling timer reads the hardware back into the controls, shows SYNC state and
 * resynchronises clocks when SYNC stays down. Vector downloads run in BackgroundWorker handlers;
 * completion re-enables the controls and records the mode and link count, which the stale-vector
 * marker compares against.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using DortaTor.Vector.Common;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;

using DortaTor.IXNEBEX.UI;


using DortaTor.Csa;
using DortaTor.Vector.Common.VectorChunker;

namespace DortaTor.IXNEBEX.EvalBoard.AD9144
{
    internal partial class UserInterfaceDirect : EvalBoardDeviceUserControl
    {
        //Some constants and variables, just to make things easier
        uint maxSyncJiggle = 2;
        /// <summary>
        /// Counts consecutive ticks with no framer SYNC high. With maxSyncJiggle 2 the test
        /// "syncJiggle++ &gt; 2" fails at 0, 1 and 2 and passes at 3, so the fourth low tick in a
        /// row triggers a resync. After a high tick it is set to 1002, so the first low tick after
        /// a working link resyncs at once.
        /// </summary>
        uint syncJiggle = 0;
        /// <summary>
        /// Tick counter for the slower control refresh: with a maximum of 2 it goes 1 (no refresh)
        /// then 2 (refresh, reset to 0), so controls refresh on every second tick.
        /// </summary>
        uint controlUpdateInterval = 0;
        uint controlUpdateIntervalMax= 2;

        //The device object, which is the backbone of all device-level IXNEBEX operations.
        IControllerDevice device;
        /// <summary>
        /// Null until InitializePanelAfterFpgaImageIsLoaded succeeds; every handler below
        /// dereferences it without a check.
        /// </summary>
        IJESD204Core jesd204Core;

        //Need a reference to the parent control to check whether communication is stopped
        IndividualUnitControl parentControl;
        /// <summary>
        /// Display name and resource path are only used to decide whether the FMC lane remapping
        /// applies.
        /// </summary>
        string evalBoardDisplayName;
        string evalBoardDevicePath;
        EvalBoardDeviceModes evalBoardDeviceModes;

        /// <summary>
        /// Set while the link count is being changed so that timer ticks return early and do not
        /// read or write a half-changed configuration.
        /// </summary>
        bool suspendUpdates = false;

        /// <summary>
        /// Keeps the progress bar full for a few ticks after a download. With holdProgress 2 the
        /// post-decrement test sees 2, then 1, then 0, so the bar is cleared on the third tick.
        /// </summary>
        int holdProgress;
        bool holdProgressPending;

        /// <summary>
        /// Mode number and framer count of the last completed download; -1 means no download has
        /// completed yet.
        /// </summary>
        int modeForCurrentVectorLoaded = -1;
        int numLinksForCurrentVectorLoaded = -1;
        /// <summary>
        /// Stores the board references and sets up the vector selector. For controllers whose name
        /// starts with "ADS7", the link list is rebuilt so that "Dual" is offered only when some
        /// mode supports dual link.
        /// </summary>
        public UserInterfaceDirect(IndividualUnitControl parent, EvalBoardRef evalBrd, EvalBoardDeviceModes evalBoardDeviceModes)
        {
            InitializeComponent();
            evalBoardDisplayName = evalBrd.DisplayName;
            this.evalBoardDeviceModes = evalBoardDeviceModes;
            parentControl = parent;
            device = evalBrd.IXNEBEX;
            evalBoardDevicePath = evalBrd.ResourceName;
            vectorSelectionArray1.Initialize(device.FriendlyName);

            if (StringExtensions.StartsWithOrdinal(device.FriendlyName, "ADS7", true))
            {
                comboBox_links.Items.Clear();
                if (this.evalBoardDeviceModes.GetModesAvailForLink(true).Count > 0)
                {
                    comboBox_links.Items.AddRange(new object[] { "Single", "Dual" });
                }
                else
                {
                    comboBox_links.Items.AddRange(new object[] { "Single" });
                }
            }
        }

        /// <summary>
        /// Offers a single port configuration, named "JESD".
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                return new PortConfiguration[]{
                    new PortConfiguration(){FileName="JESD",DisplayName="JESD"}
                };
            }
        }
        #region Touchstone
        /// <summary>
        /// Incoming vectors are handed to the selection array; reading them back is not supported.
        /// </summary>
        public override IDataVector[] DataFilesI
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                this.vectorSelectionArray1.DataVectors = value;
            }
        }

        /// <summary>
        /// Setting this has no effect; only DataFilesI feeds the selection array.
        /// </summary>
        public override IDataVector[] DataFilesQ
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
            }
        }
        #endregion

        /// <summary>
        /// Maps the links combo to a zero-based framer index. "Single" gives 0 and anything else,
        /// including no selection, gives 1. On set, 0 selects "Single" and any other value selects
        /// "Dual".
        /// </summary>
        private int UIFramerIdx
        {
            get
            {
                return (string)comboBox_links.SelectedItem == "Single" ? 0 : 1;
            }
            set
            {
                comboBox_links.SelectedItem = value == 0 ? "Single" : "Dual";
            }
        }

        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            try
            {
                // The cast gives null when the converter interface is not a JESD204 core; the
                // throw that follows is caught by the catch below, which only traces.
                jesd204Core = device.ConverterInterface as IJESD204Core;
                if (jesd204Core == null)
                {
                    MessageBox.Show("JESD Converter Interface is not supported by the controller board");
                    throw new NotSupportedException("JESD Converter Interface is not supported by the controller board");
                }
                // Assigns SYNC0, SYNC1 and SYSREF to ports 1, 2 and 0.
                jesd204Core.Tx.SetSignalLAPort("SYNC0", 1);
                jesd204Core.Tx.SetSignalLAPort("SYNC1", 2);
                jesd204Core.Tx.SetSignalLAPort("SYSREF", 0);

                // Assigning SelectedItem from code does not raise SelectionChangeCommitted, so the
                // hardware values for framer count, K and subclass are written here explicitly to
                // match the combos.
                jesd204Core.Tx.FramerCount = 1;
                UIFramerIdx = 0;
                comboBox_links.SelectedItem = "Single";
                comboBox_k.SelectedItem = "16";
                jesd204Core.Tx.Subclass = SubclassMode.Subclass0;

                // Index 0 throws if no single-link mode exists; the catch below absorbs it.
                // selectFirstK true takes K from the mode's first allowed value.
                EvalBoardJesd204ModeParams firstmode = evalBoardDeviceModes.GetModesAvailForLink(false)[0];
                comboBox_jesdmode.SelectedItem = firstmode;
                SetHwDeviceForMode(firstmode, true);

                // Lanes 4 to 7 are inverted for every board handled by this control.
                jesd204Core.Tx.Lanes[4].IsInverted = true;
                jesd204Core.Tx.Lanes[5].IsInverted = true;
                jesd204Core.Tx.Lanes[6].IsInverted = true;
                jesd204Core.Tx.Lanes[7].IsInverted = true;

                // AD9152 FMC Rev A has remapped lanes, therefore we have to remap the JESD lanes
                if (evalBoardDisplayName.Contains("AD9152", true) && evalBoardDevicePath.Contains("FMC", true))
                {
                    // Takes the path segment between the first backslash after "Unit" and the next
                    // backslash; for "Dev\Unit\7\FMC" the unit id is "7". If "Unit" is absent,
                    // IndexOf gets a start of -1 and throws, which the catch below absorbs.
                    int unit_start = evalBoardDevicePath.IndexOf('\\', evalBoardDevicePath.IndexOf("Unit", StringComparison.OrdinalIgnoreCase));
                    int unit_end = evalBoardDevicePath.IndexOf('\\', unit_start + 1);
                    String unit_id = evalBoardDevicePath.Substring(unit_start + 1, unit_end - unit_start - 1);

                    if (device.EvalBoardInfos[unit_id].Revision == "A")
                    {
                        // For revision "A", logical lanes 0 to 7 are sent to physical lanes 5, 6,
                        // 4, 7, 0, 1, 2, 3.
                        jesd204Core.Tx.Lanes[0].LaneNumber = 5;
                        jesd204Core.Tx.Lanes[1].LaneNumber = 6;
                        jesd204Core.Tx.Lanes[2].LaneNumber = 4;
                        jesd204Core.Tx.Lanes[3].LaneNumber = 7;
                        jesd204Core.Tx.Lanes[4].LaneNumber = 0;
                        jesd204Core.Tx.Lanes[5].LaneNumber = 1;
                        jesd204Core.Tx.Lanes[6].LaneNumber = 2;
                        jesd204Core.Tx.Lanes[7].LaneNumber = 3;
                    }
                }

                vectorSelectionArray1.ConverterResolution = evalBoardDeviceModes.N;

                // UpdateFromRegisters clears and refills the mode combo and may pick a different
                // mode, so the first mode is selected again afterwards.
                UpdateFromRegisters();
                comboBox_jesdmode.SelectedItem = firstmode;

                // Download needs at least one selected vector and a selected mode.
                if (vectorSelectionArray1.AtLeastOneVectorSelected && comboBox_jesdmode.SelectedIndex != -1)
                    button_download.Enabled = true;
                else
                    button_download.Enabled = false;
                // Setting Checked raises CheckedChanged, which writes the same enable state back
                // to the core.
                checkBox_EnableTx.Checked = jesd204Core.Tx.Enable;

                // Starts polling every 250 ms; with the refresh counter the controls update about
                // every 500 ms.
                timer_dcoDetect.Interval = 250;
                timer_dcoDetect.Enabled = true;

            }
            catch
            {
                // Any failure above only leaves a trace line; the panel stays partly initialised.
                Trace.WriteLine("Something went wrong when enabling user evalboard");
            }
            finally
            {
                // Runs whether or not initialisation succeeded.
                vectorSelectionArray1.Enabled = true; // don't allow selection until JESD core is ready
            }
        }

        /// <summary>
        /// Refills the mode combo with the modes allowed for the given link count; any selection is
        /// lost.
        /// </summary>
        void PopulateJesdModeCombo(bool dualLinkSelected)
        {
            comboBox_jesdmode.Items.Clear();
            foreach (var item in evalBoardDeviceModes.GetModesAvailForLink(dualLinkSelected))
            {
                comboBox_jesdmode.Items.Add(item);
            }
        }
        /// <summary>
        /// Rebuilds the UI from hardware. It looks up the mode that matches the core's M, L, S and
        /// F. If none matches, or the match is single-link only while more than one framer is
        /// active, it selects the first mode allowed for that link count and writes it to the
        /// hardware.
        /// </summary>
        private void UpdateFromRegisters()
        {
            bool isDualLinkOp = jesd204Core.Tx.FramerCount > 1;
            PopulateJesdModeCombo(isDualLinkOp);
            // Clears the selection so no item from the old list stays selected before the lookup
            // below.
            comboBox_jesdmode.SelectedIndex = -1;
            int m = jesd204Core.Tx.M;
            int l = jesd204Core.Tx.L;
            int s = jesd204Core.Tx.S;
            int f = jesd204Core.Tx.F;

            EvalBoardJesd204ModeParams modei = evalBoardDeviceModes.DetermineModeFromJESDParams(m, l, s, f);
            if ((modei == null) || ((!modei.IsDualLinkCapable) && isDualLinkOp))
            {
                var mode = evalBoardDeviceModes.GetModesAvailForLink(isDualLinkOp)[0];
                comboBox_jesdmode.SelectedItem = mode;
                SetHwDeviceForMode(mode, true);
            }
            else
                comboBox_jesdmode.SelectedItem = modei;

            // Refreshes the number of vector slots to match the possibly new M.
            UpdateConverterCount();

            UpdateSubclassUIFromHW();
        }

        /// <summary>
        /// Any subclass other than the three known ones leaves the numeric edit unchanged.
        /// </summary>
        private void UpdateSubclassUIFromHW()
        {
            SubclassMode subclass = jesd204Core.Tx.Subclass;
            switch (subclass)
            {
                case SubclassMode.Subclass0: numericEdit_subclass_cfg.Value = 0; break;
                case SubclassMode.Subclass1: numericEdit_subclass_cfg.Value = 1; break;
                case SubclassMode.Subclass2: numericEdit_subclass_cfg.Value = 2; break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Progress may be reported from a worker thread, so the bar is updated through Invoke when
        /// needed.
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
                progressBar_downloadProgress.Value = percentComplete;
        }

        /// <summary>
        /// Restores the UI after a download, marshalling each control change to the UI thread. Play
        /// is enabled when TX is off and Stop when it is on. Download, polling and the panel are
        /// re-enabled. The mode and framer count are recorded so later changes mark the vector
        /// stale.
        /// </summary>
        private void device_DownloadDataVectorAsyncCompleted()
        {
            if (!jesd204Core.Tx.Enable)
            {
                if (button_play.InvokeRequired)
                {
                    button_play.Invoke(new Action(() =>
                    {
                        button_play.Enabled = true;
                    }));
                }
                else
                    button_play.Enabled = true;
            }
            else
            {
                if (button_stop.InvokeRequired)
                {
                    button_stop.Invoke(new Action(() =>
                    {
                        button_stop.Enabled = true;
                    }));
                }
                else
                    button_stop.Enabled = true;
            }

            if (button_download.InvokeRequired)
            {
                button_download.Invoke(new Action(() =>
                {
                    button_download.Enabled = true;
                }));
            }
            else
                button_download.Enabled = true;

            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    timer_dcoDetect.Enabled = true;
                }));
            }
            else
                timer_dcoDetect.Enabled = true;

            if (panel1.InvokeRequired)
            {
                panel1.Invoke(new Action(() =>
                {
                    panel1.Enabled = true;
                }));
            }
            else
                panel1.Enabled = true;


            if (comboBox_jesdmode.SelectedItem != null)
            {
                var settings = (EvalBoardJesd204ModeParams)comboBox_jesdmode.SelectedItem;
                modeForCurrentVectorLoaded = settings.Mode;
            }
            else
            {
                modeForCurrentVectorLoaded = -1;
            }
            numLinksForCurrentVectorLoaded = jesd204Core.Tx.FramerCount;
        }

        /// <summary>
        /// Shows the marker when the selected mode or the current framer count differs from what
        /// the last download used. Before any download the stored framer count is -1, so the marker
        /// shows. It is greyed out whenever Download is disabled.
        /// </summary>
        void SetVectorIsStaleIndicator()
        {
            if (comboBox_jesdmode.SelectedItem != null)
            {
                var newModeSettings = (EvalBoardJesd204ModeParams)comboBox_jesdmode.SelectedItem;
                label_staleVector.Visible = (modeForCurrentVectorLoaded != newModeSettings.Mode) || !(numLinksForCurrentVectorLoaded == jesd204Core.Tx.FramerCount);
                label_staleVector.Enabled = button_download.Enabled;
            }
            else
            {
                label_staleVector.Visible = false;
            }
        }

        /// <summary>
        /// Runs the normal completion path after the message so buttons and polling are not left
        /// disabled.
        /// </summary>
        private void device_DownloadDataVectorError(Exception ex)
        {
            MessageBox.Show("An error occurred while attempting to download the data vector:\n\n"
                + ex.Message
                + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX,"
                + " or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            device_DownloadDataVectorAsyncCompleted();
        }

        /// <summary>
        /// Polling tick. It resets the progress bar after its hold, shows the line rate and SYNC
        /// state, and resyncs clocks when SYNC stays low. Every second tick it also copies hardware
        /// settings into the controls.
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            if (suspendUpdates)
                return;
            try
            {
                // Skips all hardware access while the control is disabled or the parent has
                // stopped communicating.
                if (this.Enabled && !parentControl.StopCommunicating)
                {
                    // When no hold is pending, or the hold count reaches 0, the bar returns to its
                    // minimum.
                    if (!holdProgressPending || (holdProgress-- == 0))
                    {
                        progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
                        holdProgressPending = false;
                    }

                    try
                    {
                        // Line rate is in bits per second; for example 9830400000 is shown as
                        // "9.83 Gbps".
                        textBox_dcoFreq.Text = (jesd204Core.Tx.LineRate / 1e9).ToString("0.##") + " Gbps";
                    }
                    catch (Exception ex)
                    {
                        if (device == null)
                            textBox_dcoFreq.Text = "device is null";
                        else
                            textBox_dcoFreq.Text = "Error: " + ex.Message;
                    }

                    // In single-link mode the second status copies the first, so the high test
                    // below depends on framer 0 alone.
                    var newSyncStatus = UpdateSyncStatus(0);
                    var newSyncStatus2  = newSyncStatus;
                    if (jesd204Core.Tx.FramerCount > 1)
                    {
                        this.pictureBox_syncStatus2.Visible = true;
                        newSyncStatus2 = UpdateSyncStatus(1);
                    }
                    else
                    {
                        this.pictureBox_syncStatus2.Visible = false;
                    }

                    if (newSyncStatus == SyncState.High || newSyncStatus2 == SyncState.High)
                    {
                        syncJiggle = maxSyncJiggle + 1000;
                    }
                    else if (syncJiggle++ > maxSyncJiggle)
                    {
                        // Recovery sequence: TX is turned off while SyncClocks(true) runs, then
                        // restored to its prior state. After 100 ms, during which the UI thread
                        // blocks, SyncClocks(false) is called.
                        bool wasEnabled = jesd204Core.Tx.Enable;
                        jesd204Core.Tx.Enable = false;
                        jesd204Core.Tx.SyncClocks(true);
                        jesd204Core.Tx.Enable = wasEnabled;
                        syncJiggle = 0;

                        System.Threading.Thread.Sleep(100);
                        jesd204Core.Tx.SyncClocks(false);
                    }

                    try
                    {
                        controlUpdateInterval++;
                        if (controlUpdateInterval > controlUpdateIntervalMax - 1)
                        {
                            // Setting these controls raises their change handlers, which write the
                            // same values back to the core.
                            checkBox_EnableTx.Checked = jesd204Core.Tx.Enable;
                            // Play is offered only while TX is off, and Stop only while it is on.
                            button_play.Enabled = !this.checkBox_EnableTx.Checked;
                            button_stop.Enabled = !button_play.Enabled;
                            // Shows the core's K plus one; for example a read value of 15 selects
                            // "16".
                            comboBox_k.SelectedItem = (jesd204Core.Tx.K + 1).ToString();

                            UpdateSubclassUIFromHW();
                            this.checkBox_scr.Checked = jesd204Core.Tx.Scrambling;
                            checkBox_sysref.Checked = jesd204Core.Tx.EnableSysRefSourcing;
                            SetVectorIsStaleIndicator();
                            controlUpdateInterval = 0;
                        }
                    }
                    catch
                    {
                        Trace.WriteLine("Error updating UI controls in timer tick event");
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("timer dco exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Always reads and returns the framer's SYNC state, even for a hidden picture box, so the
        /// caller can act on it. The icon and tooltip change only when the box is visible, and an
        /// unknown state clears the icon and disables the box.
        /// </summary>
        private SyncState UpdateSyncStatus(int framer)
        {
            PictureBox pb = framer == 0 ? pictureBox_syncStatus : pictureBox_syncStatus2;
            var newSyncStatus = jesd204Core.Tx.Framers[framer].SyncState;

            try
            {
                if (pb.Visible)
                {
                    if (newSyncStatus == SyncState.High)
                    {
                        pb.Image = DortaTor.IXNEBEX.EvalBoard.AD9144.Properties.Resources._109_AllAnnotations_Default_24x24_72;
                        toolTip1.SetToolTip(pb, "SYNC is High (Link is up)");
                        pb.Enabled = true;
                    }
                    else if (newSyncStatus == SyncState.Low)
                    {
                        pb.Image = DortaTor.IXNEBEX.EvalBoard.AD9144.Properties.Resources._109_AllAnnotations_Error_24x24_72;
                        toolTip1.SetToolTip(pb, "SYNC is Low (Link is down)");
                        pb.Enabled = true;
                    }
                    else if (newSyncStatus == SyncState.Toggling)
                    {
                        pb.Image = DortaTor.IXNEBEX.EvalBoard.AD9144.Properties.Resources._109_AllAnnotations_Warning_24x24_72;
                        toolTip1.SetToolTip(pb, "SYNC is Toggling");
                        pb.Enabled = true;
                    }
                    else
                    {
                        pb.Image = null;
                        toolTip1.SetToolTip(pb, "Unknown SYNC status");
                        pb.Enabled = false;
                    }
                }
            }
            catch (Exception)
            {
                toolTip1.SetToolTip(pb, "Unknown SYNC status");
                pb.Enabled = false;
            }
            return newSyncStatus;
        }

        /// <summary>
        /// Worker body: the argument is an object array whose first element is the chunk array. Any
        /// exception from DownloadVector is returned as e.Result text; success returns "OK".
        /// </summary>
        private void bgw_LargeVectors(object sender, DoWorkEventArgs e)
        {
            // Get all of the stuff out of the Argument
            IVectorChunker[] chunks = ((IVectorChunker[])(((object[])e.Argument)[0]));

            jesd204Core.Tx.SetupDmaOnDownloadVector = true; // Set to 'true' when downloading the first vector, or after a power cycle
            String err_str = "OK";

            // Prepare the progress to be used in the Write Progress Event
            int percentComplete = 33;  // Download is 33%
            try
            {
                jesd204Core.Tx.DownloadVector(
                    chunks,
                    (BackgroundWorker)sender,
                    percentComplete,
                    (double)(1d / 1.5d),
                    0U);
            }
            catch (Exception sa)
            {
                e.Result = sa.Message;
                return;
            }

            // A running transmitter is switched off and on again after the download; a stopped one
            // stays off.
            if (jesd204Core.Tx.Enable)
            {
                jesd204Core.Tx.Enable = false;
                jesd204Core.Tx.Enable = true;
            }

            // Pass the result out for the completion report
            e.Result = err_str;
        }

        /// <summary>
        /// Runs on the UI thread, so the bar is set directly.
        /// </summary>
        private void bgw_LargeVectors_ProgressChanged(object sender1, ProgressChangedEventArgs e1)
        {
            progressBar_downloadProgress.Value = e1.ProgressPercentage;
        }

        /// <summary>
        /// Any result other than "OK" is shown as an error. The bar is then held at full for two
        /// ticks before the completion path restores the controls.
        /// </summary>
        private void bgw_LargeVectors_RunWorkerCompleted(object sender1, RunWorkerCompletedEventArgs e1)
        {
            if ((string)e1.Result != "OK")
            {
                MessageBox.Show((string)e1.Result, "IXNEBEXDownloader", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            progressBar_downloadProgress.Value = progressBar_downloadProgress.Maximum;
            holdProgressPending = true;
            holdProgress = 2;
            this.Cursor = Cursors.Default;
            device_DownloadDataVectorAsyncCompleted();
        }


        /// <summary>
        /// Refuses to start when no line rate is measured. Otherwise it syncs clocks and enables
        /// TX. A timeout gives Play back, and Download is re-enabled in every case. The TX checkbox
        /// catches up on the next refresh tick.
        /// </summary>
        private void button_play_Click(object sender, EventArgs e)
        {
            if (jesd204Core.Tx.LineRate == 0)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                button_play.Enabled = false;
                button_download.Enabled = false;
                Cursor = Cursors.WaitCursor;
                jesd204Core.Tx.SyncClocks(true);
                jesd204Core.Tx.Enable = true;
                button_stop.Enabled = true;
            }
            catch (TimeoutException timoutExp)
            {
                MessageBox.Show("A timeout error occurred while attempting to start playback!\n\n" + timoutExp.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                button_play.Enabled = true;
            }
            finally
            {
                button_download.Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Stops playback through the core and swaps the button states.
        /// </summary>
        private void button_stop_Click(object sender, EventArgs e)
        {
            jesd204Core.StopPlayback();
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        /// <summary>
        /// The designer coerces the edit into 0 to 2. Any value other than exactly 0, 1 or 2 leaves
        /// the hardware subclass unchanged.
        /// </summary>
        private void numericEdit_subclass_cfg_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            if (numericEdit_subclass_cfg.Value == 0)
                jesd204Core.Tx.Subclass = SubclassMode.Subclass0;
            else if (numericEdit_subclass_cfg.Value == 1)
                jesd204Core.Tx.Subclass = SubclassMode.Subclass1;
            else if (numericEdit_subclass_cfg.Value == 2)
                jesd204Core.Tx.Subclass = SubclassMode.Subclass2;
        }

        /// <summary>
        /// One vector slot per converter per framer; for example M 4 with dual link gives 8 slots.
        /// </summary>
        private void UpdateConverterCount()
        {
            int m = jesd204Core.Tx.M;
            int numFramers = jesd204Core.Tx.FramerCount;
            vectorSelectionArray1.VectorSelectionCount = m * numFramers;
        }

        private void checkBox_scr_CheckedChanged(object sender, EventArgs e)
        {
            jesd204Core.Tx.Scrambling = checkBox_scr.Checked;
        }

        private void vectorSelectionArray1_VectorChangeCommitted(object sender, EventArgs e)
        {
            if (vectorSelectionArray1.AtLeastOneVectorSelected && comboBox_jesdmode.SelectedIndex != -1)
                button_download.Enabled = true;
            else
                button_download.Enabled = false;
        }

        /// <summary>
        /// Applies a link-count change while polling is paused. If the count actually changes,
        /// playback stops, Play and Stop are disabled, and Download is enabled only when vectors
        /// are selected. A mode that cannot run dual link is replaced by the first dual-capable
        /// mode. The mode parameters, keeping the current K if allowed, are written before the new
        /// framer count.
        /// </summary>
        private void comboBox_links_SelectionChangeCommitted(object sender, EventArgs e)
        {
            suspendUpdates = true;

            var numFramersOld = jesd204Core.Tx.FramerCount;

            var nextFramer = UIFramerIdx;
            var newNumFramers = nextFramer + 1;
            bool isDualLinkOp = (newNumFramers > 1);
            bool needVectorChange = numFramersOld != newNumFramers;

            if (needVectorChange)
            {
                jesd204Core.StopPlayback();
                button_download.Enabled = vectorSelectionArray1.AtLeastOneVectorSelected;
                button_play.Enabled = false;
                button_stop.Enabled = false;
            }

            EvalBoardJesd204ModeParams currentModeHw = (EvalBoardJesd204ModeParams)comboBox_jesdmode.SelectedItem;

            if (isDualLinkOp && (!currentModeHw.IsDualLinkCapable))
            {
                currentModeHw = evalBoardDeviceModes.GetModesAvailForLink(isDualLinkOp)[0];
            }

            if (needVectorChange)
            {
                // The list is only rebuilt when the count changes, because the allowed modes
                // depend on it.
                PopulateJesdModeCombo(isDualLinkOp);
                comboBox_jesdmode.SelectedItem = currentModeHw;
            }

            SetHwDeviceForMode(currentModeHw, false);
            jesd204Core.Tx.FramerCount = newNumFramers;

            UpdateConverterCount();

            // OK to show vecotrs again
            suspendUpdates = false;
        }

        /// <summary>
        /// Writes the chosen mode with its first K and resizes the vector slots; Download depends
        /// only on vector selection here.
        /// </summary>
        private void comboBox_jesdmode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (vectorSelectionArray1.AtLeastOneVectorSelected)
                button_download.Enabled = true;
            else
                button_download.Enabled = false;
            var modei = (EvalBoardJesd204ModeParams)comboBox_jesdmode.SelectedItem;
            SetHwDeviceForMode(modei, true);
            UpdateConverterCount();
        }

        /// <summary>
        /// Writes a mode into the core. The current K is kept unless selectFirstK is set or the
        /// mode does not allow it: with "32" shown and allowed K {16}, K becomes 16 and the combo
        /// follows. The K combo is only enabled when the mode offers more than one K. N and Np come
        /// from the board, not the mode.
        /// </summary>
        private void SetHwDeviceForMode(EvalBoardJesd204ModeParams evalBoardJesd204ModeParams, bool selectFirstK)
        {
            int newK = Convert.ToInt16(comboBox_k.SelectedItem.ToString());
            if (selectFirstK || !Array.Exists<int>(evalBoardJesd204ModeParams.K, t => t == newK))
            {
                newK = evalBoardJesd204ModeParams.K[0];
                comboBox_k.SelectedItem = newK.ToString();
            }

            comboBox_k.Enabled = evalBoardJesd204ModeParams.K.Length > 1;

            jesd204Core.Tx.M = evalBoardJesd204ModeParams.M;
            jesd204Core.Tx.L = evalBoardJesd204ModeParams.L;
            jesd204Core.Tx.S = evalBoardJesd204ModeParams.S;
            jesd204Core.Tx.F = evalBoardJesd204ModeParams.F;
            jesd204Core.Tx.K = newK;
            jesd204Core.Tx.HD = evalBoardJesd204ModeParams.HD;
            jesd204Core.Tx.N = evalBoardDeviceModes.N;
            jesd204Core.Tx.Np = evalBoardDeviceModes.Np;

            // A running transmitter is switched off and on after the new parameters are written.
            if (jesd204Core.Tx.Enable)
            {
                jesd204Core.Tx.Enable = false;
                jesd204Core.Tx.Enable = true;
            }
        }


        /// <summary>
        /// Writes the displayed number directly to the core, while the periodic refresh displays
        /// the core's K plus one.
        /// </summary>
        private void comboBox_k_SelectionChangeCommitted(object sender, EventArgs e)
        {
            int K = Convert.ToInt16(comboBox_k.SelectedItem.ToString());
            jesd204Core.Tx.K = K;
        }

        /// <summary>
        /// Unlike the timer's recovery sequence, this neither toggles TX enable nor calls
        /// SyncClocks(false).
        /// </summary>
        private void button_Resync_Click(object sender, EventArgs e)
        {
            jesd204Core.Tx.SyncClocks(true); // Force a resync of the PLL
        }

        private void checkBox_EnableTx_CheckedChanged(object sender, EventArgs e)
        {
            jesd204Core.Tx.Enable = checkBox_EnableTx.Checked;
        }

        private void checkBox_sysref_CheckedChanged(object sender, EventArgs e)
        {
            jesd204Core.Tx.EnableSysRefSourcing = checkBox_sysref.Checked;
        }

        /// <summary>
        /// While a drop-down list is open, polling is stopped so the tick cannot rewrite controls
        /// or touch hardware; closing the list restarts it.
        /// </summary>
        private void comboBox_k_DropDown(object sender, EventArgs e)
        {
            timer_dcoDetect.Enabled = false;
        }

        private void comboBox_k_DropDownClosed(object sender, EventArgs e)
        {
            timer_dcoDetect.Enabled = true;
        }

        private void comboBox_jesdmode_DropDown(object sender, EventArgs e)
        {
            timer_dcoDetect.Enabled = false;
        }

        private void comboBox_jesdmode_DropDownClosed(object sender, EventArgs e)
        {
            timer_dcoDetect.Enabled = true;
        }

        private void comboBox_links_DropDown(object sender, EventArgs e)
        {
            timer_dcoDetect.Enabled = false;
        }

        private void comboBox_links_DropDownClosed(object sender, EventArgs e)
        {
            timer_dcoDetect.Enabled = true;
        }
    }
}
