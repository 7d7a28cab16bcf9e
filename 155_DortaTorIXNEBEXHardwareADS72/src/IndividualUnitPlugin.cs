/*
 * Hosts the panel for one ADS7/ADS8 series unit: it detects evaluation boards on the unit's
 * connectors, lists them in a combo box, and swaps in the panel that the board's plugin generates.
 * RefreshEvalBoards builds device paths for boards read from the P1 and P2 slots, asks each
 * eval-board plugin that lists this device as compatible which boards are attached, then restores
 * or defaults the selection, which calls ConfigureEvalBoardPanel. That method replaces the eval
 * board panel and, when no image is loaded, loads the FPGA image on a worker thread.
 * OnFpgaImageLoadStart and OnFpgaImageLoadEnd lock and unlock the controls around that load. Other
 * buttons open the advanced debug dialog, reset the FPGA or switch FMC power.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Hardware.ADS72.AdvDebug;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7;
using DortaTor.IXNEBEX.Hardware.ADS72.Properties;
using DortaTor.IXNEBEX.Hardware.ADS72.Utils;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.IXNEBEX.UI;
using DortaTor.Vector.Common;
using Support.HsdacFpga;

namespace DortaTor.IXNEBEX.Hardware.ADS72
{
    public partial class IndividualUnitPlugin : IndividualUnitControl
    {
        readonly List<IDataVector> availableFilesI = new List<IDataVector>();
        readonly List<IDataVector> availableFilesQ = new List<IDataVector>();
        /// <summary>
        /// The unit this panel controls; it supplies the friendly name used for model detection,
        /// the eval board infos and the driver.
        /// </summary>
        Ads7SeriesDevice device;
        int index;
        /// <summary>
        /// The open advanced debug dialog, or null when none is open.
        /// </summary>
        private Form advDebug;
        /// <summary>
        /// The panel generated for the selected eval board, or null before any selection; it is
        /// disposed and replaced on each new selection.
        /// </summary>
        private EvalBoardDeviceUserControl evalBoard;
        /// <summary>
        /// Set to true while the debug dialog is open and exposed through StopCommunicating.
        /// </summary>
        bool stopCommunication;
        IEvalBoardExcludeCollection evalBoardExcludeListCollection;

        /// <summary>
        /// The device paths last passed to RefreshEvalBoards, reused by the parameterless overload,
        /// the rescan button and the checkbox; null until the first call.
        /// </summary>
        private string[] cacheConnectedDevicePaths;

        public IndividualUnitPlugin(Ads7SeriesDevice device, IEvalBoardExcludeCollection evalBoardExcludeListCollection)
        {
            this.device = device;
            this.evalBoardExcludeListCollection = evalBoardExcludeListCollection;
            InitializeComponent();
            InitializeComponentLocal();
        }

        /// <summary>
        /// Closes a still-open debug dialog once this control's window handle is destroyed.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            if (advDebug != null)
            {
                advDebug.Close();
            }
        }

        /// <summary>
        /// Hardware models told apart by the device friendly name.
        /// </summary>
        enum eADS7HardwareModel
        {
            Unknown,
            ADS7_V1,
            ADS7_V2,
            ADS8_V1,
        }

        /// <summary>
        /// Recomputed on each read by a case-insensitive substring search of the friendly name,
        /// checked in the order ADS7-V1, ADS7-V2, ADS8-V1, so the first match wins. For example, a
        /// name containing "ads7-v2" yields ADS7_V2, and a name containing none of the three yields
        /// Unknown.
        /// </summary>
        eADS7HardwareModel HardwareModel
        {
            get
            {
                if (device.FriendlyName.ToLowerInvariant().Contains("ADS7-V1".ToLowerInvariant()))
                    return eADS7HardwareModel.ADS7_V1;
                if (device.FriendlyName.ToLowerInvariant().Contains("ADS7-V2".ToLowerInvariant()))
                    return eADS7HardwareModel.ADS7_V2;
                if (device.FriendlyName.ToLowerInvariant().Contains("ADS8-V1".ToLowerInvariant()))
                    return eADS7HardwareModel.ADS8_V1;
                return eADS7HardwareModel.Unknown;
            }
        }

        public override IDataVector[] DataFilesI
        {
            get { return availableFilesI.ToArray(); }
            // The setter replaces the list contents and passes a fresh array to the current eval
            // board panel, if any; a panel created later receives the list at creation.
            set
            {
                availableFilesI.Clear();
                foreach (var f in value)
                    availableFilesI.Add(f);
                if (evalBoard != null)
                    evalBoard.DataFilesI = availableFilesI.ToArray();
            }
        }

        public override IDataVector[] DataFilesQ
        {
            get { return availableFilesQ.ToArray(); }
            // Same as DataFilesI, for the Q vectors.
            set
            {
                availableFilesQ.Clear();
                foreach (var f in value)
                    availableFilesQ.Add(f);
                if (evalBoard != null)
                    evalBoard.DataFilesQ = availableFilesQ.ToArray();
            }
        }

        public override bool StopCommunicating
        {
            get { return stopCommunication; }
        }

        public override EvalBoardDeviceUserControl EvalBoardDevice
        {
            get { return evalBoard; }
            // The panel is created and owned here, so assigning it from outside throws
            // NotSupportedException.
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Hides the base Index. The value is always stored, but the group box title changes only
        /// for values above zero and a known model. For example, 3 on an ADS8-V1 gives "ADS8-V1
        /// Unit 3", while an Unknown model leaves the title as it is.
        /// </summary>
        public new int Index
        {
            get { return index; }
            set
            {
                index = value;
                if (index > 0)
                {
                    if (HardwareModel == eADS7HardwareModel.ADS7_V1)
                    {
                        this.groupBox1.Text = "ADS7-V1 Unit " + index;
                    }
                    else if (HardwareModel == eADS7HardwareModel.ADS7_V2)
                    {
                        this.groupBox1.Text = "ADS7-V2 Unit " + index;
                    }
                    else if (HardwareModel == eADS7HardwareModel.ADS8_V1)
                    {
                        this.groupBox1.Text = "ADS8-V1 Unit " + index;
                    }
                }
            }
        }

        public override void RefreshEvalBoards()
        {
            // Repeats the last refresh using the cached paths.
            RefreshEvalBoards(cacheConnectedDevicePaths);
        }

        public override void RefreshEvalBoards(string[] connectedDevicePaths)
        {
            // Calls from other threads are marshalled synchronously to the UI thread, because the
            // combo box and panel are touched below.
            if (InvokeRequired)
            {
                Invoke(new Action(()=> RefreshEvalBoards(connectedDevicePaths))); 
                return;
            }
            cacheConnectedDevicePaths = connectedDevicePaths;

            // The selected item is captured before the list is cleared, so it can be matched again
            // by resource name afterwards.
            EvalBoardComboBoxItem selectedEvalBoard = null;
            if (comboBox_evalBoard.SelectedIndex > -1)
                selectedEvalBoard =
                    comboBox_evalBoard.Items.OfType<EvalBoardComboBoxItem>().Skip(comboBox_evalBoard.SelectedIndex).
                        FirstOrDefault();

            comboBox_evalBoard.Items.Clear();

            bool reDetect = false;

            EvalBoardInfo eb1Info;
            // A slot with no info, or whose part number is in the exclude collection, becomes
            // "None" and is ignored; "Unknown" and empty part numbers are ignored too.
            string part_number =
                device.EvalBoardInfos.TryGetValue("P1", out eb1Info) ? eb1Info.PartNumber
                : "None";
            part_number = evalBoardExcludeListCollection.Contains(part_number) ? "None" : part_number;

            EvalBoardInfo eb2Info;
            string part_number_P2 =
                device.EvalBoardInfos.TryGetValue("P2", out eb2Info) ? eb2Info.PartNumber
                : "None";
            part_number_P2 = evalBoardExcludeListCollection.Contains(part_number_P2) ? "None" : part_number_P2;

            if (!string.IsNullOrEmpty(part_number) && part_number != "None" && part_number != "Unknown")
            {
                reDetect = true;
                // The P1 board is appended as an extra device path. For example, 3 incoming paths
                // give an array of 4 with "ADS7-V2\Unit2\P1\<part>" at index 3 for device index 2.
                var cpdp = new string[connectedDevicePaths.Length + 1];
                connectedDevicePaths.CopyTo(cpdp, 0);
                if (HardwareModel == eADS7HardwareModel.ADS7_V1)
                {
                    cpdp[cpdp.Length - 1] = "ADS7-V1\\Unit" + device.DeviceIndex + @"\P1\" + part_number;
                }
                else if (HardwareModel == eADS7HardwareModel.ADS7_V2)
                {
                    cpdp[cpdp.Length - 1] = "ADS7-V2\\Unit" + device.DeviceIndex + @"\P1\" + part_number;
                }
                else if (HardwareModel == eADS7HardwareModel.ADS8_V1)
                {
                    cpdp[cpdp.Length - 1] = "ADS8-V1\\Unit" + device.DeviceIndex + @"\P1\" + part_number;
                }
                connectedDevicePaths = cpdp;
            }

            // The P2 slot is added only for the ADS7-V1 model, the same way as P1 and after it.
            if (HardwareModel == eADS7HardwareModel.ADS7_V1 && !string.IsNullOrEmpty(part_number_P2) && part_number_P2 != "None" && part_number_P2 != "Unknown")
            {
                reDetect = true;
                var cpdp = new string[connectedDevicePaths.Length + 1];
                connectedDevicePaths.CopyTo(cpdp, 0);
                cpdp[cpdp.Length - 1] = "ADS7-V1\\Unit" + device.DeviceIndex + @"\P2\" + part_number_P2;
                connectedDevicePaths = cpdp;
            }


            // Plugins are searched only when at least one slot produced a path; otherwise the
            // combo box stays empty.
            if (reDetect)
                foreach (var plugin in new PluginFinder<IEvalBoardInterface>("DortaTor.IXNEBEX.EvalBoard.", new object[] { device }).Plugins)
                {
                    // A plugin is skipped unless one of its compatible pattern generator names
                    // exactly equals the friendly name; if reading that list throws, the plugin is
                    // not skipped.
                    try
                    {
                        var comp = false;
                        foreach (var cpg in plugin.CompatiblePatternGenerators)
                            if (device.FriendlyName == cpg)
                            {
                                comp = true;
                                break;
                            }
                        if (!comp)
                            continue;
                    }
                    catch (Exception)
                    {
                    }
                    // Each attached board becomes one combo item paired with its plugin.
                    var boards = plugin.GetAttachedEvalBoards(connectedDevicePaths);

                    if (boards != null && boards.Length > 0)
                    {
                        foreach (var eb in boards)
                        {
                            comboBox_evalBoard.Items.Add(new EvalBoardComboBoxItem(plugin, eb));
                        }
                    }

                    // The plugin's unconnected placeholder board is listed only when hiding
                    // disconnected boards is off.
                    if (!checkBox_hideDisconnected.Checked)
                    {
                        if (plugin.UnconnectedEvalBoard != null)
                            comboBox_evalBoard.Items.Add(
                                new EvalBoardComboBoxItem(plugin, plugin.UnconnectedEvalBoard));
                    }
                }
            // restore highlighted selection as much as possible on redetect:
            if (selectedEvalBoard != null && comboBox_evalBoard.Items.Count > 0)
            {
                // Items are matched by resource name; the loop has no break, so the last match
                // ends up selected. Setting SelectedItem in code does not raise
                // SelectionChangeCommitted, so the panel is rebuilt explicitly, and only when the
                // display text changed.
                foreach (EvalBoardComboBoxItem eb in comboBox_evalBoard.Items)
                {
                    if (eb.Device.ResourceName == selectedEvalBoard.Device.ResourceName)
                    {
                        comboBox_evalBoard.SelectedItem = eb;
                        if ((eb).ToString() != (selectedEvalBoard).ToString())
                            comboBox_evalBoard_SelectionChangeCommitted(comboBox_evalBoard, null);
                    }
                }
            }
            // just select item 0 if none is selected:
            if (comboBox_evalBoard.SelectedItem == null && comboBox_evalBoard.Items.Count > 0)
            {
                // Setting SelectedIndex does not raise the event either, so the panel is
                // configured directly.
                comboBox_evalBoard.SelectedIndex = 0;
                comboBox_evalBoard_SelectionChangeCommitted(comboBox_evalBoard, null);
            }
        }

        // ReSharper disable once AsyncVoidMethod
        async void comboBox_evalBoard_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // ConfigureAwait(true) keeps the continuation on the UI thread, where the panel's
            // controls live.
            await ConfigureEvalBoardPanel().ConfigureAwait(true);
        }
        /// <summary>
        /// Builds the panel for the selected item. The old panel is removed before it is disposed;
        /// the removal raises ControlRemoved, which shows label_noboards, and adding the new panel
        /// raises ControlAdded, which hides it.
        /// </summary>
        async System.Threading.Tasks.Task ConfigureEvalBoardPanel()
        {
            if (evalBoard != null)
            {
                splitContainer1.Panel2.Controls.Remove(evalBoard);
                evalBoard.Dispose();
                evalBoard = null;
            }
            var item = (EvalBoardComboBoxItem)comboBox_evalBoard.SelectedItem;
            // The plugin creates the panel for the chosen board. It receives the current data
            // vectors and the full width of Panel2, and is anchored left, right and top so it
            // stretches with the panel.
            evalBoard = item.Interface.GenerateUI(item.Device, this);
            evalBoard.DataFilesI = DataFilesI;
            evalBoard.DataFilesQ = DataFilesQ;
            evalBoard.Dock = DockStyle.None;
            evalBoard.Width = splitContainer1.Panel2.Width;
            evalBoard.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            evalBoard.Padding = new Padding(5, 0, 5, 0);
            splitContainer1.Panel2.Controls.Add(evalBoard);

            // Grow this control if the eval board panel is taller than the separator.
            int delta = evalBoard.Height - panel_separator.Height;
            // The control only ever grows here. A 250-pixel panel against the 170-pixel separator
            // gives a delta of 80, so Height rises by 80; a shorter panel leaves Height unchanged.
            if (delta > 0)
                Height += delta;

            // With an image already loaded, the end handler runs directly, so the panel is
            // initialized and enabled without a reload.
            if (device.IsFpgaImageLoaded)
                OnFpgaImageLoadEnd(true);
            else
                await LoadFpgaImageAsync(item.Device.DisplayName).ConfigureAwait(true);
        }

        /// <summary>
        /// MouseDown and MouseUp together give the arrow a pressed look.
        /// </summary>
        void pictureBox_showHide_MouseDown(object sender, MouseEventArgs e)
        {
            pictureBox_showHide.BackColor = Color.FromName("ControlDark");
        }

        void pictureBox_showHide_MouseUp(object sender, MouseEventArgs e)
        {
            pictureBox_showHide.BackColor = Color.FromName("Control");
        }

        void pictureBox_showHide_MouseClick(object sender, MouseEventArgs e)
        {
            // The arrow image tracks the state: a left arrow while Panel1 shows, a right arrow
            // while it is collapsed.
            if (splitContainer1.Panel1Collapsed)
            {
                splitContainer1.Panel1Collapsed = false;
                pictureBox_showHide.Image = Resources.DoubleLeftArrowHS;
            }
            else
            {
                splitContainer1.Panel1Collapsed = true;
                pictureBox_showHide.Image = Resources.DoubleRightArrowHS;
            }
        }

        void splitContainer1_Panel2_Resize(object sender, EventArgs e)
        {
        }

        void checkBox_hideDisconnected_CheckedChanged(object sender, EventArgs e)
        {
            // Rebuilds the list from the cached paths, so unconnected placeholders are added or
            // dropped; errors are traced, not shown.
            try
            {
                RefreshEvalBoards(cacheConnectedDevicePaths);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Something went wrong refreshing attached boards:" + Environment.NewLine + exc);
            }
        }

        // Load FPGA image
        private async Task LoadFpgaImageAsync(string deviceName)
        {
            // The image path is built from the application base directory, the friendly name with
            // hyphens removed (for example "ADS7-V2" becomes "ADS7V2"), and the board's display
            // name.
            var fpgaFilePath = HsdacFpga.GetFpgaImageFilePath(AppDomain.CurrentDomain.BaseDirectory, device.FriendlyName.Replace("-", string.Empty), deviceName);
            // Without a path the error text is shown at once, and the controls are not disabled in
            // this case.
            if (string.IsNullOrEmpty(fpgaFilePath) || string.IsNullOrWhiteSpace(fpgaFilePath))
            {
                OnFpgaImageLoadEnd(false);
                return;
            }
            OnFpgaImageLoadStart();
            var loaded = false;
            try
            {
                // The load runs on the thread pool so the UI stays responsive.
                // ConfigureAwait(true) brings the result back to the UI thread, where
                // OnFpgaImageLoadEnd touches controls. An exception counts as a failed load.
                loaded = await Task.Run<bool>(new Func<bool>(() =>
                device.LoadFpgaImage(fpgaFilePath))).ConfigureAwait(true);
            }
            catch (Exception excep)
            {
                Trace.WriteLine("Something went wrong during firmware update:" + Environment.NewLine + excep.Message);
                loaded = false;
            }
            OnFpgaImageLoadEnd(loaded);
        }

        /// <summary>
        /// Locks the selection, rescan and debug controls and the eval board panel, so nothing
        /// reconfigures the board during the load; evalBoard must already exist.
        /// </summary>
        void OnFpgaImageLoadStart()
        {
            comboBox_evalBoard.Enabled = false;
            checkBox_hideDisconnected.Enabled = false;
            button_advancedDebug.Enabled = false;
            button_Rescan.Enabled = false;
            evalBoard.Enabled = false;
            configProgressBar.Visible = true;
            lConfig.Text = "Configuration In Progress:";
            lConfig.ForeColor = Color.Black;
            lConfig.Visible = true;
        }

        /// <summary>
        /// On success the label shows the configuration build date, and the panel is initialized
        /// before it is enabled. On failure the label turns red and the panel stays disabled. The
        /// other controls are re-enabled in both cases.
        /// </summary>
        void OnFpgaImageLoadEnd(bool successfullyLoaded)
        {
            configProgressBar.Visible = false;

            lConfig.ForeColor = successfullyLoaded ? Color.Black : Color.Red;
            lConfig.Text = successfullyLoaded ? "Configuration Version: " + device.ConfigurationBuildDate.ToShortDateString() : "Error Loading FPGA Image";
            if (successfullyLoaded)
            {
                evalBoard.InitializePanelAfterFpgaImageIsLoaded();
                evalBoard.Enabled = true;
            }
            checkBox_hideDisconnected.Enabled = true;
            button_advancedDebug.Enabled = true;
            button_Rescan.Enabled = true;
            comboBox_evalBoard.Enabled = true;
        }

        private void button_advancedDebug_Click(object sender, EventArgs e)
        {
            // stopCommunication stays raised while the modal dialog is open. The dialog is closed
            // and cleared in finally, even when ShowDialog2 throws.
            if ((HardwareModel == eADS7HardwareModel.ADS7_V1) || (HardwareModel == eADS7HardwareModel.ADS7_V2))
            {
                this.stopCommunication = true;
                advDebug = new AdvDbg.ADS7Vx.Form_advancedDebug(device);
                AdvancedDebugReturnEnum result = AdvancedDebugReturnEnum.Default;
                try
                {
                    result = ((AdvDbg.ADS7Vx.Form_advancedDebug)advDebug).ShowDialog2(this);
                }
                catch (Exception exception)
                {
                    Trace.WriteLine(exception.Message);
                }
                finally
                {
                    advDebug.Close();
                    advDebug = null;
                }
                // After a reset request stopCommunication stays true. A power cycle is confirmed
                // by the user first and goes through the ADS7V1Driver cast. Otherwise the flag
                // follows the panel and becomes false again only if the eval board panel is
                // enabled.
                if (result == AdvancedDebugReturnEnum.ResetRequested)
                {
                    device.Ads7SeriesDriver.RestartDevice();
                }
                else if (result == AdvancedDebugReturnEnum.PowerCycleRequested)
                {
                    if (MessageBox.Show("Power to the board will be turned off for approximately 4 seconds and then restored. Continue?", "Power Cycle", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                    {
                        ((ADS7V1Driver)device.Ads7SeriesDriver).PowerCycleBoard();
                    }
                }
                else if (this.EvalBoardDevice != null)
                {
                    this.stopCommunication = !this.EvalBoardDevice.Enabled;                    
                }
            }
            else if (HardwareModel == eADS7HardwareModel.ADS8_V1)
            {
                // Same flow for the ADS8 model, except that both reset and power cycle requests
                // restart the device, with no confirmation.
                this.stopCommunication = true;
                advDebug = new AdvDbg.ADS8Vx.Form_advancedDebug(device);
                AdvancedDebugReturnEnum result = AdvancedDebugReturnEnum.Default;

                try
                {
                    result = ((AdvDbg.ADS8Vx.Form_advancedDebug)advDebug).ShowDialog2(this);
                }
                catch
                {
                }
                finally
                {
                    advDebug.Close();
                    advDebug = null;
                }
                if (result == AdvancedDebugReturnEnum.ResetRequested)
                {
                    device.Ads7SeriesDriver.RestartDevice();
                }
                else if (result == AdvancedDebugReturnEnum.PowerCycleRequested)
                {
                    device.Ads7SeriesDriver.RestartDevice();
                }
                else if (this.EvalBoardDevice != null)
                {
                    this.stopCommunication = !this.EvalBoardDevice.Enabled;                                        
                }
            }
            else
                MessageBox.Show("Not implemented for " + HardwareModel.ToString() + ".");
        }

        /// <summary>
        /// Replaces the designer's no-boards text with one that names this device's friendly name.
        /// </summary>
        private void InitializeComponentLocal()
        {
            label_noboards.Text =
            "No compatible evaluation boards are connected to this " + device.FriendlyName + ". Please connect a compatible evaluation board to the FMC connector.";
        }

        private void IndividualUnitPlugin_Load(object sender, EventArgs e)
        {
            // Setting Index here sets the group box title. The hide-disconnected checkbox is
            // hidden but keeps its designer default of checked, so unconnected placeholders cannot
            // be switched on from this panel.
            Index = device.DeviceIndex;
            checkBox_hideDisconnected.Visible = false;
        }

        private void splitContainer1_Panel2_ControlAdded(object sender, ControlEventArgs e)
        {
            label_noboards.Visible = false;
        }

        private void splitContainer1_Panel2_ControlRemoved(object sender, ControlEventArgs e)
        {
            // The label is shown only once its handle exists.
            if (label_noboards.IsHandleCreated)
                label_noboards.Visible = true;
        }

        private void button_Rescan_Click(object sender, EventArgs e)
        {
            try
            {
                // Reuses the paths cached by the last RefreshEvalBoards call; errors are traced.
                RefreshEvalBoards(cacheConnectedDevicePaths);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Something went wrong refreshing attached boards:" + Environment.NewLine + exc);
            }
        }

        private async void bReloadFPGA_Click(object sender, EventArgs e)
        {
            try
            {
                // Reloads the image for the selected board even when one is already loaded; with
                // no selection the click does nothing.
                var item = (EvalBoardComboBoxItem)comboBox_evalBoard.SelectedItem;
                if (item == null)
                    return;
                await LoadFpgaImageAsync(item.Device.DisplayName).ConfigureAwait(true);

            }
            catch (Exception excep)
            {
                Trace.WriteLine("Something went wrong during firmware update:" + Environment.NewLine + excep);
            }
        }

        /// <summary>
        /// Power is switched off, held off for 500 ms, then switched back on. Each driver call runs
        /// off the UI thread. Any exception is caught here.
        /// </summary>
        private async void bResetFMCPowerSupplies_Click(object sender, EventArgs e)
        {
            try
            {
                Task task = Task.Run(new Action(() => device.Ads7SeriesDriver.DisableFMCSupply()));
                await task.ConfigureAwait(true);
                await Task.Delay(500).ConfigureAwait(true);
                Task task2 = Task.Run(new Action(() => device.Ads7SeriesDriver.EnableFMCSupply()));
                await task2.ConfigureAwait(true);
            }
            catch (Exception excep)
            {
                Trace.WriteLine("Something went wrong during firmware update:" + Environment.NewLine + excep);
            }
        }

        private async void bTurnOffFMCPower_Click(object sender, EventArgs e)
        {
            try
            {
                // Switches the FMC supply off and leaves it off.
                Task task = Task.Run(new Action(() => device.Ads7SeriesDriver.DisableFMCSupply()));
                await task.ConfigureAwait(true);
            }
            catch (Exception excep)
            {
                Trace.WriteLine("Something went wrong during firmware update:" + Environment.NewLine + excep);
            }
        }

        private void bResetFPGA_Click(object sender, EventArgs e)
        {
            // The soft reset register is written only when an FPGA image is loaded; otherwise the
            // click does nothing.
            if (device.IsFpgaImageLoaded)
                device.WriteRegister(FPGARegisterMap.SOFTRESET.Address, 0xAA);
        }


    }
}
