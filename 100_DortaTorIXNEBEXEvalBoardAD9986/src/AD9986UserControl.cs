/*
 * Acts as the WinForms view for an AD9986 evaluation board. It forwards button, checkbox and
 * combo-box actions to an IEvalBoardDevicePresenter and draws the DeviceStatusViewModel that the
 * presenter sends back through ShowDeviceStatus. Two VectorSelectionArray panels pick the data
 * vectors: the first covers channels 0-3 and the second covers 4-7. SelectedDataVectors joins
 * their choices into one array for a download. Development mode controls which configuration
 * controls are visible or enabled, and it also decides whether that state follows the status
 * model. The IProgressReporter methods can be called from any thread and forward themselves to the
 * UI thread.
 */
namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using DortaTor.IXNEBEX.Interfaces;
    using DortaTor.IXNEBEX.UI;
    using DortaTor.Vector.Common;
    using DortaTor.HsxEvalPack.HsxEvalPackCommon;
    using DortaTor.IXNEBEX.EvalBoard.AD9986.RegDump;
    using DortaTor.IXNEBEX.EvalBoard.AD9986.Properties;
    
    public partial class AD9986UserControl : EvalBoardDeviceUserControl, IEvalBoardDeviceView, IProgressReporter
    {
        /// <summary>
        /// Used only in the constructor, to copy its font.
        /// </summary>
        private IndividualUnitControl parentControl;
        private IEvalBoardDevicePresenter evalBoardDevicePresenter;
        /// <summary>
        /// Starts false, so the control begins in the restricted non-development state until
        /// SetDevelopmentMode or DevModeEnabled changes it.
        /// </summary>
        private bool isDevelopmentMode = false;
        private DebugPanel debugPanel1;

        public AD9986UserControl(IndividualUnitControl parentControl, IEvalBoardDevicePresenter evalBoardDevicePresenter)
        {
            this.parentControl = parentControl;
            this.evalBoardDevicePresenter = evalBoardDevicePresenter;

            // The designer's first download and play buttons are hidden, which leaves the pair in
            // panel_PlayControl as the visible ones. The combo binding below replaces the
            // designer's "Mode" members with Description/Id, which
            // comboBox_jesdMode_SelectionChangeCommitted relies on when it casts the value to int.
            InitializeComponent();
            button_download.Hide();
            button_play.Hide();
            Font = parentControl.Font;

            comboBox_jesdMode.DisplayMember = "Description";
            comboBox_jesdMode.ValueMember = "Id";
            Size = MinimumSize;
            // The auto-update timer polls once per second, but only while checkBox_autoUpdate
            // enables it.
            timer1.Interval = 1000;
        }

        /// <summary>
        /// The designer creates the control disabled. ShowDownloadingVectorState(false) is the step
        /// here that enables it once the FPGA image is loaded.
        /// </summary>
        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            if (isDevelopmentMode)
            {
                bool ss = MessageBox.Show("Initialize JESD Config?", "IXNEBEXDownloader", MessageBoxButtons.YesNo) == DialogResult.Yes ? true : false;
                evalBoardDevicePresenter.InitEvalBoardRequest(ss);
            }
            evalBoardDevicePresenter.GetDeviceStatusRequest();
            ShowDownloadingVectorState(false);
        }

        public void SetDebugPanel(DebugPanel debugPanel)
        {
            this.debugPanel1 = debugPanel;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The debug panel appears only when SetDevelopmentMode(true) adds it, so any copy
            // already in the layout at load is removed.
            if (debugPanel1 != null && flowLayoutPanel1.Controls.Contains(debugPanel1))
            {
                flowLayoutPanel1.Controls.Remove(debugPanel1);
            }

            vectorSelectionArray1.VectorSelectionChanged += VectorSelectionArray1_VectorSelectionChanged;
            vectorSelectionArray2.VectorSelectionChanged += VectorSelectionArray2_VectorSelectionChanged;
        }

        /// <summary>
        /// Holding Shift while choosing a vector in one array copies that choice into the other
        /// array; the handler below does the same in the opposite direction.
        /// </summary>
        private void VectorSelectionArray1_VectorSelectionChanged(object sender, VectorSelectionChnagedEventArgs e)
        {
            if (e.IsShiftKeyDown)
            {
                vectorSelectionArray2.DuplicateVectorSelection(e.DataVector);
            }
        }

        private void VectorSelectionArray2_VectorSelectionChanged(object sender, VectorSelectionChnagedEventArgs e)
        {
            if (e.IsShiftKeyDown)
            {
                vectorSelectionArray1.DuplicateVectorSelection(e.DataVector);
            }
        }

        public override IDataVector[] DataFilesI
        {
            get
            {
                return evalBoardDevicePresenter.DataVectorXs.ToArray();
            }
            set
            {
                evalBoardDevicePresenter.SetDataVectors(value);
            }
        }

        private void button1_getStatus(object sender, EventArgs e)
        {
            evalBoardDevicePresenter.GetDeviceStatusRequest();
        }

        public void ShowDeviceStatus(DeviceStatusViewModel deviceStatusViewModel)
        {
            if (deviceStatusViewModel == null)
            {
                return;
            }

            // Both handlers are detached while the model's values are written, so the programmatic
            // changes to Checked are not sent back to the presenter as user edits.
            // checkBox_SkipInit's handler stays attached, so a status update that flips it does
            // call RxSkipInitSetRequest.
            checkBox_dualLink.CheckedChanged -= checkBox_dualLink_CheckedChanged;
            radioButton_complex.CheckedChanged -= radioButton_complex_or_real_CheckedChanged;

            textBox_jesdParamsHw.Text = (deviceStatusViewModel.JESD204Params != null) ? deviceStatusViewModel.JESD204Params : "?";
            comboBox_jesdMode.DataSource = deviceStatusViewModel.CurrentDacParmas;
            comboBox_jesdMode.SelectedValue = deviceStatusViewModel.CurrentDacModeId;

            // A control is disabled whenever the model says the option is not selectable.
            // Otherwise it follows development mode.
            checkBox_dualLink.Enabled = deviceStatusViewModel.IsDualLinkSelectable == false ? false : isDevelopmentMode;
            checkBox_dualLink.Checked = deviceStatusViewModel.IsDualLink;

            radioButton_complex.Enabled = deviceStatusViewModel.IsComplexRealSelectable == false ? false : isDevelopmentMode;
            radioButton_real.Enabled = deviceStatusViewModel.IsComplexRealSelectable == false ? false : isDevelopmentMode;
            radioButton_complex.Checked = deviceStatusViewModel.IsComplex;
            radioButton_real.Checked = !deviceStatusViewModel.IsComplex;

            panel_linkStatus2.Visible = deviceStatusViewModel.IsDualLink;

            // Synchronized shows the OK icon and Unknown shows the warning icon. Every other state
            // shows the error icon.
            pictureBox_linkStatus1.Image = deviceStatusViewModel.SyncState0 ==
                HsxEvalPack.Jesd204Lib.Jesd204SyncState.Synchronized ? Resources.OK_24x24_72 : deviceStatusViewModel.SyncState0 ==
                HsxEvalPack.Jesd204Lib.Jesd204SyncState.Unknown ? Resources.Warning_24x24_72 : Resources.Error_24x24_72;

            pictureBox_linkStatus2.Image = deviceStatusViewModel.SyncState1 ==
                HsxEvalPack.Jesd204Lib.Jesd204SyncState.Synchronized ? Resources.OK_24x24_72 : deviceStatusViewModel.SyncState1 ==
                HsxEvalPack.Jesd204Lib.Jesd204SyncState.Unknown ? Resources.Warning_24x24_72 : Resources.Error_24x24_72;

            // LaneRate is in bits per second; for example, 12.5e9 displays as "12.50 Gbps".
            textBox_serialLineRate.Text = (deviceStatusViewModel.LaneRate / 1e9).ToString("N2") + " Gbps";

            // Spreads the channel count over the two arrays. For example, 6 gives 4 and 2, 3 gives
            // 3 and 0, and 10 gives 4 and 4; counts above 8 are flagged as an error further down.
            vectorSelectionArray1.NumActiveChans = Math.Min(4, Math.Min(4, deviceStatusViewModel.NumActiveChans));
            vectorSelectionArray2.NumActiveChans = Math.Min(4, Math.Max(0, deviceStatusViewModel.NumActiveChans - 4));

            textBox_startByteAddress.Text = deviceStatusViewModel.PatternStartAddress.ToString("X08");

            checkBox_SkipInit.Checked = deviceStatusViewModel.IsRxSkipInit;

            if (deviceStatusViewModel.ErrorMsg.Trim().Length > 0)
            {
                ShowSimpleErrorMessage(deviceStatusViewModel.ErrorMsg);
            }
            else
            {

                if (deviceStatusViewModel.NumActiveChans > 8)
                    ShowSimpleErrorMessage("Max channels exceeded.");
                else
                    ClearSimpleMessage();
            }

            checkBox_dualLink.CheckedChanged += checkBox_dualLink_CheckedChanged;
            radioButton_complex.CheckedChanged += radioButton_complex_or_real_CheckedChanged;
        }

        private void ShowDownloadStatus(string msg)
        {
            label_statusInfo.ForeColor = System.Drawing.Color.Black;
            label_statusInfo.Text = msg;
        }

        private void ShowSimpleMessage(string msg)
        {
            textBox_bottomMsgBar.ForeColor = System.Drawing.Color.Black;
            textBox_bottomMsgBar.Text = msg;
        }

        private void ShowSimpleErrorMessage(string msg)
        {
            textBox_bottomMsgBar.ForeColor = System.Drawing.Color.Red;
            textBox_bottomMsgBar.Text = msg;
        }

        private void ClearSimpleMessage()
        {
            textBox_bottomMsgBar.ForeColor = System.Drawing.Color.Black;
            textBox_bottomMsgBar.Text = string.Empty;
        }

        /// <summary>
        /// Selections are saved before the vector lists are replaced and restored afterward, so the
        /// user's choices are applied again to the new lists.
        /// </summary>
        public void RefreshDataVectorSelections(DortaTor.Vector.Common.DataVectorExtension.DataVectorX[] dataVectorX)
        {
            var vector1Selections = vectorSelectionArray1.SaveCurrentSelections();
            var vector2Selections = vectorSelectionArray2.SaveCurrentSelections();

            vectorSelectionArray1.DataVectors = dataVectorX;
            vectorSelectionArray2.DataVectors = dataVectorX;

            vectorSelectionArray1.RestoreCurrentSelections(vector1Selections);
            vectorSelectionArray2.RestoreCurrentSelections(vector2Selections);
        }

        /// <summary>
        /// The first array's entries come first, so the result follows channel order with the first
        /// array's vectors at the front. The two arrays are copied into a new array on every read.
        /// </summary>
        public IDataVector[] SelectedDataVectors
        {
            get
            {
                IDataVector[] vectors0 = vectorSelectionArray1.SelectedDataVectors;
                IDataVector[] vectors1 = vectorSelectionArray2.SelectedDataVectors;
                IDataVector[] vectors = new IDataVector[vectors0.Length + vectors1.Length];
                System.Array.Copy(vectors0, vectors, vectors0.Length);
                System.Array.Copy(vectors1, 0, vectors, vectors0.Length, vectors1.Length);

                return vectors;
            }
        }

        public void ShowMessage(string message)
        {
            MessageBox.Show(message, "IXNEBEXDownloader");
        }

        private void comboBox_jesdMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            evalBoardDevicePresenter.SetCurrentDacModeParamsRequest((int)comboBox_jesdMode.SelectedValue);
        }

        private void checkBox_dualLink_CheckedChanged(object sender, EventArgs e)
        {
            evalBoardDevicePresenter.IsDualLink = checkBox_dualLink.Checked;
        }

        /// <summary>
        /// Keeps calling InitEvalBoardRequest until it returns true. Application.DoEvents lets the
        /// UI process messages between attempts, but this handler does not return until an attempt
        /// succeeds.
        /// </summary>
        private void button_init_Click(object sender, EventArgs e)
        {
            while (!evalBoardDevicePresenter.InitEvalBoardRequest(true))
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Only radioButton_complex is wired to this handler in the designer. Real mode is
        /// represented by IsComplex being false.
        /// </summary>
        private void radioButton_complex_or_real_CheckedChanged(object sender, EventArgs e)
        {
            if (sender == radioButton_complex)
            {
                evalBoardDevicePresenter.IsComplex = radioButton_complex.Checked;
            }
        }

        /// <summary>
        /// The two download handlers differ only in the third argument they pass to
        /// DownloadVectorRequest: true here, false for the visible download button.
        /// </summary>
        private void button_download_Click(object sender, EventArgs e)
        {
            uint startByteAddress = 0;
            if (download_click_init(out startByteAddress))
            {
                evalBoardDevicePresenter.DownloadVectorRequest(startByteAddress, SelectedDataVectors, true, this);
            }
        }

        private void button_download_Click2(object sender, EventArgs e)
        {
            uint startByteAddress = 0;
            if (download_click_init(out startByteAddress))
            {
                evalBoardDevicePresenter.DownloadVectorRequest(startByteAddress, SelectedDataVectors, false, this);
            }
        }

        /// <summary>
        /// Returns false, with an error shown, only when no vector is selected. A start address
        /// that cannot be parsed still returns true, with the address left at 0.
        /// </summary>
        private bool download_click_init(out uint startByteAddress)
        {
            startByteAddress = 0;
            if (!IsAVectorSelected)
            {
                ShowSimpleErrorMessage("No vectors selected.");
                return false;
            }

            try
            {
                // Parses the text as hexadecimal. Empty text, non-hex text, or more than eight hex
                // digits makes Convert throw, which falls into the catch below.
                startByteAddress = Convert.ToUInt32(textBox_startByteAddress.Text, 16);
                // Masks off the low byte, aligning the address down to a 256-byte boundary; for
                // example, "1234ABCD" becomes 0x1234AB00.
                startByteAddress &= 0xFFFFFF00;
                ShowSimpleMessage("Downloading to byte address: 0x" + startByteAddress.ToString("X08"));
            }
            catch
            {
                ShowSimpleErrorMessage("Start byte address invalid. Applying 0.");
            }

            return true;
        }

        /// <summary>
        /// Passes true only when Control is the only modifier held, so Ctrl+Shift counts as a plain
        /// click.
        /// </summary>
        private void button_play_Click(object sender, EventArgs e)
        {
            evalBoardDevicePresenter.PlayRequest(ModifierKeys == Keys.Control);
        }

        private void button_play2_Click(object sender, EventArgs e)
        {
            evalBoardDevicePresenter.PlayRequest2(ModifierKeys == Keys.Control);
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            evalBoardDevicePresenter.StopRequest();
        }

        private void button_sync_Click(object sender, EventArgs e)
        {
            evalBoardDevicePresenter.SyncRequest();
        }

        #region IProgressReporter
        /// <summary>
        /// Invoke runs the call again on the UI thread and waits for it. The msg argument is not
        /// displayed here. The progress bar keeps the default 0-100 range, and a ProgressBar throws
        /// ArgumentOutOfRangeException for values outside that range.
        /// </summary>
        public void ReportProgress(int percentDone, string msg)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => { this.ReportProgress(percentDone, msg); }));
            }
            else
            {
                progressBar1.Value = percentDone;
            }
        }

        /// <summary>
        /// Writes the message to the status label and resets the progress bar to 0; ProgressEnd
        /// does the same for the end of a download.
        /// </summary>
        public void ProgressStart(string msg)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => { this.ProgressStart(msg); }));
            }
            else
            {
                ShowDownloadStatus(msg);
                progressBar1.Value = 0;
            }
        }

        public void ProgressEnd(string msg)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => { this.ProgressEnd(msg); }));
            }
            else
            {
                ShowDownloadStatus(msg);
                progressBar1.Value = 0;
            }
        }
        #endregion

        /// <summary>
        /// When development mode is off, the JESD configuration controls are disabled or hidden and
        /// the debug panel is removed. ShowDeviceStatus also reads isDevelopmentMode to decide the
        /// enabled state of the dual-link and complex/real controls.
        /// </summary>
        public void SetDevelopmentMode(bool developmentMode)
        {
            isDevelopmentMode = developmentMode;

            if (!developmentMode)
            {
                button_init.Visible = false;
                checkBox_dualLink.Enabled = false;
                radioButton_complex.Enabled = false;
                radioButton_real.Enabled = false;
                comboBox_jesdMode.Enabled = false;
                checkBox_autoUpdate.Visible = false;
                label_startAddress.Visible = false;
                textBox_startByteAddress.Visible = false;

                if (flowLayoutPanel1.Controls.Contains(debugPanel1))
                {
                    flowLayoutPanel1.Controls.Remove(debugPanel1);
                }
            }
            else
            {
                button_init.Visible = true;
                checkBox_dualLink.Enabled = true;
                radioButton_complex.Enabled = true;
                radioButton_real.Enabled = true;
                comboBox_jesdMode.Enabled = true;
                checkBox_autoUpdate.Visible = true;
                label_startAddress.Visible = true;
                textBox_startByteAddress.Visible = true;

                if (!flowLayoutPanel1.Controls.Contains(debugPanel1))
                {
                    flowLayoutPanel1.Controls.Add(debugPanel1);
                }
            }
        }

        public RegDumpForm RegDumpForm
        {
            get;
            set;
        }

        public override bool DevModeEnabled
        {
            get
            {
                return isDevelopmentMode;
            }
            set
            {
                SetDevelopmentMode(value);
            }
        }

        /// <summary>
        /// Disabling the whole control during a download blocks user input, and it also stops
        /// timer1_Tick from requesting status.
        /// </summary>
        public void ShowDownloadingVectorState(bool state)
        {
            Enabled = !state;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (Enabled)
            {
                evalBoardDevicePresenter.GetDeviceStatusRequest();
            }
        }

        private void checkBox_autoUpdate_CheckedChanged(object sender, EventArgs e)
        {
            timer1.Enabled = checkBox_autoUpdate.Checked;
        }

        /// <summary>
        /// Only the active channels of each array are checked. A vector whose DisplayName is "None"
        /// counts as no selection.
        /// </summary>
        bool IsAVectorSelected
        {
            get
            {
                for (int i = 0; i < this.vectorSelectionArray1.NumActiveChans; i++)
                {
                    IDataVector vs = vectorSelectionArray1.SelectedDataVectors[i];
                    if (vs.DisplayName != "None")
                    {
                        return true;
                    }
                }

                for (int i = 0; i < this.vectorSelectionArray2.NumActiveChans; i++)
                {
                    IDataVector vs = vectorSelectionArray2.SelectedDataVectors[i];
                    if (vs.DisplayName != "None")
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private void checkBox_SkipInit_CheckedChanged(object sender, EventArgs e)
        {
            evalBoardDevicePresenter.RxSkipInitSetRequest(checkBox_SkipInit.Checked);
        }
    }
}
