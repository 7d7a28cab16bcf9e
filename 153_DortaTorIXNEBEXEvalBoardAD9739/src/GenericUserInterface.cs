/*
 * Builds a Windows Forms panel for picking a data vector, downloading it to a controller board
 * through its LVDS converter interface, and starting, pausing or stopping playback. The
 * constructor builds the controls, but the panel is usable only after
 * InitializePanelAfterFpgaImageIsLoaded has stored the interface in lvdsInterface. That method
 * also subscribes to its download events and starts a one-second timer. A download click disables
 * the controls and starts an asynchronous download. The interface's status, completion and error
 * events then update the progress bar and re-enable the controls, marshalling to the UI thread
 * where needed. The timer shows the data clock frequency and hides the transport buttons while the
 * device is in slave synchronization mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.IXNEBEX.UI;
using DortaTor.Vector.Common;
using DortaTor.IXNEBEX.IdlePatternTool;

namespace DortaTor.IXNEBEX.EvalBoard.AD9739
{
    /// <summary>
    /// A user control for one evaluation board. Optional features appear only when the device or
    /// interface also implements IDPGControllerDevice or IConverterInterfaceIxnebexExtended.
    /// </summary>
    public class GenericUserInterface : EvalBoardDeviceUserControl
    {

        #region Private Data
        // Device private fields and objects
        IControllerDevice device;
        /// <summary>
        /// Null until InitializePanelAfterFpgaImageIsLoaded succeeds. The button, numeric and timer
        /// handlers dereference it, so that method must run before the panel is used.
        /// </summary>
        ILvds lvdsInterface;
        List<IDataVector> availableFilesI = new List<IDataVector>();
        IDataVector noneFile = new NullVector();
        /// <summary>
        /// Its StopCommunicating flag is checked on every timer tick to stop polling the hardware.
        /// </summary>
        IndividualUnitControl parentControl;
        /// <summary>
        /// Chooses between the unscaled and the scaled download path in button_download_Click.
        /// </summary>
        string evalBoardName = string.Empty;
        /// <summary>
        /// The last synchronization mode seen by the timer. It starts at the enum's default value,
        /// so the first tick that reads a different mode updates the button visibility.
        /// </summary>
        SynchronizationMode syncMode;

        #endregion

        #region Constructors
        /// <summary>
        /// InitializeComponent must run before any control is touched, because the lines after it
        /// set visibility and vector limits on the controls it creates.
        /// </summary>
        public GenericUserInterface(IControllerDevice device, IndividualUnitControl parent, string evalBoardName)
            : base()
        {
            this.evalBoardName = evalBoardName;
            InitializeComponent();

            this.device = device;
            this.parentControl = parent;

            (this.device).RunIfType<IDPGControllerDevice>((d) =>
            {
                // The idle pattern button is hidden by the designer and shown only for
                // IDPGControllerDevice controllers, since its click handler needs that interface.
                this.button_idlePattern.Visible = true;
            });

            this.vectorSelectionBox1.Initialize(device.FriendlyName);
            // Doubles whatever minimum is in place after Initialize. If it kept the designer's
            // 128, the minimum becomes 256 samples.
            this.vectorSelectionBox1.VectorLengthMinimum *= 2;
        }
        #endregion

        #region Overrides
        // Port Configuration Methods
        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                // Devices whose friendly name contains this marker are offered a single LVDS
                // configuration. All others also get a "Browse..." entry with an empty file name.
                if (device.FriendlyName.Contains("ADS7-V", true))
                {
                    return new PortConfiguration[]
                    {
                        new PortConfiguration { FileName = "LVDS", DisplayName = "LVDS" }
                    };
                }
                else
                {
                    return new PortConfiguration[]
                    {
                        new PortConfiguration { FileName = "LVDS (DCO)", DisplayName = "LVDS" },
                        new PortConfiguration { FileName = string.Empty, DisplayName = "Browse..." }
                    };
                }
            }
        }

        public override IDataVector[] DataFilesI
        {
            get
            {
                return this.vectorSelectionBox1.DataVectors;
            }
            set
            {
                this.vectorSelectionBox1.DataVectors = value;
                // Download is enabled only when a real vector (not the none entry) with at least
                // one element is selected. The same rule is used in
                // vectorSelectionBox1_VectorChangeCommitted.
                this.button_download.Enabled = (this.vectorSelectionBox1.NoneVectorSelected || (this.vectorSelectionBox1.SelectedVector.Count() <= 0)) ? false : true;
            }
        }

        /// <summary>
        /// Fails with NotSupportedException, after showing a message box, when the converter
        /// interface is not ILvds. In that case no events are subscribed and the timer stays off.
        /// </summary>
        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            lvdsInterface = device.ConverterInterface as ILvds;
            if (lvdsInterface == null)
            {
                MessageBox.Show("LVDS Converter Interface is not supported by the controller board");
                throw new NotSupportedException("LVDS Converter Interface is not supported by the controller board");
            }

            // The three subscriptions are removed again in Dispose. Their handlers can be raised
            // off the UI thread, which is why they marshal through Invoke.
            lvdsInterface.DownloadDataVectorAsyncCompleted += new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            lvdsInterface.DownloadDataVectorStatusUpdate += new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
            lvdsInterface.DownloadDataVectorError += new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);

            (lvdsInterface).RunIfType<IConverterInterfaceIxnebexExtended>((e) =>
            {
                this.lPlayMode.Visible = true;
                this.comboBox_playMode.Visible = true;
                this.label_playModeCount.Visible = true;
                this.numericUpDown_playModeCount.Visible = true;
                this.button_pause.Visible = true;

                // Combo box index 0 is "Loop" and index 1 is "Count", matching the designer's item
                // order. The count box is enabled only in Count mode.
                if (e.PlayMode == PlayMode.Loop)
                {
                    this.comboBox_playMode.SelectedIndex = 0;
                    this.label_playModeCount.Enabled = false;
                    this.numericUpDown_playModeCount.Enabled = false;
                }
                else
                {
                    this.comboBox_playMode.SelectedIndex = 1;
                    this.label_playModeCount.Enabled = true;
                    this.numericUpDown_playModeCount.Enabled = true;
                }
                // Assigning a value outside 0 to 4294967296 (the designer's Maximum) makes
                // NumericUpDown throw ArgumentOutOfRangeException.
                this.numericUpDown_playModeCount.Value = e.PlayCount;
            });

            (device).RunIfType<IDPGControllerDevice>((d) =>
            {
                // In slave mode playback is started by the download completion handler, so the
                // manual transport buttons are hidden.
                bool f = (d.SynchronizationMode == SynchronizationMode.Slave) ? false : true;
                this.button_pause.Visible = f;
                this.button_play.Visible = f;
                this.button_stop.Visible = f;
            });

            // Loads the hardware's start address into the box. If this changes the value,
            // numericUpDown_startOffset_ValueChanged writes it straight back to the interface.
            numericUpDown_startOffset.Value = lvdsInterface.PlayStartAddress;
            // The timer is started only here, after lvdsInterface is set, because each tick reads
            // from it.
            timer_dcoDetect.Enabled = true;
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // The interface is null if the panel was never initialized. Removing a fresh delegate
            // works because delegates compare equal by target and method.
            if (lvdsInterface != null)
            {
                lvdsInterface.DownloadDataVectorAsyncCompleted -= new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
                lvdsInterface.DownloadDataVectorStatusUpdate -= new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
                lvdsInterface.DownloadDataVectorError -= new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region UI Events

        /// <summary>
        /// Non-slave modes show play, pause and stop, and slave mode hides all three. This runs
        /// from the timer whenever the polled mode changes.
        /// </summary>
        private void device_SynchronizationModeChanged(SynchronizationMode newMode)
        {
            bool visState = (newMode == SynchronizationMode.Slave) ? false : true;
            this.button_pause.Visible = visState;
            this.button_play.Visible = visState;
            this.button_stop.Visible = visState;
        }

        #endregion

        #region Private Interface Event Handlers
        private void GenericUserInterface_Load(object sender, EventArgs e)
        {

            // Overrides the designer's unsigned 16-bit format with 14-bit two's complement before
            // the user can pick a vector.
            this.vectorSelectionBox1.NumberFormat = DataVectorNumberFormat.TwosCompliment;
            this.vectorSelectionBox1.Resolution = 14;
        }

        /// <summary>
        /// Raised by the interface during a download, possibly on a worker thread. The value must
        /// stay within the progress bar's 0 to 100 range.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            if (this.progressBar_downloadProgress.InvokeRequired)
            {
                this.progressBar_downloadProgress.Invoke(new Action(() => { this.progressBar_downloadProgress.Value = percentComplete; }));
            }
            else
            {
                this.progressBar_downloadProgress.Value = percentComplete;
            }
        }

        private void device_DownloadDataVectorAsyncCompleted()
        {
            if (this.InvokeRequired)
            {
                // Re-runs the whole handler on the UI thread so that every control update below
                // happens there.
                this.Invoke(new Action(() => { this.device_DownloadDataVectorAsyncCompleted(); }));
                return;
            }
            (device).RunIfType<IDPGControllerDevice>((d) =>
            {
                if (d.SynchronizationMode == SynchronizationMode.Slave)
                {
                    if (lvdsInterface.DataClockDetected == false)
                    {
                        MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // This return leaves only the lambda, so the controls below are still
                        // re-enabled when no data clock is found.
                        return;
                    }

                    try
                    {
                        // In slave mode playback starts as soon as the download finishes. A
                        // timeout is reported, but the controls are still re-enabled.
                        lvdsInterface.StartPlayback();
                    }
                    catch (TimeoutException ex)
                    {
                        MessageBox.Show("A timeout error occurred while attempting to enter slave mode!\n\n" + ex.Message,
                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }

                }
            });
            // Re-enables the controls that button_download_Click disabled, except pause and stop,
            // and resets the progress bar.
            this.button_play.Enabled = true;
            this.button_download.Enabled = true;
            (this.vectorSelectionBox1).Enabled = true;
            this.numericUpDown_startOffset.Enabled = true;
            this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
            this.comboBox_playMode.Enabled = true;
            this.button_idlePattern.Enabled = true;
            this.timer_dcoDetect.Enabled = true;
            this.panel1.Enabled = true;

        }

        /// <summary>
        /// Raised by the interface when an asynchronous download fails. The message box is shown on
        /// the raising thread, and the restore call marshals itself.
        /// </summary>
        private void device_DownloadDataVectorError(Exception ex)
        {
            MessageBox.Show("An error occurred while attempting to download the data vector:\n\n" + ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.",
                "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            // The panel is usable again after a failed download, and no playback starts.
            RestoreControlsAfterFailedDownload();
        }

        /// <summary>
        /// Uses the same steps as the end of the completion handler but never starts playback. It
        /// is safe to call from any thread because it re-invokes itself on the UI thread.
        /// </summary>
        private void RestoreControlsAfterFailedDownload()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(RestoreControlsAfterFailedDownload));
                return;
            }
            this.button_play.Enabled = true;
            this.button_download.Enabled = true;
            (this.vectorSelectionBox1).Enabled = true;
            this.numericUpDown_startOffset.Enabled = true;
            this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
            this.comboBox_playMode.Enabled = true;
            this.button_idlePattern.Enabled = true;
            this.timer_dcoDetect.Enabled = true;
            this.panel1.Enabled = true;
        }

        /// <summary>
        /// Runs every 1000 ms. The designer creates the control disabled, so nothing is polled
        /// until the host enables it and the parent allows communication.
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            if ((this.Enabled == true) && (parentControl.StopCommunicating == false))
            {
                try
                {
                    // Hz divided by 1e6 with up to two decimals: 122880000 shows "122.88 MHz" and
                    // 100000000 shows "100 MHz". Any exception during the poll shows "Error"
                    // instead.
                    this.textBox_dcoFreq.Text = ((lvdsInterface.DataClockFrequency) / 1e6).ToString("0.##") + " MHz";

                    (device).RunIfType<IDPGControllerDevice>((d) =>
                    {
                        SynchronizationMode currentSyncmode = d.SynchronizationMode;
                        if (syncMode != currentSyncmode)
                        {
                            syncMode = currentSyncmode;
                            device_SynchronizationModeChanged(syncMode);
                        }
                    });
                }
                catch
                {
                    this.textBox_dcoFreq.Text = "Error";
                }
            }

        }

        private void button_idlePattern_Click(object sender, EventArgs e)
        {
            (device).RunIfType<IDPGControllerDevice>((d) =>
            {
                // Shown modally and disposed by the using block when it closes.
                using (Form_idlePattern temp = new Form_idlePattern(d))
                {
                    temp.ShowDialog(this);
                }
            });
        }
        #endregion

        #region GUI Events

        private void comboBox_playMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            (lvdsInterface).RunIfType<IConverterInterfaceIxnebexExtended>((d) =>
            {
                // Any item other than "Loop" is treated as Count mode and enables the count entry.
                if (comboBox_playMode.SelectedItem.ToString() == "Loop")
                {
                    this.label_playModeCount.Enabled = false;
                    this.numericUpDown_playModeCount.Enabled = false;
                    d.PlayMode = PlayMode.Loop;
                }
                else
                {
                    this.label_playModeCount.Enabled = true;
                    this.numericUpDown_playModeCount.Enabled = true;
                    d.PlayMode = PlayMode.Count;
                }
            });
        }

        private void numericUpDown_playModeCount_ValueChanged(object sender, EventArgs e)
        {
            (lvdsInterface).RunIfType<IConverterInterfaceIxnebexExtended>((d) =>
            {
                // The control's minimum is 0 and its maximum is 2^32, so the decimal always fits
                // in UInt64.
                d.PlayCount = (UInt64)this.numericUpDown_playModeCount.Value;
            });
        }

        private void numericUpDown_startOffset_ValueChanged(object sender, EventArgs e)
        {
            // Writes on every change, including the programmatic one in
            // InitializePanelAfterFpgaImageIsLoaded.
            lvdsInterface.PlayStartAddress = (UInt64)this.numericUpDown_startOffset.Value;
        }

        private void button_download_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            // An empty selection disables the download button as well as warning, matching the
            // enable rule used elsewhere.
            if (this.vectorSelectionBox1.SelectedVector.Count() == 0)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.button_download.Enabled = false;
                this.Cursor = Cursors.Default;
                return;
            }

            // Stops polling and locks the inputs while the asynchronous download runs. The
            // completion or error handler unlocks them.
            this.timer_dcoDetect.Enabled = false;
            this.button_pause.Enabled = false;
            this.button_play.Enabled = false;
            this.button_stop.Enabled = false;
            this.button_download.Enabled = false;
            (this.vectorSelectionBox1).Enabled = false;
            this.numericUpDown_startOffset.Enabled = false;
            this.button_idlePattern.Enabled = false;
            this.comboBox_playMode.Enabled = false;
            this.panel1.Enabled = false;

            this.textBox_dcoFreq.Select(0, 0);
            // Repaints right away so that the disabled state is visible before the download call
            // blocks the UI thread.
            this.Refresh();
            this.textBox_dcoFreq.Select(0, 0);
            this.Cursor = Cursors.Default;

            try
            {
                // The port width is set before every download.
                lvdsInterface.LVDSPortWidth = LVDSPortWidth.DualPort;

                // For boards whose name contains this marker, the selected samples are sent
                // unscaled.
                if (evalBoardName.Contains("AD9739", true))
                {
                    double[] data = this.vectorSelectionBox1.SelectedVector.Data;
                    lvdsInterface.DownloadInterleavedVectorAsync(data);
                }
                else
                {
                    double[] dataVector = this.vectorSelectionBox1.SelectedVector.Data;

                    for (int i = 0; i < dataVector.Length; i++)
                    {
                        // Other boards get every sample multiplied by 8 before download. For
                        // example, 1000 becomes 8000 and -3 becomes -24.
                        dataVector[i] = dataVector[i] * 8;
                    }

                    lvdsInterface.DownloadInterleavedVectorAsync(dataVector);
                }

                // Written again after the download is started, so the box's current offset is
                // applied.
                lvdsInterface.PlayStartAddress = (UInt64)this.numericUpDown_startOffset.Value;

            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // Only failures thrown while starting the download land here. Failures during the
                // transfer arrive through device_DownloadDataVectorError.
                RestoreControlsAfterFailedDownload();
            }


        }

        private void button_play_Click(object sender, EventArgs e)
        {
            // Playback is refused without a detected data clock, and no control state changes.
            if (lvdsInterface.DataClockDetected == false)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // Play and download are locked while StartPlayback runs. Pause and stop are
                // enabled only when it returns.
                this.button_play.Enabled = false;
                this.button_download.Enabled = false;
                this.Cursor = Cursors.WaitCursor;

                lvdsInterface.StartPlayback();

                this.button_pause.Enabled = true;
                this.button_stop.Enabled = true;
            }
            catch (TimeoutException ex)
            {
                MessageBox.Show("A timeout error occurred while attempting to start playback!\n\n" + ex.Message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // After a timeout only play is restored. The finally block restores download and
                // the cursor for every outcome.
                this.button_play.Enabled = true;
            }
            finally
            {
                this.button_download.Enabled = true;
                this.Cursor = Cursors.Default;
            }
        }

        private void button_pause_Click(object sender, EventArgs e)
        {
            (lvdsInterface).RunIfType<IConverterInterfaceIxnebexExtended>((d) =>
            {
                d.PausePlayback();
                this.button_play.Enabled = true;
                this.button_stop.Enabled = true;
                this.button_pause.Enabled = false;
            });
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            // After a stop only play is offered. Pause and stop stay disabled until the next
            // successful start.
            lvdsInterface.StopPlayback();
            this.button_pause.Enabled = false;
            this.button_play.Enabled = true;
            this.button_stop.Enabled = false;
        }

        #endregion

        private void vectorSelectionBox1_VectorChangeCommitted(IDataVector newSelectedVector)
        {
            this.button_download.Enabled = (this.vectorSelectionBox1.NoneVectorSelected || (this.vectorSelectionBox1.SelectedVector.Count() <= 0)) ? false : true;
        }

        #region Designer
        public delegate void dDataChanged();

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.TextBox textBox_dcoFreq;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Button button_idlePattern;
        private System.Windows.Forms.GroupBox groupBox_dataPlayback;
        private System.Windows.Forms.Button button_stop;
        /// <summary>
        /// The designer gives this hexadecimal box a Maximum of decimal bits {0,1,0,0}, which is
        /// 2^32 = 4294967296.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numericUpDown_startOffset;
        private System.Windows.Forms.Label label_playModeCount;
        private System.Windows.Forms.NumericUpDown numericUpDown_playModeCount;
        private System.Windows.Forms.Label lPlayMode;
        private System.Windows.Forms.ComboBox comboBox_playMode;
        private System.Windows.Forms.ProgressBar progressBar_downloadProgress;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label_Idatavector;
        private System.Windows.Forms.Button button_download;
        private System.Windows.Forms.Button button_pause;
        private System.Windows.Forms.Button button_play;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Created with the components container, so components.Dispose in Dispose also disposes
        /// the timer.
        /// </summary>
        private System.Windows.Forms.Timer timer_dcoDetect;
        private VectorSelectionBox vectorSelectionBox1;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            NullVector nullVector2 = new NullVector();
            this.groupBox_dataPlayback = new System.Windows.Forms.GroupBox();
            this.vectorSelectionBox1 = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            this.button_stop = new System.Windows.Forms.Button();
            this.numericUpDown_startOffset = new System.Windows.Forms.NumericUpDown();
            this.label_playModeCount = new System.Windows.Forms.Label();
            this.numericUpDown_playModeCount = new System.Windows.Forms.NumericUpDown();
            this.lPlayMode = new System.Windows.Forms.Label();
            this.comboBox_playMode = new System.Windows.Forms.ComboBox();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label9 = new System.Windows.Forms.Label();
            this.label_Idatavector = new System.Windows.Forms.Label();
            this.button_download = new System.Windows.Forms.Button();
            this.button_pause = new System.Windows.Forms.Button();
            this.button_play = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.textBox_dcoFreq = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.button_idlePattern = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.groupBox_dataPlayback.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_startOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).BeginInit();
            this.panel3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_dataPlayback
            // 
            this.groupBox_dataPlayback.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionBox1);
            this.groupBox_dataPlayback.Controls.Add(this.button_stop);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_startOffset);
            this.groupBox_dataPlayback.Controls.Add(this.label_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.lPlayMode);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_playMode);
            this.groupBox_dataPlayback.Controls.Add(this.progressBar_downloadProgress);
            this.groupBox_dataPlayback.Controls.Add(this.label9);
            this.groupBox_dataPlayback.Controls.Add(this.label_Idatavector);
            this.groupBox_dataPlayback.Controls.Add(this.button_download);
            this.groupBox_dataPlayback.Controls.Add(this.button_pause);
            this.groupBox_dataPlayback.Controls.Add(this.button_play);
            this.groupBox_dataPlayback.Controls.Add(this.label2);
            this.groupBox_dataPlayback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_dataPlayback.Location = new System.Drawing.Point(3, 3);
            this.groupBox_dataPlayback.Name = "groupBox_dataPlayback";
            this.groupBox_dataPlayback.Size = new System.Drawing.Size(359, 130);
            this.groupBox_dataPlayback.TabIndex = 8;
            this.groupBox_dataPlayback.TabStop = false;
            this.groupBox_dataPlayback.Text = "Data Playback";
            // 
            // vectorSelectionBox1
            // 
            this.vectorSelectionBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBox1.DataVectors = new DortaTor.Vector.Common.IDataVector[0];
            this.vectorSelectionBox1.FixedVector = false;
            this.vectorSelectionBox1.FixedVectorText = "";
            this.vectorSelectionBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vectorSelectionBox1.Location = new System.Drawing.Point(90, 22);
            this.vectorSelectionBox1.Name = "vectorSelectionBox1";
            this.vectorSelectionBox1.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.Unsigned;
            this.vectorSelectionBox1.Resolution = 16;
            this.vectorSelectionBox1.SampleFrequency = 0D;
            this.vectorSelectionBox1.SampleFrequencyTolerance = 0D;
            nullVector2.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.Unsigned;
            nullVector2.Resolution = 2147483647;
            nullVector2.SampleRate = double.NaN;
            nullVector2.SubIndex = "";
            this.vectorSelectionBox1.SelectedVector = nullVector2;
            this.vectorSelectionBox1.Size = new System.Drawing.Size(263, 21);
            this.vectorSelectionBox1.TabIndex = 15;
            this.vectorSelectionBox1.VectorLengthDivisor = 128;
            this.vectorSelectionBox1.VectorLengthMaximum = 1073741824;
            this.vectorSelectionBox1.VectorLengthMinimum = 128;
            this.vectorSelectionBox1.VectorLengthPaddUpTo = 0;
            this.vectorSelectionBox1.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBox1_VectorChangeCommitted);
            // 
            // button_stop
            // 
            this.button_stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_stop.Enabled = false;
            this.button_stop.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9739.Properties.Resources.stophs;
            this.button_stop.Location = new System.Drawing.Point(323, 94);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 10;
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // numericUpDown_startOffset
            // 
            this.numericUpDown_startOffset.Hexadecimal = true;
            this.numericUpDown_startOffset.Location = new System.Drawing.Point(90, 75);
            this.numericUpDown_startOffset.Maximum = new decimal(new int[] {
            0,
            1,
            0,
            0});
            this.numericUpDown_startOffset.Name = "numericUpDown_startOffset";
            this.numericUpDown_startOffset.Size = new System.Drawing.Size(119, 20);
            this.numericUpDown_startOffset.TabIndex = 4;
            this.numericUpDown_startOffset.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_startOffset.ValueChanged += new System.EventHandler(this.numericUpDown_startOffset_ValueChanged);
            // 
            // label_playModeCount
            // 
            this.label_playModeCount.AutoSize = true;
            this.label_playModeCount.Enabled = false;
            this.label_playModeCount.Location = new System.Drawing.Point(192, 50);
            this.label_playModeCount.Name = "label_playModeCount";
            this.label_playModeCount.Size = new System.Drawing.Size(38, 13);
            this.label_playModeCount.TabIndex = 14;
            this.label_playModeCount.Text = "Count:";
            this.label_playModeCount.Visible = false;
            // 
            // numericUpDown_playModeCount
            // 
            this.numericUpDown_playModeCount.Enabled = false;
            this.numericUpDown_playModeCount.Location = new System.Drawing.Point(236, 48);
            this.numericUpDown_playModeCount.Maximum = new decimal(new int[] {
            0,
            1,
            0,
            0});
            this.numericUpDown_playModeCount.Name = "numericUpDown_playModeCount";
            this.numericUpDown_playModeCount.Size = new System.Drawing.Size(117, 20);
            this.numericUpDown_playModeCount.TabIndex = 3;
            this.numericUpDown_playModeCount.TabStop = false;
            this.numericUpDown_playModeCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_playModeCount.ThousandsSeparator = true;
            this.numericUpDown_playModeCount.Visible = false;
            this.numericUpDown_playModeCount.ValueChanged += new System.EventHandler(this.numericUpDown_playModeCount_ValueChanged);
            // 
            // lPlayMode
            // 
            this.lPlayMode.AutoSize = true;
            this.lPlayMode.Location = new System.Drawing.Point(6, 50);
            this.lPlayMode.Name = "lPlayMode";
            this.lPlayMode.Size = new System.Drawing.Size(60, 13);
            this.lPlayMode.TabIndex = 12;
            this.lPlayMode.Text = "Play Mode:";
            this.lPlayMode.Visible = false;
            // 
            // comboBox_playMode
            // 
            this.comboBox_playMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_playMode.FormattingEnabled = true;
            this.comboBox_playMode.Items.AddRange(new object[] {
            "Loop",
            "Count"});
            this.comboBox_playMode.Location = new System.Drawing.Point(90, 47);
            this.comboBox_playMode.Name = "comboBox_playMode";
            this.comboBox_playMode.Size = new System.Drawing.Size(96, 21);
            this.comboBox_playMode.TabIndex = 2;
            this.comboBox_playMode.TabStop = false;
            this.comboBox_playMode.Visible = false;
            this.comboBox_playMode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_playMode_SelectionChangeCommitted);
            // 
            // progressBar_downloadProgress
            // 
            this.progressBar_downloadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(90, 104);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 10;
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 98);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(55, 26);
            this.label9.TabIndex = 9;
            this.label9.Text = "Download\r\nProgress:";
            // 
            // label_Idatavector
            // 
            this.label_Idatavector.AutoSize = true;
            this.label_Idatavector.Location = new System.Drawing.Point(6, 22);
            this.label_Idatavector.Name = "label_Idatavector";
            this.label_Idatavector.Size = new System.Drawing.Size(67, 13);
            this.label_Idatavector.TabIndex = 5;
            this.label_Idatavector.Text = "Data Vector:";
            // 
            // button_download
            // 
            this.button_download.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_download.Enabled = false;
            this.button_download.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9739.Properties.Resources.FillDownHS;
            this.button_download.Location = new System.Drawing.Point(215, 94);
            this.button_download.Name = "button_download";
            this.button_download.Size = new System.Drawing.Size(30, 30);
            this.button_download.TabIndex = 7;
            this.button_download.UseVisualStyleBackColor = true;
            this.button_download.Click += new System.EventHandler(this.button_download_Click);
            // 
            // button_pause
            // 
            this.button_pause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_pause.Enabled = false;
            this.button_pause.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9739.Properties.Resources.pausehs;
            this.button_pause.Location = new System.Drawing.Point(287, 94);
            this.button_pause.Name = "button_pause";
            this.button_pause.Size = new System.Drawing.Size(30, 30);
            this.button_pause.TabIndex = 9;
            this.button_pause.TabStop = false;
            this.button_pause.UseVisualStyleBackColor = true;
            this.button_pause.Visible = false;
            this.button_pause.Click += new System.EventHandler(this.button_pause_Click);
            // 
            // button_play
            // 
            this.button_play.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_play.Enabled = false;
            this.button_play.Image = global::DortaTor.IXNEBEX.EvalBoard.AD9739.Properties.Resources.playhs;
            this.button_play.Location = new System.Drawing.Point(251, 94);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(30, 30);
            this.button_play.TabIndex = 8;
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 77);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Start Offset:";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.textBox_dcoFreq);
            this.panel3.Controls.Add(this.label13);
            this.panel3.Controls.Add(this.button_idlePattern);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(144, 137);
            this.panel3.TabIndex = 2;
            // 
            // textBox_dcoFreq
            // 
            this.textBox_dcoFreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_dcoFreq.Location = new System.Drawing.Point(6, 19);
            this.textBox_dcoFreq.Name = "textBox_dcoFreq";
            this.textBox_dcoFreq.ReadOnly = true;
            this.textBox_dcoFreq.Size = new System.Drawing.Size(133, 20);
            this.textBox_dcoFreq.TabIndex = 30;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(3, 3);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(116, 13);
            this.label13.TabIndex = 29;
            this.label13.Text = "Data Clock Frequency:";
            // 
            // button_idlePattern
            // 
            this.button_idlePattern.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_idlePattern.Location = new System.Drawing.Point(6, 45);
            this.button_idlePattern.Name = "button_idlePattern";
            this.button_idlePattern.Size = new System.Drawing.Size(133, 23);
            this.button_idlePattern.TabIndex = 24;
            this.button_idlePattern.TabStop = false;
            this.button_idlePattern.Text = "Idle Pattern...";
            this.button_idlePattern.UseVisualStyleBackColor = true;
            this.button_idlePattern.Visible = false;
            this.button_idlePattern.Click += new System.EventHandler(this.button_idlePattern_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox_dataPlayback);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(144, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(365, 137);
            this.panel1.TabIndex = 9;
            // 
            // timer_dcoDetect
            // 
            this.timer_dcoDetect.Interval = 1000;
            this.timer_dcoDetect.Tick += new System.EventHandler(this.timer_dcoDetect_Tick);
            // 
            // GenericUserInterface
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel3);
            this.Enabled = false;
            this.Name = "GenericUserInterface";
            this.Size = new System.Drawing.Size(509, 137);
            this.Load += new System.EventHandler(this.GenericUserInterface_Load);
            this.groupBox_dataPlayback.ResumeLayout(false);
            this.groupBox_dataPlayback.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_startOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
