/*
 * Configures one SDP-H1 unit in a WinForms control: it lists the evaluation boards that eval board
 * plugins detect for the unit's FMC1 board, hosts the user interface generated for the selected
 * board, applies a port configuration's voltage and loads a matching FPGA image. RefreshEvalBoards
 * rebuilds the board list on the UI thread and then restores the earlier selection or picks the
 * first entry, calling comboBox_evalBoard_SelectionChangeCommitted. That handler swaps the hosted
 * control, fills the port list, sets the voltage and loads the FPGA through LoadFpgaImageAsync,
 * which is bracketed by OnFpgaImageLoadStart and OnFpgaImageLoadEnd. The handlers share evalBoard,
 * lastPortConfig and cacheConnectedDevicePaths, and the I/Q data file lists are pushed into each
 * hosted control.
 */
using System;
using DortaTor.IXNEBEX.Interfaces;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.Hardware.SDPH1
{
    /// <summary>
    ///     User control that configures an individual SDP-H1 unit.
    /// </summary>
    public class IndividualUnitPlugin : global::DortaTor.IXNEBEX.UI.IndividualUnitControl
    {
        #region Variables

        private List<Vector.Common.IDataVector> availableFilesI = new List<Vector.Common.IDataVector>();
        private List<Vector.Common.IDataVector> availableFilesQ = new List<Vector.Common.IDataVector>();

        /// <summary>
        /// Assigned once in the constructor by casting the IControllerDevice, so any other
        /// implementation throws InvalidCastException there.
        /// </summary>
        private SDPH1Device device;
        private int index;
        private EvalBoardDeviceUserControl evalBoard;
        /// <summary>
        /// Reported through StopCommunicating and set to true only while the Advanced/Debug dialog
        /// is open.
        /// </summary>
        private bool stopCommunication = false;
        /// <summary>
        /// Decided once at construction; when true, RefreshEvalBoards empties the board list and
        /// shows the firmware update label instead.
        /// </summary>
        private bool firmwareUpdateRequired = false;

        /// <summary>
        /// Last paths passed to RefreshEvalBoards, reused by the parameterless overload and by the
        /// hide-disconnected checkbox; null until the first refresh.
        /// </summary>
        private string[] cacheConnectedDevicePaths = null;

        /// <summary>
        /// Port configuration last applied to the device, compared in the port selection handler so
        /// the same choice does not reload the FPGA.
        /// </summary>
        private PortConfiguration lastPortConfig;
        #endregion


        #region Public Properties

        public IndividualUnitPlugin(IControllerDevice device)
        {
            InitializeComponent();

            // Reading the firmware version needs the cast device, so this assignment must come
            // before the check below.
            this.device = (SDPH1Device)device;

            // Old firmware marks the unit as needing a firmware update before boards can be used.
            if (!this.device.IsFirmwareVersionValid())
            {
                this.firmwareUpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets the available data file tyoe I
        /// </summary>
        public override Vector.Common.IDataVector[] DataFilesI
        {
            get
            {
                // Returns a new array each time, so callers cannot change the stored list.
                return availableFilesI.ToArray();
            }
            set
            {
                // Replaces the whole list rather than merging, so files absent from the new value
                // are dropped.
                availableFilesI.Clear();
                foreach (var file in value)
                {
                    availableFilesI.Add(file);
                }

                // Only the currently hosted control is updated here; a board selected later
                // receives the files in the selection handler.
                if (evalBoard != null)
                {
                    evalBoard.DataFilesI = availableFilesI.ToArray();
                }
            }
        }

        /// <summary>
        /// Gets or sets the available data files type Q
        /// </summary>
        public override Vector.Common.IDataVector[] DataFilesQ
        {
            get
            {
                return availableFilesQ.ToArray();
            }
            set
            {
                availableFilesQ.Clear();
                foreach (var file in value)
                {
                    availableFilesQ.Add(file);
                }

                if (evalBoard != null)
                {
                    evalBoard.DataFilesQ = availableFilesQ.ToArray();
                }
            }
        }

        /// <summary>
        /// Read-only; the value changes only around the modal debug dialog.
        /// </summary>
        public override bool StopCommunicating
        {
            get { return stopCommunication; }
        }

        public override EvalBoardDeviceUserControl EvalBoardDevice
        {
            get
            {
                return evalBoard;
            }
            // The setter ignores its value; evalBoard is replaced only by the board selection
            // handler.
            set
            {
            }
        }

        /// <summary>
        /// Sets and retrieves the index of this unit, so that we can 
        /// update the GroupBox name accordingly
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
                // Values of 0 or below leave the designer caption "SDP-H1 Unit" unchanged; an
                // index of 2 gives "SDP-H1 Unit 2".
                if (index > 0)
                {
                    groupBox1.Text = "SDP-H1 Unit " + index;
                }
            }
        }

        #endregion Public Properties

        public override void RefreshEvalBoards()
        {
            // Reuses the cached paths, so the list reflects the connections from the last explicit
            // refresh.
            RefreshEvalBoards(this.cacheConnectedDevicePaths);
        }

        /// <summary>
        /// Refreshes the list of Eval Boards
        /// </summary>
        public override void RefreshEvalBoards(string[] connectedDevicePaths)
        {
            // Invoke blocks the calling thread until the refresh has run on the UI thread, because
            // the combo box and panels may only be touched there.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    this.RefreshEvalBoards(connectedDevicePaths);
                }));
                return;
            }

            this.cacheConnectedDevicePaths = connectedDevicePaths;

            // Store the selected eval board, so it can be restored after the refresh.
            EvalBoardComboBoxItem selectedEvalBoard = null;
            // The selected item is captured before clearing, because clearing the items resets the
            // selection.
            if (this.comboBox_evalBoard.SelectedIndex > -1)
            {
                selectedEvalBoard = (EvalBoardComboBoxItem)comboBox_evalBoard.Items[comboBox_evalBoard.SelectedIndex];
            }

            // Clear eval board list
            comboBox_evalBoard.Items.Clear();

            // Boards are listed only when the unit reports a real FMC1 part number; for null,
            // empty, "None" or "Unknown" the list stays empty and the final block removes the
            // hosted control.
            var fmc1BoardPartNumber = device.GetFmc1BoardPartNumber();
            // A usable part number adds one extra path SDPH1\Unit{DeviceIndex}\P1\{part}, e.g.
            // unit 2 with part AB gives SDPH1\Unit2\P1\AB, so plugins see the FMC1 board among the
            // connected devices.
            if (!String.IsNullOrEmpty(fmc1BoardPartNumber) &&
                fmc1BoardPartNumber != "None" &&
                fmc1BoardPartNumber != "Unknown")
            {
                // Add our fake FMC1 entry
                string[] fake_path = new string[connectedDevicePaths.Length + 1];
                // first copy to the existing devices to the new array
                connectedDevicePaths.CopyTo(fake_path, 0);
                // and now add the FAKE path for FMC1 board
                fake_path[fake_path.Length - 1] = @"SDPH1\Unit" + device.DeviceIndex + @"\P1\" +
                                                  fmc1BoardPartNumber;

                // Replace array
                connectedDevicePaths = fake_path;

                // Finds eval board plugins by the "DortaTor.IXNEBEX.EvalBoard." name prefix and passes
                // this device to each plugin's constructor.
                PluginFinder.PluginFinder<IEvalBoardInterface> plugins = new global::DortaTor.IXNEBEX.PluginFinder.PluginFinder<IEvalBoardInterface>("DortaTor.IXNEBEX.EvalBoard.",
                    new object[] { device });
                // Each plugin is filtered by compatibility, then contributes its detected boards
                // and, optionally, its unconnected placeholder.
                foreach (var evalBoardInterface in plugins.Plugins)
                {
                    // If the eval board specifies compatible pattern gens - check to ensure
                    // we match before including it in the list
                    try
                    {
                        // A plugin is kept only if one of its listed names equals the device
                        // FriendlyName exactly; any exception while reading the list is swallowed
                        // and the plugin stays in the list.
                        bool isCompatible = false;
                        foreach (string patternGenType in evalBoardInterface.CompatiblePatternGenerators)
                        {
                            if (device.FriendlyName == patternGenType)
                            {
                                isCompatible = true;
                                break;
                            }
                        }

                        if (!isCompatible)
                        {
                            // This eval board does not support this pattern generator.
                            continue;
                        }
                    }
                    catch (Exception)
                    { }

                    // Check for connected hot plug boards first
                    EvalBoardRef[] foundHotPlugEvalBoards = evalBoardInterface.GetAttachedEvalBoards(connectedDevicePaths);

                    // A plugin may report several attached boards, and each becomes its own combo
                    // item.
                    if (foundHotPlugEvalBoards != null && foundHotPlugEvalBoards.Length > 0)
                    {
                        foreach (var fhpeb in foundHotPlugEvalBoards)
                        {
                            comboBox_evalBoard.Items.Add(new EvalBoardComboBoxItem(evalBoardInterface, fhpeb));
                        }
                    }

                    // if not hiding disconnected eval boards,
                    // then add those here as well
                    if (!checkBox_hideDisconnected.Checked)
                    {
                        // The checkbox starts checked and is hidden on Load, so by default only
                        // detected boards are listed.
                        if (evalBoardInterface.UnconnectedEvalBoard != null)
                        {
                            comboBox_evalBoard.Items.Add(new EvalBoardComboBoxItem(evalBoardInterface, evalBoardInterface.UnconnectedEvalBoard));
                        }
                    }
                }

                // The check runs after plugin detection but returns before selection is restored,
                // so nothing is selected, no board UI is generated and no FPGA load starts.
                if (this.firmwareUpdateRequired)
                {
                    // If firmware update is required, do not allow the user to select eval board
                    // or update the FPGA
                    comboBox_evalBoard.Items.Clear();
                    label_firmware_update.Dock = DockStyle.Fill;
                    label_firmware_update.Visible = true;
                    return;
                }

                // Restoring is attempted whenever at least one board is listed. Boards are matched
                // by ResourceName.
                if (selectedEvalBoard != null && comboBox_evalBoard.Items.Count > 0)
                {
                    // restore selected eval board if possible (detected again or is the unconnected board)
                    foreach (EvalBoardComboBoxItem item in comboBox_evalBoard.Items)
                    {
                        // Items match on ResourceName; the loop does not break, so with duplicates
                        // the last match stays selected.
                        if (item.Device.ResourceName == selectedEvalBoard.Device.ResourceName)
                        {
                            comboBox_evalBoard.SelectedItem = item;

                            // Setting SelectedItem in code does not raise
                            // SelectionChangeCommitted, so the handler is called directly, but
                            // only when the item's text differs from the earlier one.
                            if (item.ToString() != selectedEvalBoard.ToString())
                            {
                                comboBox_evalBoard_SelectionChangeCommitted(comboBox_evalBoard, null);
                            }
                        }
                    }
                }
            }

            // Reached when nothing was restored, including when the FMC1 check skipped the list
            // entirely.
            if (comboBox_evalBoard.SelectedItem == null)
            {
                // The old control is only removed here and not disposed; removing it raises
                // ControlRemoved, which shows the no-boards label.
                splitContainer1.Panel2.Controls.Remove(evalBoard);
                if (comboBox_evalBoard.Items.Count > 0)
                {
                    // Falls back to the first listed board and runs the full selection handler for
                    // it.
                    comboBox_evalBoard.SelectedIndex = 0;
                    comboBox_evalBoard_SelectionChangeCommitted(comboBox_evalBoard, null);
                }
            }
        }


        /// <summary>
        /// Async void event handler: it runs on the UI thread up to the awaited FPGA load and
        /// resumes there afterwards.
        /// </summary>
        private async void comboBox_evalBoard_SelectionChangeCommitted(object sender, EventArgs e)
        {
            #region Remove Previous Eval Board Control

            // The previous board control is disposed before a new one is generated, so only one is
            // ever hosted.
            if (this.evalBoard != null)
            {
                splitContainer1.Panel2.Controls.Remove(this.evalBoard);
                this.evalBoard.Dispose();
                this.evalBoard = null;
            }

            #endregion

            #region Add New Eval Board Control

            // Generate UI based on eval board
            EvalBoardComboBoxItem evalBoardItem = (EvalBoardComboBoxItem)comboBox_evalBoard.SelectedItem;
            // The combo item's interface builds the UI for its board, receiving this control as
            // its owner.
            this.evalBoard = evalBoardItem.Interface.GenerateUI(evalBoardItem.Device, this);
            this.evalBoard.DataFilesI = this.DataFilesI;
            this.evalBoard.DataFilesQ = this.DataFilesQ;
            // Keeps this control's height following the hosted control when that control resizes
            // itself.
            this.evalBoard.SizeChanged += EvalBoard_SizeChanged;

            // Add new eval board control, and right align
            splitContainer1.Panel2.Controls.Add(this.evalBoard);
            // Called directly so the width and scroll rules apply before the height is computed.
            splitContainer1_Panel2_Resize(null, null);

            // Resize this control so that it fits the eval board control
            this.Height = this.Height - this.splitContainer1.Height + this.evalBoard.Height;

            #endregion

            #region Port Configuration

            // clear old values
            this.comboBox_portConfiguration.Items.Clear();

            // Get new values
            string fileName = string.Empty;
            // Both stay empty when the board offers no port configurations, in which case
            // SetVoltage receives an empty string.
            string displayName = string.Empty;
            // The first configuration is selected and remembered; the combo is editable only when
            // there is more than one choice.
            if (this.evalBoard.ValidPortConfigurations?.Length > 0)
            {
                // set new values
                this.comboBox_portConfiguration.Items.AddRange(this.evalBoard.ValidPortConfigurations);
                this.lastPortConfig = (PortConfiguration)this.comboBox_portConfiguration.Items[0];
                fileName = this.lastPortConfig.FileName;
                displayName = this.lastPortConfig.DisplayName;
                this.comboBox_portConfiguration.SelectedIndex = 0;
                this.comboBox_portConfiguration.Enabled = (this.evalBoard.ValidPortConfigurations.Length > 1);
            }

            // set the voltage regardless of selection
            this.device.SetVoltage(fileName);

            #endregion

            #region Load FPGA...

            // A device that already has an image skips reloading and goes straight to panel
            // initialization.
            if (this.device.IsFpgaImageLoaded)
            {
                OnFpgaImageLoadEnd(true);
            }
            else
            {
                // The image path is resolved from the application folder, the device name, the
                // board's display name and the chosen port display name.
                var fpgaFilePath = Support.HsdacFpga.HsdacFpga.GetFpgaImageFilePath(AppDomain.CurrentDomain.BaseDirectory,
                    this.device.FriendlyName, evalBoardItem.Device.DisplayName, displayName);
                // No image found: OnFpgaImageLoadEnd(false) re-enables the inputs but leaves the
                // board panel uninitialized.
                if (string.IsNullOrEmpty(fpgaFilePath) || string.IsNullOrWhiteSpace(fpgaFilePath))
                {
                    // sanity check that we found an fpga image file
                    OnFpgaImageLoadEnd(false);
                }
                else
                {
                    // Awaiting keeps the UI responsive while the image loads; LoadFpgaImageAsync
                    // catches load exceptions, so none escape this async void handler.
                    await this.LoadFpgaImageAsync(fpgaFilePath);
                }
            }
            #endregion
        }

        private void EvalBoard_SizeChanged(object sender, EventArgs e)
        {
            // Adds the difference between the eval board and split container heights, e.g. 218 −
            // 176 + 300 = 342.
            this.Height = this.Height - this.splitContainer1.Height + this.evalBoard.Height;
        }

        /// <summary>
        /// Darkens the icon while pressed; MouseUp restores the normal color.
        /// </summary>
        private void pictureBox_showHide_MouseDown(object sender, MouseEventArgs e)
        {
            pictureBox_showHide.BackColor = Color.FromName("ControlDark");
        }

        private void pictureBox_showHide_MouseUp(object sender, MouseEventArgs e)
        {
            pictureBox_showHide.BackColor = Color.FromName("Control");
        }

        private void pictureBox_showHide_MouseClick(object sender, MouseEventArgs e)
        {
            // Collapsing Panel1 hides the setup controls, and the arrow image shows which way the
            // next click moves the panel.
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

        private void splitContainer1_Panel2_Resize(object sender, EventArgs e)
        {
            if (evalBoard != null)
            {
                // 3 px is left for the divider panel docked on the left; e.g. Panel2 width 300
                // with a 200 minimum gives width 297 and no scroll bars, while width 180 gives 210
                // and a horizontal scroll bar.
                if (splitContainer1.Panel2.Width - 3 > evalBoard.MinimumSize.Width)
                {
                    evalBoard.Width = splitContainer1.Panel2.Width - 3;
                    splitContainer1.Panel2.HorizontalScroll.Enabled = false;
                    splitContainer1.Panel2.VerticalScroll.Enabled = false;
                    splitContainer1.Panel2.HorizontalScroll.Visible = false;
                    splitContainer1.Panel2.VerticalScroll.Visible = false;
                }
                else
                {
                    evalBoard.Width = evalBoard.MinimumSize.Width + 10;
                    splitContainer1.Panel2.HorizontalScroll.Enabled = true;
                    splitContainer1.Panel2.VerticalScroll.Enabled = false;
                    splitContainer1.Panel2.HorizontalScroll.Visible = true;
                    splitContainer1.Panel2.VerticalScroll.Visible = false;
                }
            }
        }

        /// <summary>
        /// Toggling the filter rebuilds the list from the cached paths, which may rerun selection
        /// and the FPGA load.
        /// </summary>
        private void checkBox_hideDisconnected_CheckedChanged(object sender, EventArgs e)
        {
            RefreshEvalBoards(this.cacheConnectedDevicePaths);
        }


        /// <summary>
        /// Applies a user's port choice: it sets the voltage and reloads the FPGA image only when
        /// the configuration actually changed.
        /// </summary>
        private async void comboBox_portConfiguration_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Assert the connection (relays are energized or not - voltage is enabled or not)
            PortConfiguration newConfiguration = (PortConfiguration)comboBox_portConfiguration.Items[comboBox_portConfiguration.SelectedIndex];

            // check if there is a change
            if (newConfiguration != this.lastPortConfig ||
                !string.Equals(newConfiguration.FileName, this.lastPortConfig?.FileName, StringComparison.InvariantCultureIgnoreCase))
            {
                // if there IS a change
                this.lastPortConfig = newConfiguration;

                // set voltage
                this.device.SetVoltage(newConfiguration.FileName);

                // The port list is filled only after a board is selected, so a board item is
                // expected here.
                var selectedEvalBoard = (EvalBoardComboBoxItem)comboBox_evalBoard.SelectedItem;
                var fpgaFilePath = Support.HsdacFpga.HsdacFpga.GetFpgaImageFilePath(AppDomain.CurrentDomain.BaseDirectory,
                    this.device.FriendlyName, selectedEvalBoard.Device.DisplayName, newConfiguration.DisplayName);

                if (string.IsNullOrEmpty(fpgaFilePath) || string.IsNullOrWhiteSpace(fpgaFilePath))
                {
                    // sanity check that we found an fpga image file
                    this.OnFpgaImageLoadEnd(false);
                }
                else
                {
                    await this.LoadFpgaImageAsync(fpgaFilePath);
                }
            }
        }
        #region Load FPGA helper functions
        /// <summary>
        /// LoadFpgaImage runs on a thread-pool thread; the continuation returns to the UI thread,
        /// where the start and end helpers update controls.
        /// </summary>
        private async System.Threading.Tasks.Task LoadFpgaImageAsync(string fpgaFilePath)
        {
                this.OnFpgaImageLoadStart();

                bool success = false;
                try
                {
                    success = await System.Threading.Tasks.Task.Run(() => {
                    return this.device.LoadFpgaImage(fpgaFilePath);
                    });
                }
                catch (Exception ae)
                {
                    // Any exception from the load is traced and handled as a failed load instead
                    // of propagating.
                    System.Diagnostics.Trace.WriteLine("Something went wrong during firmware update:" + Environment.NewLine + ae.Message);
                    success = false;
                }

                this.OnFpgaImageLoadEnd(success);
            
        }

        /// <summary>
        /// Disables every input and the hosted board while loading; evalBoard must not be null at
        /// this point.
        /// </summary>
        private void OnFpgaImageLoadStart()
        {
            // Update GUI to our configuration is in progress
            label_configVersion.Text = string.Empty;

            comboBox_evalBoard.Enabled = false;
            comboBox_portConfiguration.Enabled = false;
            checkBox_hideDisconnected.Enabled = false;
            button_advancedDebug.Enabled = false;
            this.evalBoard.Enabled = false;

            lConfigInProgress.Visible = true;
            fpgaLoadProgressBar.Visible = true;
        }

        /// <summary>
        /// Inputs are re-enabled on both outcomes, but the board panel is initialized and
        /// re-enabled only on success, so a failed load leaves it disabled.
        /// </summary>
        private void OnFpgaImageLoadEnd(bool success)
        {
            lConfigInProgress.Visible = false;
            fpgaLoadProgressBar.Visible = false;

            checkBox_hideDisconnected.Enabled = true;
            button_advancedDebug.Enabled = true;
            comboBox_evalBoard.Enabled = true;
            comboBox_portConfiguration.Enabled = true;
            if (success)
            {
                label_configVersion.Text = "FPGA Image Loaded";
                this.evalBoard.InitializePanelAfterFpgaImageIsLoaded();
                this.evalBoard.Enabled = true;
            }
        }
        #endregion

        /// <summary>
        /// ShowDialog blocks until the dialog closes, so stopCommunication stays true for exactly
        /// that period.
        /// </summary>
        private void button_advancedDebug_Click(object sender, EventArgs e)
        {
            // halt our fpga load and other sdpsys communication during this window
            this.stopCommunication = true;

            using (Form_advancedDebug form = new Form_advancedDebug(this.device))
            {
                form.ShowDialog(this);
            }

            // resume normal communication
            this.stopCommunication = false;
        }

        /// <summary>
        /// Load runs after construction, when DeviceIndex sets the caption through Index; hiding
        /// the checkbox keeps its designer default of checked.
        /// </summary>
        private void IndividualUnitPlugin_Load(object sender, EventArgs e)
        {
            Index = device.DeviceIndex;
            this.checkBox_hideDisconnected.Visible = false;
        }

        /// <summary>
        /// Any control added to Panel2, including a newly hosted board control, hides the no-boards
        /// message.
        /// </summary>
        private void splitContainer1_Panel2_ControlAdded(object sender, ControlEventArgs e)
        {
            label_noboards.Visible = false;
        }

        /// <summary>
        /// Any removal from Panel2 shows the message again, including the removal of the old board
        /// control during a swap.
        /// </summary>
        private void splitContainer1_Panel2_ControlRemoved(object sender, ControlEventArgs e)
        {
            label_noboards.Visible = true;
        }

        /// <summary>
        /// Holding Shift while opening the list appends a "Browse..." entry that has no FileName.
        /// </summary>
        private void comboBox_portConfiguration_DropDown(object sender, EventArgs e)
        {
            // Get my clearance
            if (Control.ModifierKeys == Keys.Shift)
            {
                // The entry is added only while every item has a FileName, so once "Browse..."
                // exists, later Shift-opens add no second one.
                var myclearance = comboBox_portConfiguration.Items.Cast<PortConfiguration>().All(portConfiguration => !String.IsNullOrEmpty(portConfiguration.FileName));
                if (!myclearance)
                {
                    return;
                }

                comboBox_portConfiguration.Items.Add(new PortConfiguration { DisplayName = "Browse..." });
            }
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private GroupBox groupBox1;
        private ToolTip toolTip_general;
        private HelpProvider helpProvider1;
        private SplitContainer splitContainer1;
        private Label label2;
        private ComboBox comboBox_evalBoard;
        private ProgressBar fpgaLoadProgressBar;
        private Label label_configVersion;
        private Label label1;
        private Label label11;
        private ComboBox comboBox_portConfiguration;
        private Label lConfigInProgress;
        private Panel panel_footer;
        private PictureBox pictureBox_showHide;
        private Panel panel1;
        private Button button_advancedDebug;
        private CheckBox checkBox_hideDisconnected;
        private Label label_firmware_update;
        private Label label_noboards;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns the tooltip.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the designer layout; the placeholder "Generic" board item is replaced on the
        /// first refresh, and the port combo starts disabled until a board supplies configurations.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox1 = new GroupBox();
            this.splitContainer1 = new SplitContainer();
            this.checkBox_hideDisconnected = new CheckBox();
            this.button_advancedDebug = new Button();
            this.label2 = new Label();
            this.comboBox_evalBoard = new ComboBox();
            this.fpgaLoadProgressBar = new ProgressBar();
            this.label_configVersion = new Label();
            this.label1 = new Label();
            this.label11 = new Label();
            this.comboBox_portConfiguration = new ComboBox();
            this.lConfigInProgress = new Label();
            this.label_firmware_update = new Label();
            this.panel1 = new Panel();
            this.label_noboards = new Label();
            this.panel_footer = new Panel();
            this.pictureBox_showHide = new PictureBox();
            this.toolTip_general = new ToolTip(this.components);
            this.helpProvider1 = new HelpProvider();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel_footer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_showHide)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                | AnchorStyles.Left)
                | AnchorStyles.Right)));
            this.groupBox1.BackColor = SystemColors.Control;
            this.groupBox1.Controls.Add(this.splitContainer1);
            this.groupBox1.Controls.Add(this.panel_footer);
            this.groupBox1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.helpProvider1.SetHelpKeyword(this.groupBox1, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Configuring_a_IXNEBEX2.htm");
            this.helpProvider1.SetHelpNavigator(this.groupBox1, HelpNavigator.Topic);
            this.groupBox1.Location = new Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.helpProvider1.SetShowHelp(this.groupBox1, true);
            this.groupBox1.Size = new Size(478, 212);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "SDP-H1 Unit";
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = SystemColors.Control;
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.FixedPanel = FixedPanel.Panel1;
            this.splitContainer1.Location = new Point(3, 16);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.checkBox_hideDisconnected);
            this.splitContainer1.Panel1.Controls.Add(this.button_advancedDebug);
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.comboBox_evalBoard);
            this.splitContainer1.Panel1.Controls.Add(this.fpgaLoadProgressBar);
            this.splitContainer1.Panel1.Controls.Add(this.label_configVersion);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1.Controls.Add(this.label11);
            this.splitContainer1.Panel1.Controls.Add(this.comboBox_portConfiguration);
            this.splitContainer1.Panel1.Controls.Add(this.lConfigInProgress);
            this.splitContainer1.Panel1MinSize = 246;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.label_firmware_update);
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            this.splitContainer1.Panel2.Controls.Add(this.label_noboards);
            this.splitContainer1.Panel2.ControlAdded += new ControlEventHandler(this.splitContainer1_Panel2_ControlAdded);
            this.splitContainer1.Panel2.ControlRemoved += new ControlEventHandler(this.splitContainer1_Panel2_ControlRemoved);
            this.splitContainer1.Panel2.Resize += new EventHandler(this.splitContainer1_Panel2_Resize);
            this.splitContainer1.Size = new Size(472, 176);
            this.splitContainer1.SplitterDistance = 246;
            this.splitContainer1.SplitterWidth = 3;
            this.splitContainer1.TabIndex = 16;
            // 
            // checkBox_hideDisconnected
            // 
            this.checkBox_hideDisconnected.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.checkBox_hideDisconnected.AutoSize = true;
            this.checkBox_hideDisconnected.Checked = true;
            this.checkBox_hideDisconnected.CheckState = CheckState.Checked;
            this.checkBox_hideDisconnected.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.checkBox_hideDisconnected.Location = new Point(6, 124);
            this.checkBox_hideDisconnected.Name = "checkBox_hideDisconnected";
            this.checkBox_hideDisconnected.Size = new Size(204, 17);
            this.checkBox_hideDisconnected.TabIndex = 29;
            this.checkBox_hideDisconnected.Text = "Hide disconnected Evaluation Boards";
            this.checkBox_hideDisconnected.UseVisualStyleBackColor = true;
            this.checkBox_hideDisconnected.CheckedChanged += new EventHandler(this.checkBox_hideDisconnected_CheckedChanged);
            // 
            // button_advancedDebug
            // 
            this.button_advancedDebug.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.button_advancedDebug.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.button_advancedDebug.Location = new Point(6, 147);
            this.button_advancedDebug.Name = "button_advancedDebug";
            this.button_advancedDebug.Size = new Size(143, 23);
            this.button_advancedDebug.TabIndex = 28;
            this.button_advancedDebug.Text = "Advanced/Debug...";
            this.button_advancedDebug.UseVisualStyleBackColor = true;
            this.button_advancedDebug.Click += new EventHandler(this.button_advancedDebug_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new Point(3, 6);
            this.label2.Name = "label2";
            this.label2.Size = new Size(91, 13);
            this.label2.TabIndex = 26;
            this.label2.Text = "Evaluation Board:";
            // 
            // comboBox_evalBoard
            // 
            this.comboBox_evalBoard.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                | AnchorStyles.Right)));
            this.comboBox_evalBoard.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_evalBoard.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_evalBoard.FormattingEnabled = true;
            this.comboBox_evalBoard.Items.AddRange(new object[] {
            "Generic"});
            this.comboBox_evalBoard.Location = new Point(103, 3);
            this.comboBox_evalBoard.Name = "comboBox_evalBoard";
            this.comboBox_evalBoard.Size = new Size(113, 21);
            this.comboBox_evalBoard.TabIndex = 25;
            this.comboBox_evalBoard.SelectionChangeCommitted += new EventHandler(this.comboBox_evalBoard_SelectionChangeCommitted);
            // 
            // fpgaLoadProgressBar
            // 
            this.fpgaLoadProgressBar.Location = new Point(137, 57);
            this.fpgaLoadProgressBar.Name = "fpgaLoadProgressBar";
            this.fpgaLoadProgressBar.Size = new Size(103, 19);
            this.fpgaLoadProgressBar.Style = ProgressBarStyle.Marquee;
            this.fpgaLoadProgressBar.TabIndex = 22;
            this.fpgaLoadProgressBar.Visible = false;
            // 
            // label_configVersion
            // 
            this.label_configVersion.BorderStyle = BorderStyle.Fixed3D;
            this.label_configVersion.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label_configVersion.Location = new Point(125, 79);
            this.label_configVersion.Name = "label_configVersion";
            this.label_configVersion.Size = new Size(115, 19);
            this.label_configVersion.TabIndex = 24;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = SystemColors.ControlText;
            this.label1.Location = new Point(3, 33);
            this.label1.Name = "label1";
            this.label1.Size = new Size(94, 13);
            this.label1.TabIndex = 20;
            this.label1.Text = "Port Configuration:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new Point(3, 80);
            this.label11.Name = "label11";
            this.label11.Size = new Size(110, 13);
            this.label11.TabIndex = 23;
            this.label11.Text = "Configuration Version:";
            // 
            // comboBox_portConfiguration
            // 
            this.comboBox_portConfiguration.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                | AnchorStyles.Right)));
            this.comboBox_portConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_portConfiguration.Enabled = false;
            this.comboBox_portConfiguration.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_portConfiguration.FormattingEnabled = true;
            this.comboBox_portConfiguration.Location = new Point(103, 30);
            this.comboBox_portConfiguration.Name = "comboBox_portConfiguration";
            this.comboBox_portConfiguration.Size = new Size(137, 21);
            this.comboBox_portConfiguration.TabIndex = 19;
            this.comboBox_portConfiguration.DropDown += new EventHandler(this.comboBox_portConfiguration_DropDown);
            this.comboBox_portConfiguration.SelectionChangeCommitted += new EventHandler(this.comboBox_portConfiguration_SelectionChangeCommitted);
            // 
            // lConfigInProgress
            // 
            this.lConfigInProgress.AutoSize = true;
            this.lConfigInProgress.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lConfigInProgress.Location = new Point(3, 60);
            this.lConfigInProgress.Name = "lConfigInProgress";
            this.lConfigInProgress.Size = new Size(128, 13);
            this.lConfigInProgress.TabIndex = 21;
            this.lConfigInProgress.Text = "Configuration In Progress:";
            this.lConfigInProgress.Visible = false;
            // 
            // label_firmware_update
            // 
            this.label_firmware_update.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label_firmware_update.Location = new Point(42, 62);
            this.label_firmware_update.Name = "label_firmware_update";
            this.label_firmware_update.Size = new Size(140, 96);
            this.label_firmware_update.TabIndex = 1;
            this.label_firmware_update.Text = "This SDP-H1 requires a firmware update before use. Please update the firmware using the Advanced/Debug button to the left.";
            this.label_firmware_update.TextAlign = ContentAlignment.MiddleCenter;
            this.label_firmware_update.Visible = false;
            // 
            // panel1
            // 
            this.panel1.BackColor = SystemColors.ControlDark;
            this.panel1.Dock = DockStyle.Left;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(3, 176);
            this.panel1.TabIndex = 0;
            // 
            // label_noboards
            // 
            this.label_noboards.Dock = DockStyle.Fill;
            this.label_noboards.Font = new Font("Microsoft Sans Serif", 9.75F);
            this.label_noboards.Location = new Point(0, 0);
            this.label_noboards.Name = "label_noboards";
            this.label_noboards.Size = new Size(223, 176);
            this.label_noboards.TabIndex = 2;
            this.label_noboards.Text = "No compatible evaluation boards are connected to this SDP-H1. Please connect a compatible evaluation board to the FMC connector.";
            this.label_noboards.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // panel_footer
            // 
            this.panel_footer.BorderStyle = BorderStyle.FixedSingle;
            this.panel_footer.Controls.Add(this.pictureBox_showHide);
            this.panel_footer.Dock = DockStyle.Bottom;
            this.panel_footer.Location = new Point(3, 192);
            this.panel_footer.Name = "panel_footer";
            this.panel_footer.Size = new Size(472, 17);
            this.panel_footer.TabIndex = 17;
            // 
            // pictureBox_showHide
            // 
            this.pictureBox_showHide.Cursor = Cursors.Hand;
            this.pictureBox_showHide.Image = Properties.Resources.DoubleLeftArrowHS;
            this.pictureBox_showHide.Location = new Point(0, 0);
            this.pictureBox_showHide.Name = "pictureBox_showHide";
            this.pictureBox_showHide.Size = new Size(16, 16);
            this.pictureBox_showHide.TabIndex = 0;
            this.pictureBox_showHide.TabStop = false;
            this.toolTip_general.SetToolTip(this.pictureBox_showHide, "Show/Hide Setup Panel");
            this.pictureBox_showHide.MouseClick += new MouseEventHandler(this.pictureBox_showHide_MouseClick);
            this.pictureBox_showHide.MouseDown += new MouseEventHandler(this.pictureBox_showHide_MouseDown);
            this.pictureBox_showHide.MouseUp += new MouseEventHandler(this.pictureBox_showHide_MouseUp);
            // 
            // helpProvider1
            // 
            this.helpProvider1.HelpNamespace = "IXNEBEXDownloader.chm";
            // 
            // IndividualUnitPlugin
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(this.groupBox1);
            this.helpProvider1.SetHelpKeyword(this, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Configuring_a_IXNEBEX2.htm");
            this.helpProvider1.SetHelpNavigator(this, HelpNavigator.Topic);
            this.MinimumSize = new Size(484, 218);
            this.Name = "IndividualUnitPlugin";
            this.helpProvider1.SetShowHelp(this, true);
            this.Size = new Size(484, 218);
            this.Load += new EventHandler(this.IndividualUnitPlugin_Load);
            this.groupBox1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel_footer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_showHide)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
