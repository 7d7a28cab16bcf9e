/*
 * Shows one ADS7 unit: it lists the evaluation boards found on its FMC connectors, hosts the
 * selected board's own UI in the right panel of the split container, and downloads port
 * configurations to the device. The constructor checks the firmware and subscribes to device
 * events. RefreshEvalBoards rebuilds the board list from the cached device paths plus the detected
 * FMC modules, then calls comboBox_evalBoard_SelectionChangeCommitted to swap in a board UI. That
 * method matches any configuration already loaded on the device or starts a download through
 * comboBox_portConfiguration_SelectionChangeCommitted. Device events can arrive off the UI thread,
 * so the download and status handlers marshal through Invoke before touching controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Hardware.ADS7.Properties;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.IXNEBEX.UI;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    public partial class IndividualUnitPlugin : IndividualUnitControl
    {
        /// <summary>
        /// The ADS7 hardware this control shows, set once in the constructor by casting the generic
        /// device.
        /// </summary>
        private ADS7Device device;
        /// <summary>
        /// Backing store for Index; it only affects the group box caption.
        /// </summary>
        private int index;
        /// <summary>
        /// The UI built by the selected plugin, which is also a control placed in Panel2. It is
        /// disposed and replaced on every board selection, and it is null until the first one.
        /// </summary>
        private IEvalBoardDevice EvalBoard;
        /// <summary>
        /// Reported through StopCommunicating. It is true while the advanced/debug dialog is open
        /// and after a forced restart for a firmware update.
        /// </summary>
        private bool stopCommunication;

        /// <summary>
        /// If the ADS7 firmware needs an update, this flag will be true and operation of the ADS7 will be disabled.
        /// </summary>
        private bool FirmwareUpdateRequired;



        /// <summary>
        /// Raised from IndividualUnitPlugin_Resize with this control as the argument.
        /// </summary>
        public override event dIndividualUnitControlEvent SizeChanged;


        /// <summary>
        /// Raised at the end of every board selection, after the new board UI and its port
        /// configuration have been set up.
        /// </summary>
        public override event dIndividualUnitControlEvent EvaluationBoardChanged;
        /// <summary>
        /// Raised when the device reports that it was disconnected.
        /// </summary>
        public override event dHardwareRemoved HardwareRemoved;


        /// <summary>
        /// Callers must pass an ADS7Device; any other IHardwareDevice fails the cast below.
        /// </summary>
        public IndividualUnitPlugin(IHardwareDevice device)
        {
            InitializeComponent();
            this.device = (ADS7Device) device;

            // An ADS7-V2 whose build date demands a forced update first stops the device status
            // thread, then either restarts or is locked out.
            if ((this.device.HardwareModel == ADS7Device.eADS7HardwareModel.ADS7_V2)
                && (ADS7_V2MinimumFirmware.IsForcedFirmwarUpdateRequired(this.device.FirmwareBuildDate)))
            {
                ((ADS7Device) device).StopStatusThread();

                // If a configuration is loaded, the user is told, the device is restarted and the
                // application is asked to exit. Otherwise the unit stays open, but board selection
                // is blocked by FirmwareUpdateRequired.
                if (((ADS7Device) device).IsAConfigLoaded(true))
                {
                    MessageBox.Show(
                        "An ADS7-V2 firmware update is required. IXNEBEXDownloader needs to be restarted to prepare for the update.",
                        "ADS7-V2 Firmware Update");
                    // Set before the restart so StopCommunicating reports true to whoever polls it
                    // during shutdown.
                    stopCommunication = true;
                    this.device.RestartDevice();
                    // Application.Exit returns to the caller, so the subscriptions below still
                    // run.
                    Application.Exit();
                }
                else
                {
                    FirmwareUpdateRequired = true;
                }
            }

            // Polling must be on for RefreshEvalBoards to do anything; it returns at once when
            // DoPolling is false.
            this.device.DoPolling = true;
            // These handlers may be called from device threads. The ones that touch controls use
            // Invoke.
            device.DownloadConfigurationAsyncCompleted += device_DownloadConfigurationAsyncCompleted;
            device.DownloadConfigurationAsyncError += device_DownloadConfigurationAsyncError;
            device.DownloadConfigurationStatusUpdate += device_DownloadConfigurationStatusUpdate;
            device.SynchronizationModeChanged += device_SynchronizationModeChanged;
            this.device.EvalBoardConnectedChanged += device_EvalBoardConnectedChanged;
            this.device.HardwareDisconnected += device_HardwareDisconnected;
            ((ADS7_JESD204Interface) device.JESD204).LineRateChanged += LineRateChanged;

            // A V1 build date outside the closed range [MinimumFirmwareVersion,
            // MaximumFirmwareVersion] blocks use. A date just below the minimum or just above the
            // maximum both set the flag.
            if ((this.device.HardwareModel == ADS7Device.eADS7HardwareModel.ADS7_V1) &&
               ((this.device.FirmwareBuildDate < ADS7_V1MinimumFirmware.MinimumFirmwareVersion) || (this.device.FirmwareBuildDate > ADS7_V1MinimumFirmware.MaximumFirmwareVersion)))
            {
                FirmwareUpdateRequired = true;
            }

            // Same range test for V2. This catches dates that do not trigger the forced restart
            // above but are still out of range.
            if ((this.device.HardwareModel == ADS7Device.eADS7HardwareModel.ADS7_V2) &&
               ((this.device.FirmwareBuildDate < ADS7_V2MinimumFirmware.MinimumFirmwareVersion) || (this.device.FirmwareBuildDate > ADS7_V2MinimumFirmware.MaximumFirmwareVersion)))
            {
                FirmwareUpdateRequired = true;
            }


        }

        /// <summary>
        /// Warns only when a reset is required and has not already happened. For (true, false) it
        /// shows the warning; for (true, true) or (false, any) it does nothing.
        /// </summary>
        void LineRateChanged(bool TransceiverResetRequired, bool TransceiverResetOccured)
        {
            if (TransceiverResetRequired)
            {
                if (TransceiverResetOccured)
                    return;

                MessageBox.Show(
                    "The reference clock to the serial transceivers has changed. The transceivers need to be reset in order to operate at the new clock rate.",
                    "SERDES Clock", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Forwards the device disconnect to listeners of HardwareRemoved, if there are any.
        /// </summary>
        private void device_HardwareDisconnected()
        {
            if (HardwareRemoved != null)
            {
                HardwareRemoved();
            }
        }

        /// <summary>
        /// The connected flag is ignored. Invoke moves the rebuild onto the UI thread, and the
        /// parameterless overload reuses the last cached device paths.
        /// </summary>
        void device_EvalBoardConnectedChanged(bool EvalBoardConnected)
        {
            Invoke(new MethodInvoker(() => { RefreshEvalBoards(); }));
        }


        /// <summary>
        /// The mode is shown by its enum name, for example replacing the designer's initial
        /// "Single".
        /// </summary>
        void device_SynchronizationModeChanged(HardwareDeviceTypes.SynchronizationModeE NewMode)
        {
            textBox_multisync.Invoke(new MethodInvoker(() => { textBox_multisync.Text = NewMode.ToString(); }));
        }

        /// <summary>
        /// Alias for the control's BackColor.
        /// </summary>
        public Color BackgroundColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }


        /// <summary>
        /// Forwards to the hosted board UI, so a board must already have been selected.
        /// </summary>
        public override bool FixedVectorSource
        {
            get { return EvalBoard.FixedVectorSource; }
            set { EvalBoard.FixedVectorSource = value; }
        }

        public override string FixedVectorSourceILabel
        {
            get { return EvalBoard.FixedVectorSourceILabel; }
            set { EvalBoard.FixedVectorSourceILabel = value; }
        }

        public override string FixedVectorSourceQLabel
        {
            get { return EvalBoard.FixedVectorSourceQLabel; }
            set { EvalBoard.FixedVectorSourceQLabel = value; }
        }


        /// <summary>
        /// Keeps the I-channel vectors on this control so they outlive board swaps; each new board
        /// UI receives them during selection.
        /// </summary>
        private List<DataVector> available_filesI = new List<DataVector>();

        /// <summary>
        /// The getter returns a fresh array. The setter copies the elements into the list and
        /// pushes them to the current board UI, if there is one.
        /// </summary>
        public override DataVector[] DataFilesI
        {
            get { return available_filesI.ToArray(); }
            set
            {
                available_filesI.Clear();
                foreach (DataVector d in value)
                    available_filesI.Add(d);
                if (EvalBoard != null)
                    EvalBoard.DataFilesI = available_filesI.ToArray();
            }
        }

        /// <summary>
        /// Q-channel counterpart of available_filesI, kept and forwarded the same way.
        /// </summary>
        private List<DataVector> available_filesQ = new List<DataVector>();

        /// <summary>
        /// Same copy-then-forward behaviour as DataFilesI, for the Q channel.
        /// </summary>
        public override DataVector[] DataFilesQ
        {
            get { return available_filesQ.ToArray(); }
            set
            {
                available_filesQ.Clear();
                foreach (DataVector d in value)
                    available_filesQ.Add(d);
                if (EvalBoard != null)
                    EvalBoard.DataFilesQ = available_filesQ.ToArray();
            }
        }

        /// <summary>
        /// Like the properties below, this forwards straight to the hosted board UI and needs a
        /// selected board.
        /// </summary>
        public override bool PlayControlsVisible
        {
            get { return EvalBoard.PlayControlsVisible; }
            set { EvalBoard.PlayControlsVisible = value; }
        }

        public override bool DownloadButtonVisible
        {
            get { return EvalBoard.DownloadButtonVisible; }
            set { EvalBoard.DownloadButtonVisible = value; }
        }

        public override int NumberOfChannels
        {
            get { return EvalBoard.NumberOfChannels; }
            set { EvalBoard.NumberOfChannels = value; }
        }

        /// <summary>
        /// Sample data held by the current board UI. The layout of the two dimensions is defined by
        /// that board.
        /// </summary>
        public double[,] Data
        {
            get { return EvalBoard.Data; }
        }

        /// <summary>
        /// True while communication should pause: during the advanced/debug dialog or after a
        /// forced firmware restart.
        /// </summary>
        public override bool StopCommunicating
        {
            get { return stopCommunication; }
        }

        /// <summary>
        /// The board can only change through the board combo box; assigning here always throws.
        /// </summary>
        public override IEvalBoardDevice EvalBoardDevice
        {
            get { return EvalBoard; }
            set { throw new NotSupportedException(); }
        }

        #region GUI events

        /// <summary>
        /// Together with MouseUp, darkens the icon background while the button is held, giving a
        /// pressed look.
        /// </summary>
        private void pictureBox_blinkLED_MouseDown(object sender, MouseEventArgs e)
        {
            pictureBox_blinkLED.BackColor = Color.FromName("ControlDark");
        }

        private void pictureBox_blinkLED_MouseUp(object sender, MouseEventArgs e)
        {
            pictureBox_blinkLED.BackColor = Color.FromName("Control");
        }

        /// <summary>
        /// Keeps the icon in step with Enabled, which board selection sets from the board's
        /// CanBlink.
        /// </summary>
        private void pictureBox_blinkLED_EnabledChanged(object sender, EventArgs e)
        {
            if (pictureBox_blinkLED.Enabled)
            {
                pictureBox_blinkLED.Image = Resources.blink;
            }
            else
            {
                pictureBox_blinkLED.Image = Resources.blink_disabled;
            }
        }

        /// <summary>
        /// Also called directly by RefreshEvalBoards with a null event argument, so it relies only
        /// on the combo box's selected item.
        /// </summary>
        private void comboBox_evalBoard_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // The old board UI is removed from Panel2 before disposal. The removal fires
            // ControlRemoved, which briefly shows the no-boards label.
            if (EvalBoard != null)
            {
                splitContainer1.Panel2.Controls.Remove(EvalBoard);
                EvalBoard.Dispose();
                EvalBoard = null;
            }
            EvalBoardComboBoxItem selectedBoard = (EvalBoardComboBoxItem) comboBox_evalBoard.SelectedItem;
            // The chosen plugin builds a new UI for the referenced board, with this control as its
            // host.
            EvalBoard = selectedBoard.Interface.GenerateUI(
                selectedBoard.Device, this);

            // The board stays disabled until a configuration is matched or downloaded;
            // doneLoadConfig enables it.
            EvalBoard.Enabled = false;
            EvalBoard.DataFilesI = DataFilesI;
            EvalBoard.DataFilesQ = DataFilesQ;
            ((Control)EvalBoard).SizeChanged += EvalBoard_SizeChanged;
            splitContainer1.Panel2.Controls.Add(EvalBoard);
            // Called by hand to fit the new board's width to Panel2 at once, without waiting for a
            // resize.
            splitContainer1_Panel2_Resize(null, null);

            pictureBox_blinkLED.Enabled = EvalBoard.CanBlink;
            // Keeps the surrounding frame and swaps only the content height. With Height 218,
            // split container 176 and board 300, the new Height is 218 - 176 + 300 = 342.
            Height = Height - splitContainer1.Height + ((Control)EvalBoard).Height;


            // The port list always comes from the current board, so a previous board's entries
            // never remain.
            comboBox_portConfiguration.Items.Clear();
            if (EvalBoard.ValidPortConfigurations != null)
                comboBox_portConfiguration.Items.AddRange(EvalBoard.ValidPortConfigurations);


            // Check to see if a data configuration was already loaded onto the FPGA
            string CurrentConfig = device.CurrentConfiguration;
            // When this stays true, the list is searched for the configuration the device reports
            // as loaded.
            bool searchLoadedConfig = true;
            // An empty name means the FPGA could not be queried. A zero version or zero build date
            // from the firmware is then read as nothing loaded, and the search is skipped.
            if (CurrentConfig == "")
            {
                // If software couldn't query the FPGA for the loaded configuration then use the information
                // read by the firmware.
                if (device.ConfigurationVersion.Equals(new Version(0, 0, 0, 0)) ||
                    device.ConfigurationBuildDate.Equals(new DateTime(0)))
                {
                    // Nothing is loaded yet, so the user may pick a configuration.
                    comboBox_portConfiguration.Enabled = true;
                    searchLoadedConfig = false;
                }
            }

            if (searchLoadedConfig)
            {
                for (int ii = 0; ii < comboBox_portConfiguration.Items.Count; ii++)
                {
                    PortConfiguration item = (PortConfiguration) comboBox_portConfiguration.Items[ii];
                    // Upper-cased file name without folder or last extension. For example,
                    // "C:\cfg\ABC.ADS7V2" gives "ABC".
                    string name = Path.GetFileNameWithoutExtension(item.FileName).ToUpper();
                    bool match = false;

                    // Exact full-path match, ignoring case.
                    if (item.FileName.ToUpper() == CurrentConfig.ToUpper())
                        match = true;

                    // The reported name equals the bare file name, for example "ABC" against
                    // "ABC".
                    if (name == CurrentConfig.ToUpper())
                        match = true;

                    // Strips one more extension from the file name. "ABC.V2.bin" becomes "ABC.V2"
                    // and then "ABC", so it matches a reported "ABC".
                    if (name.LastIndexOf('.') > 0)
                    {
                        if (name.Substring(0, name.LastIndexOf('.')) == CurrentConfig.ToUpper())
                            match = true;
                    }

                    // Strips the extension from the reported name. A reported "ABC.bit" becomes
                    // "ABC" and matches the file "ABC.ADS7V2".
                    if (CurrentConfig.LastIndexOf('.') > 0)
                    {
                        if (name.ToUpper() == CurrentConfig.Substring(0, CurrentConfig.LastIndexOf('.')).ToUpper())
                            match = true;
                    }

                    if (match)
                    {
                        comboBox_portConfiguration.SelectedIndex = ii;
                        // Treats the configuration already on the FPGA as if it had just been
                        // downloaded. This fills in the date label, tells the board which
                        // configuration is loaded, and enables the board.
                        device_DownloadConfigurationAsyncCompleted(device.ConfigurationVersion,
                                                                   device.ConfigurationBuildDate);
                        break;
                    }
                }
            }

            // If there is only one configuration available and it is a real configuration, activate it
            if ((comboBox_portConfiguration.Items.Count == 1)
                && (comboBox_portConfiguration.SelectedIndex == -1)
                && (((PortConfiguration) (comboBox_portConfiguration.Items[0])).FileName != ""))
            {
                // With no match and exactly one entry that has a real file, that entry is
                // downloaded at once. The download handler then disables the controls until it
                // finishes.
                comboBox_portConfiguration.SelectedIndex = 0;
                comboBox_portConfiguration_SelectionChangeCommitted(null, null);
            }
            else
            {
                // In every other case the user chooses, including when a match was found above.
                comboBox_portConfiguration.Enabled = true;
            }


            // Listeners see the new board only after its configuration state has been settled.
            if (EvaluationBoardChanged != null)
                EvaluationBoardChanged(this);
        }


        /// <summary>
        /// Uses the same frame-preserving formula as board selection, so the control tracks the
        /// board UI's height.
        /// </summary>
        private void EvalBoard_SizeChanged(object sender, EventArgs e)
        {
            //If the size of the UI control changes, update the size of this unit plug-in as well
            Height = Height - splitContainer1.Height + ((Control)EvalBoard).Height;
        }

        private void pictureBox_showHide_MouseDown(object sender, MouseEventArgs e)
        {
            pictureBox_showHide.BackColor = Color.FromName("ControlDark");
        }

        private void pictureBox_showHide_MouseUp(object sender, MouseEventArgs e)
        {
            pictureBox_showHide.BackColor = Color.FromName("Control");
        }

        /// <summary>
        /// Collapsing Panel1 hides the setup controls and leaves Panel2 to the board. The arrow
        /// icon shows which way the next click will move the splitter.
        /// </summary>
        private void pictureBox_showHide_MouseClick(object sender, MouseEventArgs e)
        {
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

        /// <summary>
        /// Three pixels are kept for panel1, the 3-px divider docked on Panel2's left.
        /// </summary>
        private void splitContainer1_Panel2_Resize(object sender, EventArgs e)
        {
            if (EvalBoard != null)
            {
                // With Panel2 400 wide and a minimum of 300, the board gets 397 and scrollbars are
                // hidden. With Panel2 250 wide, the board gets 310 and a horizontal scrollbar
                // appears.
                if (splitContainer1.Panel2.Width - 3 > ((Control)EvalBoard).MinimumSize.Width)
                {
                    ((Control)EvalBoard).Width = splitContainer1.Panel2.Width - 3;
                    splitContainer1.Panel2.HorizontalScroll.Enabled = false;
                    splitContainer1.Panel2.VerticalScroll.Enabled = false;
                    splitContainer1.Panel2.HorizontalScroll.Visible = false;
                    splitContainer1.Panel2.VerticalScroll.Visible = false;
                }
                else
                {
                    ((Control)EvalBoard).Width = ((Control)EvalBoard).MinimumSize.Width + 10;
                    splitContainer1.Panel2.HorizontalScroll.Enabled = true;
                    splitContainer1.Panel2.VerticalScroll.Enabled = false;
                    splitContainer1.Panel2.HorizontalScroll.Visible = true;
                    splitContainer1.Panel2.VerticalScroll.Visible = false;
                }
            }
        }

        /// <summary>
        /// Reuses the paths from the last call that supplied them. This overload is used by event
        /// handlers that have no path list of their own.
        /// </summary>
        public override void RefreshEvalBoards()
        {
            RefreshEvalBoards(cache_ConnectedDevicePaths);
        }

        public override void RefreshEvalBoards(string[] ConnectedDevicePaths)
        {
            // Skipped while the advanced/debug dialog has polling turned off.
            if (!device.DoPolling) return;

            // Cached before FMC entries are appended, so later refreshes start from the caller's
            // original list.
            cache_ConnectedDevicePaths = ConnectedDevicePaths;

            // The current selection is saved because clearing the items drops it. It is restored
            // by UID further down.
            EvalBoardComboBoxItem currentIndex = null;
            if (comboBox_evalBoard.SelectedIndex > -1)
                currentIndex = (EvalBoardComboBoxItem) comboBox_evalBoard.Items[comboBox_evalBoard.SelectedIndex];


            comboBox_evalBoard.Items.Clear();
            // Empty, "None" and "Unknown" are all treated as no usable module on that connector.
            string FMC1_Module = device.FMC1_AttachedModule();
            string FMC2_Module = device.FMC2_AttachedModule();
            bool EvalModulesConnected = false;
            if ((FMC1_Module != "") && (FMC1_Module != "None") && (FMC1_Module != "Unknown"))
            {
                EvalModulesConnected = true;
                // The caller's array is copied into a longer one, never changed. The last slot
                // gets a path like "ADS7-V1\Unit2\P1\" followed by the module name for device
                // index 2.
                string[] newArray = new string[ConnectedDevicePaths.Length + 1];
                ConnectedDevicePaths.CopyTo(newArray, 0);
                if (device.HardwareModel == ADS7Device.eADS7HardwareModel.ADS7_V1)
                {
                    newArray[newArray.Length - 1] = "ADS7-V1\\Unit" + device.DeviceIndex.ToString() + "\\P1\\" +
                                                    FMC1_Module;
                }
                if (device.HardwareModel == ADS7Device.eADS7HardwareModel.ADS7_V2)
                {
                    newArray[newArray.Length - 1] = "ADS7-V2\\Unit" + device.DeviceIndex.ToString() + "\\P1\\" +
                                                    FMC1_Module;
                }
                ConnectedDevicePaths = newArray;
            }
            // The second connector, P2, is checked only on the V1 model.
            if ((device.HardwareModel == ADS7Device.eADS7HardwareModel.ADS7_V1) && (FMC2_Module != "") &&
                (FMC2_Module != "None") && (FMC2_Module != "Unknown"))
            {
                EvalModulesConnected = true;
                string[] newArray = new string[ConnectedDevicePaths.Length + 1];
                ConnectedDevicePaths.CopyTo(newArray, 0);
                newArray[newArray.Length - 1] = "ADS7-V1\\Unit" + device.DeviceIndex.ToString() + "\\P2\\" + FMC2_Module;
                ConnectedDevicePaths = newArray;
            }


            // Without any FMC module the list stays empty, and the empty-selection branch below
            // finds nothing to select.
            if (EvalModulesConnected)
            {
                EvalBoardPluginFinder efinder = new EvalBoardPluginFinder();
                IEvalBoardInterface[] evalBoards = efinder.FindPlugins(device);


                foreach (IEvalBoardInterface eBoard in evalBoards)
                {
                    try
                    {
                        // A plugin is skipped when its compatible pattern generator list does not
                        // contain this device's FriendlyName.
                        bool isThere = false;
                        foreach (string pg in eBoard.CompatiblePatternGenerators)
                        {
                            if (device.FriendlyName == pg)
                            {
                                isThere = true;
                                break;
                            }
                        }
                        if (!isThere)
                            continue;
                    }
                    catch (Exception)
                    {
                        // Not all Eval Boards will implement this function
                        // If it isn't implemented there must be universal 
                        // support.
                    }
                    // The plugin returns the boards it recognises among the device paths. Each one
                    // becomes its own list entry.
                    EvalBoardRef[] ref_array = eBoard.GetAttachedEvalBoards(ConnectedDevicePaths);
                    if ((ref_array != null) && (ref_array.Length > 0))
                    {
                        foreach (EvalBoardRef e in ref_array)
                        {
                            comboBox_evalBoard.Items.Add(new EvalBoardComboBoxItem(eBoard, e));
                        }
                    }

                    // A placeholder entry for an unplugged board is offered only when disconnected
                    // boards are not hidden.
                    if (!checkBox_hideDisconnected.Checked && (eBoard.UnconnectedEvalBoard != null))
                        comboBox_evalBoard.Items.Add(new EvalBoardComboBoxItem(eBoard, eBoard.UnconnectedEvalBoard));
                }

                // The board list is discarded and the update notice fills Panel2. Returning here
                // means no board UI is ever created until the firmware changes.
                if (FirmwareUpdateRequired)
                {
                    comboBox_evalBoard.Items.Clear();
                    label_firmware_update.Dock = DockStyle.Fill;
                    label_firmware_update.Visible = true;
                    return;
                }

                // A previous "Generic" selection is restored only when it is the sole entry, so a
                // specific board found later can win the auto-selection below.
                if (currentIndex != null)
                {
                    if ((currentIndex.ToString() != "Generic") || (comboBox_evalBoard.Items.Count == 1))
                    {
                        foreach (EvalBoardComboBoxItem i in comboBox_evalBoard.Items)
                        {
                            // Entries are matched by device UID. The board UI is rebuilt only when
                            // the entry's text differs; otherwise the existing UI stays in place.
                            if (i.Device.UID == currentIndex.Device.UID)
                            {
                                comboBox_evalBoard.SelectedItem = i;
                                if (i.ToString() != currentIndex.ToString())
                                {
                                    comboBox_evalBoard_SelectionChangeCommitted(comboBox_evalBoard, null);
                                }
                            }
                        }
                    }
                }
            }
            // With nothing selected, the board UI is taken out of Panel2, and ControlRemoved shows
            // the no-boards label.
            if (comboBox_evalBoard.SelectedItem == null)
            {
                splitContainer1.Panel2.Controls.Remove(EvalBoard);
                // A single entry is selected and built at once.
                if (comboBox_evalBoard.Items.Count == 1)
                {
                    comboBox_evalBoard.SelectedIndex = 0;
                    comboBox_evalBoard_SelectionChangeCommitted(comboBox_evalBoard, null);
                }
                else if (comboBox_evalBoard.Items.Count == 2)
                {
                    // With two entries, the one whose interface is not the generic one is
                    // preferred.
                    if (((EvalBoardComboBoxItem) comboBox_evalBoard.Items[0]).Interface.FriendlyName ==
                        "Generic Evaluation Board Interface")
                        comboBox_evalBoard.SelectedIndex = 1;
                    else
                        comboBox_evalBoard.SelectedIndex = 0;
                    comboBox_evalBoard_SelectionChangeCommitted(comboBox_evalBoard, null);
                }
            }
        }

        /// <summary>
        /// Cache the device paths for the function "RefreshEvalBoards"
        /// </summary>
        private string[] cache_ConnectedDevicePaths;

        /// <summary>
        /// Keyboard input from the host is forwarded to the board UI when one exists.
        /// </summary>
        public override void Global_KeyDown(Object sender, KeyEventArgs e)
        {
            if (EvalBoard != null)
                EvalBoard.GlobalKeyDown(this, e);
        }

        /// <summary>
        /// Rebuilds the list with the cached paths so placeholder entries appear or disappear.
        /// </summary>
        private void checkBox_hideDisconnected_CheckedChanged(object sender, EventArgs e)
        {
            RefreshEvalBoards(cache_ConnectedDevicePaths);
        }

        /// <summary>
        /// Also called with null arguments after SelectedIndex is set by code, so it reads only the
        /// combo box.
        /// </summary>
        private void comboBox_portConfiguration_SelectionChangeCommitted(object sender, EventArgs e)
        {
            PortConfiguration selected = (PortConfiguration) comboBox_portConfiguration.Items[comboBox_portConfiguration.SelectedIndex];
            // An entry with an empty file name is the browse entry, so the user picks a file
            // instead.
            if (selected.FileName == "")
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.CheckFileExists = true;
                ofd.CheckPathExists = true;
                ofd.DefaultExt = ".bin";
                // The first filter offers the native extension of the detected model.
                if (device.HardwareModel == ADS7Device.eADS7HardwareModel.ADS7_V1)
                {
                    ofd.Filter =
                        "ADS7-V1 Configurations|*.ADS7V1|Configuration Files|*.bit;*.bin|All Files|*.*";
                }
                if (device.HardwareModel == ADS7Device.eADS7HardwareModel.ADS7_V2)
                {
                    ofd.Filter =
                        "ADS7-V2 Configurations|*.ADS7V2|Configuration Files|*.bit;*.bin|All Files|*.*";
                }
                ofd.Multiselect = false;
                ofd.Title = "Select Configuration File";
                // On cancel nothing is downloaded and the controls stay as they were.
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // Input is locked until doneLoadConfig or errorLoadConfig re-enables it.
                    label_configVersion.Text = "";
                    comboBox_evalBoard.Enabled = false;
                    comboBox_portConfiguration.Enabled = false;
                    checkBox_hideDisconnected.Enabled = false;
                    button_advancedDebug.Enabled = false;
                    EvalBoard.Enabled = false;
                    device.DownloadConfigurationAsync(ofd.FileName);
                }
            }
            else
            {
                label_configVersion.Text = "";
                comboBox_evalBoard.Enabled = false;
                comboBox_portConfiguration.Enabled = false;
                checkBox_hideDisconnected.Enabled = false;
                button_advancedDebug.Enabled = false;
                EvalBoard.Enabled = false;
                // The FMC supply is enabled only on this path, for configurations from the list.
                device.EnableFMCSupply();
                device.DownloadConfigurationAsync(selected.FileName);
            }
        }

        /// <summary>
        /// Runs on the device's thread. The percentage must lie inside the bar's range, 0 to 100 by
        /// default, or setting Value throws.
        /// </summary>
        void device_DownloadConfigurationStatusUpdate(int percentComplete)
        {
            progressBar_configuration.Invoke(
                new MethodInvoker(() => { progressBar_configuration.Value = percentComplete; }));
        }

        /// <summary>
        /// Also called directly from board selection on the UI thread, so both thread cases are
        /// handled.
        /// </summary>
        void device_DownloadConfigurationAsyncCompleted(Version ConfigVersion, DateTime ConfigBuildDate)
        {
            if (InvokeRequired)
            {
                // We're not in the UI thread, so we need to call Invoke
                Invoke(new MethodInvoker(() => { doneLoadConfig(ConfigVersion, ConfigBuildDate); }));
                return;
            }

            // We're in the UI thread, so just call it directly
            doneLoadConfig(ConfigVersion, ConfigBuildDate);
        }

        /// <summary>
        /// Resets the bar and shows the build date, not the version. It records the selected entry
        /// as the board's loaded configuration and unlocks every control.
        /// </summary>
        private void doneLoadConfig(Version ConfigVersion, DateTime ConfigBuildDate)
        {
            progressBar_configuration.Value = progressBar_configuration.Minimum;
            label_configVersion.Text = ConfigBuildDate.ToShortDateString();
            EvalBoard.LoadedConfiguration = (PortConfiguration) comboBox_portConfiguration.SelectedItem;
            EvalBoard.Enabled = true;
            checkBox_hideDisconnected.Enabled = true;
            button_advancedDebug.Enabled = true;
            comboBox_evalBoard.Enabled = true;
            comboBox_portConfiguration.Enabled = true;
        }

        /// <summary>
        /// The message box is shown on the thread that raised the error, before the UI is restored.
        /// </summary>
        void device_DownloadConfigurationAsyncError(Exception ex)
        {
            MessageBox.Show(
                "The configuration could not be downloaded to the IXNEBEX. Power-cycle the IXNEBEX and try again.",
                "Configuration Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

            if (InvokeRequired)
            {
                // We're not in the UI thread, so we need to call Invoke
                Invoke(new MethodInvoker(() => { errorLoadConfig(); }));
                return;
            }

            // We're in the UI thread, so just call it directly
            errorLoadConfig();
        }

        /// <summary>
        /// Unlike doneLoadConfig, this leaves the board UI disabled and the date label empty.
        /// </summary>
        private void errorLoadConfig()
        {
            progressBar_configuration.Value = progressBar_configuration.Minimum;
            checkBox_hideDisconnected.Enabled = true;
            button_advancedDebug.Enabled = true;
            comboBox_evalBoard.Enabled = true;
            comboBox_portConfiguration.Enabled = true;
        }

        /// <summary>
        /// Polling and communication stop while the modal dialog owns the device. Afterwards the
        /// board is re-enabled and a new polling thread is started.
        /// </summary>
        private void button_advancedDebug_Click(object sender, EventArgs e)
        {
            stopCommunication = true;
            device.DoPolling = false;
            Form_advancedDebug advancedDebug = new Form_advancedDebug(device);
            advancedDebug.ShowDialog(this);
            if (EvalBoardDevice != null)
                EvalBoardDevice.Enabled = true;
            device.DoPolling = true;
            device.StartPollingThread("Return from AdvancedDebug");
            stopCommunication = false;
        }

        /// <summary>
        /// Gets/Sets the index of this ADS7 in a multi-ADS7 system.
        /// </summary>
        public int Index
        {
            // Only indexes above zero replace the caption. Zero or a negative value keeps the
            // designer's "ADS7 Unit".
            get { return index; }
            set
            {
                index = value;
                if (index > 0)
                {
                    if (device.HardwareModel == ADS7Device.eADS7HardwareModel.ADS7_V1)
                    {
                        groupBox1.Text = "ADS7-V1 Unit " + index;
                    }
                    if (device.HardwareModel == ADS7Device.eADS7HardwareModel.ADS7_V2)
                    {
                        groupBox1.Text = "ADS7-V2 Unit " + index;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the caption index and sync mode from the device. It hides the checkbox, so its
        /// designer state, checked, stays in effect unless code changes it.
        /// </summary>
        private void IndividualUnitPlugin_Load(object sender, EventArgs e)
        {
            Index = device.DeviceIndex;
            textBox_multisync.Text = device.SynchronizationMode.ToString();

            checkBox_hideDisconnected.Visible = false;
        }

        private void pictureBox_blinkLED_MouseClick(object sender, MouseEventArgs e)
        {
        }

        private void IndividualUnitPlugin_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
        }

        private void comboBox_multiBoardSync_SelectionChangeCommitted(object sender, EventArgs e)
        {
        }

        #endregion


        private void button_viewMemory_Click(object sender, EventArgs e)
        {
            device.UploadVector(512);
        }

        /// <summary>
        /// Forwards every resize to listeners of this control's SizeChanged.
        /// </summary>
        private void IndividualUnitPlugin_Resize(object sender, EventArgs e)
        {
            if (SizeChanged != null)
            {
                SizeChanged(this);
            }
        }

        /// <summary>
        /// Hides the no-boards message when a control is added to Panel2. The only control this
        /// code adds at runtime is a board UI.
        /// </summary>
        private void splitContainer1_Panel2_ControlAdded(object sender, ControlEventArgs e)
        {
            label_noboards.Visible = false;
        }

        /// <summary>
        /// Shows the message again whenever a control leaves Panel2, such as during a board swap or
        /// when nothing is selected.
        /// </summary>
        private void splitContainer1_Panel2_ControlRemoved(object sender, ControlEventArgs e)
        {
            label_noboards.Visible = true;
        }

        /// <summary>
        /// Opening the list with Shift held adds a "Browse..." entry. It returns early if an entry
        /// with an empty file name is already present, so at most one is added.
        /// </summary>
        private void comboBox_portConfiguration_DropDown(object sender, EventArgs e)
        {
            if (Control.ModifierKeys == Keys.Shift)
            {
                foreach (PortConfiguration p in comboBox_portConfiguration.Items)
                {
                    if (p.FileName == "")
                        return;
                }
                comboBox_portConfiguration.Items.Add(new PortConfiguration {DisplayName = "Browse..."});
            }
        }
    }
}
