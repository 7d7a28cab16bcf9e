/*
 * A Windows Forms control for one DPGIO unit. It lets the user pick an evaluation board found
 * through plugin discovery, hosts that board's own UI in the right pane of the split container,
 * and drives configuration downloads to the device. On load it sets the unit index and calls
 * RefreshEvalBoards, which rebuilds the board list and may select a board automatically. Selecting
 * a board builds its UI, fills the port configuration list and may start a download. Downloads run
 * asynchronously on the device, and their progress and completion events are marshalled onto the
 * UI thread; completion re-enables the controls disabled when the download began.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DortaTor.Vector.Common;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.IXNEBEX.UI;
using DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;

namespace DortaTor.IXNEBEX.Hardware.DPGIO
{
    public partial class IndividualUnitPlugin : IndividualUnitControl
    {
        /// <summary>
        /// Set once in the constructor. The cast requires the IHardwareDevice passed in to be a
        /// DPGIODevice.
        /// </summary>
        private DPGIODevice device;
        private int index;
        /// <summary>
        /// UI of the board currently selected in comboBox_evalBoard. It is null until the first
        /// selection, and each new selection disposes it and replaces it.
        /// </summary>
        private IEvalBoardDevice EvalBoard = null;
        /// <summary>
        /// True only while the advanced/debug or memory dialog is open modally. It is exposed
        /// read-only through StopCommunicating.
        /// </summary>
        bool stopCommunication = false;

        /// <summary>
        /// Raised from the Resize handler with this control as the argument.
        /// </summary>
        public override event dIndividualUnitControlEvent SizeChanged;
        /// <summary>
        /// Raised at the end of each committed board selection, after the new board UI and its port
        /// configurations are in place.
        /// </summary>
        public override event dIndividualUnitControlEvent EvaluationBoardChanged;

        #region Constructor

        public IndividualUnitPlugin(IHardwareDevice device)
        {
            // Controls are created before the device events are hooked up, because both handlers
            // write to controls.
            InitializeComponent();

            this.device = (DPGIODevice)device;

            // This handler may run on a device thread or be called directly on the UI thread, so
            // it checks InvokeRequired.
            device.DownloadConfigurationAsyncCompleted += 
                new DownloadConfigurationCompletedEventHandler(device_DownloadConfigurationAsyncCompleted);
            // This handler always goes through Invoke on the progress bar, so the control's window
            // handle must exist when the device reports progress.
            device.DownloadConfigurationStatusUpdate +=
                new DownloadConfigurationStatusUpdateEventHandler(device_DownloadConfigurationStatusUpdate);
        }
        #endregion

        #region Properties

        public Color BackgroundColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        /// <summary>
        /// These pass-through properties read EvalBoard without a null check, so they need a board
        /// to be selected first.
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
        /// The I-channel vectors are kept here, independent of the board UI, so they survive a
        /// change of board and are handed to each new board UI. The setter copies the given array,
        /// so it must not be null; an empty array clears the list. The board is updated only if one
        /// exists.
        /// </summary>
        private List<DataVector> available_filesI = new List<DataVector>();
        public override DataVector[] DataFilesI
        {
            get { return available_filesI.ToArray(); }
            set
            {
                available_filesI.Clear();
                foreach (DataVector dv in value)
                {
                    available_filesI.Add(dv);
                }

                if (EvalBoard != null)
                {
                    EvalBoard.DataFilesI = available_filesI.ToArray();
                }                
           }
        }

        /// <summary>
        /// The Q-channel twin of available_filesQ's I-channel counterpart, kept and pushed to the
        /// board in the same way.
        /// </summary>
        private List<DataVector> available_filesQ = new List<DataVector>();
        public override DataVector[] DataFilesQ
        {
            get { return available_filesQ.ToArray(); }
            set
            {
                available_filesQ.Clear();
                foreach (DataVector dv in value)
                {
                    available_filesQ.Add(dv);
                }

                if (EvalBoard != null)
                {
                    EvalBoard.DataFilesQ = available_filesQ.ToArray();
                }               
            }
        }

        /// <summary>
        /// Forwarded to the board UI. It needs a selected board.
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
        /// Read-only view of the board UI's data. It needs a selected board.
        /// </summary>
        public double[,] Data
        {
            get { return EvalBoard.Data; }
        }

        /// <summary>
        /// Lets callers check whether a modal debug or memory dialog currently owns the device.
        /// </summary>
        public bool StopCommunicating
        {
            get { return stopCommunication; }
        }

        public override IEvalBoardDevice EvalBoardDevice
        {
            get { return EvalBoard; }
        }

        #endregion        

        #region Events

        /// <summary>
        /// MouseDown and MouseUp switch the background colour to give the picture box a pressed
        /// look.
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
        /// Swaps the icon to match the enabled state. The designer starts the box disabled with the
        /// disabled icon.
        /// </summary>
        private void pictureBox_blinkLED_EnabledChanged(object sender, EventArgs e)
        {
            if (pictureBox_blinkLED.Enabled)
            {
                pictureBox_blinkLED.Image = global::DortaTor.IXNEBEX.Hardware.DPGIO.Properties.Resources.blink;
            }
            else
            {
                pictureBox_blinkLED.Image = global::DortaTor.IXNEBEX.Hardware.DPGIO.Properties.Resources.blink_disabled;
            }
        }

        /// <summary>
        /// Runs when the user commits a board, and is also called directly by RefreshEvalBoards.
        /// The steps run in order: drop the old board UI, build the new one, size it, choose a port
        /// configuration and possibly start a download, then notify listeners.
        /// </summary>
        private void comboBox_evalBoard_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (EvalBoard != null)
            {
                // The old UI is taken off the panel before it is disposed, so the panel never
                // holds a disposed control.
                splitContainer1.Panel2.Controls.Remove((Control)EvalBoard);
                ((Component)EvalBoard).Dispose();
                EvalBoard = null;
            }

            EvalBoardComboBoxItem cbi = (EvalBoardComboBoxItem)comboBox_evalBoard.SelectedItem;
            // The board interface builds a new UI for the chosen board, with this control passed
            // as the second argument.
            EvalBoard = cbi.Interface.GenerateUI(cbi.Device, this);
            // The board UI stays disabled until a configuration load finishes in doneLoadConfig,
            // or until the file dialog is cancelled.
            EvalBoard.Enabled = false;
            EvalBoard.DataFilesI = DataFilesI;
            EvalBoard.DataFilesQ = DataFilesQ;

            splitContainer1.Panel2.Controls.Add((Control)EvalBoard);
            // The resize handler is called directly so the new board UI gets a width for the
            // current panel size before the height is computed.
            splitContainer1_Panel2_Resize(null, null);

            pictureBox_blinkLED.Enabled = EvalBoard.CanBlink;

            // The chrome outside the split container is kept and the split area grows to the
            // board's height. For example, Height 218, split container 176 and board 250 give 218
            // - 176 + 250 = 292.
            Height = Height - splitContainer1.Height + ((Control)EvalBoard).Height;

            comboBox_portConfiguration.Items.Clear();
            // If the board offers no configurations (null), the list stays empty.
            if (EvalBoard.ValidPortConfigurations != null)
            {
                comboBox_portConfiguration.Items.AddRange(EvalBoard.ValidPortConfigurations);
            }

            string s = device.CurrentConfiguration;
            bool unconfigured = false;
            if (s == "")
            {
                if (device.ConfigurationVersion.Equals(new Version(0, 0, 0, 0)) ||
                    device.ConfigurationBuildDate.Equals(new DateTime(0)))
                {
                    comboBox_portConfiguration.Enabled = true;
                    unconfigured = true;
                }
            }

            // For a configured device, the entry whose FileName equals CurrentConfiguration is
            // selected. The completion handler is called directly to show the version and
            // re-enable the controls, without downloading. If no entry matches, nothing is
            // selected.
            if (!unconfigured)
            {
                for (int i = 0; i < comboBox_portConfiguration.Items.Count; ++i)
                {
                    PortConfiguration pc = (PortConfiguration)comboBox_portConfiguration.Items[i];
                    if (pc.FileName == s)
                    {
                        comboBox_portConfiguration.SelectedIndex = i;
                        device_DownloadConfigurationAsyncCompleted(device.ConfigurationVersion, device.ConfigurationBuildDate);
                        break;
                    }
                }
            }

            // With exactly one configuration and nothing selected, that entry is committed
            // automatically, which starts a download. Otherwise the list is enabled for the user.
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

        private void pictureBox_showHide_MouseDown(object sender, MouseEventArgs e)
        {
            pictureBox_showHide.BackColor = Color.FromName("ControlDark");
        }

        private void pictureBox_showHide_MouseUp(object sender, MouseEventArgs e)
        {
            pictureBox_showHide.BackColor = Color.FromName("Control");
        }

        /// <summary>
        /// Toggles the left setup pane. The arrow image points the way the next click will move the
        /// pane.
        /// </summary>
        private void pictureBox_showHide_MouseClick(object sender, MouseEventArgs e)
        {
            if (splitContainer1.Panel1Collapsed)
            {
                splitContainer1.Panel1Collapsed = false;
                pictureBox_showHide.Image = global::DortaTor.IXNEBEX.Hardware.DPGIO.Properties.Resources.DoubleLeftArrowHS;
            }
            else
            {
                splitContainer1.Panel1Collapsed = true;
                pictureBox_showHide.Image = global::DortaTor.IXNEBEX.Hardware.DPGIO.Properties.Resources.DoubleRightArrowHS;
            }
        }

        /// <summary>
        /// The board UI fills the panel width less 3 pixels while that width is larger than its
        /// minimum; otherwise it is fixed at the minimum plus 10 and a horizontal scrollbar is
        /// shown. For example, with a minimum of 300, a 400-wide panel gives 397 and no scrollbars,
        /// and a 250-wide panel gives 310 with a horizontal scrollbar.
        /// </summary>
        private void splitContainer1_Panel2_Resize(object sender, EventArgs e)
        {
            if (EvalBoard != null)
            {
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
                    ((Control)EvalBoard).Width = ((Control)EvalBoard).MinimumSize.Width+10;
                    splitContainer1.Panel2.HorizontalScroll.Enabled = true;
                    splitContainer1.Panel2.VerticalScroll.Enabled = false;
                    splitContainer1.Panel2.HorizontalScroll.Visible = true;
                    splitContainer1.Panel2.VerticalScroll.Visible = false;
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Rebuilds the board list from discovered plugins and tries to keep the current selection.
        /// The selected item is saved first because clearing Items drops it.
        /// </summary>
        public override void RefreshEvalBoards()
        {            
            EvalBoardComboBoxItem currentItem = null;

            if (comboBox_evalBoard.SelectedIndex > -1)
            {
                currentItem = (EvalBoardComboBoxItem)comboBox_evalBoard.Items[comboBox_evalBoard.SelectedIndex];
            }

            comboBox_evalBoard.Items.Clear();
                        
            EvalBoardPluginFinder finder = new EvalBoardPluginFinder();
            // A new finder is created and the plugins are searched again on each refresh.
            IEvalBoardInterface[] eblist = finder.FindPlugins(device);

            foreach(IEvalBoardInterface eval in eblist)
            {
                bool found_cpg = false;
                // Only interfaces that list this device's FriendlyName, matched exactly, among
                // their compatible pattern generators contribute boards.
                foreach (string name in eval.CompatiblePatternGenerators)
                {
                    if (device.FriendlyName == name)
                    {
                        found_cpg = true;
                        break;
                    }
                }

                if (found_cpg)
                {
                    // A null or empty result adds no attached boards.
                    EvalBoardRef[] evrlist = eval.GetAttachedEvalBoards();
                    if (evrlist != null && evrlist.Length > 0)
                    {
                        foreach (EvalBoardRef board in evrlist)
                        {
                            comboBox_evalBoard.Items.Add(new EvalBoardComboBoxItem(eval, board));
                        }
                    }

                    // The unconnected placeholder board is listed only when hiding is off. The
                    // designer starts the box checked.
                    if (!checkBox_hideDisconnected.Checked)
                    {
                        if (eval.UnconnectedEvalBoard != null)
                        {
                            comboBox_evalBoard.Items.Add(new EvalBoardComboBoxItem(eval, eval.UnconnectedEvalBoard));
                        }
                    }
                }
            }

            if (currentItem != null)
            {
                // A previous "Generic" selection is restored only when it is the sole item, while
                // other boards are restored by UID. Setting SelectedItem in code does not raise
                // SelectionChangeCommitted, so the existing EvalBoard is kept as is. If several
                // items share the UID, the last one wins.
                if (currentItem.ToString() != "Generic" || comboBox_evalBoard.Items.Count == 1)
                {
                    foreach (EvalBoardComboBoxItem ecbi in comboBox_evalBoard.Items)
                    {
                        if (ecbi.Device.UID == currentItem.Device.UID)
                        {
                            comboBox_evalBoard.SelectedItem = ecbi;
                        }
                    }
                }
            }

            // With no selection, the board UI is taken off the panel, though EvalBoard still
            // refers to it. One or two items cause the first to be committed automatically, which
            // disposes that old UI; with none, or more than two, the user must choose.
            if (comboBox_evalBoard.SelectedItem == null)
            {
                splitContainer1.Panel2.Controls.Remove((Control)EvalBoard);

                if (comboBox_evalBoard.Items.Count == 1 ||
                    comboBox_evalBoard.Items.Count == 2)
                {
                    comboBox_evalBoard.SelectedIndex = 0;
                    comboBox_evalBoard_SelectionChangeCommitted(comboBox_evalBoard, null);
                }
            }
        }

        /// <summary>
        /// Key presses are forwarded only when a board UI exists.
        /// </summary>
        public override void Global_KeyDown(object sender, KeyEventArgs e)
        {            
            if (EvalBoard != null)
                EvalBoard.GlobalKeyDown(this, e);
        }

        /// <summary>
        /// Toggling the hide option rebuilds the list so the unconnected placeholders are added or
        /// removed.
        /// </summary>
        private void checkBox_hideDisconnected_CheckedChanged(object sender, EventArgs e)
        {
            RefreshEvalBoards();
        }

        /// <summary>
        /// Needs a selected board and a selected entry. All setup controls are disabled until the
        /// load completes, so no second download or board change can start in the meantime.
        /// </summary>
        private void comboBox_portConfiguration_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Load Configuration
            label_configVersion.Text = "";
            comboBox_evalBoard.Enabled = false;
            comboBox_portConfiguration.Enabled = false;
            checkBox_hideDisconnected.Enabled = false;
            button_advancedDebug.Enabled = false;
            numericEdit_timingTuning.Enabled = false;
            button_viewMemory.Enabled = false;

            EvalBoard.Enabled = false;

            comboBox_portConfiguration.BackColor = Color.FromKnownColor(KnownColor.Window);

            PortConfiguration pc = (PortConfiguration)comboBox_portConfiguration.Items[comboBox_portConfiguration.SelectedIndex];
            // An entry with an empty FileName means the user supplies the .bin file through a
            // dialog.
            if (pc.FileName == "")
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.CheckFileExists = true;
                ofd.CheckPathExists = true;
                ofd.DefaultExt = ".bin";
                ofd.Filter = "Configuration Files|*.bin|All Files|*.*";
                ofd.Multiselect = false;
                ofd.Title = "Select Configuration File";

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // The controls stay disabled; device_DownloadConfigurationAsyncCompleted
                    // re-enables them.
                    device.DownloadConfigurationAsync(ofd.FileName);
                }
                else
                {
                    // On cancel, the controls disabled above are re-enabled, so the user can pick
                    // again.
                    comboBox_portConfiguration.Enabled = true;
                    comboBox_evalBoard.Enabled = true;
                    checkBox_hideDisconnected.Enabled = true;
                    button_advancedDebug.Enabled = true;
                    numericEdit_timingTuning.Enabled = true;
                    button_viewMemory.Enabled = true;
                    EvalBoard.Enabled = true;
                }
            }
            else
            {
                device.DownloadConfigurationAsync(pc.FileName);
            }           
        }

        /// <summary>
        /// Always marshalled to the UI thread. ProgressBar.Value throws if percentComplete falls
        /// outside the bar's Minimum..Maximum range, which is 0..100 unless set elsewhere.
        /// </summary>
        private void device_DownloadConfigurationStatusUpdate(int percentComplete)
        {
            progressBar_configuration.Invoke(new MethodInvoker(
                delegate()
                {
                    progressBar_configuration.Value = percentComplete;
                }));
        }

        /// <summary>
        /// Invoke is used only when called off the UI thread, such as from the device; the direct
        /// call from board selection runs on the UI thread.
        /// </summary>
        private void device_DownloadConfigurationAsyncCompleted(Version ConfigVersion, DateTime ConfigBuildDate)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(
                    delegate() 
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
        /// Resets the progress bar, shows the version followed by the short build date, and hands
        /// the selected entry to the board UI as its loaded configuration. It then re-enables every
        /// control disabled when the load began.
        /// </summary>
        private void doneLoadConfig(Version ConfigVersion, DateTime ConfigBuildDate)
        {
            progressBar_configuration.Value = progressBar_configuration.Minimum;
            label_configVersion.Text = ConfigVersion.ToString() + " " + ConfigBuildDate.ToShortDateString();
            EvalBoard.LoadedConfiguration = (PortConfiguration)comboBox_portConfiguration.SelectedItem;

            EvalBoard.Enabled = true;
            checkBox_hideDisconnected.Enabled = true;
            button_advancedDebug.Enabled = true;
            comboBox_evalBoard.Enabled = true;
            comboBox_portConfiguration.Enabled = true;
            numericEdit_timingTuning.Enabled = true;
            button_viewMemory.Enabled = true;
        }

        /// <summary>
        /// The flag is set for as long as the debug dialog is shown modally and is cleared after it
        /// closes.
        /// </summary>
        private void button_advancedDebug_Click(object sender, EventArgs e)
        {
            stopCommunication = true;
            using (Form_advancedDebug ad = new Form_advancedDebug(device))
            {
                ad.ShowDialog(this);
            }
            stopCommunication = false;
        }

        #endregion

        #region Index

        /// <summary>
        /// Setting the index also replaces the designer's group box caption with the unit number.
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
                groupBox1.Text = "DPGI/O Unit " + index.ToString();
            }
        }
        
        #endregion

        /// <summary>
        /// The index comes from the device. The hide checkbox is hidden, so it keeps its checked
        /// default and unconnected placeholders stay out of the list. The first refresh may select
        /// a board and start a download.
        /// </summary>
        private void IndividualUnitPlugin_Load(object sender, EventArgs e)
        {
            Index = device.DeviceIndex;

            checkBox_hideDisconnected.Visible = false;

            RefreshEvalBoards();
        }    

        private void pictureBox_blinkLED_MouseClick(object sender, MouseEventArgs e)
        {

        }

        private void IndividualUnitPlugin_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
        }

        private void button_viewMemory_Click(object sender, EventArgs e)
        {
            try
            {
                // The flag is set for the time the memory view is open. Any exception from the
                // memory view is reported, and the flag is cleared either way.
                stopCommunication = true;
                using (Form_viewMemory form = new Form_viewMemory(device))
                {
                    form.ShowDialog(this);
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

        /// <summary>
        /// Any resize of this control is reported to listeners through SizeChanged.
        /// </summary>
        private void IndividualUnitPlugin_Resize(object sender, EventArgs e)
        {
            if (SizeChanged != null)
            {
                SizeChanged(this);
            }
        }

        /// <summary>
        /// The designer limits the value to 0..63, shown with no decimals, and each change is
        /// written straight to the device's CMOSDelay.
        /// </summary>
        private void numericEdit_timingTuning_ValueChanged(object sender, EventArgs e)
        {
            device.CMOSDelay = numericEdit_timingTuning.Value;
        }
    }
}
