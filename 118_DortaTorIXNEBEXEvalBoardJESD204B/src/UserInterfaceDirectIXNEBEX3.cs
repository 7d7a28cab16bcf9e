/*
 * Connects a WinForms control panel to one JESD204 transmit device. The constructor wires the
 * device's download and sync-mode events. Enabling the control (nowEnabled) copies play settings
 * and framer and lane state into the controls, then starts a 500 ms timer that shows the serial
 * line rate and, in slave mode, restarts stopped playback. Many handlers write straight to the
 * framer picked by the paging spinner (UIFramerIdx), while JESD mode and K changes go to every
 * framer up to FramerCount. Downloads turn the selected vectors plus DC offsets into ushort arrays
 * and send them asynchronously; in a 2X4 configuration, DownloadFramerIndex chains a second
 * download for framer 1 from the completion handler, which also re-enables the controls the
 * download disabled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DortaTor.Vector.Common;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.UI;
using DortaTor.IXNEBEX.EvalBoard.JESD204B1.Properties;
using DortaTor.IXNEBEX.Hardware.IXNEBEX3;
using System.IO;

namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1
{
    internal partial class UserInterfaceDirectIXNEBEX3 : IEvalBoardDevice
    {
        /// <summary>
        /// Hardware device taken from the eval board reference; handlers read or write its JESD204
        /// framers, lanes, registers and play state through it.
        /// </summary>
        IHardwareDevice device = null;
        /// <summary>
        /// Last mode reported by SynchronizationModeChanged; the timer tick reads it to decide
        /// whether to watch for and restart stopped slave playback.
        /// </summary>
        SynchronizationModeE localSynchronizationMode;
        /// <summary>
        /// Owner control; the timer tick skips all device access while its StopCommunicating flag
        /// is set.
        /// </summary>
        IndividualUnitControl parent_control;
        /// <summary>
        /// Framer still to be downloaded after the current async download completes, with 0 meaning
        /// none pending. It is set to 1 before framer 0 is sent in a 2X4 configuration and cleared
        /// by the completion handler before framer 1 is sent.
        /// </summary>
        int DownloadFramerIndex;
        /// <summary>
        /// Board name; substring checks on it choose the configuration file filter, the lane remap
        /// and the register change, and exclude one board from dual-link handling.
        /// </summary>
        private string EvalBoardDisplayName;
        /// <summary>
        /// Device resource path; the lane remap parses the slot name out of it.
        /// </summary>
        private string EvalBoardDevicePath;
        /// <summary>
        /// Supplies the converter resolution N and Np and the JESD mode table. The table fills the
        /// mode combo and is matched against the framer's current M, L, S and F.
        /// </summary>
        private EvalBoardDeviceModes evalBoardDeviceModes;

        internal delegate void dDataChanged();

        /// <summary>
        /// InitializeComponent has to run first because it creates vectorSelectionArray1, which is
        /// initialised at the end. The download progress, completion, error and sync-mode handlers
        /// subscribed here may be raised off the UI thread, so each one marshals its control
        /// updates through Invoke.
        /// </summary>
        public UserInterfaceDirectIXNEBEX3(IndividualUnitControl parent, EvalBoardRef EvalBrd, EvalBoardDeviceModes evalBoardDeviceModes)
        {
            InitializeComponent();

            EvalBoardDisplayName = EvalBrd.DisplayName;
            this.evalBoardDeviceModes = evalBoardDeviceModes;
            parent_control = parent;
            device = EvalBrd.IXNEBEX;
            EvalBoardDevicePath = EvalBrd.resourceName;
            device.DownloadDataVectorAsyncCompleted += new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            device.DownloadDataVectorStatusUpdate += new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
            device.DownloadDataVectorError += new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);
            device.SynchronizationModeChanged += new SynchronizationModeEventHandler(device_SynchronizationModeChanged);
            vectorSelectionArray1.Initialize(device.FriendlyName);
        }


        #region IEvalBoardDevice Members
        public override string UID
        {
            get { return "AD80314-Direct"; }
        }

        public override bool CanBlink
        {
            get { return false; }
        }

        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                // The list is rebuilt on every get by scanning the FPGA Configurations folder
                // beside the executing assembly. A missing folder or any other exception is
                // swallowed, and the array holds whatever was collected before the failure,
                // possibly nothing.
                List<PortConfiguration> Lst = new List<PortConfiguration>();

                //Iterate over look files in configuration directory.

                // Search in the subdirectory "FPGA Configurations" of the application directory
                string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                path += @"\FPGA Configurations\";

                try
                {
                    string[] Files;

                    // Boards whose name contains this part string list only files with the QBF_2x
                    // prefix; all other boards list every QBF_ file with the ixnebex3 extension.
                    if(EvalBoardDisplayName.Contains("AD9152"))
                    {
                        //Currently only want to see the 2x filemws
                        Files = Directory.GetFiles(path, "QBF_2x*.ixnebex3"); //Only returns full path if we provide full path as the first search parameter!
                    }
                    else
                    {
                        Files = Directory.GetFiles(path, "QBF_*.ixnebex3"); //Only returns full path if we provide full path as the first search parameter!
                    }

                    // Pull the name from the file and add to the list.
                    foreach (string file in Files)
                    {
                        string CleanedName;

                        // Worked example: QBF_2x_Modem.10MHz.ixnebex3 becomes QBF_2x_Modem.10MHz,
                        // then QBF_2x_Modem after cutting at the last dot, then QBF 2x Modem, and
                        // finally QBF 2X MODEM as the display name.
                        CleanedName = System.IO.Path.GetFileNameWithoutExtension(file); //remove ".ixnebex3"
                        // If no dot is left, LastIndexOf returns -1 and Substring throws. The
                        // catch below then ends the scan and returns only the entries gathered
                        // before that file.
                        CleanedName = CleanedName.Substring(0, CleanedName.LastIndexOf('.')); //remove ".##MHz" – leaves "QBF_2x_Modem_10mHz"
                        CleanedName = CleanedName.Replace('_', ' '); //turn underscores into spaces
                        CleanedName = CleanedName.Trim();
                        CleanedName = CleanedName.ToUpper();

                        // FileName keeps the full path returned by GetFiles, because the search
                        // was given a full directory path.
                        Lst.Add(new PortConfiguration { FileName = file, DisplayName = CleanedName });
                    }
                }
                catch (Exception)
                {
                    //we don't care
                }

                return Lst.ToArray();
            }
        }

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                try
                {
                    // The base control is enabled before nowEnabled refreshes the controls.
                    // Setting false only changes the base flag and leaves the line-rate timer
                    // running as it was.
                    base.Enabled = value;
                    if (value == true)
                    {
                        // nowEnabled touches controls, so a call from another thread is marshalled
                        // to the UI thread with a blocking Invoke.
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new MethodInvoker(delegate { nowEnabled(); }));
                        }
                        else
                        {
                            nowEnabled();
                        }
                    }
                }
                catch { throw; }
            }
        }

        /// <summary>
        /// Brings the controls into line with the device each time the control is enabled. Any
        /// exception in the main block drops to the catch, which resets the play controls to Loop
        /// with a count of 1. In both paths the line-rate timer is started and the vector array is
        /// re-enabled.
        /// </summary>
        private void nowEnabled()
        {
            try
            {

                #region RF-DESIGN-SPECIFIC STUFF

                //Set PlayMode-specific stuff
                if (device.PlayMode == PlayModeE.LOOP)
                {
                    // Index 0 is Loop and index 1 is Count, in the order the designer adds the
                    // items; any play mode other than LOOP shows as Count.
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
                try
                {
                    // Assigning Value raises ValueChanged, which writes the count straight back to
                    // device.PlayCount. The spinner range is 1 to 4,294,967,296, because the
                    // decimal built from int[]{0,1,0,0} is 1 shifted left 32 bits. A device count
                    // of 0, or one above that limit, throws ArgumentOutOfRangeException; that is
                    // not NotImplementedException, so it reaches the outer catch.
                    numericUpDown_playModeCount.Value = device.PlayCount;
                }
                catch (NotImplementedException)
                {
                    // Ignore missing feature
                }

                //The following are for a Dual Link Config (2x4) and are shown only when 2x4 is selected
                panel_reset.Visible = IsIxnebex3DualLinkConfig;
                // Showing or hiding these panels resizes the auto-sized flow panel, and
                // flowLayoutPanel1_SizeChanged then resizes this whole control.
                panel_paging.Visible = IsIxnebex3DualLinkConfig;

                //always show 16K
                comboBox_k.SelectedItem="16";

                // Update contents
                checkBox_reset_Framer0.Checked = ((QBF)device.JESD204.Framers[0]).Reset;
                // Framer 1's reset box is read back only when a second framer exists. Setting
                // Checked raises CheckedChanged only when the value changes, and that handler
                // writes the same value back to the framer.
                if (device.JESD204.FramerCount > 1)
                {
                    checkBox_reset_Framer1.Checked = ((QBF)device.JESD204.Framers[1]).Reset;
                }

                //Set framers to 204B as 204C unsupported in this UI
                device.JESD204.Framers[UIFramerIdx].JESD204Revision = JESD204Framer.eJESD204Revision.JESD204B;

                //Boards of PCB revision A in an FMC slot use a different lane mapping
                if (EvalBoardDisplayName.Contains("AD9152") && EvalBoardDevicePath.Contains("FMC"))
                {
                    // The slot name is the path segment right after the one containing Unit; for
                    // example a path containing \Unit3\FMC2\ yields FMC2, which keys the FRU
                    // lookup below.
                    int slotStart = EvalBoardDevicePath.IndexOf('\\', EvalBoardDevicePath.IndexOf("Unit"));
                    int slotEnd = EvalBoardDevicePath.IndexOf('\\', slotStart + 1);
                    string slotName = EvalBoardDevicePath.Substring(slotStart + 1, slotEnd - slotStart - 1);
                    FRU_Collection fruCollection = device.FRU_Data;
                    // For a board of revision A, physical lanes 0 to 7 map to logical lanes 5, 6,
                    // 4, 7, 0, 1, 2 and 3 in order; other revisions keep the existing mapping.
                    if (fruCollection[slotName].BoardInfoArea.PCBRev == "A")
                    {
                        device.JESD204.Lanes[0].LogicalLane = 5;
                        device.JESD204.Lanes[1].LogicalLane = 6;
                        device.JESD204.Lanes[2].LogicalLane = 4;
                        device.JESD204.Lanes[3].LogicalLane = 7;
                        device.JESD204.Lanes[4].LogicalLane = 0;
                        device.JESD204.Lanes[5].LogicalLane = 1;
                        device.JESD204.Lanes[6].LogicalLane = 2;
                        device.JESD204.Lanes[7].LogicalLane = 3;
                    }
                }

                //In a 2x4 configuration, clear bit 14 of register 20 on page 2, then restore the page register
                if (EvalBoardDisplayName.Contains("AD9154") && device.FriendlyName == "IXNEBEX3" && device.CurrentConfiguration.ToUpper().Contains("2X4"))
                {
                    // Register 17 selects the register page. The current page is saved, page 2 is
                    // selected so register 20 is read from it, and the saved page is written back
                    // so later accesses reach the page that was active before. The 0xBFFF mask
                    // clears bit 14 and every bit above 15; for example 0x4001 becomes 0x0001.
                    uint savedPage = (uint)device.ReadRegister(17);
                    device.WriteRegister(17, 2);
                    int regValue = device.ReadRegister(20);
                    device.WriteRegister(20, (uint)(regValue & 0xBFFF));
                    device.WriteRegister(17, savedPage);
                }

                // The selection array gets the converter resolution N from the board's mode table
                // before UpdateFromRegisters sets the number of boxes.
                vectorSelectionArray1.ConverterResolution = evalBoardDeviceModes.N;

                // UpdateFromRegisters needs comboBox_k to have a selection, which the 16
                // assignment above provides. Its fallback path calls SetHwDeviceForMode, and that
                // method parses comboBox_k.SelectedItem.
                UpdateFromRegisters();

                //enable/disable download button based on vector selection and JESD mode selection
                if (vectorSelectionArray1.AtLeastOneVectorSelected && comboBox_jesdmode.SelectedIndex != -1)
                {
                    // Download is allowed only when at least one vector and a JESD mode are
                    // selected; vectorSelectionArray1_VectorChangeCommitted applies the same rule.
                    button_download.Enabled = true;
                }
                else
                {
                    button_download.Enabled = false;
                }

                // Starts the 500 ms poll that shows the line rate and watches slave playback.
                timer_dcoDetect.Enabled = true;

                #endregion
            }
            catch (System.Exception)
            {
                #region RF-DESIGN-SPECIFIC STUFF
                // exception occurred, probably means there is no
                // valid JESD204B config.  We can enable UI controls and default register settings.

                //Set PlayMode-specific stuff

                comboBox_playMode.SelectedIndex = 0;
                // Reached when reading or writing device state throws, for example when the play
                // count is out of the spinner's range. The play controls fall back to Loop, and
                // the download button is left as it was.
                label_playModeCount.Enabled = false;
                numericUpDown_playModeCount.Enabled = false;
                // If the value actually changes, ValueChanged writes 1 back to device.PlayCount.
                numericUpDown_playModeCount.Value = 1;

                timer_dcoDetect.Enabled = true;
                #endregion
            }
            finally
            { 
                vectorSelectionArray1.Enabled = true; //redraws the lines because we were disabled when updating which are AtLeastOneVectorSelected
            }
        }

        /// <summary>
        /// Framer index shown and edited by the per-framer controls, read from the paging spinner.
        /// Its range is 0 to 1, so only framer 0 or framer 1 is ever chosen.
        /// </summary>
        private int UIFramerIdx
        {
            get
            {
                return (byte)numericUpDown_paging.Value;
            }
            set
            {
                numericUpDown_paging.Value = value;
            }
        }

        /// <summary>
        /// Replaces the mode list with the modes the board table allows for single or dual link.
        /// Clearing drops the current selection, so UpdateFromRegisters reselects a mode right
        /// after calling this.
        /// </summary>
        private void PopulateJesdModeCombo(bool dualLinkSelected)
        {
            comboBox_jesdmode.Items.Clear();

            foreach (EvalBoardJesd204ModeParams mode in evalBoardDeviceModes.GetModesAvailForLink(dualLinkSelected))
            {
                comboBox_jesdmode.Items.Add(mode);
            }
        }

        /// <summary>
        /// sets the controls to match the underlying  framer registers
        /// </summary>
        private void UpdateFromRegisters()
        {
            // Checked means SYNC0 and any other value leaves the box unchecked, matching
            // checkBox_sync_sel_CheckedChanged, which writes SYNC1 when unchecked. Assigning
            // Checked fires that handler only on a change, and it writes the same value back.
            checkBox_sync_sel.Checked = (((QBF)device.JESD204.Framers[UIFramerIdx]).SyncSelect == QBF.eSyncSelect.SYNC0) ? true : false;
            checkBox_sync_int.Checked = ((QBF)device.JESD204.Framers[UIFramerIdx]).InternalSyncState;

            // update Subclass type
            switch (device.JESD204.Framers[UIFramerIdx].Subclass)
            {
                // Subclass values other than these three leave the control showing its previous
                // value.
                case JESD204Framer.eSubclass.SUBCLASS0:
                    numericEdit_subclass_cfg.Value = 0;
                    break;

                case JESD204Framer.eSubclass.SUBCLASS1:
                    numericEdit_subclass_cfg.Value = 1;
                    break;

                case JESD204Framer.eSubclass.SUBCLASS2:
                    numericEdit_subclass_cfg.Value = 2;
                    break;
            }

            // ILAS Delay
            numericEdit_ilas_delay.Value = (int)((QBF)device.JESD204.Framers[UIFramerIdx]).ILASDelay;

            // Multi frame counter offset
            numericEdit_mfcntr_offset.Value = (int)((QBF)device.JESD204.Framers[UIFramerIdx]).MultiFrameCounterOffset;

            //kf_ilas_cfg
            numericEdit_kf_ilas_cfg.Value = (int)((QBF)device.JESD204.Framers[UIFramerIdx]).KF_ILAS_CFG;


            // Dual link is decided once, before the combo is refilled, so the mode list, the mode
            // check and the fallback mode all use the same answer.
            bool dualLinkSelected = IsIxnebex3DualLinkConfig;
            PopulateJesdModeCombo(dualLinkSelected);

            //update scrambling
            checkBox_scr.Checked = device.JESD204.Framers[UIFramerIdx].Scrambling;

            //update inverted lane checkboxes
            checkBox_invert_lane0.Checked = device.JESD204.Lanes[0].InvertPolarity;
            checkBox_invert_lane1.Checked = device.JESD204.Lanes[1].InvertPolarity;
            checkBox_invert_lane2.Checked = device.JESD204.Lanes[2].InvertPolarity;
            checkBox_invert_lane3.Checked = device.JESD204.Lanes[3].InvertPolarity;
            checkBox_invert_lane4.Checked = device.JESD204.Lanes[4].InvertPolarity;
            checkBox_invert_lane5.Checked = device.JESD204.Lanes[5].InvertPolarity;
            checkBox_invert_lane6.Checked = device.JESD204.Lanes[6].InvertPolarity;
            checkBox_invert_lane7.Checked = device.JESD204.Lanes[7].InvertPolarity;

            //update JESD Mode Controls, we don't just want to set a defined mode,
            //rather make the IXNEBEX match the current state of the board!
            comboBox_jesdmode.SelectedIndex = -1;

            // The framer stores M, L, S and F as the value minus one, so one is added back; a
            // framer holding 3 in M reports 4 converters. The mode is looked up from these four
            // numbers only.
            int RegVal_M = device.JESD204.Framers[UIFramerIdx].M + 1;
            int RegVal_L = device.JESD204.Framers[UIFramerIdx].L + 1;
            int RegVal_S = device.JESD204.Framers[UIFramerIdx].S + 1;
            int RegVal_F = device.JESD204.Framers[UIFramerIdx].F + 1;

            EvalBoardJesd204ModeParams param = evalBoardDeviceModes.DetermineModeFromJESDParams(RegVal_M, RegVal_L, RegVal_S, RegVal_F);


            // When no mode matches, or the match cannot run over dual link while dual link is
            // configured, the first mode allowed for the link is selected and written to every
            // framer with its first K. Assigning SelectedItem does not raise
            // SelectionChangeCommitted, so the hardware write is made here explicitly.
            if (param == null || (!param.IsDualLinkCapable && dualLinkSelected))
            {
                // if we don't find a matching mode in the list, fall back to the first mode available for the link
                EvalBoardJesd204ModeParams firstMode = evalBoardDeviceModes.GetModesAvailForLink(dualLinkSelected)[0];
                comboBox_jesdmode.SelectedItem = firstMode;
                SetHwDeviceForMode(firstMode, true);
            }
            else
            {
                // A matching mode is only shown; the framers already hold its values, so nothing
                // is written.
                comboBox_jesdmode.SelectedItem = param;
            }

            // Sets the number of vector boxes from M. The K combo then shows framer 0's K plus
            // one, so a stored 15 shows 16; framer 0 is read regardless of page because mode and K
            // writes go to every framer.
            UpdateConverterCount();
            
            //update K (frames per multiframe)
            comboBox_k.SelectedItem = (device.JESD204.Framers[0].K +1).ToString();
        }

        private void GenericUserInterface_Load(object sender, EventArgs e)
        {
            // The sync-status label and both sync indicators are hidden when the control loads.
            pictureBox_syncStatus.Visible = false;
            label4.Visible = false;
            pictureBox_syncStatus2.Visible = false;
        }

        public override PortConfiguration LoadedConfiguration
        {
            set
            {
                base.LoadedConfiguration = value;
            }
        }

        /// <summary>
        /// Puts the download percentage on the progress bar on the UI thread. The bar keeps its
        /// default range of 0 to 100, so the Value setter throws for anything outside it.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(Int32 percentComplete)
        {
            if (progressBar_downloadProgress.InvokeRequired)
            {
                progressBar_downloadProgress.Invoke(new MethodInvoker(delegate { progressBar_downloadProgress.Value = percentComplete; }));
            }
            else
            {
                progressBar_downloadProgress.Value = percentComplete;
            }
        }

        private void device_DownloadDataVectorAsyncCompleted()
        {
            // A nonzero index means framer 0 of a 2x4 download has just finished and framer 1 is
            // still pending. The index is cleared before the second download is queued, so the next
            // completion event falls through to re-enabling the controls.
            if (DownloadFramerIndex > 0)
            {
                // if more than one framer, download to next
                int nextFramer = DownloadFramerIndex;
                DownloadFramerIndex = 0;
                // Invoke blocks until the next framer's download has been started on the UI
                // thread. The index is copied into nextFramer first because it is cleared before
                // the delegate runs.
                this.Invoke(new MethodInvoker(delegate { DownloadVectorsToAFramer(nextFramer); }));
            }
            else
            {
                // Restores the controls that button_download_Click disabled. Play or stop is
                // enabled depending on whether the device is stopped, and download, play mode, the
                // line-rate timer and panel1 are re-enabled, with the progress bar reset to its
                // minimum; each is marshalled to the UI thread when needed.
                if (device.PlayStatus == PlayStatusE.STOP)
                {
                    if (button_play.InvokeRequired)
                    {
                        button_play.Invoke(new MethodInvoker(delegate { button_play.Enabled = true; }));
                    }
                    else
                    {
                        button_play.Enabled = true;
                    }
                }
                else
                {
                    if (button_stop.InvokeRequired)
                    {
                        button_stop.Invoke(new MethodInvoker(delegate { button_stop.Enabled = true; }));
                    }
                    else
                    {
                        button_stop.Enabled = true;
                    }
                }
                if (button_download.InvokeRequired)
                {
                    button_download.Invoke(new MethodInvoker(delegate { button_download.Enabled = true; }));
                }
                else
                {
                    button_download.Enabled = true;
                }

                if (progressBar_downloadProgress.InvokeRequired)
                {
                    progressBar_downloadProgress.Invoke(new MethodInvoker(delegate { progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum; }));
                }
                else
                {
                    progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
                }

                if (comboBox_playMode.InvokeRequired)
                {
                    comboBox_playMode.Invoke(new MethodInvoker(delegate { comboBox_playMode.Enabled = true; }));
                }
                else
                {
                    comboBox_playMode.Enabled = true;
                }

                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(delegate { timer_dcoDetect.Enabled = true; }));
                }
                else
                {
                    timer_dcoDetect.Enabled = true;
                }

                if (panel1.InvokeRequired)
                {
                    panel1.Invoke(new MethodInvoker(delegate { panel1.Enabled = true; }));
                }
                else
                {
                    panel1.Enabled = true;
                }
            }
        }


        private void device_DownloadDataVectorError(Exception ex)
        {

            // Shows the error, then runs the completion path so the controls disabled for the
            // download come back. If DownloadFramerIndex is still nonzero at that point, the
            // completion path starts the next framer's download instead of restoring the controls.
            string sMessage = "An error occurred while attempting to download the data vector:\n\n" + ex.Message + "\n\n" +
                                     "Many errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, " +
                                     "or by power-cycling the IXNEBEX.";
            MessageBox.Show(
                 sMessage,
                 "Error",
                 MessageBoxButtons.OK,
                 MessageBoxIcon.Hand);


            device_DownloadDataVectorAsyncCompleted();
        }


        void device_SynchronizationModeChanged(SynchronizationModeE NewMode)
        {
            // Stored before the UI update so the next timer tick already sees the new mode.
            localSynchronizationMode = NewMode;
            this.Invoke(new MethodInvoker(delegate
            {
                // In SLAVE mode the play and stop buttons give way to the status panel, which sits
                // at the same spot. MASTER and any other mode show the buttons and hide the panel.
                if (NewMode == SynchronizationModeE.SLAVE)
                {
                    button_play.Visible = false;
                    button_stop.Visible = false;
                    panel_slaveStatus.Visible = true;
                }
                else if (NewMode == SynchronizationModeE.MASTER)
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


        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            // Skipped while the control is disabled or the parent has stopped communicating, so
            // the device is not polled then; a download also turns this timer off until it
            // completes.
            if (Enabled == true && parent_control.StopCommunicating == false)
            {
                try
                {
                    // LineRate is read from framer 0 in bits per second; for example 10312500000
                    // shows as 10.31 Gbps with the 0.## format.
                    textBox_dcoFreq.Text = (device.JESD204.Framers[0].LineRate / 1e9).ToString("0.##") + " Gbps";
                }
                catch (Exception ex)
                {
                    // A read failure is shown in the text box instead of escaping from the timer
                    // tick.
                    if (device == null)
                    {
                        textBox_dcoFreq.Text = "device is null";
                    }
                    else {
                        textBox_dcoFreq.Text = "Error: " + ex.Message;
                    }
                }
                // If in SLAVE mode, check to see if device is still playing. If device has returned to STOP, restart playback

                if (localSynchronizationMode == SynchronizationModeE.SLAVE)
                {
                    // In slave mode each tick mirrors the play status in the picture box. A device
                    // found not playing is stopped and restarted, so playback resumes within about
                    // one 500 ms tick.
                    if (device.PlayStatus == PlayStatusE.PLAY)
                    {
                        pictureBox_slaveStatus.Image = Resources.playhs;
                    }
                    else
                    {

                        pictureBox_slaveStatus.Image = Resources.stophs;

                        device.StopPlayback();
                        device.StartPlayback();
                    }
                }
            }
        }


        private void comboBox_playMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Decides by item text: Loop selects LOOP and disables the count spinner, and any
            // other item selects COUNT and enables it.
            if (comboBox_playMode.SelectedItem.ToString() == "Loop")
            {
                label_playModeCount.Enabled = false;
                numericUpDown_playModeCount.Enabled = false;
                device.PlayMode = PlayModeE.LOOP;
            }
            else
            {
                label_playModeCount.Enabled = true;
                numericUpDown_playModeCount.Enabled = true;
                device.PlayMode = PlayModeE.COUNT;
            }
        }

        private void numericUpDown_playModeCount_ValueChanged(object sender, EventArgs e)
        {
            // The spinner minimum is 1, so this handler never sends the device a count of zero.
            device.PlayCount = (UInt64)numericUpDown_playModeCount.Value;
        }

        private void button_download_Click(object sender, EventArgs e)
        {
            // The wait cursor covers only the checks and the disabling of controls; it is reset
            // before the download starts, because the download itself runs asynchronously.
            this.Cursor = Cursors.WaitCursor;

            if (!vectorSelectionArray1.AtLeastOneVectorSelected)
            {

                MessageBox.Show("Please select at least one valid data vector to download",
                    "Warning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);

                // With no vector selected, the download button stays disabled until a vector
                // change or mode change re-enables it.
                button_download.Enabled = false;
                this.Cursor = Cursors.Default;
                return;
            }

            //Disable things that we want to block user access while download is in progress
            timer_dcoDetect.Enabled = false;
            // These stay disabled until device_DownloadDataVectorAsyncCompleted runs, either after
            // the download completes or through the error paths.
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;
            comboBox_playMode.Enabled = false;
            panel1.Enabled = false;

            textBox_dcoFreq.Select(0, 0);
            this.Refresh(); //Need this so the following Select command will do its work
            textBox_dcoFreq.Select(0, 0);
            this.Cursor = Cursors.Default;

            try
            {
                // A "2X4" configuration downloads to framer 0 first. The completion handler then
                // sends framer 1 because DownloadFramerIndex is 1. In this branch the index is set
                // before the download starts.
                if (device.CurrentConfiguration.ToUpper().Contains("2X4"))
                {
                    DownloadFramerIndex = 1;
                    DownloadVectorsToAFramer(0);
                }
                else
                {

                    //load the framer with the SERDES configuration contained within this UserInterface
                    ushort[][] NewVectors = new ushort[device.JESD204.Framers[UIFramerIdx].M + 1][];

                    //Apply the DC offsets
                    for (int i = 0; i < device.JESD204.Framers[UIFramerIdx].M + 1; i++)
                    {
                        //Convert the lane data back to ushort
                        double[] doubleArray = vectorSelectionArray1.VectorSelectionBoxes[i].SelectedVector.Data;

                        // Each converter gets an array as long as its own selected vector, using
                        // boxes 0 to M. There must be at least M+1 boxes with a selected vector;
                        // otherwise the exception lands in the catch below.
                        NewVectors[i] = new ushort[doubleArray.Length];

                        int DCOffset = vectorSelectionArray1.DCOffsets[i];
                        for (int j = 0; j < doubleArray.Length; j++)
                        {
                            // Each sample is the double data plus that converter's integer DC
                            // offset, cast to ushort; for example 1000.0 with offset 24 stores
                            // 1024.
                            NewVectors[i][j] = (ushort)(doubleArray[j] + DCOffset);
                        }
                    }

                    // Downloads to the paged framer only. Completion arrives through
                    // device_DownloadDataVectorAsyncCompleted with no further framer pending, so
                    // the controls are restored.
                    device.JESD204.Framers[UIFramerIdx].DownloadDataAsync(NewVectors, false);
                }
               
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // Clearing the pending index before calling the completion path makes it restore
                // the controls rather than start another framer.
                DownloadFramerIndex = 0;
                device_DownloadDataVectorAsyncCompleted();
            }
        }


        /// <summary>
        /// Expects framer to be 0 or 1
        /// </summary>
        /// <param name="framer">framer instance identifier (0 or 1)</param>
        private void DownloadVectorsToAFramer(int framer)
        {
            // Framer 1 takes the boxes after framer 0's, offset by M+1 of the paged framer; with M
            // holding 3, framer 0 uses boxes 0 to 3 and framer 1 uses boxes 4 to 7.
            int vectorSelectionBoxOffset=0;
            if (framer == 1)
                vectorSelectionBoxOffset = device.JESD204.Framers[UIFramerIdx].M + 1;

            ushort[][] NewVectors = new ushort[device.JESD204.Framers[UIFramerIdx].M + 1][];

            //Apply the DC offsets
            for (int i = 0; i < device.JESD204.Framers[UIFramerIdx].M + 1; i++)
            {
                // Every array is MaxVectorLength long, so a shorter vector is followed by zeros,
                // and a box index beyond the array leaves that converter's array all zeros.
                NewVectors[i] = new ushort[vectorSelectionArray1.MaxVectorLength];
                if (vectorSelectionArray1.VectorSelectionBoxes.Length > i + vectorSelectionBoxOffset)
                {
                    //Convert the lane data back to ushort
                    double[] doubleArray = vectorSelectionArray1.VectorSelectionBoxes[i + vectorSelectionBoxOffset].SelectedVector.Data;

                    int DCOffset = vectorSelectionArray1.DCOffsets[i + vectorSelectionBoxOffset];
                    for (int j = 0; j < doubleArray.Length; j++)
                    {
                        NewVectors[i][j] = (ushort)(doubleArray[j] + DCOffset);
                    }
                }
            }

            // Sent to the requested framer, while the converter count comes from the paged
            // framer's M, the same value UpdateConverterCount uses.
            device.JESD204.Framers[framer].DownloadDataAsync(NewVectors, false);
        }

        private void button_play_Click(object sender, EventArgs e)
        {
            // Playback is refused while no data clock is detected.
            if (!device.DataClockDetected)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                button_play.Enabled = false;
                button_download.Enabled = false;
                this.Cursor = Cursors.WaitCursor;
                // If StartPlayback throws TimeoutException, play is re-enabled and stop stays as
                // it was; other exceptions propagate after the finally block. The finally
                // re-enables download in every case, success included.
                device.StartPlayback();
                timer_pollPlaybackDone.Enabled = true;
                button_stop.Enabled = true;
            }
            catch (TimeoutException ex)
            {
                MessageBox.Show("A timeout error occurred while attempting to start playback!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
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
            device.PausePlayback();
            button_play.Enabled = true;
            button_stop.Enabled = true;
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            // Stopping leaves play enabled and stop disabled; the download button is not touched.
            device.StopPlayback();
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        #region BoardSchematicInformation
        public Color BackgroundColor
        {
            set
            {
                this.BackColor = value;
            }
            get
            {
                return this.BackColor;
            }
        }

        public override bool FixedVectorSource
        {
            get { return false; }
            set { }
        }

        public override string FixedVectorSourceILabel
        {
            get { return ""; }
            set { }
        }

        public override string FixedVectorSourceQLabel
        {
            get { return ""; }
            set { }
        }

        public override DortaTor.Vector.Common.DataVector[] DataFilesI
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                // Vectors assigned here feed the selection boxes that both download paths read
                // through VectorSelectionBoxes and DCOffsets.
                vectorSelectionArray1.DataVectors = value;
            }
        }

        public override DortaTor.Vector.Common.DataVector[] DataFilesQ
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
            }
        }

        public override Boolean PlayControlsVisible
        {
            get
            {
                // Reports only the play button's visibility, while the setter changes play and
                // stop together; device_SynchronizationModeChanged also sets both.
                return button_play.Visible;
            }
            set
            {
                button_play.Visible = value;
                button_stop.Visible = value;
            }
        }

        public override Boolean DownloadButtonVisible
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
                throw new NotImplementedException();
            }
        }
        public override double[,] Data
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }
        #endregion





        private void timer_pollPlaybackDone_Tick(object sender, EventArgs e)
        {
        }


        private void comboBox_dataVector_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index == -1) return;

            DataVector CurrentDataVector = (DataVector)(((ComboBox)sender).Items[e.Index]);

            //Fill background only if the item is not disabled
            if ((e.State & DrawItemState.Disabled) != DrawItemState.Disabled)
            {
                e.DrawBackground();
            }

            //Draw the Red X or Green Check depending on whether the length is a multiple of 256
            if ((CurrentDataVector.Count()) % 256 > 0)
            {
                //Draw Red X
                using (Pen redPen = new Pen(Color.Red, 2))
                {
                    e.Graphics.DrawLine(redPen, 2, e.Bounds.Top + 1, 12, e.Bounds.Top + 14);  //Lower Left to Upper Right
                    e.Graphics.DrawLine(redPen, 2, e.Bounds.Top + 14, 12, e.Bounds.Top + 1);  //Upper Left to Lower Right
                }
            }
            else
            {
                //Draw Green Check
                using (Pen greenPen = new Pen(Color.LimeGreen, 2))
                {
                    e.Graphics.DrawLine(greenPen, 1, e.Bounds.Top + 8, 6, e.Bounds.Top + 14);
                    e.Graphics.DrawLine(greenPen, 6, e.Bounds.Top + 14, 12, e.Bounds.Top + 1);
                }
            }

            //Upe fonts and colors according to selected or not
            Font MyFont = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);

            if ((e.State & DrawItemState.HotLight) == DrawItemState.HotLight || (e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                e.Graphics.DrawString(CurrentDataVector.ToString(), MyFont, Brushes.White, new RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            }
            else
            {
                e.Graphics.DrawString(CurrentDataVector.ToString(), MyFont, Brushes.Black, new RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            }

            MyFont.Dispose();

            //Finish
            e.DrawFocusRectangle();
        }


        private void vectorSelectionBox_VectorChangeCommitted(DataVector NewSelectedVector)
        {
        }

        private void textBox_dcoFreq_TextChanged(object sender, EventArgs e)
        {

        }

        private void flowLayoutPanel1_SizeChanged(object sender, EventArgs e)
        {
            // The flow panel auto-sizes as its panels are shown or hidden, and the control height
            // follows with a 51 pixel margin. With the designer layout its bottom is 164 + 96 =
            // 260, giving a height of 311.
            Height = flowLayoutPanel1.Bottom + 51;
        }

        private void numericEdit_subclass_cfg_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            // Values 0, 1 and 2 map to subclass 0, 1 and 2 of the paged framer; the control
            // coerces input into the range 0 to 2.
            if (numericEdit_subclass_cfg.Value == 0)
            {
                device.JESD204.Framers[UIFramerIdx].Subclass = JESD204Framer.eSubclass.SUBCLASS0;
            }
            else if (numericEdit_subclass_cfg.Value == 1)
            {
                device.JESD204.Framers[UIFramerIdx].Subclass = JESD204Framer.eSubclass.SUBCLASS1;
            }
            else if (numericEdit_subclass_cfg.Value == 2)
            {
                device.JESD204.Framers[UIFramerIdx].Subclass = JESD204Framer.eSubclass.SUBCLASS2;
            }
        }

        /// <summary>
        /// Written to the paged framer; the control coerces the value to 0 to 15, the LMFC period
        /// count given in its tooltip.
        /// </summary>
        private void numericEdit_ilas_delay_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            ((QBF)device.JESD204.Framers[UIFramerIdx]).ILASDelay = (Int32)numericEdit_ilas_delay.Value;
        }

        /// <summary>
        /// Coerced to 0 to 31 by the control, then written to the paged framer.
        /// </summary>
        private void numericEdit_mfcntr_offset_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            ((QBF)device.JESD204.Framers[UIFramerIdx]).MultiFrameCounterOffset = (Int32)numericEdit_mfcntr_offset.Value;
        }

        /// <summary>
        /// Coerced to 0 to 255; per the tooltip, the initialization sequence lasts 4*(value+1)
        /// multiframes, so 0 gives 4 and 255 gives 1024.
        /// </summary>
        private void numericEdit_kf_ilas_cfg_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            ((QBF)device.JESD204.Framers[UIFramerIdx]).KF_ILAS_CFG = (Int32)numericEdit_kf_ilas_cfg.Value;
        }

        /// <summary>
        /// The number of vector boxes follows the paged framer's M. With M holding 3 there are 4
        /// boxes in single link and 8 in dual link, one set per framer, which is the layout
        /// DownloadVectorsToAFramer indexes.
        /// </summary>
        private void UpdateConverterCount()
        {
            int lm1 = device.JESD204.Framers[UIFramerIdx].M;

            if(IsIxnebex3DualLinkConfig)
            {
                vectorSelectionArray1.VectorSelectionCount = 2*(lm1 + 1);
            }
            else
            {
                vectorSelectionArray1.VectorSelectionCount = (lm1 + 1);
            }
        }

        /// <summary>
        /// Simple method for keeping track of whether or not the IXNEBEX3 FPGA has been set up as a dual link config version -
        /// consists of having the FPGA load a filename that includes the term 2x4
        /// </summary>
        private bool IsIxnebex3DualLinkConfig
        {
            // Dual link means the configuration name contains 2X4 in any letter case and the board
            // name lacks the excluded part string. button_download_Click tests only the
            // configuration name, so for that board a 2X4 configuration still downloads to two
            // framers.
            get
            {
                return device.CurrentConfiguration.ToUpper().Contains("2X4") && !EvalBoardDisplayName.Contains("AD9152");
            }
        }

        private void checkBox_scr_CheckedChanged(object sender, EventArgs e)
        {
            // Written to the paged framer only; other framers keep their scrambling setting.
            device.JESD204.Framers[UIFramerIdx].Scrambling = checkBox_scr.Checked;
        }

        private void vectorSelectionArray1_VectorChangeCommitted(object sender, EventArgs e)
        {
            if (vectorSelectionArray1.AtLeastOneVectorSelected && comboBox_jesdmode.SelectedIndex!=-1)
            {
                button_download.Enabled = true;
            }
            else
            {
                button_download.Enabled = false;
            }
        }

        /// <summary>
        /// The reset boxes address framers 0 and 1 directly, independent of the paging spinner.
        /// </summary>
        private void checkBox_reset_Framer0_CheckedChanged(object sender, EventArgs e)
        {
            ((QBF)device.JESD204.Framers[0]).Reset = checkBox_reset_Framer0.Checked;
        }

        private void checkBox_reset_Framer1_CheckedChanged(object sender, EventArgs e)
        {
            ((QBF)device.JESD204.Framers[1]).Reset = checkBox_reset_Framer1.Checked;
        }

        private void checkBox_sync_sel_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_sync_sel.Checked)
            {
                ((QBF)device.JESD204.Framers[UIFramerIdx]).SyncSelect = QBF.eSyncSelect.SYNC0;
            }
            else
            {
                ((QBF)device.JESD204.Framers[UIFramerIdx]).SyncSelect = QBF.eSyncSelect.SYNC1;
            }            
        }

        private void checkBox_sync_int_CheckedChanged(object sender, EventArgs e)
        {
            ((QBF)device.JESD204.Framers[UIFramerIdx]).InternalSyncState = checkBox_sync_int.Checked;
        }

        private void numericUpDown_paging_ValueChanged(object sender, EventArgs e)
        {
            // set device framer count to one more than current
            device.JESD204.FramerCount = UIFramerIdx + 1;

            UpdateFromRegisters();
        }

        private void checkBox_invert_lane_CheckedChanged(object sender, EventArgs e)
        {
            // The lane number comes from the checkbox Text, 0 to 7, not from its Tag, so changing
            // the label text changes which lane is written.
            byte lane = Convert.ToByte(((CheckBox)sender).Text);

            device.JESD204.Lanes[lane].InvertPolarity = ((CheckBox)sender).Checked;
        }

       
        private void comboBox_jesdmode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            //always enable download button when changing jesd204b config if at least one vector selected
            if (vectorSelectionArray1.AtLeastOneVectorSelected)
            {
                // A committed selection is always a real item, so only the vector rule is checked
                // here.
                button_download.Enabled = true;
            }
            else
            {
                button_download.Enabled = false;
            }

            EvalBoardJesd204ModeParams param = (EvalBoardJesd204ModeParams) comboBox_jesdmode.SelectedItem;

            // selectFirstK is true, so every mode change resets K to the mode's first allowed
            // value; the number of vector boxes is updated afterwards.
            SetHwDeviceForMode(param, true);
            UpdateConverterCount();
        }

        /// <summary>
        /// Requires comboBox_k to have a selection, because its text is parsed first. The current K
        /// is kept only when selectFirstK is false and the mode lists that K; otherwise the mode's
        /// first K is used and shown, and the K combo is locked when the mode offers a single K.
        /// </summary>
        private void SetHwDeviceForMode(EvalBoardJesd204ModeParams evalBoardJesd204ModeParams, bool selectFirstK)
        {
            //determine whether the currently selected k is in the hw mode's
            //valid K values. If yes, keep current K, If no, set f to one of
            // the possible K values and let the mode decide which K value to use
            int newK = Convert.ToInt16(comboBox_k.SelectedItem.ToString());
            if(selectFirstK || Array.Exists(evalBoardJesd204ModeParams.K, t => (t==newK)) == false)
            {
                newK = evalBoardJesd204ModeParams.K[0];
                comboBox_k.SelectedItem = newK.ToString();
            }

            comboBox_k.Enabled = (evalBoardJesd204ModeParams.K.Length > 1);

            

            for (int i = 0; i < device.JESD204.FramerCount; i++)
            {
                // Parameters are written minus one to every framer from 0 to FramerCount-1; for
                // example a mode with M of 4 and K of 32 stores 3 and 31. N and Np come from the
                // board table, not from the mode.
                device.JESD204.Framers[i].M = (UInt16)(evalBoardJesd204ModeParams.M - 1);
                device.JESD204.Framers[i].L = (UInt16)(evalBoardJesd204ModeParams.L - 1);
                device.JESD204.Framers[i].S = (UInt16)(evalBoardJesd204ModeParams.S - 1);
                device.JESD204.Framers[i].F = (UInt16)(evalBoardJesd204ModeParams.F - 1);
                device.JESD204.Framers[i].K = (UInt16)(newK - 1);
                device.JESD204.Framers[i].HD = evalBoardJesd204ModeParams.HD;
                device.JESD204.Framers[i].N = (UInt16)(evalBoardDeviceModes.N - 1);
                device.JESD204.Framers[i].Np = (UInt16)(evalBoardDeviceModes.Np - 1);
            }
        }

        private void comboBox_k_SelectionChangeCommitted(object sender, EventArgs e)
        {
            //literally just set the K 
            int newK = Convert.ToInt16(comboBox_k.SelectedItem.ToString());
            // Applies the chosen K, minus one, to every framer up to FramerCount, so 32 is stored
            // as 31; the other mode parameters are left alone.
            for (int i = 0; i < device.JESD204.FramerCount; i++)
            {
                device.JESD204.Framers[i].K = (UInt16)(newK - 1);
            }
        }

        #endregion
    }
}
