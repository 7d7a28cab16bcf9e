/*
 * Builds the Windows Forms panel that configures a JESD204 link on an IXNEBEX3 controller and
 * downloads and plays data vectors through it. The constructor checks the controller type and
 * fills the link choices. Choosing a link type loads a matching FPGA image, and
 * InitializePanelAfterFpgaImageIsLoaded then binds download events and copies framer settings into
 * the widgets through UpdateFromRegisters. Widget handlers write each edit back to the framer
 * picked by the paging control, or to every framer for mode and K. A 500 ms timer shows the line
 * rate and follows the controller's synchronization mode. Downloads run asynchronously, and
 * completion events re-enable the controls and, for a 2X4 configuration, start the second framer's
 * download.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DortaTor.Csa;
using DortaTor.IXNEBEX.EvalBoard.AD9144;
using DortaTor.IXNEBEX.EvalBoard.AD9144wIXNEBEX3.Properties;
using DortaTor.IXNEBEX.Hardware.IXNEBEX3;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.IXNEBEX.UI;
using DortaTor.Vector.Common;
using NationalInstruments.UI;
using Action = System.Action;

namespace DortaTor.IXNEBEX.EvalBoard.AD9144wIXNEBEX3
{
    // ReSharper disable once InconsistentNaming
    internal class UserInterfaceDirectIXNEBEX3 : EvalBoardDeviceUserControl
    {
        /// <summary>
        /// Set from the board reference in the constructor; every later hardware call goes through
        /// it or through jesd204.
        /// </summary>
        private IXNEBEX3Device device;
        /// <summary>
        /// Stays null until InitializePanelAfterFpgaImageIsLoaded runs, so handlers that touch
        /// jesd204 need that call to have happened first.
        /// </summary>
        private IJESD204Interface jesd204;
        /// <summary>
        /// Last synchronization mode seen by the timer; the timer compares against it so the mode
        /// handler runs only when the mode changes.
        /// </summary>
        private SynchronizationMode syncMode;
        private readonly IndividualUnitControl parentControl;
        /// <summary>
        /// Nonzero only between the first and second framer downloads of a 2X4 configuration; the
        /// completion handler reads it to start the second download, then resets it to 0.
        /// </summary>
        private int downloadFramerIndex;
        private readonly string evalBoardDisplayName;
        private string evalBoardDevicePath;
        /// <summary>
        /// Tracks playback so the completion handler knows whether to re-enable Play or Stop, and
        /// so the slave-mode timer logic knows when to restart playback.
        /// </summary>
        private bool isPlaying;
        private readonly EvalBoardDeviceModes evalBoardDeviceModes;
        /// <summary>
        /// True when the links combo shows "Dual" (index 1); it sets the framer count, the number
        /// of vector boxes and which JESD modes are offered.
        /// </summary>
        private bool isDualLink;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox textBox_dcoFreq;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.GroupBox groupBox_dataPlayback;
        private System.Windows.Forms.Button button_stop;
        private System.Windows.Forms.Label label_playModeCount;
        private System.Windows.Forms.NumericUpDown numericUpDown_playModeCount;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox comboBox_playMode;
        private System.Windows.Forms.ProgressBar progressBar_downloadProgress;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button button_download;
        private System.Windows.Forms.Button button_play;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Timer timer_dcoDetect;
        private System.Windows.Forms.ToolTip toolTip_IQcombo;
        private System.Windows.Forms.PictureBox pictureBox_slaveStatus;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel panel_slaveStatus;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox checkBox_sync_sel;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_subclass_cfg;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel panel_syncselect;
        private System.Windows.Forms.Panel panel_internalsync;
        private System.Windows.Forms.CheckBox checkBox_sync_int;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Panel panel19;
        private System.Windows.Forms.CheckBox checkBox_scr;
        private System.Windows.Forms.Panel panel_reset;
        private System.Windows.Forms.CheckBox checkBox_reset_Framer0;
        private System.Windows.Forms.CheckBox checkBox_reset_Framer1;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Panel panel_paging;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.ToolTip toolTip1;
        private VectorSelectionArray vectorSelectionArray1;
        private System.Windows.Forms.NumericUpDown numericUpDown_paging;
        private System.Windows.Forms.Panel panel_ilasdelay;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_ilas_delay;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel panel_mfcounteroffset;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_mfcntr_offset;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Panel panel_kfilascfg;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_kf_ilas_cfg;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Panel panel_invertlane;
        private System.Windows.Forms.CheckBox checkBox_invert_lane0;
        private System.Windows.Forms.CheckBox checkBox_invert_lane1;
        private System.Windows.Forms.CheckBox checkBox_invert_lane2;
        private System.Windows.Forms.CheckBox checkBox_invert_lane3;
        private System.Windows.Forms.CheckBox checkBox_invert_lane4;
        private System.Windows.Forms.CheckBox checkBox_invert_lane5;
        private System.Windows.Forms.CheckBox checkBox_invert_lane6;
        private System.Windows.Forms.CheckBox checkBox_invert_lane7;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ComboBox comboBox_jesdmode;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.PictureBox pictureBox_syncStatus;
        private System.Windows.Forms.Panel panel_jesd204_k;
        private System.Windows.Forms.ComboBox comboBox_k;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.PictureBox pictureBox_syncStatus2;
        private System.Windows.Forms.Panel panel_links;
        private System.Windows.Forms.ComboBox comboBox_links;
        private System.Windows.Forms.Label label11;

        /// <summary>
        /// Throws InvalidOperationException when the board's controller is not an IXNEBEX3Device,
        /// so every other member can assume device is set. "Dual" is offered only if the mode table
        /// has at least one dual-link mode. Setting SelectedIndex in code does not raise
        /// SelectionChangeCommitted, so no FPGA image is loaded here.
        /// </summary>
        public UserInterfaceDirectIXNEBEX3(IndividualUnitControl parent, EvalBoardRef evalBrd, EvalBoardDeviceModes evalBoardDeviceModes)
        {
            InitializeComponent();
            evalBoardDisplayName = evalBrd.DisplayName;
            this.evalBoardDeviceModes = evalBoardDeviceModes;
            parentControl = parent;
            device = evalBrd.IXNEBEX as IXNEBEX3Device;
            // This panel works only with a IXNEBEX3 controller; any other board is rejected at
            // construction.
            if (device == null)
            {
                throw new InvalidOperationException("Unexpected Contorller board!");
            }
            this.evalBoardDevicePath = evalBrd.ResourceName;
            // Register synchronization mode handlers
            CommonExtensions.RunIfType<IDPGControllerDevice>(device, d => d.SynchronizationModeChanged += device_SynchronizationModeChanged);
            vectorSelectionArray1.Initialize(device.FriendlyName);
            // Enumerate Links from evalBoardDevice
            comboBox_links.Items.Clear();
            if (this.evalBoardDeviceModes.GetModesAvailForLink(true).Count > 0)
            {
                comboBox_links.Items.AddRange(new object[] { "Single", "Dual" });
            }
            else
            {
                comboBox_links.Items.AddRange(new object[] { "Single" });
            }
            comboBox_links.SelectedIndex = 0;
        }

        /// <summary>
        /// Offers a single port configuration, whose file and display name are both "JESD".
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        {
            get { return new[] { new PortConfiguration() { FileName = "JESD", DisplayName = "JESD" } }; }
        }

        /// <summary>
        /// Index of the framer the per-framer widgets show and edit; the paging control allows only
        /// 0 or 1.
        /// </summary>
        private int UIFramerIdx
        {
            get { return (int)numericUpDown_paging.Value; }
            set { numericUpDown_paging.Value = value; }
        }

        /// <summary>
        /// Reading is not supported; a set value goes straight to the vector selection array, which
        /// supplies the data for downloads.
        /// </summary>
        public override IDataVector[] DataFilesI
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                vectorSelectionArray1.DataVectors = value;
            }
        }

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

        // This function gets called after the FPGA image has been programmed AND the gui has been enabled
        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            // Called once the FPGA image is loaded, including after each link change. Any
            // exception falls through to the catch block, which puts the play-mode widgets back in
            // a usable state and restarts the timer.
            try
            {
                jesd204 = device.ConverterInterface as IJESD204Interface;
                // Throw exception if the hardware doesnt support 
                if (jesd204 == null)
                {
                    MessageBox.Show("JESD Converter Interface is not supported by the controller board");
                    throw new NotSupportedException("JESD Converter Interface is not supported by the controller board");
                }
                // Dual link uses two framers and single link uses one. This must come before any
                // Framers[1] access below.
                jesd204.FramerCount = isDualLink ? 2 : 1;

                // Bind the JESD204Module Transport Events
                jesd204.DownloadDataVectorAsyncCompleted -= device_DownloadDataVectorAsyncCompleted;
                // Each handler is removed before it is added, so repeated initialization after
                // link changes leaves exactly one subscription per event.
                jesd204.DownloadDataVectorStatusUpdate -= device_DownloadDataVectorStatusUpdate;
                jesd204.DownloadDataVectorError -= device_DownloadDataVectorError;
                jesd204.DownloadDataVectorAsyncCompleted += device_DownloadDataVectorAsyncCompleted;
                jesd204.DownloadDataVectorStatusUpdate += device_DownloadDataVectorStatusUpdate;
                jesd204.DownloadDataVectorError += device_DownloadDataVectorError;
                CommonExtensions.RunIfType<IConverterInterfaceIxnebexExtended>(jesd204, e =>
                {
                    // Mirrors the controller's play mode into the combo: Loop is index 0 and
                    // disables the count widgets, and anything else selects Count (index 1) and
                    // enables them.
                    if (e.PlayMode == PlayMode.Loop)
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
                    numericUpDown_playModeCount.Value = e.PlayCount;
                });
                // Reset and paging controls only make sense with two framers, so they are shown
                // only for dual link.
                panel_reset.Visible = isDualLink;
                panel_paging.Visible = isDualLink;
                comboBox_k.SelectedItem = "16";

                // Reset is reached only through the QBF cast. Framer 1's checkbox is read only
                // when a second framer exists.
                checkBox_reset_Framer0.Checked = ((QBF)jesd204.Framers[0]).Reset;
                if (jesd204.FramerCount > 1)
                {
                    checkBox_reset_Framer1.Checked = ((QBF)jesd204.Framers[1]).Reset; 
                }
                // Update the UI with the current values in the registers
                jesd204.Framers[UIFramerIdx].JESD204Revision = JESD204Revision.B;
                // For a board whose display name contains this string, and only in dual link, bit
                // 14 of register 0x14 is cleared (the mask 0xBFFF keeps every other bit of the low
                // 16) while register 0x11 is temporarily written with 2. The saved 0x11 value is
                // then restored.
                if (evalBoardDisplayName.Contains("AD9154") && isDualLink) // To support pretest on AD9154 EVAL Board before going to deterministic latency on h/w
                {
                    var paging = device.ReadRegister(0x11);
                    device.WriteRegister(0x11, 2);
                    var reg08 = device.ReadRegister(0x14);
                    device.WriteRegister(0x14, reg08 & 0xBFFF);
                    device.WriteRegister(0x11, paging);
                }
                // Tells the vector array the converter resolution N from the mode table.
                vectorSelectionArray1.ConverterResolution = evalBoardDeviceModes.N;
                // Update the UI from Registers
                UpdateFromRegisters();
                // Download is allowed only with at least one vector selected and a JESD mode
                // chosen; the same rule appears in the vector-change handler.
                if ((vectorSelectionArray1.AtLeastOneVectorSelected) && (comboBox_jesdmode.SelectedIndex != -1))
                {
                    button_download.Enabled = true;
                }
                else
                {
                    button_download.Enabled = false;
                }
                timer_dcoDetect.Enabled = true;
            }
            catch
            {
                // Play mode falls back to Loop with a count of 1 and the timer is restarted, so
                // the panel keeps working even if initialization failed partway.
                Trace.WriteLine("Something went wrong when enabling user evalboard");
                // If there's an exception, need to re-enable some widgets!
                comboBox_playMode.SelectedIndex = 0;

                label_playModeCount.Enabled = false;
                numericUpDown_playModeCount.Enabled = false;
                numericUpDown_playModeCount.Value = 1;
                timer_dcoDetect.Enabled = true;
            }
            finally
            {
                // Runs on both success and failure, so the vector selection array is always
                // enabled afterwards.
                vectorSelectionArray1.Enabled = true;
            }
        }

        #region Dispose

        /// <summary>
        /// Disposes the designer's component container, which owns the timer, tooltips and image
        /// list, then defers to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region UI Events

        /// <summary>
        /// Refills the mode combo with the EvalBoardJesd204ModeParams objects for the given link
        /// type; other handlers cast SelectedItem back to that type.
        /// </summary>
        private void PopulateJesdModeCombo(bool dualLinkSelected)
        {
            comboBox_jesdmode.Items.Clear();            
            foreach (var m in evalBoardDeviceModes.GetModesAvailForLink(dualLinkSelected))
            {
                comboBox_jesdmode.Items.Add(m);
            }
        }

        /// <summary>
        /// Copies the paged framer's settings into the widgets. Setting Checked or Value here can
        /// fire the widgets' change handlers, which write the same values back to the framer.
        /// </summary>
        private void UpdateFromRegisters()
        {
            checkBox_sync_sel.Checked = (((QBF)jesd204.Framers[UIFramerIdx]).SyncSelect == SyncSelect.External1);
            checkBox_sync_int.Checked = ((QBF)jesd204.Framers[UIFramerIdx]).InternalSyncState;

            // Maps the subclass enum to the editor value 0, 1 or 2; any other value leaves the
            // editor as it was.
            switch (jesd204.Framers[UIFramerIdx].Subclass)
            {
                case SubclassMode.Subclass0:
                    numericEdit_subclass_cfg.Value = 0;
                    break;
                case SubclassMode.Subclass1:
                    numericEdit_subclass_cfg.Value = 1;
                    break;
                case SubclassMode.Subclass2:
                    numericEdit_subclass_cfg.Value = 2;
                    break;
            }

            numericEdit_ilas_delay.Value = ((QBF) jesd204.Framers[UIFramerIdx]).ILASDelay;
            numericEdit_mfcntr_offset.Value = ((QBF)jesd204.Framers[UIFramerIdx]).MultiFrameCounterOffset;
            numericEdit_kf_ilas_cfg.Value = ((QBF)jesd204.Framers[UIFramerIdx]).KF_ILAS_CFG;

            // Mode choices are rebuilt before matching so the list fits the current link type.
            PopulateJesdModeCombo(isDualLink);

            checkBox_scr.Checked = jesd204.Framers[UIFramerIdx].Scrambling;

            checkBox_invert_lane0.Checked = jesd204.Lanes[0].IsInverted;
            checkBox_invert_lane1.Checked = jesd204.Lanes[1].IsInverted;
            checkBox_invert_lane2.Checked = jesd204.Lanes[2].IsInverted;
            checkBox_invert_lane3.Checked = jesd204.Lanes[3].IsInverted;
            checkBox_invert_lane4.Checked = jesd204.Lanes[4].IsInverted;
            checkBox_invert_lane5.Checked = jesd204.Lanes[5].IsInverted;
            checkBox_invert_lane6.Checked = jesd204.Lanes[6].IsInverted;
            checkBox_invert_lane7.Checked = jesd204.Lanes[7].IsInverted;


            // Clears the old selection first, so a mode left over from earlier cannot stay
            // selected when the match below fails.
            comboBox_jesdmode.SelectedIndex = -1;
            int M = (int)jesd204.Framers[UIFramerIdx].M;
            int L = (int)jesd204.Framers[UIFramerIdx].L;
            int S = (int)jesd204.Framers[UIFramerIdx].S;
            int F = (int)jesd204.Framers[UIFramerIdx].F;
            // HD not necessary for this application
            EvalBoardJesd204ModeParams modeParams = evalBoardDeviceModes.DetermineModeFromJESDParams(M, L, S, F);
            // If the hardware parameters match no mode, or match one that cannot run dual link
            // while dual link is on, the first mode offered for the link is selected and written
            // to every framer with its first K. This assumes at least one mode exists for the link
            // type.
            if ((modeParams == null) || ((!modeParams.IsDualLinkCapable) && isDualLink))
            {
                EvalBoardJesd204ModeParams firstModeParams = evalBoardDeviceModes.GetModesAvailForLink(isDualLink)[0];
                comboBox_jesdmode.SelectedItem = firstModeParams;
                SetHwDeviceForMode(firstModeParams, true);
            }
            else
            {
                comboBox_jesdmode.SelectedItem = modeParams;
            }
            // Resizes the vector selection array to fit the mode just chosen.
            UpdateConverterCount();
            // Shows framer 0's K as text, for example K=32 selects "32".
            comboBox_k.SelectedItem = jesd204.Framers[0].K.ToString();

        }

        /// <summary>
        /// Hides the sync status icons and their label when the control loads.
        /// </summary>
        private void GenericUserInterface_Load(object sender, EventArgs e)
        {
            pictureBox_syncStatus.Visible = false;
            label4.Visible = false;
            pictureBox_syncStatus2.Visible = false;
        }
        #endregion

        #region JESD204Module Events
        /// <summary>
        /// Progress events can arrive off the UI thread, so the update is marshalled through Invoke
        /// and the direct assignment is skipped.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            if (progressBar_downloadProgress.InvokeRequired)
            {
                progressBar_downloadProgress.Invoke((Action)(() => { progressBar_downloadProgress.Value = percentComplete; }));
                return;
            }
            progressBar_downloadProgress.Value = percentComplete;
        }

        // Transport download has completed and is ready to play.
        private void device_DownloadDataVectorAsyncCompleted()
        {
            // Re-runs itself on the UI thread when raised from the transport's thread, because it
            // touches controls.
            if (InvokeRequired)
            {
                Invoke((Action)(() => device_DownloadDataVectorAsyncCompleted()));
                return;
            }
            // Download vectors to the second framer
            if (downloadFramerIndex > 0)
            {
                DownloadVectorsToAFramer(downloadFramerIndex);
                downloadFramerIndex = 0; // Reset
                return;
            }
            // Re-enables whichever of Play or Stop fits the current playback state, then restores
            // the controls disabled by the download click.
            if (!isPlaying)
            {
                button_play.Enabled = true;
            }
            else
            {
                button_stop.Enabled = true;
            }

            button_download.Enabled = true;
            progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
            comboBox_playMode.Enabled = true;
            timer_dcoDetect.Enabled = true;
            panel1.Enabled = true;
        }

        // Error event in the Hardware transport
        private void device_DownloadDataVectorError(Exception ex)
        {
            // Shows the transport error, then reuses the completion handler to bring the controls
            // back.
            MessageBox.Show(
                "An error occurred while attempting to download the data vector:\n\n" + ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.",
                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            device_DownloadDataVectorAsyncCompleted();
        }

        /// <summary>
        /// Always marshals to the UI thread. Slave mode hides Play and Stop and shows the status
        /// panel; Master and every other mode show the buttons and hide the panel.
        /// </summary>
        private void device_SynchronizationModeChanged(SynchronizationMode newMode)
        {
            Invoke(new Action(() =>
            {
                if (newMode == SynchronizationMode.Slave)
                {
                    button_play.Visible = false;
                    button_stop.Visible = false;
                    panel_slaveStatus.Visible = true;
                }
                else if (newMode == SynchronizationMode.Master)
                {
                    button_play.Visible = true;
                    button_stop.Visible = true;
                    panel_slaveStatus.Visible = false;
                }
                else
                {
                    button_play.Visible = true;
                    button_stop.Visible = true;
                    panel_slaveStatus.Visible = false;
                }
            }));
        }

        /// <summary>
        /// Runs every 500 ms while the panel is enabled and the parent allows communication. It is
        /// paused during downloads and while the links dropdown is open.
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            if (Enabled && !parentControl.StopCommunicating)
            {
                // Display the Serial LineRate
                try
                {
                    // Framer 0's line rate in bits per second, scaled to Gbps with up to two
                    // decimals; for example 12.5e9 shows "12.5 Gbps" and 10e9 shows "10 Gbps". A
                    // failed read shows the error text instead.
                    textBox_dcoFreq.Text = (jesd204.Framers[0].LineRate / 1e9).ToString("0.##") + " Gbps";
                }
                catch (Exception ex)
                {
                    if (device == null)
                    {
                        textBox_dcoFreq.Text = "device is null";
                    }
                    else
                    {
                        textBox_dcoFreq.Text = "Error: " + ex.Message;
                    }
                }

                // Handle any changes to sync mode
                CommonExtensions.RunIfType<IDPGControllerDevice>(device, d =>
                {
                    // Only controllers that implement IDPGControllerDevice report a sync mode. The
                    // handler fires only on a change from the cached value.
                    var newSyncMode = d.SynchronizationMode;
                    if (syncMode != newSyncMode)
                    {
                        syncMode = newSyncMode;
                        device_SynchronizationModeChanged(syncMode);
                    }

                    // Handle slave mode playback
                    if (syncMode == SynchronizationMode.Slave)
                    {
                        // In slave mode a playing panel shows the play icon. Otherwise it shows
                        // the stop icon and restarts playback (stop, then start) and marks it
                        // playing, so the next tick shows the play icon.
                        if (isPlaying)
                        {
                            pictureBox_slaveStatus.Image = Resources.playhs;
                        }
                        else
                        {
                            pictureBox_slaveStatus.Image = Resources.stophs;

                            // Reset the playback
                            jesd204.StopPlayback();

                            isPlaying = false;
                            jesd204.StartPlayback();
                            isPlaying = true;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Applies only when the converter interface supports play modes. The choice is read from
        /// the item text, "Loop" or otherwise Count.
        /// </summary>
        private void comboBox_playMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            CommonExtensions.RunIfType<IConverterInterfaceIxnebexExtended>(jesd204, ci =>
            {
                if (comboBox_playMode.SelectedItem.ToString() == "Loop")
                {
                    label_playModeCount.Enabled = false;
                    numericUpDown_playModeCount.Enabled = false;
                    ci.PlayMode = PlayMode.Loop;
                }
                else
                {
                    label_playModeCount.Enabled = true;
                    numericUpDown_playModeCount.Enabled = true;
                    ci.PlayMode = PlayMode.Count;
                }
            });
        }

        private void numericUpDown_playModeCount_ValueChanged(object sender, EventArgs e)
        {
            CommonExtensions.RunIfType<IConverterInterfaceIxnebexExtended>(jesd204, ci =>
            {
                // The designer limits the count to 1 through 4294967296 (decimal parts lo=0, mid=1
                // give 2^32), so the ulong cast never sees a negative value.
                ci.PlayCount = (ulong)numericUpDown_playModeCount.Value;
            });
        }

        // Download has been initiated
        private void button_download_Click(object sender, EventArgs e)
        {
            // With no vector selected, the user is warned, Download is disabled and nothing is
            // sent.
            Cursor = Cursors.WaitCursor;
            if (!vectorSelectionArray1.AtLeastOneVectorSelected)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;
                Cursor = Cursors.Default;
                return;
            }
            // The timer, Play, Stop, Download, play mode and the whole panel are disabled until
            // the completion or error handler turns them back on.
            timer_dcoDetect.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;
            comboBox_playMode.Enabled = false;
            panel1.Enabled = false;
            textBox_dcoFreq.Select(0, 0); // Keep the DCO frequency textbox from being highlighted
            Refresh();
            textBox_dcoFreq.Select(0, 0);
            Cursor = Cursors.Default;
            try
            {
                // A configuration name containing "2X4", in any case, splits the vectors across
                // two framers. Framer 0 starts now, and setting the index to 1 makes the
                // completion handler start framer 1.
                if (device.CurrentConfiguration.ToUpperInvariant().Contains("2X4"))
                {
                    DownloadVectorsToAFramer(0);
                    downloadFramerIndex = 1;
                }
                else
                {
                    // Single-framer path: one array per converter (M of the paged framer), each as
                    // long as its own vector. Each sample has that box's DC offset added; for
                    // example a sample of 1000 with offset 24 becomes 1024.
                    var totalData = new ushort[jesd204.Framers[UIFramerIdx].M][];
                    for (int i = 0; i < jesd204.Framers[UIFramerIdx].M; i++)
                    {
                        var data = vectorSelectionArray1.VectorSelectionBoxes[i].SelectedVector.Data;
                        totalData[i] = new ushort[data.Length];
                        int dcOffset = vectorSelectionArray1.DCOffsets[i];
                        for (int j = 0; j < data.Length; j++)
                            totalData[i][j] = (ushort)(data[j] + dcOffset);
                    }
                    jesd204.Framers[UIFramerIdx].DownloadDataAsync(totalData);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Failures while starting the download restore the controls by calling the
                // completion handler directly.
                device_DownloadDataVectorAsyncCompleted();
            }
        }

        /// <summary>
        /// Box index i plus an offset picks the vector. Framer 0 uses boxes 0 to M-1 and framer 1
        /// uses boxes M to 2M-1; for example, with M=2 framer 1 gets boxes 2 and 3. Every array is
        /// MaxVectorLength long, so shorter vectors and missing boxes are padded with zeros.
        /// </summary>
        private void DownloadVectorsToAFramer(int framer)
        {
            uint vecOffset = 0; // This is the data offset; Allows use of linear data set in the UI as I0,I1,Q0,Q1
            if (framer == 1) vecOffset = jesd204.Framers[UIFramerIdx].M;
            var totalData = new ushort[jesd204.Framers[UIFramerIdx].M][];
            // Pad 0-data vectors of M* size of largest vector
            for (int i = 0; i < jesd204.Framers[UIFramerIdx].M; i++)
            {
                totalData[i] = new ushort[vectorSelectionArray1.MaxVectorLength];
                if (vectorSelectionArray1.VectorSelectionBoxes.Length > (i + vecOffset))
                    for (int j = 0; j < vectorSelectionArray1.VectorSelectionBoxes[i + vecOffset].SelectedVector.Data.Length; j++)
                        totalData[i][j] = (ushort) (vectorSelectionArray1.VectorSelectionBoxes[i + vecOffset].SelectedVector.Data[j] +
                                                    vectorSelectionArray1.DCOffsets[i + vecOffset]);
            }
            jesd204.Framers[framer].DownloadDataAsync(totalData);
        }

        // Play has been initiated
        private void button_play_Click(object sender, EventArgs e)
        {
            // Playback is refused with a warning when no data clock is detected.
            if (!jesd204.DataClockDetected)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Only a TimeoutException is caught, and it re-enables Play. The finally block
            // re-enables Download and resets the cursor either way.
            try
            {
                button_play.Enabled = false;
                button_download.Enabled = false;
                Cursor = Cursors.WaitCursor;
                jesd204.StartPlayback();
                isPlaying = true;
                button_stop.Enabled = true;

            }
            catch (TimeoutException ex)
            {
                MessageBox.Show("A timeout error occurred while attempting to start playback!\n\n" + ex.Message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                button_play.Enabled = true;
            }
            finally
            {
                button_download.Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Stops playback and swaps the enabled state of Play and Stop.
        /// </summary>
        private void button_stop_Click(object sender, EventArgs e)
        {
            jesd204.StopPlayback();
            isPlaying = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        #endregion

        private void flowLayoutPanel1_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the control's height a fixed distance below the bottom of the flow panel as
            // its rows wrap.
            Height = flowLayoutPanel1.Bottom + 51;
        }

        /// <summary>
        /// The editor clamps to 0 to 2, and each value maps to the matching subclass on the paged
        /// framer.
        /// </summary>
        private void numericEdit_subclass_cfg_AfterChangeValue(object sender, AfterChangeNumericValueEventArgs e)
        {
            if (numericEdit_subclass_cfg.Value == 0)
            {
                jesd204.Framers[UIFramerIdx].Subclass = SubclassMode.Subclass0;
            }
            else if (numericEdit_subclass_cfg.Value == 1)
            {
                jesd204.Framers[UIFramerIdx].Subclass = SubclassMode.Subclass1;
            }
            else if (numericEdit_subclass_cfg.Value == 2)
            {
                jesd204.Framers[UIFramerIdx].Subclass = SubclassMode.Subclass2;
            }
        }
        
        /// <summary>
        /// Writes the ILAS delay to the paged framer; the editor clamps values to 0 to 15.
        /// </summary>
        private void numericEdit_ilas_delay_AfterChangeValue(object sender, AfterChangeNumericValueEventArgs e)
        {
            ((QBF) jesd204.Framers[UIFramerIdx]).ILASDelay = (uint)numericEdit_ilas_delay.Value;
        }

        /// <summary>
        /// Writes the multiframe counter offset to the paged framer; the editor clamps values to 0
        /// to 31.
        /// </summary>
        private void numericEdit_mfcntr_offset_AfterChangeValue(object sender, AfterChangeNumericValueEventArgs e)
        {
            ((QBF) jesd204.Framers[UIFramerIdx]).MultiFrameCounterOffset = (uint)numericEdit_mfcntr_offset.Value;
        }

        /// <summary>
        /// Writes KF_ILAS_CFG to the paged framer, clamped to 0 to 255. By the tooltip's formula,
        /// 4*(value+1), a value of 3 means 16 multiframes.
        /// </summary>
        private void numericEdit_kf_ilas_cfg_AfterChangeValue(object sender, AfterChangeNumericValueEventArgs e)
        {
            ((QBF) jesd204.Framers[UIFramerIdx]).KF_ILAS_CFG = (uint)numericEdit_kf_ilas_cfg.Value;
        }
        #region JESD204 Event Handlers

        /// <summary>
        /// Dual link needs one vector box per converter on each framer, for example M=4 gives 8
        /// boxes in dual link and 4 in single.
        /// </summary>
        private void UpdateConverterCount()
        {
            uint M = jesd204.Framers[UIFramerIdx].M;
            if(isDualLink)
                vectorSelectionArray1.VectorSelectionCount = 2 * (int)M;
            else
                vectorSelectionArray1.VectorSelectionCount = (int)M;
        }

        /// <summary>
        /// Scrambling is set only on the paged framer.
        /// </summary>
        private void checkBox_scr_CheckedChanged(object sender, EventArgs e)
        {
            jesd204.Framers[UIFramerIdx].Scrambling = checkBox_scr.Checked;
        }

        /// <summary>
        /// Re-checks the download precondition: at least one vector selected and a JESD mode
        /// chosen.
        /// </summary>
        private void vectorSelectionArray1_VectorChangeCommitted(object sender, EventArgs e)
        {
            if ((vectorSelectionArray1.AtLeastOneVectorSelected) && (comboBox_jesdmode.SelectedIndex != -1))
            {
                button_download.Enabled = true;
            }
            else
            {
                button_download.Enabled = false;
            }
        }

        /// <summary>
        /// Each reset checkbox is tied to a fixed framer, not to the paging index.
        /// </summary>
        private void checkBox_reset_Framer0_CheckedChanged(object sender, EventArgs e)
        {
            ((QBF) jesd204.Framers[0]).Reset = checkBox_reset_Framer0.Checked;
        }

        private void checkBox_reset_Framer1_CheckedChanged(object sender, EventArgs e)
        {
            ((QBF)jesd204.Framers[1]).Reset = checkBox_reset_Framer1.Checked;
        }

        /// <summary>
        /// Checked selects External1; unchecked selects External2.
        /// </summary>
        private void checkBox_sync_sel_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_sync_sel.Checked)
            {
                // When Checked, Set External 1 (SREF)
                ((QBF) jesd204.Framers[UIFramerIdx]).SyncSelect = SyncSelect.External1;
            }
            else
            {
                ((QBF) jesd204.Framers[UIFramerIdx]).SyncSelect = SyncSelect.External2;
            }

        }

        /// <summary>
        /// Writes the internal sync state to the paged framer.
        /// </summary>
        private void checkBox_sync_int_CheckedChanged(object sender, EventArgs e)
        {
            ((QBF) jesd204.Framers[UIFramerIdx]).InternalSyncState = checkBox_sync_int.Checked;
        }

        /// <summary>
        /// Moving to page 1 sets the framer count to 2, so Framers[1] exists before
        /// UpdateFromRegisters reads it.
        /// </summary>
        private void numericUpDown_paging_ValueChanged(object sender, EventArgs e)
        {
            jesd204.FramerCount = UIFramerIdx + 1;
            // Update the UI with the current values in the registers
            UpdateFromRegisters();
        }

        /// <summary>
        /// One handler serves all eight lane checkboxes. The lane index is parsed from the checkbox
        /// text, "0" to "7".
        /// </summary>
        private void checkBox_invert_lane_CheckedChanged(object sender, EventArgs e)
        {
            int laneToInvert = Convert.ToInt16(((CheckBox) sender).Text);
            jesd204.Lanes[laneToInvert].IsInverted = ((CheckBox) sender).Checked;
        }

        /// <summary>
        /// Download is enabled here based only on vector selection, since a mode has just been
        /// chosen. The mode goes to all framers and the vector box count follows the new M.
        /// </summary>
        private void comboBox_jesdmode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (vectorSelectionArray1.AtLeastOneVectorSelected)
            {
                button_download.Enabled = true;
            }
            else
            {
                button_download.Enabled = false;
            }

            var modeSelected = (EvalBoardJesd204ModeParams) comboBox_jesdmode.SelectedItem;
            SetHwDeviceForMode(modeSelected, true);

            UpdateConverterCount();
        }

        /// <summary>
        /// Both callers pass true, so K becomes the mode's first allowed K and the combo is updated
        /// to show it. Otherwise a K the mode does not list would be replaced, for example "16"
        /// with a mode allowing only 32 becomes 32. The loop covers every entry in Framers, not
        /// just FramerCount.
        /// </summary>
        private void SetHwDeviceForMode(EvalBoardJesd204ModeParams evalBoardJesd204ModeParams, bool selectFirstK)
        {
            int newK = Convert.ToInt16(comboBox_k.SelectedItem.ToString());
            // For now, we'll insist that the K is a valid value for the selected mode.
            if (selectFirstK || !Array.Exists(evalBoardJesd204ModeParams.K, (int t) => { return t == newK; }))
            {
                newK = evalBoardJesd204ModeParams.K[0];
                comboBox_k.SelectedItem = newK.ToString();
            }

            // K can be changed only when the mode allows more than one value.
            comboBox_k.Enabled = (evalBoardJesd204ModeParams.K.Length > 1);

            for (int i = 0; i < jesd204.Framers.Length; ++i)
            {
                jesd204.Framers[i].M = (uint) evalBoardJesd204ModeParams.M;
                jesd204.Framers[i].L = (uint) evalBoardJesd204ModeParams.L;
                jesd204.Framers[i].S = (uint) evalBoardJesd204ModeParams.S;
                jesd204.Framers[i].F = (uint) evalBoardJesd204ModeParams.F;
                jesd204.Framers[i].K = (uint) newK;
                jesd204.Framers[i].HD = evalBoardJesd204ModeParams.HD;
                jesd204.Framers[i].N = (uint) evalBoardDeviceModes.N;
                jesd204.Framers[i].Np = (uint) evalBoardDeviceModes.Np;
            }
        }

        /// <summary>
        /// Applies the chosen K to the first FramerCount framers.
        /// </summary>
        private void comboBox_k_SelectionChangeCommitted(object sender, EventArgs e)
        {
            int newK = Convert.ToInt16(comboBox_k.SelectedItem.ToString());
            for (int i = 0; i < jesd204.FramerCount; ++i)
            {
                jesd204.Framers[i].K = (uint) newK;
            }
        }

        /// <summary>
        /// The timer is paused while the dropdown is open and resumed when it closes.
        /// </summary>
        private void comboBox_links_DropDown(object sender, EventArgs e)
        {
            timer_dcoDetect.Enabled = false;
        }

        private void comboBox_links_DropDownClosed(object sender, EventArgs e)
        {
            timer_dcoDetect.Enabled = true;
        }

        /// <summary>
        /// The panel is disabled during the change and the link type comes from the combo index.
        /// The FPGA image is loaded on a worker thread, and ConfigureAwait(true) resumes on the UI
        /// thread so the controls can be touched afterwards.
        /// </summary>
        private async void comboBox_links_SelectionChangeCommitted(object sender, EventArgs e)
        {
            Enabled = false;
            isDualLink = (this.comboBox_links.SelectedIndex == 1);
            string currentFpgaImageFilePath = Support.HsdacFpga.HsdacFpga.GetFpgaImageFilePath(AppDomain.CurrentDomain.BaseDirectory, device.FriendlyName, isDualLink ? "DualLinkJESD" : "SingleLinkJESD");
            bool isLoadedFpgaImage = false;
            try
            {
                // An await rethrows the task's inner exception rather than an AggregateException,
                // so any exception is caught here.
                isLoadedFpgaImage = await Task.Run(() => device.LoadFpgaImage(currentFpgaImageFilePath)).ConfigureAwait(true);
            } catch (Exception aggEx)
            {
                Trace.WriteLine("Something went wrong while loading fpga image:" + Environment.NewLine + aggEx.Message);
                isLoadedFpgaImage = false;
            }
            // The panel is re-enabled only after a successful load and reinitialization; a failed
            // load shows a message and returns with the panel still disabled.
            if (!isLoadedFpgaImage)
            {
                MessageBox.Show("Something went wrong while loading fpga image. Please restart devices and IXNEBEX.");
                return;
            }
            InitializePanelAfterFpgaImageIsLoaded();
            Enabled = true;
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the layout. The whole control and the Play, Stop and Download buttons start
        /// disabled, the timer interval is 500 ms, paging runs from 0 to 1, and the play count runs
        /// from 1 to 2^32.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserInterfaceDirectIXNEBEX3));
            this.groupBox_dataPlayback = new System.Windows.Forms.GroupBox();
            this.pictureBox_syncStatus = new System.Windows.Forms.PictureBox();
            this.pictureBox_syncStatus2 = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.vectorSelectionArray1 = new DortaTor.IXNEBEX.EvalBoard.AD9144.VectorSelectionArray();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel_links = new System.Windows.Forms.Panel();
            this.comboBox_links = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.panel_reset = new System.Windows.Forms.Panel();
            this.checkBox_reset_Framer0 = new System.Windows.Forms.CheckBox();
            this.checkBox_reset_Framer1 = new System.Windows.Forms.CheckBox();
            this.label20 = new System.Windows.Forms.Label();
            this.panel_paging = new System.Windows.Forms.Panel();
            this.numericUpDown_paging = new System.Windows.Forms.NumericUpDown();
            this.label21 = new System.Windows.Forms.Label();
            this.panel_syncselect = new System.Windows.Forms.Panel();
            this.checkBox_sync_sel = new System.Windows.Forms.CheckBox();
            this.panel_internalsync = new System.Windows.Forms.Panel();
            this.checkBox_sync_int = new System.Windows.Forms.CheckBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this.numericEdit_subclass_cfg = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label5 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.comboBox_jesdmode = new System.Windows.Forms.ComboBox();
            this.label22 = new System.Windows.Forms.Label();
            this.panel_jesd204_k = new System.Windows.Forms.Panel();
            this.comboBox_k = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.panel_ilasdelay = new System.Windows.Forms.Panel();
            this.numericEdit_ilas_delay = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label7 = new System.Windows.Forms.Label();
            this.panel_mfcounteroffset = new System.Windows.Forms.Panel();
            this.numericEdit_mfcntr_offset = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label8 = new System.Windows.Forms.Label();
            this.panel_kfilascfg = new System.Windows.Forms.Panel();
            this.numericEdit_kf_ilas_cfg = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label10 = new System.Windows.Forms.Label();
            this.panel19 = new System.Windows.Forms.Panel();
            this.checkBox_scr = new System.Windows.Forms.CheckBox();
            this.panel_invertlane = new System.Windows.Forms.Panel();
            this.checkBox_invert_lane0 = new System.Windows.Forms.CheckBox();
            this.checkBox_invert_lane1 = new System.Windows.Forms.CheckBox();
            this.checkBox_invert_lane2 = new System.Windows.Forms.CheckBox();
            this.checkBox_invert_lane3 = new System.Windows.Forms.CheckBox();
            this.checkBox_invert_lane4 = new System.Windows.Forms.CheckBox();
            this.checkBox_invert_lane5 = new System.Windows.Forms.CheckBox();
            this.checkBox_invert_lane6 = new System.Windows.Forms.CheckBox();
            this.checkBox_invert_lane7 = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.textBox_dcoFreq = new System.Windows.Forms.TextBox();
            this.button_play = new System.Windows.Forms.Button();
            this.button_stop = new System.Windows.Forms.Button();
            this.panel_slaveStatus = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureBox_slaveStatus = new System.Windows.Forms.PictureBox();
            this.label_playModeCount = new System.Windows.Forms.Label();
            this.numericUpDown_playModeCount = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.comboBox_playMode = new System.Windows.Forms.ComboBox();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label9 = new System.Windows.Forms.Label();
            this.button_download = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.toolTip_IQcombo = new System.Windows.Forms.ToolTip(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox_dataPlayback.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_syncStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_syncStatus2)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel_links.SuspendLayout();
            this.panel_reset.SuspendLayout();
            this.panel_paging.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_paging)).BeginInit();
            this.panel_syncselect.SuspendLayout();
            this.panel_internalsync.SuspendLayout();
            this.panel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_subclass_cfg)).BeginInit();
            this.panel2.SuspendLayout();
            this.panel_jesd204_k.SuspendLayout();
            this.panel_ilasdelay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_ilas_delay)).BeginInit();
            this.panel_mfcounteroffset.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_mfcntr_offset)).BeginInit();
            this.panel_kfilascfg.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_kf_ilas_cfg)).BeginInit();
            this.panel19.SuspendLayout();
            this.panel_invertlane.SuspendLayout();
            this.panel_slaveStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_slaveStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_dataPlayback
            // 
            this.groupBox_dataPlayback.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_dataPlayback.Controls.Add(this.pictureBox_syncStatus);
            this.groupBox_dataPlayback.Controls.Add(this.pictureBox_syncStatus2);
            this.groupBox_dataPlayback.Controls.Add(this.label4);
            this.groupBox_dataPlayback.Controls.Add(this.label2);
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionArray1);
            this.groupBox_dataPlayback.Controls.Add(this.flowLayoutPanel1);
            this.groupBox_dataPlayback.Controls.Add(this.label13);
            this.groupBox_dataPlayback.Controls.Add(this.textBox_dcoFreq);
            this.groupBox_dataPlayback.Controls.Add(this.button_play);
            this.groupBox_dataPlayback.Controls.Add(this.button_stop);
            this.groupBox_dataPlayback.Controls.Add(this.panel_slaveStatus);
            this.groupBox_dataPlayback.Controls.Add(this.label_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.label12);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_playMode);
            this.groupBox_dataPlayback.Controls.Add(this.progressBar_downloadProgress);
            this.groupBox_dataPlayback.Controls.Add(this.label9);
            this.groupBox_dataPlayback.Controls.Add(this.button_download);
            this.groupBox_dataPlayback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_dataPlayback.Location = new System.Drawing.Point(3, 3);
            this.groupBox_dataPlayback.Name = "groupBox_dataPlayback";
            this.groupBox_dataPlayback.Size = new System.Drawing.Size(827, 299);
            this.groupBox_dataPlayback.TabIndex = 8;
            this.groupBox_dataPlayback.TabStop = false;
            this.groupBox_dataPlayback.Text = "Data Playback";
            // 
            // pictureBox_syncStatus
            // 
            this.pictureBox_syncStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureBox_syncStatus.Location = new System.Drawing.Point(316, 267);
            this.pictureBox_syncStatus.Name = "pictureBox_syncStatus";
            this.pictureBox_syncStatus.Size = new System.Drawing.Size(24, 24);
            this.pictureBox_syncStatus.TabIndex = 50;
            this.pictureBox_syncStatus.TabStop = false;
            // 
            // pictureBox_syncStatus2
            // 
            this.pictureBox_syncStatus2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureBox_syncStatus2.Location = new System.Drawing.Point(346, 267);
            this.pictureBox_syncStatus2.Name = "pictureBox_syncStatus2";
            this.pictureBox_syncStatus2.Size = new System.Drawing.Size(24, 24);
            this.pictureBox_syncStatus2.TabIndex = 51;
            this.pictureBox_syncStatus2.TabStop = false;
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(242, 272);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(72, 13);
            this.label4.TabIndex = 49;
            this.label4.Text = "SYNC Status:";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(766, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 13);
            this.label2.TabIndex = 47;
            this.label2.Text = "DC Offset";
            // 
            // vectorSelectionArray1
            // 
            this.vectorSelectionArray1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionArray1.AutoScroll = true;
            this.vectorSelectionArray1.Location = new System.Drawing.Point(6, 19);
            this.vectorSelectionArray1.Name = "vectorSelectionArray1";
            this.vectorSelectionArray1.Size = new System.Drawing.Size(815, 112);
            this.vectorSelectionArray1.TabIndex = 46;
            this.vectorSelectionArray1.VectorSelectionCount = 4;
            this.vectorSelectionArray1.VectorChangeCommitted += new System.EventHandler(this.vectorSelectionArray1_VectorChangeCommitted);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.panel_links);
            this.flowLayoutPanel1.Controls.Add(this.panel_reset);
            this.flowLayoutPanel1.Controls.Add(this.panel_paging);
            this.flowLayoutPanel1.Controls.Add(this.panel_syncselect);
            this.flowLayoutPanel1.Controls.Add(this.panel_internalsync);
            this.flowLayoutPanel1.Controls.Add(this.panel5);
            this.flowLayoutPanel1.Controls.Add(this.panel2);
            this.flowLayoutPanel1.Controls.Add(this.panel_jesd204_k);
            this.flowLayoutPanel1.Controls.Add(this.panel_ilasdelay);
            this.flowLayoutPanel1.Controls.Add(this.panel_mfcounteroffset);
            this.flowLayoutPanel1.Controls.Add(this.panel_kfilascfg);
            this.flowLayoutPanel1.Controls.Add(this.panel19);
            this.flowLayoutPanel1.Controls.Add(this.panel_invertlane);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(6, 164);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(796, 97);
            this.flowLayoutPanel1.TabIndex = 44;
            this.flowLayoutPanel1.SizeChanged += new System.EventHandler(this.flowLayoutPanel1_SizeChanged);
            // 
            // panel_links
            // 
            this.panel_links.AutoSize = true;
            this.panel_links.Controls.Add(this.comboBox_links);
            this.panel_links.Controls.Add(this.label11);
            this.panel_links.Location = new System.Drawing.Point(3, 3);
            this.panel_links.Name = "panel_links";
            this.panel_links.Size = new System.Drawing.Size(108, 27);
            this.panel_links.TabIndex = 24;
            // 
            // comboBox_links
            // 
            this.comboBox_links.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_links.FormattingEnabled = true;
            this.comboBox_links.Items.AddRange(new object[] {
            "Single",
            "Dual"});
            this.comboBox_links.Location = new System.Drawing.Point(44, 3);
            this.comboBox_links.Name = "comboBox_links";
            this.comboBox_links.Size = new System.Drawing.Size(61, 21);
            this.comboBox_links.TabIndex = 2;
            this.comboBox_links.DropDown += new System.EventHandler(this.comboBox_links_DropDown);
            this.comboBox_links.SelectionChangeCommitted += new System.EventHandler(this.comboBox_links_SelectionChangeCommitted);
            this.comboBox_links.DropDownClosed += new System.EventHandler(this.comboBox_links_DropDownClosed);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(3, 7);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(35, 13);
            this.label11.TabIndex = 1;
            this.label11.Text = "Links:";
            // 
            // panel_reset
            // 
            this.panel_reset.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_reset.Controls.Add(this.checkBox_reset_Framer0);
            this.panel_reset.Controls.Add(this.checkBox_reset_Framer1);
            this.panel_reset.Controls.Add(this.label20);
            this.panel_reset.Location = new System.Drawing.Point(117, 3);
            this.panel_reset.Name = "panel_reset";
            this.panel_reset.Size = new System.Drawing.Size(196, 26);
            this.panel_reset.TabIndex = 18;
            // 
            // checkBox_reset_Framer0
            // 
            this.checkBox_reset_Framer0.AutoSize = true;
            this.checkBox_reset_Framer0.Location = new System.Drawing.Point(121, 5);
            this.checkBox_reset_Framer0.Name = "checkBox_reset_Framer0";
            this.checkBox_reset_Framer0.Size = new System.Drawing.Size(67, 17);
            this.checkBox_reset_Framer0.TabIndex = 2;
            this.checkBox_reset_Framer0.Text = "Framer 0";
            this.checkBox_reset_Framer0.UseVisualStyleBackColor = true;
            this.checkBox_reset_Framer0.CheckedChanged += new System.EventHandler(this.checkBox_reset_Framer0_CheckedChanged);
            // 
            // checkBox_reset_Framer1
            // 
            this.checkBox_reset_Framer1.AutoSize = true;
            this.checkBox_reset_Framer1.Location = new System.Drawing.Point(47, 5);
            this.checkBox_reset_Framer1.Name = "checkBox_reset_Framer1";
            this.checkBox_reset_Framer1.Size = new System.Drawing.Size(67, 17);
            this.checkBox_reset_Framer1.TabIndex = 1;
            this.checkBox_reset_Framer1.Text = "Framer 1";
            this.checkBox_reset_Framer1.UseVisualStyleBackColor = true;
            this.checkBox_reset_Framer1.CheckedChanged += new System.EventHandler(this.checkBox_reset_Framer1_CheckedChanged);
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(3, 6);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(38, 13);
            this.label20.TabIndex = 0;
            this.label20.Text = "Reset:";
            // 
            // panel_paging
            // 
            this.panel_paging.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_paging.Controls.Add(this.numericUpDown_paging);
            this.panel_paging.Controls.Add(this.label21);
            this.panel_paging.Location = new System.Drawing.Point(319, 3);
            this.panel_paging.Name = "panel_paging";
            this.panel_paging.Size = new System.Drawing.Size(103, 26);
            this.panel_paging.TabIndex = 19;
            // 
            // numericUpDown_paging
            // 
            this.numericUpDown_paging.Location = new System.Drawing.Point(52, 3);
            this.numericUpDown_paging.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_paging.Name = "numericUpDown_paging";
            this.numericUpDown_paging.Size = new System.Drawing.Size(43, 20);
            this.numericUpDown_paging.TabIndex = 1;
            this.numericUpDown_paging.ValueChanged += new System.EventHandler(this.numericUpDown_paging_ValueChanged);
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(3, 6);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(43, 13);
            this.label21.TabIndex = 0;
            this.label21.Text = "Paging:";
            // 
            // panel_syncselect
            // 
            this.panel_syncselect.Controls.Add(this.checkBox_sync_sel);
            this.panel_syncselect.Location = new System.Drawing.Point(428, 3);
            this.panel_syncselect.Name = "panel_syncselect";
            this.panel_syncselect.Size = new System.Drawing.Size(89, 26);
            this.panel_syncselect.TabIndex = 0;
            // 
            // checkBox_sync_sel
            // 
            this.checkBox_sync_sel.AutoSize = true;
            this.checkBox_sync_sel.Location = new System.Drawing.Point(3, 5);
            this.checkBox_sync_sel.Name = "checkBox_sync_sel";
            this.checkBox_sync_sel.Size = new System.Drawing.Size(83, 17);
            this.checkBox_sync_sel.TabIndex = 32;
            this.checkBox_sync_sel.Text = "Sync Select";
            this.checkBox_sync_sel.UseVisualStyleBackColor = true;
            this.checkBox_sync_sel.CheckedChanged += new System.EventHandler(this.checkBox_sync_sel_CheckedChanged);
            // 
            // panel_internalsync
            // 
            this.panel_internalsync.Controls.Add(this.checkBox_sync_int);
            this.panel_internalsync.Location = new System.Drawing.Point(523, 3);
            this.panel_internalsync.Name = "panel_internalsync";
            this.panel_internalsync.Size = new System.Drawing.Size(94, 26);
            this.panel_internalsync.TabIndex = 1;
            // 
            // checkBox_sync_int
            // 
            this.checkBox_sync_int.AutoSize = true;
            this.checkBox_sync_int.Location = new System.Drawing.Point(3, 5);
            this.checkBox_sync_int.Name = "checkBox_sync_int";
            this.checkBox_sync_int.Size = new System.Drawing.Size(88, 17);
            this.checkBox_sync_int.TabIndex = 31;
            this.checkBox_sync_int.Text = "Internal Sync";
            this.checkBox_sync_int.UseVisualStyleBackColor = true;
            this.checkBox_sync_int.CheckedChanged += new System.EventHandler(this.checkBox_sync_int_CheckedChanged);
            // 
            // panel5
            // 
            this.panel5.AutoSize = true;
            this.panel5.Controls.Add(this.numericEdit_subclass_cfg);
            this.panel5.Controls.Add(this.label5);
            this.panel5.Location = new System.Drawing.Point(623, 3);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(105, 26);
            this.panel5.TabIndex = 3;
            // 
            // numericEdit_subclass_cfg
            // 
            this.numericEdit_subclass_cfg.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(0, true);
            this.numericEdit_subclass_cfg.Location = new System.Drawing.Point(62, 3);
            this.numericEdit_subclass_cfg.Name = "numericEdit_subclass_cfg";
            this.numericEdit_subclass_cfg.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_subclass_cfg.Range = new NationalInstruments.UI.Range(0D, 2D);
            this.numericEdit_subclass_cfg.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_subclass_cfg.TabIndex = 36;
            this.numericEdit_subclass_cfg.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_subclass_cfg_AfterChangeValue);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 7);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 13);
            this.label5.TabIndex = 35;
            this.label5.Text = "Subclass:";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.comboBox_jesdmode);
            this.panel2.Controls.Add(this.label22);
            this.panel2.Location = new System.Drawing.Point(3, 36);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(216, 26);
            this.panel2.TabIndex = 21;
            // 
            // comboBox_jesdmode
            // 
            this.comboBox_jesdmode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_jesdmode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_jesdmode.FormattingEnabled = true;
            this.comboBox_jesdmode.Location = new System.Drawing.Point(76, 3);
            this.comboBox_jesdmode.Name = "comboBox_jesdmode";
            this.comboBox_jesdmode.Size = new System.Drawing.Size(137, 21);
            this.comboBox_jesdmode.TabIndex = 1;
            this.comboBox_jesdmode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_jesdmode_SelectionChangeCommitted);
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(3, 6);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(67, 13);
            this.label22.TabIndex = 0;
            this.label22.Text = "JESD Mode:";
            // 
            // panel_jesd204_k
            // 
            this.panel_jesd204_k.Controls.Add(this.comboBox_k);
            this.panel_jesd204_k.Controls.Add(this.label6);
            this.panel_jesd204_k.Location = new System.Drawing.Point(225, 36);
            this.panel_jesd204_k.Name = "panel_jesd204_k";
            this.panel_jesd204_k.Size = new System.Drawing.Size(67, 26);
            this.panel_jesd204_k.TabIndex = 22;
            // 
            // comboBox_k
            // 
            this.comboBox_k.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_k.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_k.FormattingEnabled = true;
            this.comboBox_k.Items.AddRange(new object[] {
            "16",
            "32"});
            this.comboBox_k.Location = new System.Drawing.Point(26, 3);
            this.comboBox_k.Name = "comboBox_k";
            this.comboBox_k.Size = new System.Drawing.Size(38, 21);
            this.comboBox_k.TabIndex = 2;
            this.comboBox_k.SelectionChangeCommitted += new System.EventHandler(this.comboBox_k_SelectionChangeCommitted);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(3, 7);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(17, 13);
            this.label6.TabIndex = 1;
            this.label6.Text = "K:";
            // 
            // panel_ilasdelay
            // 
            this.panel_ilasdelay.AutoSize = true;
            this.panel_ilasdelay.Controls.Add(this.numericEdit_ilas_delay);
            this.panel_ilasdelay.Controls.Add(this.label7);
            this.panel_ilasdelay.Location = new System.Drawing.Point(298, 36);
            this.panel_ilasdelay.Name = "panel_ilasdelay";
            this.panel_ilasdelay.Size = new System.Drawing.Size(115, 26);
            this.panel_ilasdelay.TabIndex = 5;
            // 
            // numericEdit_ilas_delay
            // 
            this.numericEdit_ilas_delay.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(1, true);
            this.numericEdit_ilas_delay.Location = new System.Drawing.Point(72, 3);
            this.numericEdit_ilas_delay.Name = "numericEdit_ilas_delay";
            this.numericEdit_ilas_delay.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_ilas_delay.Range = new NationalInstruments.UI.Range(0D, 15D);
            this.numericEdit_ilas_delay.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_ilas_delay.TabIndex = 40;
            this.toolTip1.SetToolTip(this.numericEdit_ilas_delay, "Delays ILAS Start by 0 to 15 LMFC Periods");
            this.numericEdit_ilas_delay.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_ilas_delay_AfterChangeValue);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(3, 7);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(63, 13);
            this.label7.TabIndex = 39;
            this.label7.Text = "ILAS Delay:";
            // 
            // panel_mfcounteroffset
            // 
            this.panel_mfcounteroffset.AutoSize = true;
            this.panel_mfcounteroffset.Controls.Add(this.numericEdit_mfcntr_offset);
            this.panel_mfcounteroffset.Controls.Add(this.label8);
            this.panel_mfcounteroffset.Location = new System.Drawing.Point(419, 36);
            this.panel_mfcounteroffset.Name = "panel_mfcounteroffset";
            this.panel_mfcounteroffset.Size = new System.Drawing.Size(148, 26);
            this.panel_mfcounteroffset.TabIndex = 6;
            // 
            // numericEdit_mfcntr_offset
            // 
            this.numericEdit_mfcntr_offset.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(2, true);
            this.numericEdit_mfcntr_offset.Location = new System.Drawing.Point(105, 3);
            this.numericEdit_mfcntr_offset.Name = "numericEdit_mfcntr_offset";
            this.numericEdit_mfcntr_offset.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_mfcntr_offset.Range = new NationalInstruments.UI.Range(0D, 31D);
            this.numericEdit_mfcntr_offset.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_mfcntr_offset.TabIndex = 42;
            this.toolTip1.SetToolTip(this.numericEdit_mfcntr_offset, "Sysref resets the LMFC counters to the LMFC offset value");
            this.numericEdit_mfcntr_offset.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_mfcntr_offset_AfterChangeValue);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(3, 7);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(96, 13);
            this.label8.TabIndex = 41;
            this.label8.Text = "MF Counter Offset:";
            // 
            // panel_kfilascfg
            // 
            this.panel_kfilascfg.AutoSize = true;
            this.panel_kfilascfg.Controls.Add(this.numericEdit_kf_ilas_cfg);
            this.panel_kfilascfg.Controls.Add(this.label10);
            this.panel_kfilascfg.Location = new System.Drawing.Point(573, 36);
            this.panel_kfilascfg.Name = "panel_kfilascfg";
            this.panel_kfilascfg.Size = new System.Drawing.Size(125, 26);
            this.panel_kfilascfg.TabIndex = 8;
            // 
            // numericEdit_kf_ilas_cfg
            // 
            this.numericEdit_kf_ilas_cfg.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(2, true);
            this.numericEdit_kf_ilas_cfg.Location = new System.Drawing.Point(82, 3);
            this.numericEdit_kf_ilas_cfg.Name = "numericEdit_kf_ilas_cfg";
            this.numericEdit_kf_ilas_cfg.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_kf_ilas_cfg.Range = new NationalInstruments.UI.Range(0D, 255D);
            this.numericEdit_kf_ilas_cfg.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_kf_ilas_cfg.TabIndex = 42;
            this.toolTip1.SetToolTip(this.numericEdit_kf_ilas_cfg, "# of multiframes to transmit during initialization sequence = 4*(kf_ilas_cfg+1).");
            this.numericEdit_kf_ilas_cfg.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_kf_ilas_cfg_AfterChangeValue);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(3, 7);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(73, 13);
            this.label10.TabIndex = 41;
            this.label10.Text = "KF ILAS CFG:";
            // 
            // panel19
            // 
            this.panel19.Controls.Add(this.checkBox_scr);
            this.panel19.Location = new System.Drawing.Point(704, 36);
            this.panel19.Name = "panel19";
            this.panel19.Size = new System.Drawing.Size(89, 26);
            this.panel19.TabIndex = 17;
            // 
            // checkBox_scr
            // 
            this.checkBox_scr.AutoSize = true;
            this.checkBox_scr.Location = new System.Drawing.Point(3, 5);
            this.checkBox_scr.Name = "checkBox_scr";
            this.checkBox_scr.Size = new System.Drawing.Size(78, 17);
            this.checkBox_scr.TabIndex = 32;
            this.checkBox_scr.Text = "Scrambling";
            this.checkBox_scr.UseVisualStyleBackColor = true;
            this.checkBox_scr.CheckedChanged += new System.EventHandler(this.checkBox_scr_CheckedChanged);
            // 
            // panel_invertlane
            // 
            this.panel_invertlane.Controls.Add(this.checkBox_invert_lane0);
            this.panel_invertlane.Controls.Add(this.checkBox_invert_lane1);
            this.panel_invertlane.Controls.Add(this.checkBox_invert_lane2);
            this.panel_invertlane.Controls.Add(this.checkBox_invert_lane3);
            this.panel_invertlane.Controls.Add(this.checkBox_invert_lane4);
            this.panel_invertlane.Controls.Add(this.checkBox_invert_lane5);
            this.panel_invertlane.Controls.Add(this.checkBox_invert_lane6);
            this.panel_invertlane.Controls.Add(this.checkBox_invert_lane7);
            this.panel_invertlane.Controls.Add(this.label1);
            this.panel_invertlane.Location = new System.Drawing.Point(3, 68);
            this.panel_invertlane.Name = "panel_invertlane";
            this.panel_invertlane.Size = new System.Drawing.Size(378, 26);
            this.panel_invertlane.TabIndex = 20;
            // 
            // checkBox_invert_lane0
            // 
            this.checkBox_invert_lane0.AutoSize = true;
            this.checkBox_invert_lane0.Location = new System.Drawing.Point(336, 3);
            this.checkBox_invert_lane0.Name = "checkBox_invert_lane0";
            this.checkBox_invert_lane0.Size = new System.Drawing.Size(32, 17);
            this.checkBox_invert_lane0.TabIndex = 8;
            this.checkBox_invert_lane0.Tag = "0";
            this.checkBox_invert_lane0.Text = "0";
            this.checkBox_invert_lane0.UseVisualStyleBackColor = true;
            this.checkBox_invert_lane0.CheckedChanged += new System.EventHandler(this.checkBox_invert_lane_CheckedChanged);
            // 
            // checkBox_invert_lane1
            // 
            this.checkBox_invert_lane1.AutoSize = true;
            this.checkBox_invert_lane1.Location = new System.Drawing.Point(298, 3);
            this.checkBox_invert_lane1.Name = "checkBox_invert_lane1";
            this.checkBox_invert_lane1.Size = new System.Drawing.Size(32, 17);
            this.checkBox_invert_lane1.TabIndex = 7;
            this.checkBox_invert_lane1.Tag = "1";
            this.checkBox_invert_lane1.Text = "1";
            this.checkBox_invert_lane1.UseVisualStyleBackColor = true;
            this.checkBox_invert_lane1.CheckedChanged += new System.EventHandler(this.checkBox_invert_lane_CheckedChanged);
            // 
            // checkBox_invert_lane2
            // 
            this.checkBox_invert_lane2.AutoSize = true;
            this.checkBox_invert_lane2.Location = new System.Drawing.Point(260, 3);
            this.checkBox_invert_lane2.Name = "checkBox_invert_lane2";
            this.checkBox_invert_lane2.Size = new System.Drawing.Size(32, 17);
            this.checkBox_invert_lane2.TabIndex = 6;
            this.checkBox_invert_lane2.Tag = "2";
            this.checkBox_invert_lane2.Text = "2";
            this.checkBox_invert_lane2.UseVisualStyleBackColor = true;
            this.checkBox_invert_lane2.CheckedChanged += new System.EventHandler(this.checkBox_invert_lane_CheckedChanged);
            // 
            // checkBox_invert_lane3
            // 
            this.checkBox_invert_lane3.AutoSize = true;
            this.checkBox_invert_lane3.Location = new System.Drawing.Point(222, 3);
            this.checkBox_invert_lane3.Name = "checkBox_invert_lane3";
            this.checkBox_invert_lane3.Size = new System.Drawing.Size(32, 17);
            this.checkBox_invert_lane3.TabIndex = 5;
            this.checkBox_invert_lane3.Tag = "3";
            this.checkBox_invert_lane3.Text = "3";
            this.checkBox_invert_lane3.UseVisualStyleBackColor = true;
            this.checkBox_invert_lane3.CheckedChanged += new System.EventHandler(this.checkBox_invert_lane_CheckedChanged);
            // 
            // checkBox_invert_lane4
            // 
            this.checkBox_invert_lane4.AutoSize = true;
            this.checkBox_invert_lane4.Location = new System.Drawing.Point(184, 3);
            this.checkBox_invert_lane4.Name = "checkBox_invert_lane4";
            this.checkBox_invert_lane4.Size = new System.Drawing.Size(32, 17);
            this.checkBox_invert_lane4.TabIndex = 4;
            this.checkBox_invert_lane4.Tag = "4";
            this.checkBox_invert_lane4.Text = "4";
            this.checkBox_invert_lane4.UseVisualStyleBackColor = true;
            this.checkBox_invert_lane4.CheckedChanged += new System.EventHandler(this.checkBox_invert_lane_CheckedChanged);
            // 
            // checkBox_invert_lane5
            // 
            this.checkBox_invert_lane5.AutoSize = true;
            this.checkBox_invert_lane5.Location = new System.Drawing.Point(146, 3);
            this.checkBox_invert_lane5.Name = "checkBox_invert_lane5";
            this.checkBox_invert_lane5.Size = new System.Drawing.Size(32, 17);
            this.checkBox_invert_lane5.TabIndex = 3;
            this.checkBox_invert_lane5.Tag = "5";
            this.checkBox_invert_lane5.Text = "5";
            this.checkBox_invert_lane5.UseVisualStyleBackColor = true;
            this.checkBox_invert_lane5.CheckedChanged += new System.EventHandler(this.checkBox_invert_lane_CheckedChanged);
            // 
            // checkBox_invert_lane6
            // 
            this.checkBox_invert_lane6.AutoSize = true;
            this.checkBox_invert_lane6.Location = new System.Drawing.Point(108, 3);
            this.checkBox_invert_lane6.Name = "checkBox_invert_lane6";
            this.checkBox_invert_lane6.Size = new System.Drawing.Size(32, 17);
            this.checkBox_invert_lane6.TabIndex = 2;
            this.checkBox_invert_lane6.Tag = "6";
            this.checkBox_invert_lane6.Text = "6";
            this.checkBox_invert_lane6.UseVisualStyleBackColor = true;
            this.checkBox_invert_lane6.CheckedChanged += new System.EventHandler(this.checkBox_invert_lane_CheckedChanged);
            // 
            // checkBox_invert_lane7
            // 
            this.checkBox_invert_lane7.AutoSize = true;
            this.checkBox_invert_lane7.Location = new System.Drawing.Point(73, 3);
            this.checkBox_invert_lane7.Name = "checkBox_invert_lane7";
            this.checkBox_invert_lane7.Size = new System.Drawing.Size(32, 17);
            this.checkBox_invert_lane7.TabIndex = 1;
            this.checkBox_invert_lane7.Tag = "7";
            this.checkBox_invert_lane7.Text = "7";
            this.checkBox_invert_lane7.UseVisualStyleBackColor = true;
            this.checkBox_invert_lane7.CheckedChanged += new System.EventHandler(this.checkBox_invert_lane_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Invert Lane:";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(5, 140);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(85, 13);
            this.label13.TabIndex = 29;
            this.label13.Text = "Serial Line Rate:";
            // 
            // textBox_dcoFreq
            // 
            this.textBox_dcoFreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_dcoFreq.Location = new System.Drawing.Point(96, 137);
            this.textBox_dcoFreq.Name = "textBox_dcoFreq";
            this.textBox_dcoFreq.ReadOnly = true;
            this.textBox_dcoFreq.Size = new System.Drawing.Size(133, 20);
            this.textBox_dcoFreq.TabIndex = 30;
            // 
            // button_play
            // 
            this.button_play.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_play.Enabled = false;
            this.button_play.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9144wIXNEBEX3.Properties.Resources.playhs;
            this.button_play.Location = new System.Drawing.Point(719, 263);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(30, 30);
            this.button_play.TabIndex = 8;
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);
            // 
            // button_stop
            // 
            this.button_stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_stop.Enabled = false;
            this.button_stop.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9144wIXNEBEX3.Properties.Resources.stophs;
            this.button_stop.Location = new System.Drawing.Point(791, 263);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 10;
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // panel_slaveStatus
            // 
            this.panel_slaveStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_slaveStatus.Controls.Add(this.label3);
            this.panel_slaveStatus.Controls.Add(this.pictureBox_slaveStatus);
            this.panel_slaveStatus.Location = new System.Drawing.Point(719, 263);
            this.panel_slaveStatus.Name = "panel_slaveStatus";
            this.panel_slaveStatus.Size = new System.Drawing.Size(102, 30);
            this.panel_slaveStatus.TabIndex = 26;
            this.panel_slaveStatus.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 13);
            this.label3.TabIndex = 26;
            this.label3.Text = "Status:";
            // 
            // pictureBox_slaveStatus
            // 
            this.pictureBox_slaveStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox_slaveStatus.Location = new System.Drawing.Point(50, 0);
            this.pictureBox_slaveStatus.Name = "pictureBox_slaveStatus";
            this.pictureBox_slaveStatus.Size = new System.Drawing.Size(30, 30);
            this.pictureBox_slaveStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox_slaveStatus.TabIndex = 25;
            this.pictureBox_slaveStatus.TabStop = false;
            // 
            // label_playModeCount
            // 
            this.label_playModeCount.AutoSize = true;
            this.label_playModeCount.Enabled = false;
            this.label_playModeCount.Location = new System.Drawing.Point(501, 140);
            this.label_playModeCount.Name = "label_playModeCount";
            this.label_playModeCount.Size = new System.Drawing.Size(38, 13);
            this.label_playModeCount.TabIndex = 14;
            this.label_playModeCount.Text = "Count:";
            // 
            // numericUpDown_playModeCount
            // 
            this.numericUpDown_playModeCount.Enabled = false;
            this.numericUpDown_playModeCount.Location = new System.Drawing.Point(545, 138);
            this.numericUpDown_playModeCount.Maximum = new decimal(new int[] {
            0,
            1,
            0,
            0});
            this.numericUpDown_playModeCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_playModeCount.Name = "numericUpDown_playModeCount";
            this.numericUpDown_playModeCount.Size = new System.Drawing.Size(117, 20);
            this.numericUpDown_playModeCount.TabIndex = 3;
            this.numericUpDown_playModeCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_playModeCount.ThousandsSeparator = true;
            this.numericUpDown_playModeCount.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_playModeCount.ValueChanged += new System.EventHandler(this.numericUpDown_playModeCount_ValueChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(315, 140);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(60, 13);
            this.label12.TabIndex = 12;
            this.label12.Text = "Play Mode:";
            // 
            // comboBox_playMode
            // 
            this.comboBox_playMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_playMode.FormattingEnabled = true;
            this.comboBox_playMode.Items.AddRange(new object[] {
            "Loop",
            "Count"});
            this.comboBox_playMode.Location = new System.Drawing.Point(399, 137);
            this.comboBox_playMode.Name = "comboBox_playMode";
            this.comboBox_playMode.Size = new System.Drawing.Size(96, 21);
            this.comboBox_playMode.TabIndex = 2;
            this.comboBox_playMode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_playMode_SelectionChangeCommitted);
            // 
            // progressBar_downloadProgress
            // 
            this.progressBar_downloadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(90, 268);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 10;
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 267);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(55, 26);
            this.label9.TabIndex = 9;
            this.label9.Text = "Download\r\nProgress:";
            // 
            // button_download
            // 
            this.button_download.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_download.Enabled = false;
            this.button_download.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9144wIXNEBEX3.Properties.Resources.filldownhs;
            this.button_download.Location = new System.Drawing.Point(683, 263);
            this.button_download.Name = "button_download";
            this.button_download.Size = new System.Drawing.Size(30, 30);
            this.button_download.TabIndex = 7;
            this.button_download.UseVisualStyleBackColor = true;
            this.button_download.Click += new System.EventHandler(this.button_download_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox_dataPlayback);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(833, 305);
            this.panel1.TabIndex = 9;
            // 
            // timer_dcoDetect
            // 
            this.timer_dcoDetect.Interval = 500;
            this.timer_dcoDetect.Tick += new System.EventHandler(this.timer_dcoDetect_Tick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Download");
            // 
            // UserInterfaceDirectIXNEBEX3
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panel1);
            this.Enabled = false;
            this.MinimumSize = new System.Drawing.Size(509, 250);
            this.Name = "UserInterfaceDirectIXNEBEX3";
            this.Size = new System.Drawing.Size(833, 305);
            this.Load += new System.EventHandler(this.GenericUserInterface_Load);
            this.groupBox_dataPlayback.ResumeLayout(false);
            this.groupBox_dataPlayback.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_syncStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_syncStatus2)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panel_links.ResumeLayout(false);
            this.panel_links.PerformLayout();
            this.panel_reset.ResumeLayout(false);
            this.panel_reset.PerformLayout();
            this.panel_paging.ResumeLayout(false);
            this.panel_paging.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_paging)).EndInit();
            this.panel_syncselect.ResumeLayout(false);
            this.panel_syncselect.PerformLayout();
            this.panel_internalsync.ResumeLayout(false);
            this.panel_internalsync.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_subclass_cfg)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel_jesd204_k.ResumeLayout(false);
            this.panel_jesd204_k.PerformLayout();
            this.panel_ilasdelay.ResumeLayout(false);
            this.panel_ilasdelay.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_ilas_delay)).EndInit();
            this.panel_mfcounteroffset.ResumeLayout(false);
            this.panel_mfcounteroffset.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_mfcntr_offset)).EndInit();
            this.panel_kfilascfg.ResumeLayout(false);
            this.panel_kfilascfg.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_kf_ilas_cfg)).EndInit();
            this.panel19.ResumeLayout(false);
            this.panel19.PerformLayout();
            this.panel_invertlane.ResumeLayout(false);
            this.panel_invertlane.PerformLayout();
            this.panel_slaveStatus.ResumeLayout(false);
            this.panel_slaveStatus.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_slaveStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
