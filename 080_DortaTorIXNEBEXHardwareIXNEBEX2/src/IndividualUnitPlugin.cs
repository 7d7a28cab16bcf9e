/*
 * Hosts the panel for one IXNEBEX2 unit. The left side of the split container chooses an
 * evaluation board, a port configuration and a sync mode, and the right side holds the UI that the
 * chosen board plugin generates. RefreshEvalBoards fills the board list from plugins matching the
 * device's friendly name. Committing a board builds its UI, sizes it, and then selects or enables
 * a port configuration. Committing a configuration locks the setup controls and starts an
 * asynchronous download, whose status and completion events update the progress bar and unlock the
 * controls on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.Vector.Common;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.Hardware.IXNEBEX2
{
    public partial class IndividualUnitPlugin: IndividualUnitControl
    {
        /// <summary>
        /// Set once in the constructor; downloads, register reads and sync changes in this class
        /// all go to this device.
        /// </summary>
        private IXNEBEX2Device device;
        /// <summary>
        /// Backing value for Index, shown in the group box title.
        /// </summary>
        private int index;
        /// <summary>
        /// The current board UI, or null before a board is committed. It is also a Control placed
        /// in Panel2, and it is disposed when another board replaces it.
        /// </summary>
        private IEvalBoardDevice EvalBoard;
        /// <summary>
        /// True only while a modal debug or memory dialog is open. It is exposed through
        /// StopCommunicating so callers can hold off talking to the device.
        /// </summary>
        private bool stopCommunication = false;

        /// <summary>
        /// Raised from IndividualUnitPlugin_Resize with this control as the argument.
        /// </summary>
        public override event dIndividualUnitControlEvent SizeChanged;
        /// <summary>
        /// Raised at the end of comboBox_evalBoard_SelectionChangeCommitted, after the new board UI
        /// and its port configuration are in place.
        /// </summary>
        public override event dIndividualUnitControlEvent EvaluationBoardChanged;

        /// <summary>
        /// Local copies of the I/Q data files. They outlive board changes and are handed to each
        /// newly created board UI.
        /// </summary>
        private List<DataVector> available_filesI = new List<DataVector>();
        private List<DataVector> available_filesQ = new List<DataVector>();

        public IndividualUnitPlugin(IHardwareDevice device)
        {
            InitializeComponent();
            // The device must be a IXNEBEX2Device or this cast throws. The download events are hooked
            // here so progress and completion reach this panel.
            this.device = (IXNEBEX2Device)device;
            device.DownloadConfigurationAsyncCompleted += new HardwareDeviceTypes.DownloadConfigurationCompletedEventHandler(device_DownloadConfigurationAsyncCompleted);
            device.DownloadConfigurationStatusUpdate += new HardwareDeviceTypes.DownloadConfigurationStatusUpdateEventHandler(device_DownloadConfigurationStatusUpdate);

        }

        /// <summary>
        /// Plain wrapper over the control's own BackColor.
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                return BackColor;
            }
            set
            {
                BackColor = value;
            }
        }

        /// <summary>
        /// This and the pass-through overrides below go straight to EvalBoard, so a board must have
        /// been committed first. Unlike DataFilesI and DataFilesQ, they keep no local copy.
        /// </summary>
        public override bool FixedVectorSource
        {
            get
            {
                return EvalBoard.FixedVectorSource;
            }
            set
            {
                EvalBoard.FixedVectorSource = value;
            }
        }
        public override string FixedVectorSourceILabel
        {
            get
            {
                return EvalBoard.FixedVectorSourceILabel;
            }
            set
            {
                EvalBoard.FixedVectorSourceILabel = value;
            }
        }
        public override string FixedVectorSourceQLabel
        {
            get
            {
                return EvalBoard.FixedVectorSourceQLabel;
            }
            set
            {
                EvalBoard.FixedVectorSourceQLabel = value;
            }
        }
        /// <summary>
        /// The getter returns a new array each time, so changing the returned array does not touch
        /// the stored list.
        /// </summary>
        public override DataVector[] DataFilesI
        {
            get
            {
                return available_filesI.ToArray();
            }
            set
            {
                // The list is replaced, not merged: an empty array clears it, and a null array
                // throws at the foreach.
                available_filesI.Clear();
                foreach (DataVector d in value)
                {
                    available_filesI.Add(d);
                }
                // With no board yet, the files are only stored.
                // comboBox_evalBoard_SelectionChangeCommitted passes them on when a board is
                // created.
                if (EvalBoard != null)
                {
                    EvalBoard.DataFilesI = available_filesI.ToArray();
                }
            }
        }
        public override DataVector[] DataFilesQ
        {
            get
            {
                return available_filesQ.ToArray();
            }
            set
            {
                available_filesQ.Clear();
                foreach (DataVector d in value)
                {
                    available_filesQ.Add(d);
                }
                if (EvalBoard != null)
                {
                    EvalBoard.DataFilesQ = available_filesQ.ToArray();
                }
            }
        }
        public override bool PlayControlsVisible
        {
            get
            {
                return EvalBoard.PlayControlsVisible;
            }
            set
            {
                EvalBoard.PlayControlsVisible = value;
            }
        }
        public override bool DownloadButtonVisible
        {
            get
            {
                return EvalBoard.DownloadButtonVisible;
            }
            set
            {
                EvalBoard.DownloadButtonVisible = value;
            }
        }
        public override int NumberOfChannels
        {
            get
            {
                return EvalBoard.NumberOfChannels;
            }
            set
            {
                EvalBoard.NumberOfChannels = value;
            }
        }
        /// <summary>
        /// Read-only pass-through to the board's data; unlike the members above it is not an
        /// override.
        /// </summary>
        public double[,] Data
        {
            get
            {
                return EvalBoard.Data;
            }
        }
        public override bool StopCommunicating
        {
            get
            {
                return stopCommunication;
            }
        }

        /// <summary>
        /// The board UI is only set by choosing it in comboBox_evalBoard, so outside assignment is
        /// refused.
        /// </summary>
        public override IEvalBoardDevice EvalBoardDevice
        {
            get
            {
                return EvalBoard;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        #region Property Changes
        /// <summary>
        /// Gives the picture box a pressed look: a darker background while the mouse is down,
        /// restored on release.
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
        /// Keeps the icon in step with Enabled, which the board commit handler sets from
        /// EvalBoard.CanBlink.
        /// </summary>
        private void pictureBox_blinkLED_EnabledChanged(object sender, EventArgs e)
        {
            if (pictureBox_blinkLED.Enabled)
            {
                pictureBox_blinkLED.Image = Properties.Resources.blink;
            }
            else
            {
                pictureBox_blinkLED.Image = Properties.Resources.blink_disabled;
            }
        }

        /// <summary>
        /// Replaces the board UI with one for the selected item, works out which port configuration
        /// to show, and finally raises EvaluationBoardChanged.
        /// </summary>
        private void comboBox_evalBoard_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (EvalBoard != null)
            {
                // The old UI is taken out of Panel2 and disposed before the reference is dropped,
                // so it is not left in the panel beside the new one.
                splitContainer1.Panel2.Controls.Remove((Control)EvalBoard);
                ((Component)EvalBoard).Dispose();
                EvalBoard = null;
            }
            EvalBoardComboBoxItem item = (EvalBoardComboBoxItem)comboBox_evalBoard.SelectedItem;
            EvalBoard = item.Interface.GenerateUI(item.Device, this);
            // The new board starts disabled; doneLoadConfig enables it once a configuration has
            // loaded.
            EvalBoard.Enabled = false;
            // Reads the stored lists through the getters, so the board receives copies.
            EvalBoard.DataFilesI = DataFilesI;
            EvalBoard.DataFilesQ = DataFilesQ;
            splitContainer1.Panel2.Controls.Add((Control)EvalBoard);
            // Called directly to fit the new board to Panel2 at once; the handler ignores its
            // arguments.
            splitContainer1_Panel2_Resize(null, null);
            pictureBox_blinkLED.Enabled = EvalBoard.CanBlink;
            // Resizes this control so the split container area matches the board. For example, a
            // height of 218 with splitContainer1 at 176 and a board 300 high gives 218 - 176 + 300
            // = 342.
            this.Height = (this.Height - splitContainer1.Height) + ((Control)EvalBoard).Height;

            comboBox_portConfiguration.Items.Clear();
            if (EvalBoard.ValidPortConfigurations != null)
            {
                comboBox_portConfiguration.Items.AddRange(EvalBoard.ValidPortConfigurations);
            }
            // firmware is the device's current configuration file name; an empty name is handled
            // separately from a non-empty one.
            string firmware = device.CurrentConfiguration;
            if (firmware == "")
            {
                // A zero version or a zero build date only enables the list here, leaving nothing
                // selected.
                if (device.ConfigurationVersion.Equals(new Version(0, 0, 0, 0)) || device.ConfigurationBuildDate.Equals(new DateTime(0)))
                {
                    comboBox_portConfiguration.Enabled = true;
                }
                else
                {
                    // Otherwise the same FileName search as in the branch below is run.
                    for (int i = 0; i < comboBox_portConfiguration.Items.Count; ++i)
                    {
                        PortConfiguration tmp = (PortConfiguration)comboBox_portConfiguration.Items[i];
                        if (tmp.FileName == firmware)
                        {
                            comboBox_portConfiguration.SelectedIndex = i;
                            device_DownloadConfigurationAsyncCompleted(device.ConfigurationVersion, device.ConfigurationBuildDate);
                            break;
                        }
                    }
                }
            }
            else
            {
                // The first item whose FileName matches is selected and treated as already loaded.
                // doneLoadConfig runs with the device's version and date, and no new download
                // starts.
                for (int i = 0; i < comboBox_portConfiguration.Items.Count; ++i)
                {
                    PortConfiguration tmp = (PortConfiguration)comboBox_portConfiguration.Items[i];
                    if (tmp.FileName == firmware)
                    {
                        comboBox_portConfiguration.SelectedIndex = i;
                        device_DownloadConfigurationAsyncCompleted(device.ConfigurationVersion, device.ConfigurationBuildDate);
                        break;
                    }
                }
            }

            // With exactly one configuration and none matched, that one is selected and downloaded
            // at once. Otherwise the list is enabled for the user; for example, 3 items with no
            // match leave SelectedIndex at -1.
            if (comboBox_portConfiguration.Items.Count == 1 && comboBox_portConfiguration.SelectedIndex == -1)
            {
                comboBox_portConfiguration.SelectedIndex = 0;
                comboBox_portConfiguration_SelectionChangeCommitted(null, null);
            }
            else
            {
                comboBox_portConfiguration.Enabled = true;
            }

            if (EvaluationBoardChanged != null)
            {
                EvaluationBoardChanged(this);
            }
        }
        #endregion

        /// <summary>
        /// Same pressed look as the blink LED picture box.
        /// </summary>
        private void pictureBox_showHide_MouseDown(object sender, MouseEventArgs e)
        {
            pictureBox_showHide.BackColor = Color.FromName("ControlDark");
        }

        private void pictureBox_showHide_MouseUp(object sender, MouseEventArgs e)
        {
            pictureBox_showHide.BackColor = Color.FromName("Control");
        }

        /// <summary>
        /// Collapses or restores the left setup panel, and swaps the arrow icon to match the new
        /// state.
        /// </summary>
        private void pictureBox_showHide_MouseClick(object sender, MouseEventArgs e)
        {
            if (splitContainer1.Panel1Collapsed)
            {
                splitContainer1.Panel1Collapsed = false;
                pictureBox_showHide.Image = Properties.Resources.DoubleLeftArrowHS;
            }
            else
            {
                splitContainer1.Panel1Collapsed = true;
                pictureBox_showHide.Image = Properties.Resources.DoubleRightArrowHS;
            }
        }

        /// <summary>
        /// Fits the board to Panel2 minus 3 pixels for the divider panel docked at its left. At or
        /// below the board's minimum, the board gets its minimum plus 10 and a horizontal scroll
        /// bar. E.g. minimum 200: Panel2 223 wide gives board 220 with no bars; Panel2 150 wide
        /// gives 210 with horizontal scrolling.
        /// </summary>
        private void splitContainer1_Panel2_Resize(object sender, EventArgs e)
        {
            if (EvalBoard != null)
            {
                Control board = (Control)EvalBoard;
                if (splitContainer1.Panel2.Width - 3 > board.MinimumSize.Width)
                {
                    board.Width = splitContainer1.Panel2.Width - 3;
                    splitContainer1.Panel2.HorizontalScroll.Enabled = false;
                    splitContainer1.Panel2.VerticalScroll.Enabled = false;
                    splitContainer1.Panel2.HorizontalScroll.Visible = false;
                    splitContainer1.Panel2.VerticalScroll.Visible = false;
                }
                else
                {
                    board.Width = board.MinimumSize.Width + 10;
                    splitContainer1.Panel2.HorizontalScroll.Enabled = true;
                    splitContainer1.Panel2.VerticalScroll.Enabled = false;
                    splitContainer1.Panel2.HorizontalScroll.Visible = true;
                    splitContainer1.Panel2.VerticalScroll.Visible = false;
                }
            }
        }

        #region Public Methods
        /// <summary>
        /// The last connected device paths, reused by the parameterless overload and by the check
        /// box handler; null until RefreshEvalBoards(string[]) first runs.
        /// </summary>
        string[] cache_ConnectedDevicePaths;
        public override void RefreshEvalBoards()
        {
            RefreshEvalBoards(cache_ConnectedDevicePaths);
        }
        /// <summary>
        /// Rebuilds the board list from each plugin the finder returns for this device, then tries
        /// to reselect the board that was selected before.
        /// </summary>
        public override void RefreshEvalBoards(string[] ConnectedDevicePaths)
        {
            cache_ConnectedDevicePaths = ConnectedDevicePaths;
            EvalBoardComboBoxItem connectedEvalBoard = null;
            // The selected item is remembered before the list is cleared so its UID can be matched
            // afterwards.
            if (comboBox_evalBoard.SelectedIndex > -1)
                connectedEvalBoard = (EvalBoardComboBoxItem)comboBox_evalBoard.Items[comboBox_evalBoard.SelectedIndex];

            comboBox_evalBoard.Items.Clear();
            EvalBoardPluginFinder finder = new EvalBoardPluginFinder();
            IEvalBoardInterface[] plugins = finder.FindPlugins(device);
            foreach (IEvalBoardInterface plugin in plugins)
            {
                // A plugin is skipped only when its CompatiblePatternGenerators reads without
                // error and no entry equals the device's FriendlyName. If reading the list throws,
                // the plugin is kept.
                try
                {
                    Boolean compatible = false;
                    foreach (String s in plugin.CompatiblePatternGenerators)
                    {
                        if (device.FriendlyName == s)
                        {
                            compatible = true;
                            break;
                        }
                    }
                    if (!compatible)
                    {
                        continue;
                    }
                }
                catch (Exception)
                {
                }

                // Each attached board becomes one combo item; a null or empty result adds nothing.
                EvalBoardRef[] boards = plugin.GetAttachedEvalBoards(ConnectedDevicePaths);
                if (boards != null && boards.Length > 0)
                {
                    foreach (EvalBoardRef board in boards)
                    {
                        EvalBoardComboBoxItem item = new EvalBoardComboBoxItem(plugin, board);
                        comboBox_evalBoard.Items.Add(item);
                    }
                }

                // A placeholder item for an unconnected board is added only when the check box is
                // cleared and the plugin offers one. The check box starts checked and is hidden on
                // load, so by default these items are left out.
                if (!checkBox_hideDisconnected.Checked && plugin.UnconnectedEvalBoard != null)
                {
                    EvalBoardComboBoxItem item = new EvalBoardComboBoxItem(plugin, plugin.UnconnectedEvalBoard);
                    comboBox_evalBoard.Items.Add(item);
                }
            }
            if (connectedEvalBoard != null)
            {
                // A previous "Generic" selection is restored only when it is the sole item, so a
                // newly found board can take its place; any other board is matched by UID. Setting
                // SelectedItem in code does not raise SelectionChangeCommitted, so the existing
                // board UI stays in place.
                if (connectedEvalBoard.ToString() != "Generic" || comboBox_evalBoard.Items.Count == 1)
                {
                    foreach (EvalBoardComboBoxItem item in comboBox_evalBoard.Items)
                    {
                        if (item.Device.UID == connectedEvalBoard.Device.UID)
                        {
                            comboBox_evalBoard.SelectedItem = item;
                        }
                    }
                }
            }
            // When nothing was reselected, the old board UI is taken out of Panel2. With one or
            // two items, the first is selected and its UI is built by calling the commit handler
            // directly.
            if (comboBox_evalBoard.SelectedItem == null)
            {
                splitContainer1.Panel2.Controls.Remove((Control)EvalBoard);
                
                if (comboBox_evalBoard.Items.Count == 1 || comboBox_evalBoard.Items.Count == 2)
                {
                    comboBox_evalBoard.SelectedIndex = 0;
                    comboBox_evalBoard_SelectionChangeCommitted(comboBox_evalBoard, null);
                }
            }
        }
        /// <summary>
        /// Key presses go to the board UI only when one exists.
        /// </summary>
        public override void Global_KeyDown(object sender, KeyEventArgs e)
        {
            if (EvalBoard != null)
                EvalBoard.GlobalKeyDown(this, e);
        }
        #endregion

        /// <summary>
        /// Rebuilds the list with the cached paths so the new filter takes effect at once.
        /// </summary>
        private void checkBox_hideDisconnected_CheckedChanged(object sender, EventArgs e)
        {
            RefreshEvalBoards(cache_ConnectedDevicePaths);
        }

        /// <summary>
        /// Locks every setup control and the board UI, then starts an asynchronous download;
        /// doneLoadConfig removes the lock when the device reports completion.
        /// </summary>
        private void comboBox_portConfiguration_SelectionChangeCommitted(object sender, EventArgs e)
        {
            label_configVersion.Text = "";
            comboBox_evalBoard.Enabled = false;
            comboBox_portConfiguration.Enabled = false;
            checkBox_hideDisconnected.Enabled = false;
            button_advancedDebug.Enabled = false;
            button_viewMemory.Enabled = false;
            EvalBoard.Enabled = false;
            comboBox_multiBoardSync.Enabled = false;

            // Needs a selected index; the direct caller sets one first.
            PortConfiguration pc = (PortConfiguration)comboBox_portConfiguration.Items[comboBox_portConfiguration.SelectedIndex];

            // An empty FileName means the user browses for a file. Cancelling the dialog
            // re-enables every control just disabled and starts no download.
            if (pc.FileName == "")
            {
                OpenFileDialog fd = new OpenFileDialog();
                fd.CheckFileExists = true;
                fd.CheckPathExists = true;
                fd.DefaultExt = ".bin";
                fd.Filter = "Configuration Files|*.bin|All Files|*.*";
                fd.Multiselect = false;
                fd.Title = "Select Configuration File";
                if (fd.ShowDialog() == DialogResult.OK)
                {
                    device.DownloadConfigurationAsync(fd.FileName);
                }
                else
                {
                    label_configVersion.Text = "";
                    comboBox_portConfiguration.Enabled = true;
                    comboBox_evalBoard.Enabled = true;
                    checkBox_hideDisconnected.Enabled = true;
                    button_advancedDebug.Enabled = true;
                    button_viewMemory.Enabled = true;
                    EvalBoard.Enabled = true;
                    comboBox_multiBoardSync.Enabled = true;
                }
            }
            else
            {
                device.DownloadConfigurationAsync(pc.FileName);
            }
        }

        /// <summary>
        /// Marshals each percentage to the UI thread with Invoke, which blocks the reporting thread
        /// until the bar is set. The value must lie between the bar's Minimum and Maximum, 0 to 100
        /// by default, or setting it throws.
        /// </summary>
        void device_DownloadConfigurationStatusUpdate(int percentComplete)
        {
            progressBar_configuration.Invoke((MethodInvoker)(() =>
            {
                progressBar_configuration.Value = percentComplete;
            }));
        }

        /// <summary>
        /// Called from the device's completion event, possibly on another thread, and directly from
        /// the board commit handler on the UI thread. InvokeRequired picks the path so
        /// doneLoadConfig runs on the UI thread.
        /// </summary>
        void device_DownloadConfigurationAsyncCompleted(System.Version ConfigVersion, DateTime ConfigBuildDate)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() =>
                {
                    doneLoadConfig(ConfigVersion, ConfigBuildDate);
                }));
            }
            else
            {
                doneLoadConfig(ConfigVersion, ConfigBuildDate);
            }
        }
        /// <summary>
        /// Undoes the lock set in comboBox_portConfiguration_SelectionChangeCommitted and shows the
        /// loaded version and build date.
        /// </summary>
        private void doneLoadConfig(System.Version ConfigVersion, DateTime ConfigBuildDate)
        {
            // Resets the progress bar for the next download.
            progressBar_configuration.Value = progressBar_configuration.Minimum;
            label_configVersion.Text = ConfigVersion.ToString() + " " + ConfigBuildDate.ToShortDateString();
            // Hands the board the configuration now selected in the list.
            EvalBoard.LoadedConfiguration = (PortConfiguration)comboBox_portConfiguration.SelectedItem;
            EvalBoard.Enabled = true;
            checkBox_hideDisconnected.Enabled = true;
            button_advancedDebug.Enabled = true;
            button_viewMemory.Enabled = true;
            comboBox_evalBoard.Enabled = true;
            comboBox_portConfiguration.Enabled = true;
            // Selects the sync entry whose text equals the device mode's enum name. A mode with no
            // matching entry gives IndexOf -1, which clears the selection.
            comboBox_multiBoardSync.SelectedIndex = comboBox_multiBoardSync.Items.IndexOf(device.SynchronizationMode.ToString());
            comboBox_multiBoardSync.Enabled = true;
            // The configuration list turns red when register 0x170 reads anything other than 3;
            // otherwise it gets the normal window color.
            if (device.ReadRegister(0x170) != 0x3)
            {
                comboBox_portConfiguration.BackColor = Color.Red;
            }
            else
            {
                comboBox_portConfiguration.BackColor = Color.FromKnownColor(KnownColor.Window);
            }
        }
        /// <summary>
        /// Holds stopCommunication true while the modal dialog is open. ShowDialog blocks until the
        /// dialog closes, and the using block then disposes the form.
        /// </summary>
        private void button_advancedDebug_Click(object sender, EventArgs e)
        {
            stopCommunication = true;
            using (Form_advancedDebug adv = new Form_advancedDebug(device))
            {
                adv.ShowDialog(this);
            }
            stopCommunication = false;
        }

        #region Properties

        /// <summary>
        /// This hides the base Index and also updates the group box title, for example to "IXNEBEX2
        /// Unit 2".
        /// </summary>
        new public int Index
        {
            get { return index; }
            set
            {
                index = value;
                groupBox1.Text = "IXNEBEX2 Unit " + index.ToString();
            }
        }

        #endregion

        #region User/Key events

        /// <summary>
        /// Takes the unit number from the device and hides the check box, which keeps its checked
        /// state.
        /// </summary>
        private void IndividualUnitPlugin_Load(object sender, EventArgs e)
        {
            Index = device.DeviceIndex;
            checkBox_hideDisconnected.Visible = false;
        }

        private void pictureBox_blinkLED_MouseClick(object sender, MouseEventArgs e)
        {

        }

        private void IndividualUnitPlugin_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {

        }

        /// <summary>
        /// Maps the chosen text to the device's sync mode. The three cases match the items added in
        /// InitializeComponent; any other text changes nothing.
        /// </summary>
        private void comboBox_multiBoardSync_SelectionChangeCommitted(object sender, EventArgs e)
        {
            switch (comboBox_multiBoardSync.SelectedItem.ToString())
            {
                case "Master":
                    device.SynchronizationMode = HardwareDeviceTypes.SynchronizationModeE.Master;
                    break;

                case "Slave":
                    device.SynchronizationMode = HardwareDeviceTypes.SynchronizationModeE.Slave;
                    break;

                case "Single":
                    device.SynchronizationMode = HardwareDeviceTypes.SynchronizationModeE.Single;
                    break;
            }
        }

        private void button_viewMemory_Click(object sender, EventArgs e)
        {
            try
            {
                // Any exception from the memory view is reported, and the flag is reset either
                // way.
                stopCommunication = true;
                using (Form_viewMemory adv = new Form_viewMemory(device))
                {
                    adv.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
            finally
            {
                stopCommunication = false;
            }
        }

        #endregion

        #region Override Events(Resize)
        /// <summary>
        /// Reports every resize to listeners, including the height change made when a board is
        /// committed.
        /// </summary>
        private void IndividualUnitPlugin_Resize(object sender, EventArgs e)
        {
            if (SizeChanged != null)
            {
                SizeChanged(this);
            }
        }
        #endregion
    }
}
