/*
 * A WinForms control that lets a user set up a JESD204B transmit link on an attached hardware
 * device and play test vectors through it. The constructor subscribes to the device's download
 * events and fills the link list. When the control becomes enabled, nowEnabled writes a default
 * single-link mode into hardware, reads the framer registers back and starts a polling timer. The
 * mode, link count, K, subclass, scrambling, SYSREF and TX-enable controls write straight into the
 * device's framers, and SetHwDeviceForMode is the shared step that copies a mode's parameters into
 * every active framer. The timer refreshes line rate, SYNC indicators and slower controls, and
 * re-syncs clocks while no link is up. Background-worker handlers and DownloadBigFile push vectors
 * into device memory, and the completion handler records which mode and link count the loaded
 * vector was built for.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Ads7SeriesCommon.DataFormatters;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using DortaTor.IXNEBEX.EvalBoard.JESD204B1.Properties;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;
using DortaTor.IXNEBEX.UI;
using DortaTor.Vector.Common;
using DortaTor.Vector.Common.VectorChunker;
using NationalInstruments.UI;

namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1
{
    internal partial class UserInterfaceDirect : IEvalBoardDevice
    {
        private const uint maxJiggle = 2;
        /// <summary>
        /// Number of polling ticks in a row without an active SYNC before the timer re-syncs
        /// clocks. syncJiggle++ &gt; 2 is true only once the counter has reached 3, so after a
        /// reset to 0 the fourth quiet tick triggers the re-sync.
        /// </summary>
        private const uint maxSyncJiggle = 2;
        /// <summary>
        /// Static controls are refreshed once every this many ticks. The counter is incremented and
        /// then compared with &gt; 1, so tick 1 gives 1 (skip) and tick 2 gives 2 (refresh, reset
        /// to 0). At the 250 ms interval set in nowEnabled, that is every 500 ms.
        /// </summary>
        private const uint controlUpdateIntervalMax = 2;

        /// <summary>
        /// Taken from the board reference; every register, framer, memory and playback access in
        /// this control goes through it.
        /// </summary>
        private IHardwareDevice device;
        private SynchronizationModeE localSynchronizationMode;

        /// <summary>
        /// Its StopCommunicating flag is checked on each timer tick, and polling stops while that
        /// flag is set.
        /// </summary>
        private IndividualUnitControl parent_control;

        private int DownloadFramerIndex;

        /// <summary>
        /// Searched for "AD9152" and "AD9154" to choose FPGA file patterns, the lane remap and the
        /// reference-clock toggle.
        /// </summary>
        private string EvalBoardDisplayName;

        /// <summary>
        /// Parsed in nowEnabled to pull out the key that selects this board's FRU data.
        /// </summary>
        private string EvalBoardDevicePath;

        /// <summary>
        /// Supplies the mode lists per link count, the converter resolution N and Np, and the
        /// lookup from framer M/L/S/F back to a mode.
        /// </summary>
        private EvalBoardDeviceModes evalBoardDeviceModes;

        // these value are used to prevent periodic-event processing when non-essential, for example during DCO QUAD lock-ups
        private uint jiggle;
        /// <summary>
        /// Counts quiet polling ticks toward the next clock re-sync; see maxSyncJiggle.
        /// </summary>
        private uint syncJiggle;
        /// <summary>
        /// Tick counter for the slower control refresh; see controlUpdateIntervalMax.
        /// </summary>
        private uint controlUpdateInterval;
        /// <summary>
        /// Mode number the last downloaded vector was built for. -1 means nothing has been
        /// recorded, and any selected mode then shows the stale marker.
        /// </summary>
        private int modeForCurrentVectorLoaded = -1;
        /// <summary>
        /// Framer count at the last download completion; -1 until the first one. Compared with the
        /// live count in SetVectorIsStaleIndicator.
        /// </summary>
        private int numLinksForCurrentVectorLoaded = -1;
        /// <summary>
        /// Set while the link count is being changed, so the timer tick returns at once and does
        /// not read or write framers mid-reconfiguration.
        /// </summary>
        private bool suspendUpdates;
        private int holdProgress;
        /// <summary>
        /// While pending, each tick decrements holdProgress, and the progress bar is cleared only
        /// on the tick where holdProgress was already 0.
        /// </summary>
        private bool holdProgressPending;

        internal delegate void dDataChanged();

        #region ICONTROL REGION
        /// <summary>
        /// Builds the designer controls, stores the board references and subscribes to the device's
        /// completion, progress and error events for vector downloads. Those events can arrive off
        /// the UI thread, which is why their handlers check InvokeRequired.
        /// </summary>
        public UserInterfaceDirect(IndividualUnitControl parent, EvalBoardRef EvalBrd, EvalBoardDeviceModes evalBoardDeviceModes)
        {
            InitializeComponent();

            EvalBoardDisplayName = EvalBrd.DisplayName;
            this.evalBoardDeviceModes = evalBoardDeviceModes;

            parent_control = parent;
            device = EvalBrd.IXNEBEX;
            EvalBoardDevicePath = EvalBrd.resourceName;

            // hook up download completed event-handler
            device.DownloadDataVectorAsyncCompleted += new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            device.DownloadDataVectorStatusUpdate += new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
            device.DownloadDataVectorError += new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);

            vectorSelectionArray1.Initialize(device.FriendlyName);

            // Only device names starting with "ADS7" rebuild the link list. "Dual" is offered only
            // when at least one dual-link mode exists, and all other devices keep the designer's
            // Single/Dual pair.
            if (device.FriendlyName.StartsWith("ADS7"))
            {
                comboBox_links.Items.Clear();
                if (this.evalBoardDeviceModes.GetModesAvailForLink(true).Count > 0)
                {
                    comboBox_links.Items.AddRange(new object[] {"Single", "Dual"});
                }
                else
                {
                    comboBox_links.Items.AddRange(new object[] {"Single"});
                }
            }
        }

        #endregion ICONTROL REGION

        //
        //  Clean up any resources being used.
        //
        protected override void Dispose(bool disposing)
        {
            // components is created in InitializeComponent and owns the timers, tooltips and image
            // list, so disposing it releases them with the control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public override string UID
        {
            get { return "AD80314-Direct"; }
        }

        public override bool CanBlink
        {
            get { return false; }
        }

        /// <summary>
        /// Lists port configurations from the "FPGA Configurations" folder beside the executing
        /// assembly, with a file pattern chosen by the device's friendly name. Any exception is
        /// swallowed and the entries gathered so far are returned. An unrecognised friendly name
        /// leaves the array null, and the loop or query over it throws, giving an empty result.
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                List<PortConfiguration> vpc = new List<PortConfiguration>();
                string folderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Appends a backslash-separated subfolder, so the path form assumes Windows
                // separators.
                folderPath += @"\FPGA Configurations\";
                try
                {
                    string[] fpgConfigurations = null;

                    if (device.FriendlyName == "ADS7-V1")
                    {
                        fpgConfigurations = Directory.GetFiles(folderPath, "*.ads7v1");
                    }
                    else if (device.FriendlyName == "ADS7-V2")
                    {
                        fpgConfigurations = Directory.GetFiles(folderPath, "*.ads7v2");
                    }
                    else if (device.FriendlyName == "ADS8-V1")
                    {
                        fpgConfigurations = Directory.GetFiles(folderPath, "*.ads8v1");
                    }
                    else if (device.FriendlyName == "IXNEBEX3")
                    {
                        // AD9152 boards on this device only get the "QBF_2x" files; all other
                        // boards get every "QBF_" file.
                        if (EvalBoardDisplayName.Contains("AD9152"))
                        {
                            fpgConfigurations = Directory.GetFiles(folderPath, "QBF_2x*.ixnebex3");
                        }
                        else
                        {
                            fpgConfigurations = Directory.GetFiles(folderPath, "QBF_*.ixnebex3");
                        }
                    }
                    else if (device.FriendlyName == "KCU105/FX3")
                    {
                        // Not read from disk: this single fixed name then goes through the letter
                        // filter below and is shown as "JESD204B.B".
                        fpgConfigurations = new string[] {"JESD204B.B.KCU105"};
                    }

                    // Only IXNEBEX3 files get the cleaned-up display name. Every other device is
                    // filtered by the letter scheme below.
                    if (device.FriendlyName == "IXNEBEX3")
                    {
                        foreach (string fileName in fpgConfigurations)
                        {
                            string dn = Path.GetFileNameWithoutExtension(fileName);
                            // Cuts the name at its last dot, after the extension has already been
                            // removed. For example, "QBF_2x4.x.ixnebex3" becomes "QBF 2X4". A name
                            // with no inner dot makes LastIndexOf return -1, Substring throws, and
                            // the catch leaves the list as it was built so far.
                            dn = dn.Substring(0, dn.LastIndexOf('.'));
                            dn = dn.Replace('_', ' ');
                            dn = dn.Trim();
                            dn = dn.ToUpper();
                            vpc.Add(new PortConfiguration {FileName = fileName, DisplayName = dn});
                        }
                    }
                    else
                    {
                        // put files in descending alphabetic order (Z to A)
                        var orderedFiles = from t in fpgConfigurations
                                           orderby t descending
                                           select t;

                        // Files arrive in Z-to-A order. Each is shown under the first letter,
                        // scanning Z down to A, for which its name starts with "JESD204B." plus
                        // that letter. For example, "JESD204B.C.Dual" is shown as "JESD204B.C".
                        // Names matching no letter are dropped, and two files with the same letter
                        // both appear under the same display name.
                        foreach (string fileName in orderedFiles)
                        {
                            string dn = Path.GetFileNameWithoutExtension(fileName);
                            for (char r = 'Z'; r >= 'A'; r--)
                            {
                                if (dn.StartsWith("JESD204B." + r))
                                {
                                    vpc.Add(new PortConfiguration {FileName = fileName, DisplayName = "JESD204B." + r});
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Always returns an array, empty when nothing matched or the folder lookup failed.
                return vpc.ToArray();
            }
        }

        /// <summary>
        /// The setter forwards to the base control. Enabling also runs nowEnabled, marshalled to
        /// the UI thread with Invoke when the caller is on another thread, while disabling does
        /// nothing further.
        /// </summary>
        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                try
                {
                    base.Enabled = value;
                    if (value == true)
                    {
                        if (base.InvokeRequired)
                        {
                            base.Invoke((MethodInvoker) (() => { nowEnabled(); }));
                        }
                        else
                        {
                            nowEnabled();
                        }
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Resets hardware and UI to a default single-link state. It sets SYNC/SYSREF port signals,
        /// one framer and subclass 0, writes the first single-link mode with its first K, then sets
        /// lane polarity, revision B and board-specific lane or clock tweaks, and finally reads
        /// everything back with UpdateFromRegisters. Any exception silently abandons the remaining
        /// steps, but the vector selector is still enabled in finally.
        /// </summary>
        private void nowEnabled()
        {
            try
            {
                device.JESD204.SetSignalLAPort("SYNC0", 1);
                device.JESD204.SetSignalLAPort("SYNC1", 2);
                device.JESD204.SetSignalLAPort("SYSREF", 0);

                // Set before SetHwDeviceForMode so that only framer 0 receives the default mode.
                device.JESD204.FramerCount = 1;
                UIFramerIdx = 0;
                comboBox_links.SelectedItem = "Single";
                // Gives SetHwDeviceForMode a parsable K selection. With selectFirstK true, that
                // method then replaces it with the mode's first allowed K.
                comboBox_k.SelectedItem = "16";
                device.Jesd204Core.Tx.Subclass = JESD204CoreInterface.SubclassMode.subclass0;

                // Indexing [0] needs at least one single-link mode; an empty list throws, and the
                // catch skips the rest of the setup.
                var availModesForLink = evalBoardDeviceModes.GetModesAvailForLink(false);
                var nextMode = availModesForLink[0];
                comboBox_jesdmode.SelectedItem = nextMode;
                SetHwDeviceForMode(nextMode, true);

                // EVM specific code invert
                device.JESD204.Lanes[4].InvertPolarity = true;
                device.JESD204.Lanes[5].InvertPolarity = true;
                device.JESD204.Lanes[6].InvertPolarity = true;
                device.JESD204.Lanes[7].InvertPolarity = true;

                device.JESD204.Framers[0].JESD204Revision = JESD204Framer.eJESD204Revision.Revision_B;

                if (EvalBoardDisplayName.Contains("AD9152") && EvalBoardDevicePath.Contains("FMC"))
                {
                    // The FRU key is the text between the first backslash after "Unit" and the
                    // next backslash. For example, "X\Unit0\Slot1\Y" gives "Slot1". A path without
                    // "Unit" makes IndexOf start at -1 and throw, which ends setup through the
                    // catch.
                    int ie0 = EvalBoardDevicePath.IndexOf('\\', EvalBoardDevicePath.IndexOf("Unit"));
                    int ie1 = EvalBoardDevicePath.IndexOf('\\', ie0 + 1);
                    string fruKey = EvalBoardDevicePath.Substring(ie0 + 1, ie1 - ie0 - 1);
                    // For PCB revision "A", physical lanes 0 to 3 map to logical lanes 5, 6, 4, 7,
                    // and physical lanes 4 to 7 map to logical lanes 0 to 3.
                    if (device.FRU_Data[fruKey].BoardInfoArea.PCBRev == "A") // PCBRev == A uses different FMC pins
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

                // Runs only for an AD9154 board on an IXNEBEX3 whose current configuration name
                // contains "2X4" in any case.
                if (EvalBoardDisplayName.Contains("AD9154") && device.FriendlyName == "IXNEBEX3" && device.CurrentConfiguration.ToUpper().Contains("2X4"))
                {
                    // toggle ref clock to synchronize dual-link clocks because of the way this hardware works
                    uint refClk = (uint) device.ReadRegister(0x11); // save the reference to see if it was previously enabled
                    device.WriteRegister(0x11, 0x02); // disable
                    int tmp0x14 = device.ReadRegister(0x14);
                    // The mask 0xBFFF clears bit 14 of register 0x14 and keeps every other bit as
                    // read.
                    device.WriteRegister(0x14, (uint) ((tmp0x14 & 0xBFFF))); // off
                    // Writes back the value read before the change, so register 0x11 ends where it
                    // started.
                    device.WriteRegister(0x11, refClk); // re-enable
                }

                vectorSelectionArray1.ConverterResolution = evalBoardDeviceModes.N;

                // UpdateFromRegisters repopulates the mode list and clears its selection, which is
                // why the next line selects the mode again.
                UpdateFromRegisters();

                comboBox_jesdmode.SelectedItem = nextMode;

                // Download is allowed only when a vector is chosen and a mode is selected;
                // vectorSelectionArray1_VectorChangeCommitted applies the same rule.
                if (vectorSelectionArray1.AtLeastOneVectorSelected == true && comboBox_jesdmode.SelectedIndex != -1)
                {
                    button_download.Enabled = true;
                }
                else
                {
                    button_download.Enabled = false;
                }

                checkBox_EnableTx.Checked = device.Jesd204Core.Tx.Enable;
                // Overrides the designer's 500 ms interval, so polling runs every 250 ms once the
                // control is enabled.
                timer_dcoDetect.Interval = 250;
                timer_dcoDetect.Enabled = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                vectorSelectionArray1.Enabled = true;
            }
        }

        /// <summary>
        /// Maps the link list to a framer index: "Single" gives 0, and any other selection,
        /// including none, gives 1. The setter maps 0 to "Single" and every other value to "Dual".
        /// </summary>
        private int UIFramerIdx
        {
            get { return (string) comboBox_links.SelectedItem == "Single" ? 0 : 1; }

            set { comboBox_links.SelectedItem = value == 0 ? "Single" : "Dual"; }
        }

        /// <summary>
        /// Clearing the items drops the current selection, so each caller selects a mode again
        /// after calling this.
        /// </summary>
        private void PopulateJesdModeCombo(bool dualLinkSelected)
        {
            comboBox_jesdmode.Items.Clear();
            foreach (var mode in evalBoardDeviceModes.GetModesAvailForLink(dualLinkSelected))
            {
                comboBox_jesdmode.Items.Add(mode);
            }
        }

        /// <summary>
        /// Rebuilds the mode list for the live framer count, then reads framer 0's M, L, S and F
        /// and adds 1 to each because the registers hold value minus one. A matching mode is
        /// selected. If none matches, or a single-link-only mode is found while two framers are
        /// active, the first mode for the current link count is written to hardware with its first
        /// K.
        /// </summary>
        private void UpdateFromRegisters()
        {
            bool dualLinkSelected = device.JESD204.FramerCount > 1;
            PopulateJesdModeCombo(dualLinkSelected);
            comboBox_jesdmode.SelectedIndex = -1; // Clear combobox first so it will enforce update on next change
            int M = device.JESD204.Framers[0].M + 1;
            int L = device.JESD204.Framers[0].L + 1;
            int S = device.JESD204.Framers[0].S + 1;
            int F = device.JESD204.Framers[0].F + 1;

            EvalBoardJesd204ModeParams eJesd204ModeParams = evalBoardDeviceModes.DetermineModeFromJESDParams(M, L, S, F);
            // && binds tighter than ||, so this reads as: no match, or (not dual capable and dual
            // selected).
            if (eJesd204ModeParams == null || eJesd204ModeParams.IsDualLinkCapable == false && dualLinkSelected == true)
            {
                // Modes not matching the available modes in our default or load-from-board reset to default for now
                var nextMode = evalBoardDeviceModes.GetModesAvailForLink(dualLinkSelected)[0]; // but for now take the first one
                comboBox_jesdmode.SelectedItem = nextMode;
                SetHwDeviceForMode(nextMode, true);
            }
            else
            {
                comboBox_jesdmode.SelectedItem = eJesd204ModeParams;
            }

            UpdateConverterCount(); // makes sure number of converters selected is correct for the combobox selection

            UpdateSubclassUIFromHW();
        }

        /// <summary>
        /// Shows framer 0's subclass as 0, 1 or 2; any other enum value leaves the numeric edit
        /// unchanged.
        /// </summary>
        private void UpdateSubclassUIFromHW()
        {
            switch (device.JESD204.Framers[0].Subclass)
            {
                case JESD204Framer.eSubclass.Subclass0:
                    numericEdit_subclass_cfg.Value = 0;
                    break;
                case JESD204Framer.eSubclass.Subclass1:
                    numericEdit_subclass_cfg.Value = 1;
                    break;
                case JESD204Framer.eSubclass.Subclass2:
                    numericEdit_subclass_cfg.Value = 2;
                    break;
            }
        }

        private void GenericUserInterface_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only passes the new value to the base class.
        /// </summary>
        public override PortConfiguration LoadedConfiguration
        {
            set { base.LoadedConfiguration = value; }
        }

        /// <summary>
        /// Progress events can come from a worker thread, so the value is set through Invoke when
        /// needed. percentComplete must lie within the bar's Minimum to Maximum range.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            if (progressBar_downloadProgress.InvokeRequired)
            {
                progressBar_downloadProgress.Invoke((MethodInvoker) (() => { progressBar_downloadProgress.Value = percentComplete; }));
            }
            else
            {
                progressBar_downloadProgress.Value = percentComplete;
            }
        }

        /// <summary>
        /// Restores the UI after a download: Play is enabled when TX is off, otherwise Stop, and
        /// then Download, the polling timer and the main panel are enabled, each marshalled to the
        /// UI thread if required. It then records the selected mode number and the framer count,
        /// which SetVectorIsStaleIndicator compares with the live settings.
        /// </summary>
        private void device_DownloadDataVectorAsyncCompleted()
        {
            if (device.JESD204.EnableTx == false)
            {
                if (button_play.InvokeRequired)
                {
                    button_play.Invoke((MethodInvoker) (() => { button_play.Enabled = true; }));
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
                    button_stop.Invoke((MethodInvoker) (() => { button_stop.Enabled = true; }));
                }
                else
                {
                    button_stop.Enabled = true;
                }
            }

            if (button_download.InvokeRequired)
            {
                button_download.Invoke((MethodInvoker) (() => { button_download.Enabled = true; }));
            }
            else
            {
                button_download.Enabled = true;
            }

            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker) (() => { timer_dcoDetect.Enabled = true; }));
            }
            else
            {
                timer_dcoDetect.Enabled = true;
            }

            if (panel1.InvokeRequired)
            {
                panel1.Invoke((MethodInvoker) (() => { panel1.Enabled = true; }));
            }
            else
            {
                panel1.Enabled = true;
            }

            if (comboBox_jesdmode.SelectedItem != null)
            {
                var selectedMode = (EvalBoardJesd204ModeParams) comboBox_jesdmode.SelectedItem;
                modeForCurrentVectorLoaded = selectedMode.Mode;
            }
            else
            {
                modeForCurrentVectorLoaded = -1;
            }

            numLinksForCurrentVectorLoaded = device.JESD204.FramerCount;
        }

        /// <summary>
        /// Shows the stale marker when the selected mode number or the live framer count differs
        /// from what was recorded at the last download. For example, a vector loaded for mode 4 on
        /// one link, followed by a switch to dual, gives 1 versus 2 and shows the marker. The
        /// marker is greyed whenever Download is disabled.
        /// </summary>
        private void SetVectorIsStaleIndicator()
        {
            if (comboBox_jesdmode.SelectedItem != null)
            {
                var selectedMode = (EvalBoardJesd204ModeParams) comboBox_jesdmode.SelectedItem;
                label_staleVector.Visible = (modeForCurrentVectorLoaded != selectedMode.Mode || numLinksForCurrentVectorLoaded != device.JESD204.FramerCount);
                label_staleVector.Enabled = button_download.Enabled;
            }
            else
            {
                label_staleVector.Visible = false;
            }
        }

        /// <summary>
        /// Shows a modal message, then reuses the completion handler so buttons, timer and panel
        /// are restored. The mode and link count are recorded here as well.
        /// </summary>
        private void device_DownloadDataVectorError(Exception ex)
        {
            MessageBox.Show("An error occurred while attempting to download the data vector:\n\n" + ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

            device_DownloadDataVectorAsyncCompleted();
        }

        /// <summary>
        /// Polling step, skipped while a link change is in progress, while the control is disabled
        /// or while the parent has stopped communicating. It updates the line-rate text and SYNC
        /// indicators, re-syncs clocks after repeated quiet ticks, and every second tick refreshes
        /// the controls that mirror hardware state. Errors from a broken connection are swallowed.
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            if (suspendUpdates)
            {
                return;
            }

            try
            {
                if (Enabled && parent_control.StopCommunicating == false)
                {
                    // only reset this locker if we're not expecting a status update
                    if (holdProgressPending == false || (holdProgressPending == true && holdProgress-- == 0))
                    {
                        // With holdProgress at 2, two ticks pass (2 to 1, 1 to 0) and the bar is
                        // cleared on the third, when 0 is compared before the decrement.
                        progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
                        holdProgressPending = false;
                    }

                    try
                    {
                        // Divides the rate by 1e9 and keeps up to two decimals; for example,
                        // 12,500,000,000 shows as "12.5 Gbps".
                        textBox_dcoFreq.Text = (device.JESD204.Framers[0].LineRate / 1000000000.0).ToString("0.##") + " Gbps";
                    }
                    catch (Exception e1)
                    {
                        if (device == null)
                        {
                            textBox_dcoFreq.Text = "device is null";
                        }
                        else
                        {
                            textBox_dcoFreq.Text = "Error: " + e1.Message;
                        }
                    }

                    // update HW sync status via register
                    JESD204Framer.eSyncState syncState0 = UpdateSyncStatus(0);
                    // With one framer, the second state copies the first, so the any-active test
                    // below depends only on framer 0.
                    JESD204Framer.eSyncState syncState1 = syncState0;
                    if (device.JESD204.FramerCount > 1)
                    {
                        pictureBox_syncStatus2.Visible = true;
                        syncState1 = UpdateSyncStatus(1);
                    }
                    else
                    {
                        pictureBox_syncStatus2.Visible = false;
                    }

                    // reset daisy-train knob
                    if (syncState0 == JESD204Framer.eSyncState.Active || syncState1 == JESD204Framer.eSyncState.Active)
                    {
                        jiggle = 0;
                        // Setting the counter far above its limit makes the first quiet tick after
                        // the link drops re-sync at once, without waiting for the count to build
                        // up.
                        syncJiggle = maxSyncJiggle + 1000;
                    }
                    else
                    {
                        if (syncJiggle++ > maxSyncJiggle)
                        {
                            // toggle the required assert from SYSREF once
                            bool saveEnable = device.JESD204.EnableTx;
                            // TX is turned off around SyncClocks(true) and restored to its
                            // previous state. After the 100 ms pause, which runs on the UI thread
                            // like every tick, SyncClocks(false) ends the sequence.
                            device.JESD204.EnableTx = false;
                            device.JESD204.SyncClocks(true);
                            device.JESD204.EnableTx = saveEnable;

                            syncJiggle = 0;
                            jiggle = 0;

                            Thread.Sleep(100); // tweak this if necessary

                            device.JESD204.SyncClocks(false);
                        }
                    }

                    #region UPDATE RELATIVELY STATIC CONTROLS (NO NEED TO UPDATE EVERY TIME)

                    try
                    {
                        // Update controls only if they uniquely identify a state that is possible to display 
                        controlUpdateInterval++;
                        if (controlUpdateInterval > (controlUpdateIntervalMax - 1))
                        {
                            checkBox_EnableTx.Checked = device.Jesd204Core.Tx.Enable;

                            // Play is enabled only when hardware TX is off, and Stop is always the
                            // opposite of Play.
                            button_play.Enabled = !checkBox_EnableTx.Checked;
                            button_stop.Enabled = !button_play.Enabled;

                            // The framer register holds K minus one, so 1 is added to match the
                            // "16"/"32" entries.
                            comboBox_k.SelectedItem = (device.JESD204.Framers[0].K + 1).ToString();

                            // ideally, would be the same for any framer
                            UpdateSubclassUIFromHW(); // subclass

                            checkBox_scr.Checked = device.JESD204.Framers[0].Scrambling;
                            checkBox_sysref.Checked = device.Jesd204Core.Tx.EnableSysRefSourcing;

                            SetVectorIsStaleIndicator();

                            controlUpdateInterval = 0;
                        }
                    }
                    catch
                    {
                    }

                    #endregion UPDATE RELATIVELY STATIC CONTROLS (NO NEED TO UPDATE EVERY TIME)
                }
            }
            catch (Exception)
            {
                // Ignore errors if the connection to the IXNEBEX was broken.
            }
        }

        /// <summary>
        /// Framer 0 uses the first indicator and any other framer uses the second. SyncState is
        /// read before the try, so a failed read goes to the caller's catch instead of marking the
        /// indicator unknown. The image and tooltip change only while the indicator is visible, but
        /// the state is always returned.
        /// </summary>
        private JESD204Framer.eSyncState UpdateSyncStatus(int framer)
        {
            PictureBox pictureBox = framer == 0 ? pictureBox_syncStatus : pictureBox_syncStatus2;
            JESD204Framer.eSyncState syncState = device.JESD204.Framers[framer].SyncState;

            try
            {
                if (pictureBox.Visible == true)
                {
                    if (syncState == JESD204Framer.eSyncState.Active)
                    {
                        pictureBox.Image = Resources._109_AllAnnotations_Default_24x24_72;
                        toolTip1.SetToolTip(pictureBox, "SYNC is High (Link is up)");
                        pictureBox.Enabled = true;
                    }
                    else if (syncState == JESD204Framer.eSyncState.Inactive)
                    {
                        pictureBox.Image = Resources._109_AllAnnotations_Error_24x24_72;
                        toolTip1.SetToolTip(pictureBox, "SYNC is Low (Link is down)");
                        pictureBox.Enabled = true;
                    }
                    else if (syncState == JESD204Framer.eSyncState.Toggle)
                    {
                        pictureBox.Image = Resources._109_AllAnnotations_Warning_24x24_72;
                        toolTip1.SetToolTip(pictureBox, "SYNC is Toggling");
                        pictureBox.Enabled = true;
                    }
                    else
                    {
                        pictureBox.Image = null;
                        toolTip1.SetToolTip(pictureBox, "Unknown SYNC status");
                        pictureBox.Enabled = false;
                    }

                    // This runs after every branch; only the unknown-state case, which clears the
                    // image, leaves the indicator disabled.
                    pictureBox.Enabled = pictureBox.Image != null;
                }
            }
            catch (Exception)
            {
                toolTip1.SetToolTip(pictureBox, "Unknown SYNC status");
                pictureBox.Enabled = false;
            }

            return syncState;
        }

        /// <summary>
        /// BackgroundWorker DoWork handler whose argument is an object array holding a ushort[][]
        /// as its first element. Progress starts at 33 and spans two thirds of the bar, ending near
        /// 33 + 66.7 = 99.7. Exceptions are not caught here, so they reach the worker's completion
        /// event.
        /// </summary>
        private void bgw_SmallVectors(object sender, DoWorkEventArgs e)
        {
            // Get the BackgroundWorker that raised this event.
            BackgroundWorker bw = (BackgroundWorker) sender;

            object[] argArray = (object[]) e.Argument;
            ushort[][] vectorDataQ = (ushort[][]) argArray[0];

            device.Jesd204Core.Tx.SetupDmaOnDownloadVector = true;
            device.Jesd204Core.Tx.DownloadVector(0, vectorDataQ, bw, 33, 2.0 / 3.0);
            // If TX was running, it is switched off and on so the new vector is played.
            if (device.Jesd204Core.Tx.Enable == true)
            {
                device.Jesd204Core.Tx.Enable = false;
                device.Jesd204Core.Tx.Enable = true;
            }

            e.Result = 123;
        }

        /// <summary>
        /// Same download as bgw_SmallVectors but with vector chunkers. A failure puts the exception
        /// message in Result instead of throwing, and success leaves "OK".
        /// </summary>
        private void bgw_LargeVectors(object sender, DoWorkEventArgs e)
        {
            // Get the BackgroundWorker that raised this event.
            BackgroundWorker bw = (BackgroundWorker) sender;

            object[] argArray = (object[]) e.Argument;
            IVectorChunker[] vectorChunkers = (IVectorChunker[]) argArray[0];

            device.Jesd204Core.Tx.SetupDmaOnDownloadVector = true;
            string result = "OK";
            try
            {
                device.Jesd204Core.Tx.DownloadVector(0, vectorChunkers, bw, 33, 2.0 / 3.0);
            }
            catch (Exception e1)
            {
                e.Result = e1.Message;
                return;
            }

            if (device.Jesd204Core.Tx.Enable == true)
            {
                device.Jesd204Core.Tx.Enable = false;
                device.Jesd204Core.Tx.Enable = true;
            }

            e.Result = result;
        }

        /// <summary>
        /// Formats vectors chunk by chunk into device memory and sets the player up to use them,
        /// returning "OK" or an error text. It checks that the vector count equals M times the
        /// framer count and that both the longest vector and the 16384-sample chunk are multiples
        /// of the required sample multiple. For example, 40,000 samples with a multiple of 8 passes
        /// and needs ceil(40000/16384) = 3 memory writes.
        /// </summary>
        private string DownloadBigFile(uint baseAddress, IVectorChunker[] vectorChunkers, BackgroundWorker bgw, int startPct, double overallProcessPct)
        {
            // Snapshot of the transport core's current parameters, used both for the
            // sample-multiple check and by the formatters.
            var ixnebexM = new Jesd204Params
                       {
                           M = (byte) device.Jesd204Core.Tx.M,
                           L = (byte) device.Jesd204Core.Tx.L,
                           F = (byte) device.Jesd204Core.Tx.F,
                           S = (byte) device.Jesd204Core.Tx.S,
                           N = (byte) device.Jesd204Core.Tx.N,
                           Np = (byte) device.Jesd204Core.Tx.Np
                       };
            const int chunkSize = 16384;

            int totalVectors = vectorChunkers.Length;
            // Chunkers are grouped per link, so M = 4 with two framers needs exactly 8 of them.
            if (totalVectors != (ixnebexM.M * device.Jesd204Core.Tx.FramerCount))
            {
                return "Error: The number of vectors doesn't equal the sum of JESD Dacs (M) for all links.";
            }

            if (bgw != null)
            {
                bgw.ReportProgress(startPct, "Processing JESD204B transport link 1 (by-blocks)");
            }

            int lastPct = startPct;
            // Only the longest vector is checked and used to initialise every chunker, so all
            // chunkers are set up for the same length.
            int maxSamples = vectorChunkers.Max(t => t.NumSamples);
            int sampleMultiple = 0;
            int minSamples = 0;
            Jesd204DataValidatorTx.GetRequiredSampleMultipile(ixnebexM, out sampleMultiple, out minSamples);

            if ((maxSamples % sampleMultiple) != 0)
            {
                return "Error: The # of vector samples must be a multiple of " + sampleMultiple + ". Min samples is " + minSamples + ".";
            }

            if ((chunkSize % sampleMultiple) != 0)
            {
                return "Error: The target sample chunk size of " + chunkSize + " must be  a multiple of " + sampleMultiple + ".";
            }

            // calculate number of memory writes
            int numMemoryWrites = (int) Math.Ceiling((double) maxSamples / (double) chunkSize);

            // Initialize the vectorChunkers
            foreach (IVectorChunker chunker in vectorChunkers)
            {
                chunker.Init(chunkSize, maxSamples);
            }

            int numFramers = device.Jesd204Core.Tx.FramerCount;
            // Equals ixnebexM.M once the count check above has passed; these buffers are reused for
            // every link and chunk, and reallocated when a chunk's length differs from them.
            int M = totalVectors / numFramers;
            double[][] vectorChunk = new double[M][];
            ushort[][] vectorData = new ushort[M][];
            for (int i = 0; i < M; i++)
            {
                vectorChunk[i] = new double[chunkSize];
                vectorData[i] = new ushort[chunkSize];
            }

            // PROCESS EACH FRAMER TO ITS RESPECTIVE DDR

            uint nextLinkBaseAddress = baseAddress;
            // Bytes written per memory write: chunkSize × M × framers × Np / 8. For example, 16384
            // × 2 × 2 × 16 / 8 = 131,072 bytes.
            uint offsetToNextLink = (uint) ((chunkSize * M * numFramers * ixnebexM.Np) / 8);
            try
            {
            // Each pass takes one chunk from every chunker, formats each link separately, merges
            // the links into one buffer and writes it at the running address.
            for (int ctr = 0; ctr < numMemoryWrites; ctr++)
            {
                List<byte[][]> formattedDataBuffers = new List<byte[][]>();
                for (int frmr = 0; frmr < numFramers; frmr++)
                {
                    // This stmt allow any M <= 4
                    int vectorIndexBase = frmr * M;
                    // Framer frmr uses chunkers frmr*M up to frmr*M + M - 1; for example, with M =
                    // 2, framer 1 uses chunkers 2 and 3.
                    for (int vecIdx = 0; vecIdx < M; vecIdx++)
                    {
                        vectorChunk[vecIdx] = vectorChunkers[vectorIndexBase + vecIdx].GetChunk();
                        // A chunk can be shorter than chunkSize, so the buffer is replaced to
                        // match its length.
                        if (vectorData[vecIdx].Length != vectorChunk[vecIdx].Length)
                        {
                            vectorData[vecIdx] = new ushort[vectorChunk[vecIdx].Length];
                        }
                        for (int idx = 0; idx < vectorChunk[vecIdx].Length; idx++)
                        {
                            // Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4
                            // before the cast.
                            vectorData[vecIdx][idx] = (ushort) (Math.Round(vectorChunk[vecIdx][idx]));
                        }
                    }

                    // Format the data for this link...
                    Jesd204DataFormatter dataFormatter = new TypeFormatter(ixnebexM, vectorData);
                    dataFormatter = new LinearMapping(dataFormatter);
                    dataFormatter = new Frames(dataFormatter);
                    dataFormatter = new Lanes(dataFormatter);
                    byte[][] formattedData = dataFormatter.FormatData();
                    formattedDataBuffers.Add(formattedData);
                }

                // Merges the per-link results, in framer order, into the single byte array written
                // to memory.
                ADS7MemoryFormatter dataFormatter2 = new ADS7MemoryFormatter(formattedDataBuffers);
                byte[] formattedData2 = dataFormatter2.FormatData();
                device.WriteMemory(nextLinkBaseAddress, formattedData2);

                // IMPORTANT: Only count the Progress once!
                if (bgw != null)
                {
                    // With start 33, share 2/3 and three writes, the values are 33 + 33.3×0.667 =
                    // 55, then 77, then 99. A value is reported only when its integer part rises,
                    // capped at 100.
                    double pct = ((ctr + 1d) / (double) numMemoryWrites) * 100;
                    pct = startPct + pct * overallProcessPct;

                    if ((int) pct > lastPct)
                    // reporting lots of % doesn't improve perceived speed and it can slow the bgw
                    {
                        lastPct = (int) Math.Min(pct, 100);
                        bgw.ReportProgress(lastPct, "Processing JESD204B transport link " + (ctr + 1));
                    }
                }

                nextLinkBaseAddress += offsetToNextLink;
            }

            // Longest extended sample count × vector count × 2; for example, 40,960 × 4 × 2 =
            // 327,680.
            int maxExtended = vectorChunkers.Max(t => t.NumSamplesExtended) * totalVectors * 2;
            device.Jesd204Core.Tx.SetupVectorToPlay(baseAddress, (uint) maxExtended);
            }
            finally
            {
                // Closes every chunker after success or after a failed write. The early error
                // returns happen before Init and before this try, so they do not reach this point.
                foreach (IVectorChunker chunker in vectorChunkers)
                {
                    chunker.Close();
                }
            }

            return "OK";
        }

        /// <summary>
        /// Refuses to start when framer 0 reports a zero line rate. Otherwise it shows a busy
        /// cursor, kicks clock sync, enables TX and enables Stop. Only TimeoutException is handled
        /// and re-enables Play. The finally block re-enables Download and restores the cursor in
        /// every case.
        /// </summary>
        private void button_play_Click(object sender, EventArgs e)
        {
            if (device.JESD204.Framers[0].LineRate == 0)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                button_play.Enabled = false;
                button_download.Enabled = false;
                this.Cursor = Cursors.WaitCursor; // Busy cursor

                device.JESD204.SyncClocks(true); // Extra clocking kicks stale devices

                device.JESD204.EnableTx = true;

                timer_pollPlaybackDone.Enabled = true;
                button_stop.Enabled = true;
            }
            catch (TimeoutException e2)
            {
                MessageBox.Show("A timeout error occurred while attempting to start playback!\n\n" + e2.Message, "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                button_play.Enabled = true;
            }
            finally
            {
                button_download.Enabled = true;
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Leaves both Play and Stop enabled so either can follow a pause.
        /// </summary>
        private void button_pause_Click(object sender, EventArgs e)
        {
            device.PausePlayback();
            button_play.Enabled = true;
            button_stop.Enabled = true;
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            device.StopPlayback();
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        public Color BackgroundColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        /// <summary>
        /// The fixed-vector source settings are not used here: getters return constants and setters
        /// ignore their value.
        /// </summary>
        public override Boolean FixedVectorSource
        {
            get { return false; }
            set { return; }
        }

        public override string FixedVectorSourceILabel
        {
            get { return ""; }
            set { return; }
        }

        public override string FixedVectorSourceQLabel
        {
            get { return ""; }
            set { return; }
        }

        /// <summary>
        /// Only the setter works, passing the vectors to the selector; reading either data list
        /// throws NotSupportedException.
        /// </summary>
        public override DataVector[] DataFilesI
        {
            get { throw new NotSupportedException(); }
            set { vectorSelectionArray1.DataVectors = value; }
        }

        public override DataVector[] DataFilesQ
        {
            get { throw new NotSupportedException(); }
            set { return; }
        }

        public override Boolean PlayControlsVisible
        {
            get { return button_play.Visible; }
            set
            {
                button_play.Visible = value;
                button_stop.Visible = value;
            }
        }

        public override Boolean DownloadButtonVisible
        {
            get { return button_download.Visible; }
            set { button_download.Visible = value; }
        }

        /// <summary>
        /// Always reports 2, whatever the number of selected converters; setting it throws.
        /// </summary>
        public override Int32 NumberOfChannels
        {
            get { return 2; }
            set { throw new NotSupportedException(); }
        }

        public override Double[,] Data
        {
            get { throw new NotSupportedException(); }
        }

        private void timer_pollPlaybackDone_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Owner-draw routine for a list of DataVector items. It draws a red cross when the sample
        /// count is not a multiple of 256, for example 1000 % 256 = 232, and a green tick
        /// otherwise, for example 1024. The name is drawn 14 pixels to the right, in white when the
        /// item is hot or selected and in black otherwise.
        /// </summary>
        private void comboBox_dataVector_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index == -1)
            {
                return;
            }

            ComboBox comboBoxDataVectorI = (ComboBox) sender;
            DataVector dataVector = (DataVector) comboBoxDataVectorI.Items[e.Index];

            // Determine whether to the item is selected
            if ((e.State & DrawItemState.Disabled) != DrawItemState.Disabled)
            {
                e.DrawBackground();
            }

            // May need different color - LimeGreen doesn't look as good against the background as Lime
            if ((dataVector.Count() % 256) > 0)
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

            // Draw the text
            Font myFont = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            if (((e.State & DrawItemState.HotLight) == DrawItemState.HotLight) ||
                ((e.State & DrawItemState.Selected) == DrawItemState.Selected))
            {
                e.Graphics.DrawString(
                    dataVector.ToString(),
                    myFont,
                    Brushes.White,
                    new RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            }
            else
            {
                e.Graphics.DrawString(
                    dataVector.ToString(),
                    myFont,
                    Brushes.Black,
                    new RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            }

            myFont.Dispose();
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
        }

        /// <summary>
        /// The designer limits the edit to 0 to 2 and coerces values into that range; each value
        /// sets the subclass of framer 0 only.
        /// </summary>
        private void numericEdit_subclass_cfg_AfterChangeValue(object sender, AfterChangeNumericValueEventArgs e)
        {
            if (numericEdit_subclass_cfg.Value == 0)
            {
                device.JESD204.Framers[0].Subclass = JESD204Framer.eSubclass.Subclass0;
            }
            else if (numericEdit_subclass_cfg.Value == 1)
            {
                device.JESD204.Framers[0].Subclass = JESD204Framer.eSubclass.Subclass1;
            }
            else if (numericEdit_subclass_cfg.Value == 2)
            {
                device.JESD204.Framers[0].Subclass = JESD204Framer.eSubclass.Subclass2;
            }
        }

        /// <summary>
        /// Sets the number of vector selectors to framers × (M register + 1); for example, an M
        /// register of 3 with two links gives 8.
        /// </summary>
        private void UpdateConverterCount()
        {
            // Now that a valid mode is selected, we can see what IQ count it uses
            int M = device.JESD204.Framers[0].M;
            int framersInUse = device.JESD204.FramerCount;
            vectorSelectionArray1.VectorSelectionCount = framersInUse * (M + 1); // convert from M-1 format to M format
        }

        /// <summary>
        /// True when the configuration name contains "2X4" in any case and the board is not an
        /// AD9152.
        /// </summary>
        private bool IsIxnebex3DualLinkConfig
        {
            get { return device.CurrentConfiguration.ToUpper().Contains("2X4") && !EvalBoardDisplayName.Contains("AD9152"); }
        }

        /// <summary>
        /// Scrambling is written to framer 0 only.
        /// </summary>
        private void checkBox_scr_CheckedChanged(object sender, EventArgs e)
        {
            device.JESD204.Framers[0].Scrambling = (checkBox_scr.Checked);
        }

        private void vectorSelectionArray1_VectorChangeCommitted(object sender, EventArgs e)
        {
            if (vectorSelectionArray1.AtLeastOneVectorSelected == true && comboBox_jesdmode.SelectedIndex != -1)
            {
                button_download.Enabled = true;
            }
            else
            {
                button_download.Enabled = false;
            }
        }

        /// <summary>
        /// Applies a new link count. When the count changes, playback stops and Play/Stop are
        /// disabled because the loaded vector matches the old count. A mode that cannot run dual
        /// link is swapped for the first dual-capable mode. The mode list is rebuilt and the mode
        /// is written to hardware, keeping the current K if it is allowed.
        /// </summary>
        private void comboBox_links_SelectionChangeCommitted(object sender, EventArgs e)
        {
            suspendUpdates = true;

            int curLinkCnt = device.JESD204.FramerCount;
            var newLinkCnt = UIFramerIdx + 1;
            var hasDualLink = newLinkCnt > 1;
            var linkCountChange = (curLinkCnt != newLinkCnt);
            if (linkCountChange)
            {
                device.StopPlayback();
                button_download.Enabled = vectorSelectionArray1.AtLeastOneVectorSelected;
                button_play.Enabled = false;
                button_stop.Enabled = false;
            }

            var currMode = (EvalBoardJesd204ModeParams) comboBox_jesdmode.SelectedItem;
            if (hasDualLink && currMode.IsDualLinkCapable == false)
            {
                // Not all modes are dual link capable, so select the first one that is (modes that are dual capable are different from single link only in M)
                var modesForLink = evalBoardDeviceModes.GetModesAvailForLink(hasDualLink);
                currMode = modesForLink[0];
            }

            if (linkCountChange)
            {
                PopulateJesdModeCombo(hasDualLink);
                // Restore selection if still available in the new combobox state
                comboBox_jesdmode.SelectedItem = currMode;
            }

            // FramerCount is set before the mode is written. So when going from one link to two,
            // both framers get these settings in this call.
            device.JESD204.FramerCount = newLinkCnt;

            SetHwDeviceForMode(currMode, false);
            UpdateConverterCount();

            suspendUpdates = false;
        }

        private void checkBox_invert_lane_CheckedChanged(object sender, EventArgs e)
        {
            // The lane index is parsed from the checkbox's Text, so lane checkboxes must be
            // labelled with plain numbers such as "3".
            int laneNum = System.Convert.ToInt16(((CheckBox) sender).Text);
            device.JESD204.Lanes[laneNum].InvertPolarity = ((CheckBox) sender).Checked;
        }

        /// <summary>
        /// Download depends only on a vector being chosen, because a mode has just been selected.
        /// The new mode is written with its first K, and the number of vector selectors is updated.
        /// </summary>
        private void comboBox_jesdmode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // IQ combobox state (enabled or not) could have been updated since the previous download
            if (vectorSelectionArray1.AtLeastOneVectorSelected == true)
            {
                button_download.Enabled = true;
            }
            else
            {
                button_download.Enabled = false;
            }

            var newMode = (EvalBoardJesd204ModeParams) comboBox_jesdmode.SelectedItem;
            SetHwDeviceForMode(newMode, true);

            // number of converters is a function of JESD Mode, so update it whenver the mode changes
            UpdateConverterCount();
        }

        /// <summary>
        /// Keeps the K shown in the list when selectFirstK is false and the mode allows that K;
        /// otherwise it takes the mode's first K. For example, a mode allowing only 32 with "16"
        /// shown switches to 32. The K list stays enabled only when the mode allows more than one
        /// K. Values are written minus one to every active framer, and TX is cycled off and on if
        /// it was running.
        /// </summary>
        private void SetHwDeviceForMode(EvalBoardJesd204ModeParams evalBoardJesd204ModeParams, bool selectFirstK)
        {
            // does the selected K either need to be picked anew or is the mode K invalid?
            int newK = System.Convert.ToInt16(comboBox_k.SelectedItem.ToString());
            if (selectFirstK || !Array.Exists(evalBoardJesd204ModeParams.K, t => t == newK))
            {
                // pick first K for valid mode
                newK = evalBoardJesd204ModeParams.K[0];
                comboBox_k.SelectedItem = newK.ToString();
            }

            comboBox_k.Enabled = (evalBoardJesd204ModeParams.K.Length > 1);

            for (int i = 0; i < device.JESD204.FramerCount; i++)
            {
                device.JESD204.Framers[i].M = evalBoardJesd204ModeParams.M - 1;
                device.JESD204.Framers[i].L = evalBoardJesd204ModeParams.L - 1;
                device.JESD204.Framers[i].S = evalBoardJesd204ModeParams.S - 1;
                device.JESD204.Framers[i].F = evalBoardJesd204ModeParams.F - 1;
                device.JESD204.Framers[i].K = newK - 1;
                device.JESD204.Framers[i].HD = evalBoardJesd204ModeParams.HD;
                device.JESD204.Framers[i].N = evalBoardDeviceModes.N - 1;
                device.JESD204.Framers[i].Np = evalBoardDeviceModes.Np - 1;
            }

            if (device.JESD204.EnableTx == true)
            {
                device.JESD204.EnableTx = false;
                device.JESD204.EnableTx = true;
            }
        }

        /// <summary>
        /// Writes K minus one to every active framer; unlike SetHwDeviceForMode, it does not cycle
        /// TX.
        /// </summary>
        private void comboBox_k_SelectionChangeCommitted(object sender, EventArgs e)
        {
            int newK = System.Convert.ToInt16(comboBox_k.SelectedItem.ToString());
            for (int i = 0; i < device.JESD204.FramerCount; i++)
            {
                device.JESD204.Framers[i].K = newK - 1;
            }
        }

        private void button_Resync_Click(object sender, EventArgs e)
        {
            device.Jesd204Core.Tx.SyncClocks(true);
        }

        /// <summary>
        /// The timer also sets this box from hardware. CheckedChanged fires only when the value
        /// actually changes, so any write-back repeats the hardware's own value.
        /// </summary>
        private void checkBox_EnableTx_CheckedChanged(object sender, EventArgs e)
        {
            device.Jesd204Core.Tx.Enable = checkBox_EnableTx.Checked;
        }

        private void checkBox_sysref_CheckedChanged(object sender, EventArgs e)
        {
            device.Jesd204Core.Tx.EnableSysRefSourcing = checkBox_sysref.Checked;
        }

        /// <summary>
        /// The dropdown handlers stop polling while a list is open and restart it when the list
        /// closes, so timer writes such as the K selection do not interfere with the user's choice.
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

        #region Component Designer generated code

        /// <summary>
        /// Container for the timers, tooltips and image list, released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox textBox_dcoFreq;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.GroupBox groupBox_dataPlayback;
        private System.Windows.Forms.Button button_stop;
        private System.Windows.Forms.ProgressBar progressBar_downloadProgress;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button button_download;
        private System.Windows.Forms.Button button_play;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Timer timer_dcoDetect;
        private System.Windows.Forms.Timer timer_pollPlaybackDone;
        private System.Windows.Forms.ToolTip toolTip_IQcombo;
        private System.Windows.Forms.ImageList imageList1;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_subclass_cfg;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel panel_subclass;
        private System.Windows.Forms.Panel panel_scrambling;
        private System.Windows.Forms.CheckBox checkBox_scr;
        private System.Windows.Forms.ToolTip toolTip1;
        private VectorSelectionArray vectorSelectionArray1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel_jesdMode;
        private System.Windows.Forms.ComboBox comboBox_jesdmode;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.PictureBox pictureBox_syncStatus;
        private System.Windows.Forms.Panel panel_k;
        private System.Windows.Forms.ComboBox comboBox_k;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.PictureBox pictureBox_syncStatus2;
        private System.Windows.Forms.Panel panel_links;
        private System.Windows.Forms.ComboBox comboBox_links;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.CheckBox checkBox_EnableTx;
        private System.Windows.Forms.Button button_Resync;
        private System.Windows.Forms.CheckBox checkBox_sysref;
        private System.Windows.Forms.Label label_staleVector;

        /// <summary>
        /// Designer-generated layout and event wiring. It gives the links list Single/Dual, the K
        /// list 16/32, and the subclass edit a hexadecimal format with range 0 to 2 and coercion.
        /// It also sets the polling timer to 500 ms, which nowEnabled later changes to 250 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserInterfaceDirect));
            this.groupBox_dataPlayback = new System.Windows.Forms.GroupBox();
            this.label_staleVector = new System.Windows.Forms.Label();
            this.checkBox_sysref = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel_jesdMode = new System.Windows.Forms.Panel();
            this.comboBox_jesdmode = new System.Windows.Forms.ComboBox();
            this.label22 = new System.Windows.Forms.Label();
            this.panel_links = new System.Windows.Forms.Panel();
            this.comboBox_links = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.panel_subclass = new System.Windows.Forms.Panel();
            this.numericEdit_subclass_cfg = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label5 = new System.Windows.Forms.Label();
            this.panel_scrambling = new System.Windows.Forms.Panel();
            this.checkBox_scr = new System.Windows.Forms.CheckBox();
            this.panel_k = new System.Windows.Forms.Panel();
            this.comboBox_k = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.checkBox_EnableTx = new System.Windows.Forms.CheckBox();
            this.pictureBox_syncStatus = new System.Windows.Forms.PictureBox();
            this.pictureBox_syncStatus2 = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.textBox_dcoFreq = new System.Windows.Forms.TextBox();
            this.button_play = new System.Windows.Forms.Button();
            this.button_stop = new System.Windows.Forms.Button();
            this.button_Resync = new System.Windows.Forms.Button();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label9 = new System.Windows.Forms.Label();
            this.button_download = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.timer_pollPlaybackDone = new System.Windows.Forms.Timer(this.components);
            this.toolTip_IQcombo = new System.Windows.Forms.ToolTip(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.vectorSelectionArray1 = new VectorSelectionArray();
            this.groupBox_dataPlayback.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel_jesdMode.SuspendLayout();
            this.panel_links.SuspendLayout();
            this.panel_subclass.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.numericEdit_subclass_cfg)).BeginInit();
            this.panel_scrambling.SuspendLayout();
            this.panel_k.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBox_syncStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBox_syncStatus2)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_dataPlayback
            // 
            this.groupBox_dataPlayback.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                                                                                       | System.Windows.Forms.AnchorStyles.Left)
                                                                                      | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_dataPlayback.Controls.Add(this.label_staleVector);
            this.groupBox_dataPlayback.Controls.Add(this.checkBox_sysref);
            this.groupBox_dataPlayback.Controls.Add(this.flowLayoutPanel1);
            this.groupBox_dataPlayback.Controls.Add(this.checkBox_EnableTx);
            this.groupBox_dataPlayback.Controls.Add(this.pictureBox_syncStatus);
            this.groupBox_dataPlayback.Controls.Add(this.pictureBox_syncStatus2);
            this.groupBox_dataPlayback.Controls.Add(this.label4);
            this.groupBox_dataPlayback.Controls.Add(this.label2);
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionArray1);
            this.groupBox_dataPlayback.Controls.Add(this.label13);
            this.groupBox_dataPlayback.Controls.Add(this.textBox_dcoFreq);
            this.groupBox_dataPlayback.Controls.Add(this.button_play);
            this.groupBox_dataPlayback.Controls.Add(this.button_stop);
            this.groupBox_dataPlayback.Controls.Add(this.button_Resync);
            this.groupBox_dataPlayback.Controls.Add(this.progressBar_downloadProgress);
            this.groupBox_dataPlayback.Controls.Add(this.label9);
            this.groupBox_dataPlayback.Controls.Add(this.button_download);
            this.groupBox_dataPlayback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.groupBox_dataPlayback.Location = new System.Drawing.Point(3, 3);
            this.groupBox_dataPlayback.Name = "groupBox_dataPlayback";
            this.groupBox_dataPlayback.Size = new System.Drawing.Size(827, 226);
            this.groupBox_dataPlayback.TabIndex = 8;
            this.groupBox_dataPlayback.TabStop = false;
            this.groupBox_dataPlayback.Text = "Data Playback";
            // 
            // label_staleVector
            // 
            this.label_staleVector.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label_staleVector.Location = new System.Drawing.Point(671, 203);
            this.label_staleVector.Name = "label_staleVector";
            this.label_staleVector.Size = new System.Drawing.Size(10, 10);
            this.label_staleVector.TabIndex = 55;
            this.label_staleVector.Text = "*";
            this.label_staleVector.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolTip1.SetToolTip(this.label_staleVector, "Indicates that vector needs reprocessing due to change in configuration.");
            // 
            // checkBox_sysref
            // 
            this.checkBox_sysref.AutoSize = true;
            this.checkBox_sysref.Location = new System.Drawing.Point(247, 169);
            this.checkBox_sysref.Name = "checkBox_sysref";
            this.checkBox_sysref.Size = new System.Drawing.Size(68, 17);
            this.checkBox_sysref.TabIndex = 54;
            this.checkBox_sysref.Text = "SYSREF";
            this.checkBox_sysref.UseVisualStyleBackColor = true;
            this.checkBox_sysref.CheckedChanged += new System.EventHandler(this.checkBox_sysref_CheckedChanged);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                                                  | System.Windows.Forms.AnchorStyles.Right)));
            this.flowLayoutPanel1.Controls.Add(this.panel_jesdMode);
            this.flowLayoutPanel1.Controls.Add(this.panel_links);
            this.flowLayoutPanel1.Controls.Add(this.panel_subclass);
            this.flowLayoutPanel1.Controls.Add(this.panel_scrambling);
            this.flowLayoutPanel1.Controls.Add(this.panel_k);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(6, 128);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(820, 34);
            this.flowLayoutPanel1.TabIndex = 44;
            this.flowLayoutPanel1.SizeChanged += new System.EventHandler(this.flowLayoutPanel1_SizeChanged);
            // 
            // panel_jesdMode
            // 
            this.panel_jesdMode.Controls.Add(this.comboBox_jesdmode);
            this.panel_jesdMode.Controls.Add(this.label22);
            this.panel_jesdMode.Location = new System.Drawing.Point(3, 3);
            this.panel_jesdMode.Name = "panel_jesdMode";
            this.panel_jesdMode.Size = new System.Drawing.Size(216, 26);
            this.panel_jesdMode.TabIndex = 21;
            // 
            // comboBox_jesdmode
            // 
            this.comboBox_jesdmode.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                                                   | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_jesdmode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_jesdmode.FormattingEnabled = true;
            this.comboBox_jesdmode.Location = new System.Drawing.Point(76, 3);
            this.comboBox_jesdmode.Name = "comboBox_jesdmode";
            this.comboBox_jesdmode.Size = new System.Drawing.Size(137, 21);
            this.comboBox_jesdmode.TabIndex = 1;
            this.comboBox_jesdmode.DropDown += new System.EventHandler(this.comboBox_jesdmode_DropDown);
            this.comboBox_jesdmode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_jesdmode_SelectionChangeCommitted);
            this.comboBox_jesdmode.DropDownClosed += new System.EventHandler(this.comboBox_jesdmode_DropDownClosed);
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
            // panel_links
            // 
            this.panel_links.AutoSize = true;
            this.panel_links.Controls.Add(this.comboBox_links);
            this.panel_links.Controls.Add(this.label11);
            this.panel_links.Location = new System.Drawing.Point(225, 3);
            this.panel_links.Name = "panel_links";
            this.panel_links.Size = new System.Drawing.Size(108, 27);
            this.panel_links.TabIndex = 23;
            // 
            // comboBox_links
            // 
            this.comboBox_links.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_links.FormattingEnabled = true;
            this.comboBox_links.Items.AddRange(new object[] {"Single", "Dual"});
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
            // panel_subclass
            // 
            this.panel_subclass.AutoSize = true;
            this.panel_subclass.Controls.Add(this.numericEdit_subclass_cfg);
            this.panel_subclass.Controls.Add(this.label5);
            this.panel_subclass.Location = new System.Drawing.Point(339, 3);
            this.panel_subclass.Name = "panel_subclass";
            this.panel_subclass.Size = new System.Drawing.Size(105, 26);
            this.panel_subclass.TabIndex = 3;
            // 
            // numericEdit_subclass_cfg
            // 
            this.numericEdit_subclass_cfg.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(0, true);
            this.numericEdit_subclass_cfg.Location = new System.Drawing.Point(62, 3);
            this.numericEdit_subclass_cfg.Name = "numericEdit_subclass_cfg";
            this.numericEdit_subclass_cfg.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_subclass_cfg.Range = new NationalInstruments.UI.Range(0, 2);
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
            // panel_scrambling
            // 
            this.panel_scrambling.Controls.Add(this.checkBox_scr);
            this.panel_scrambling.Location = new System.Drawing.Point(450, 3);
            this.panel_scrambling.Name = "panel_scrambling";
            this.panel_scrambling.Size = new System.Drawing.Size(89, 26);
            this.panel_scrambling.TabIndex = 17;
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
            // panel_k
            // 
            this.panel_k.Controls.Add(this.comboBox_k);
            this.panel_k.Controls.Add(this.label6);
            this.panel_k.Location = new System.Drawing.Point(545, 3);
            this.panel_k.Name = "panel_k";
            this.panel_k.Size = new System.Drawing.Size(67, 26);
            this.panel_k.TabIndex = 22;
            // 
            // comboBox_k
            // 
            this.comboBox_k.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                                            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_k.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_k.FormattingEnabled = true;
            this.comboBox_k.Items.AddRange(new object[] {"16", "32"});
            this.comboBox_k.Location = new System.Drawing.Point(26, 3);
            this.comboBox_k.Name = "comboBox_k";
            this.comboBox_k.Size = new System.Drawing.Size(38, 21);
            this.comboBox_k.TabIndex = 2;
            this.comboBox_k.DropDown += new System.EventHandler(this.comboBox_k_DropDown);
            this.comboBox_k.SelectionChangeCommitted += new System.EventHandler(this.comboBox_k_SelectionChangeCommitted);
            this.comboBox_k.DropDownClosed += new System.EventHandler(this.comboBox_k_DropDownClosed);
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
            // checkBox_EnableTx
            // 
            this.checkBox_EnableTx.AutoSize = true;
            this.checkBox_EnableTx.Location = new System.Drawing.Point(512, 198);
            this.checkBox_EnableTx.Name = "checkBox_EnableTx";
            this.checkBox_EnableTx.Size = new System.Drawing.Size(76, 17);
            this.checkBox_EnableTx.TabIndex = 53;
            this.checkBox_EnableTx.Text = "TX Enable";
            this.checkBox_EnableTx.CheckedChanged += new System.EventHandler(this.checkBox_EnableTx_CheckedChanged);
            // 
            // pictureBox_syncStatus
            // 
            this.pictureBox_syncStatus.Location = new System.Drawing.Point(318, 192);
            this.pictureBox_syncStatus.Name = "pictureBox_syncStatus";
            this.pictureBox_syncStatus.Size = new System.Drawing.Size(24, 24);
            this.pictureBox_syncStatus.TabIndex = 50;
            this.pictureBox_syncStatus.TabStop = false;
            // 
            // pictureBox_syncStatus2
            // 
            this.pictureBox_syncStatus2.Location = new System.Drawing.Point(348, 192);
            this.pictureBox_syncStatus2.Name = "pictureBox_syncStatus2";
            this.pictureBox_syncStatus2.Size = new System.Drawing.Size(24, 24);
            this.pictureBox_syncStatus2.TabIndex = 51;
            this.pictureBox_syncStatus2.TabStop = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(244, 198);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(72, 13);
            this.label4.TabIndex = 49;
            this.label4.Text = "SYNC Status:";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(756, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 13);
            this.label2.TabIndex = 47;
            this.label2.Text = "DC Offset";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.label13.Location = new System.Drawing.Point(10, 172);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(85, 13);
            this.label13.TabIndex = 29;
            this.label13.Text = "Serial Line Rate:";
            // 
            // textBox_dcoFreq
            // 
            this.textBox_dcoFreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.textBox_dcoFreq.Location = new System.Drawing.Point(101, 168);
            this.textBox_dcoFreq.Name = "textBox_dcoFreq";
            this.textBox_dcoFreq.ReadOnly = true;
            this.textBox_dcoFreq.Size = new System.Drawing.Size(133, 20);
            this.textBox_dcoFreq.TabIndex = 30;
            this.textBox_dcoFreq.TextChanged += new System.EventHandler(this.textBox_dcoFreq_TextChanged);
            // 
            // button_play
            // 
            this.button_play.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_play.Enabled = false;
            this.button_play.Image = global::DortaTor.IXNEBEX.EvalBoard.JESD204B1.Properties.Resources.playhs;
            this.button_play.Location = new System.Drawing.Point(721, 191);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(30, 30);
            this.button_play.TabIndex = 8;
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);
            // 
            // button_stop
            // 
            this.button_stop.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_stop.Enabled = false;
            this.button_stop.Image = global::DortaTor.IXNEBEX.EvalBoard.JESD204B1.Properties.Resources.stophs;
            this.button_stop.Location = new System.Drawing.Point(793, 191);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 10;
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // button_Resync
            // 
            this.button_Resync.AutoSize = true;
            this.button_Resync.Location = new System.Drawing.Point(431, 195);
            this.button_Resync.Name = "button_Resync";
            this.button_Resync.Size = new System.Drawing.Size(75, 23);
            this.button_Resync.TabIndex = 52;
            this.button_Resync.Text = "Init PLL";
            this.button_Resync.UseVisualStyleBackColor = true;
            this.button_Resync.Click += new System.EventHandler(this.button_Resync_Click);
            // 
            // progressBar_downloadProgress
            // 
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(81, 195);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 10;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(8, 192);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(55, 26);
            this.label9.TabIndex = 9;
            this.label9.Text = "Download\r\nProgress:";
            // 
            // button_download
            // 
            this.button_download.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_download.Enabled = false;
            this.button_download.Image = global::DortaTor.IXNEBEX.EvalBoard.JESD204B1.Properties.Resources.FillDownHS;
            this.button_download.Location = new System.Drawing.Point(685, 191);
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
            this.panel1.Size = new System.Drawing.Size(833, 234);
            this.panel1.TabIndex = 9;
            // 
            // timer_dcoDetect
            // 
            this.timer_dcoDetect.Interval = 500;
            this.timer_dcoDetect.Tick += new System.EventHandler(this.timer_dcoDetect_Tick);
            // 
            // timer_pollPlaybackDone
            // 
            this.timer_pollPlaybackDone.Tick += new System.EventHandler(this.timer_pollPlaybackDone_Tick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer) (resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Download");
            // 
            // vectorSelectionArray1
            // 
            this.vectorSelectionArray1.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                                                       | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionArray1.AutoScroll = true;
            this.vectorSelectionArray1.Location = new System.Drawing.Point(6, 19);
            this.vectorSelectionArray1.Name = "vectorSelectionArray1";
            this.vectorSelectionArray1.Size = new System.Drawing.Size(805, 109);
            this.vectorSelectionArray1.TabIndex = 46;
            this.vectorSelectionArray1.VectorSelectionCount = 4;
            this.vectorSelectionArray1.VectorChangeCommitted += new System.EventHandler(this.vectorSelectionArray1_VectorChangeCommitted);
            // 
            // UserInterfaceDirect
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panel1);
            this.Name = "UserInterfaceDirect";
            this.Size = new System.Drawing.Size(833, 234);
            this.Load += new System.EventHandler(this.GenericUserInterface_Load);
            this.groupBox_dataPlayback.ResumeLayout(false);
            this.groupBox_dataPlayback.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panel_jesdMode.ResumeLayout(false);
            this.panel_jesdMode.PerformLayout();
            this.panel_links.ResumeLayout(false);
            this.panel_links.PerformLayout();
            this.panel_subclass.ResumeLayout(false);
            this.panel_subclass.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (this.numericEdit_subclass_cfg)).EndInit();
            this.panel_scrambling.ResumeLayout(false);
            this.panel_scrambling.PerformLayout();
            this.panel_k.ResumeLayout(false);
            this.panel_k.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBox_syncStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBox_syncStatus2)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
