using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.EvalBoard.AD9146
{
    /// <summary>
    /// IXNEBEX evaluation board control for the AD9146 EVAL boards
    /// </summary>
    public partial class UserInterface48pin : EvalBoardDeviceUserControl, ITxEnablePanel
    {
#region Class Members
        private List<IDataVector> availableFilesI = new List<IDataVector>();
        private List<IDataVector> availableFilesQ = new List<IDataVector>();

        /// <summary>
        /// The constructor sets device; lvdsInterface stays null until
        /// InitializePanelAfterFpgaImageIsLoaded; resourceName stays null when the constructor gets
        /// a null or empty name.
        /// </summary>
        private IControllerDevice device;
        private ILvds lvdsInterface;
        private string resourceName;
        private IDataVector noneFile = new NullVector();
#endregion

        #region Properties

        /// <summary>
        /// Holds one entry per sample of the longest selected vector. During download, an entry
        /// exactly equal to 1.0 sets the TX-enable bit on every column of that sample; any other
        /// value leaves the bit clear. New entries added by ResizeTxEnableVector start at 0.
        /// </summary>
        internal List<double> TxEnableVector { get; set; } = new List<double>();

        /// <summary>
        /// Explicit implementations, so these members are reachable only through an ITxEnablePanel
        /// reference, such as the one the TX ENABLE dialog gets when it is built with this control.
        /// </summary>
        VectorSelectionBox ITxEnablePanel.vectorSelectionBoxI => this.vectorSelectionBoxI;
        VectorSelectionBox ITxEnablePanel.vectorSelectionBoxQ => this.vectorSelectionBoxQ;
        List<double> ITxEnablePanel.TxEnableVector => this.TxEnableVector;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Constructor for the class
        /// </summary>
        /// <param name="device">instance of the controller device</param>
        /// <param name="resourceName">short name of the converter</param>
        public UserInterface48pin(IControllerDevice device, string resourceName)
        {
            // Must run first, since it creates every control the following lines touch.
            InitializeComponent();

            this.device = device;

            if (!String.IsNullOrEmpty(resourceName))
                this.resourceName = resourceName;

            // When resourceName is null or empty, the data width stays enabled.
            if (!String.IsNullOrEmpty(resourceName) && resourceName.Contains("AD80225", true))
                comboBox_dataWidth.Enabled = false;

            // A null device makes this dereference throw, so the constructor needs a real
            // controller.
            vectorSelectionBoxI.Initialize(this.device.FriendlyName);
            vectorSelectionBoxQ.Initialize(this.device.FriendlyName);

            // Index 3 is "DCI / 16", the frame sync that
            // comboBox_dataWidth_SelectionChangeCommitted also picks for the 8-bit width selected
            // at initialization.
            this.comboBox_frameSyncMode.SelectedIndex = 3;
        }

        #endregion

        #region Properties

        /// <summary>
        /// enumerates valid port configurations of the controller that this converter can be used with.
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        {
            // Builds a new one-entry array on each read, so callers can't change a shared copy.
            get
            {
                //Provide information on what port configuration should be used with this converter device
                PortConfiguration[] configs = new[] 
                {
                    new PortConfiguration() { FileName = "LVDS (DCO) Std", DisplayName = "LVDS" }
                };

                return configs;
            }
        }

        #region VectorSelection
        /// <summary>
        /// gets or sets the set of data vectors that can be displayed to the user
        /// </summary>
        public override IDataVector[] DataFilesI
        {
            get { return vectorSelectionBoxI.DataVectors; }
            set
            {
                // Resizes after the list is swapped, so the TX enable list matches whatever
                // selection the box holds afterwards.
                vectorSelectionBoxI.DataVectors = value;
                ResizeTxEnableVector();
            }

        }

        /// <summary>
        /// gets or sets the set of data vectors that can be displayed to the user
        /// </summary>
        public override IDataVector[] DataFilesQ
        {
            get { return vectorSelectionBoxQ.DataVectors; }
            set
            {
                vectorSelectionBoxQ.DataVectors = value;
                ResizeTxEnableVector();
            }
        }
        #endregion

        #endregion
#region Event Handlers
        /// <summary>
        /// performs one time initialization ( that must occur immediately after the fpga image has been loaded)
        /// </summary>
        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            //grab the lvds converter interface
            this.lvdsInterface = this.device.ConverterInterface as ILvds;
            // The as cast yields null when the converter interface isn't ILvds. Throwing after the
            // message stops the rest of the method, so no events are wired and the timer stays
            // off.
            if (this.lvdsInterface == null)
            {
                MessageBox.Show("LVDS Converter Interface is not supported by the controller board");
                throw new NotSupportedException("LVDS Converter Interface is not supported by the controller board");
            }

            // wire events for this interface
            this.lvdsInterface.DownloadDataVectorAsyncCompleted += this.device_DownloadDataVectorAsyncCompleted;
            this.lvdsInterface.DownloadDataVectorStatusUpdate += this.device_DownloadDataVectorStatusUpdate;
            // These events can arrive off the UI thread, which is why the progress and completion
            // handlers check InvokeRequired.
            this.lvdsInterface.DownloadDataVectorError += device_DownloadDataVectorError;

            // The lambda gets the interface as IConverterInterfaceIxnebexExtended. It shows the
            // play-mode controls and the pause button, which the designer hides, and mirrors the
            // interface's current mode.
            this.lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(e =>
            {
                this.lPlayMode.Visible = true;
                this.comboBox_playMode.Visible = true;
                this.label_playModeCount.Visible = true;
                this.numericUpDown_playModeCount.Visible = true;
                this.button_pause.Visible = true;

                // Any mode other than Loop selects index 1, "Count", and enables the count field.
                bool count = (e.PlayMode != PlayMode.Loop);
                this.comboBox_playMode.SelectedIndex = count ? 1 : 0;

                this.label_playModeCount.Enabled = count;
                this.numericUpDown_playModeCount.Enabled = count;
            });

            // Runs after the block above, so in Slave mode it hides the pause button again even
            // when the extended interface has just shown it.
            this.device.RunIfType<IDPGControllerDevice>(d =>
            {
                bool showControls = d.SynchronizationMode != SynchronizationMode.Slave;

                this.button_play.Visible = showControls;
                this.button_pause.Visible = showControls;
                this.button_stop.Visible = showControls;
            });

            //Initialize the combobox here since we know that this event will only fire once
            this.comboBox_dataWidth.SelectedIndex = 0;

            // enable the DCO frequency detection timer event
            this.timer_dcoDetect.Enabled = true;
        }
#endregion

        /// <summary>
        /// Releases the unmanaged resources and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        /// <remarks>
        /// The following clean-up order is used to prevent access to invalid
        /// references in the Controller form. Event handlers are removed first,
        /// and then resources are cleaned up.
        /// </remarks>
        protected override void Dispose(bool disposing)
        {
            // unwire events
            if (this.lvdsInterface != null)
            {
                // Handlers are removed before the base dispose, so a late download event doesn't
                // reach a disposed control. The null check covers a panel whose initialization
                // never ran.
                this.lvdsInterface.DownloadDataVectorAsyncCompleted -= device_DownloadDataVectorAsyncCompleted;
                this.lvdsInterface.DownloadDataVectorStatusUpdate -= device_DownloadDataVectorStatusUpdate;
                this.lvdsInterface.DownloadDataVectorError -= device_DownloadDataVectorError;
            }

            // components owns timer_dcoDetect, so disposing it also stops the clock polling.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Informs the user when an error occurs while attempting to download a data vector asynchronously
        /// </summary>
        /// <param name="ex">error exception</param>
        private void device_DownloadDataVectorError(Exception ex)
        {
            // The full exception goes to the trace output; the dialog shows only its message.
            Trace.WriteLine(ex);
            MessageBox.Show("An error occurred while attempting to download the data vector:\n\n" + ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Runs the whole completion path: controls are re-enabled, and it can also start slave
            // playback or the right-click auto-play.
            device_DownloadDataVectorAsyncCompleted();
        }

        /// <summary>
        /// Updates the progress bar during the data vector download.
        /// </summary>
        /// <param name="percentComplete">The percentage completed of the download</param>
        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            // ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum
            // (0..100 by default), so percentComplete has to stay in that range. Invoke waits
            // until the UI thread has set the value.
            if (this.progressBar_downloadProgress.InvokeRequired == true)
            {
                this.progressBar_downloadProgress.Invoke(new Action(() => this.progressBar_downloadProgress.Value = percentComplete));
                return;
            }

            this.progressBar_downloadProgress.Value = percentComplete;
        }

        /// <summary>
        /// Re-enable objects when an async data vector download has completed
        /// </summary>
        private void device_DownloadDataVectorAsyncCompleted()
        {
            // Calls itself again on the UI thread, so everything below always runs there.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => device_DownloadDataVectorAsyncCompleted()));
                return;
            }

            // start playback if we're in slave mode (done by the converter interface)
            this.device.RunIfType<IDPGControllerDevice>(d =>
            {
                // In Slave mode a finished download starts playback here, because the play buttons
                // are hidden. The return on a missing data clock leaves only the lambda, so the
                // controls below are still re-enabled.
                if (d.SynchronizationMode == SynchronizationMode.Slave)
                {
                    if (this.lvdsInterface.DataClockDetected == false)
                    {
                        MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    try
                    {
                        // Only a TimeoutException is caught; any other exception from
                        // StartPlayback leaves the method before the controls are re-enabled.
                        this.lvdsInterface.StartPlayback();
                    }
                    catch (TimeoutException tex)
                    {
                        MessageBox.Show("A timeout error occured while attempting to enter slave mode!\n\n" + tex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            });

            // Reverses what button_download_Click disabled. The timer restarts, and the progress
            // bar is reset for the next download.
            this.button_play.Enabled = true;
            this.button_download.Enabled = true;
            this.vectorSelectionBoxI.Enabled = true;
            this.vectorSelectionBoxQ.Enabled = true;
            this.numericUpDown_startOffset.Enabled = true;
            this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
            this.comboBox_playMode.Enabled = true;
            this.comboBox_frameSyncMode.Enabled = true;
            this.comboBox_dataWidth.Enabled = true;
            this.timer_dcoDetect.Enabled = true;

            // if the play button is a strange color then do the same thing that would occur if the play button were pushed
            if (button_play.FlatStyle == FlatStyle.Popup)
            { try { button_play_Click(this.button_play, null); } catch (Exception ex) { MessageBox.Show("An error occured while attempting to start playback!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); this.button_play.Enabled = true; } }
        }

        /// <summary>
        /// Called from the timer tick when the polled mode changes. It uses the same rule as
        /// initialization: Slave hides the manual play controls, any other mode shows all three.
        /// </summary>
        private void device_SynchronizationModeChanged(SynchronizationMode newMode)
        {
            if (newMode == SynchronizationMode.Slave)
            {
                this.button_play.Visible = false;
                this.button_pause.Visible = false;
                this.button_stop.Visible = false;
            }
            else
            {
                this.button_play.Visible = true;
                this.button_pause.Visible = true;
                this.button_stop.Visible = true;
            }
        }

        /// <summary>
        /// Event handler for selecting a new vector
        /// </summary>
        /// <param name="newSelectedVector"></param>
        void vectorSelectionBox_VectorChangeCommitted(IDataVector newSelectedVector)
        {
            // Download is allowed when at least one of the two boxes holds a real vector. It is
            // turned off only when both show the none entry.
            if (!vectorSelectionBoxQ.NoneVectorSelected || !vectorSelectionBoxI.NoneVectorSelected)
                this.button_download.Enabled = true;
            else
                this.button_download.Enabled = false;

            ResizeTxEnableVector();
        }

        private void ResizeTxEnableVector()
        {
            if (!vectorSelectionBoxI.NoneVectorSelected || !vectorSelectionBoxQ.NoneVectorSelected)
            {
                var length = Math.Max(vectorSelectionBoxI.SelectedVector?.Count() ?? 0,
                    vectorSelectionBoxQ.SelectedVector?.Count() ?? 0);

                if (length > TxEnableVector.Count)
                {
                    // Existing entries keep their values and only zeros are appended. The return
                    // skips the shrink check, which can't apply once the list has grown.
                    TxEnableVector.InsertRange(TxEnableVector.Count, new double[length - TxEnableVector.Count]);
                    return;
                }

                if (TxEnableVector.Count > length)
                {
                    // Drops entries from the end, so the values for the first length samples are
                    // kept.
                    TxEnableVector.RemoveRange(length, TxEnableVector.Count - length);
                }
            }
        }

        /// <summary>
        /// Checks to see if there was an input clock detected and displays
        /// the frequency in the DCO Frequency control.
        /// </summary>
        /// <param name="sender">sny object</param>
        /// <param name="e">serves no function</param>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            // Skips polling while the control is disabled; the designer creates it disabled.
            if (this.Enabled)
            {
                try
                {
                    // Any exception here, including a null lvdsInterface, shows 0 Hz instead.
                    this.numericEdit_DCOfreq.Value = this.lvdsInterface.DataClockFrequency;

                    this.device.RunIfType<IDPGControllerDevice>(d =>
                    {
                        var sm = d.SynchronizationMode;

                        // syncMode starts at the enum's default value, so the first tick fires the
                        // handler only if the device reports a different mode.
                        if (syncMode != sm)
                        {
                            syncMode = sm;

                            device_SynchronizationModeChanged(this.syncMode);
                        }
                    });
                }
                catch (Exception) { this.numericEdit_DCOfreq.Value = 0; }
            }         
        }

        /// <summary>
        /// Last synchronization mode seen by the timer. The tick compares against it so the play
        /// buttons change only when the mode really changes.
        /// </summary>
        private SynchronizationMode syncMode;

        /// <summary>
        /// Stops playback in the IXNEBEX
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_stop_Click(object sender, EventArgs e)
        {
            // Play becomes available again; pause and stop go off until the next successful start.
            this.lvdsInterface.StopPlayback();
            this.button_pause.Enabled = false;
            this.button_play.Enabled = true;
            this.button_stop.Enabled = false;
        }

        /// <summary>
        /// Issues commands to the IXNEBEX to pause playback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_pause_Click(object sender, EventArgs e)
        {
            // Only the extended interface can pause. Without it the call does nothing and the
            // buttons keep their state.
            this.lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d =>
            {
                d.PausePlayback();
                this.button_play.Enabled = true;
                this.button_stop.Enabled = true;
                this.button_pause.Enabled = false;
            });
        }

        /// <summary>
        /// Issues commands to the ixnebex to begin playback of the currently downloaded
        /// vector data.
        /// </summary>
        /// <param name="sender">serves no function</param>
        /// <param name="e">serves no function</param>
        private void button_play_Click(object sender, EventArgs e)
        {
            // Refuses to start without a detected data clock; the buttons stay as they were.
            if (this.lvdsInterface.DataClockDetected == false)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // Play and download are disabled during the start. The finally block always turns
                // download back on, while play comes back only on a timeout. Other exceptions pass
                // on to the caller after the finally block.
                this.button_play.Enabled = false;
                this.button_download.Enabled = false;
                this.Cursor = Cursors.WaitCursor;

                this.lvdsInterface.StartPlayback();

                // Reached only when StartPlayback returned without throwing.
                this.button_pause.Enabled = true;
                this.button_stop.Enabled = true;
            }
            catch (TimeoutException tex)
            {
                MessageBox.Show("A timeout error occured while attempting to start playback!\n\n" + tex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.button_play.Enabled = true;
            }
            finally
            {
                this.button_download.Enabled = true;
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Issues commands to the ixnebex to download a new set of vector data to the IXNEBEX
        /// </summary>
        /// <param name="sender">serves no function</param>
        /// <param name="e">serves no function</param>
        private void button_download_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            // Stops when both selected vectors have no elements. Download is then disabled until a
            // new selection is committed.
            if (vectorSelectionBoxI.SelectedVector.Count() == 0 && vectorSelectionBoxQ.SelectedVector.Count() == 0)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.button_download.Enabled = false;
                this.Cursor = Cursors.Default;
                return;
            }

            // Locks every setting that feeds the packed array and stops clock polling.
            // device_DownloadDataVectorAsyncCompleted undoes all of this, whether the download
            // succeeds or fails.
            this.timer_dcoDetect.Enabled = false;
            this.button_pause.Enabled = false;
            this.button_play.Enabled = false;
            this.button_stop.Enabled = false;
            this.button_download.Enabled = false;
            this.vectorSelectionBoxI.Enabled = false;
            this.vectorSelectionBoxQ.Enabled = false;
            this.numericUpDown_startOffset.Enabled = false;
            this.comboBox_playMode.Enabled = false;
            this.comboBox_frameSyncMode.Enabled = false;
            this.comboBox_dataWidth.Enabled = false;

            // convert values to 16-bit integers (which is what the hardware uses for data vector download)
            try
            {
                var samplesI = vectorSelectionBoxI.SelectedVector.Data;
                var samplesQ = vectorSelectionBoxQ.SelectedVector.Data;
                // The longer vector sets the sample count, and the shorter one is padded with zero
                // words below.
                var sampleLength = (ulong)Math.Max(samplesI.Length, samplesQ.Length);

                // Only an exact match on this friendly name resets the port width, to the enum's
                // default value.
                if (this.device.FriendlyName == "SDPH1")
                    this.lvdsInterface.LVDSPortWidth = default(LVDSPortWidth);

                // Row 0 holds data words; row 1 holds control bits for the same column positions.
                // If the width combo has neither index 0 nor 1, the array stays empty.
                var data = new int[0, 0];

                if (this.comboBox_dataWidth.SelectedIndex == 0)
                {
                    data = new int[2, sampleLength * 4];

                    var j = 0;
                    for (var i = 0ul; i < sampleLength; i++)
                    {
                        if (i < (uint)samplesI.Length)
                        {
                            data[0, j++] = Convert.ToInt32(samplesI[i]) >> 8 & 0xFF;
                            data[0, j++] = Convert.ToInt32(samplesI[i]) >> 0 & 0xFF;
                        }
                        else
                        {
                            data[0, j++] = 0;
                            data[0, j++] = 0;
                        }

                        if (i < (uint)samplesQ.Length)
                        {
                            data[0, j++] = Convert.ToInt32(samplesQ[i]) >> 8 & 0xFF;
                            data[0, j++] = Convert.ToInt32(samplesQ[i]) >> 0 & 0xFF;
                        }
                        else
                        {
                            data[0, j++] = 0;
                            data[0, j++] = 0;
                        }
                    }

                    // Sets bit 10 on all four columns of each sample whose entry is 1.0, with txp
                    // stepping one entry per sample. The shared block below also runs for this
                    // width, so such a sample ends up with both bit 10 and bit 12.
                    if (this.checkBox_txe.Checked)
                    {
                        var txp = 0;

                        for (var i = 0; i < data.GetLength(1); i += 4)
                        {
                            // The index reaches sampleLength - 1, so TxEnableVector must be at
                            // least that long; ResizeTxEnableVector keeps it at the longer
                            // selection's count.
                            if (TxEnableVector[txp++] == 1.0)
                            {
                                data[1, i + 0] |= 1 << 10;
                                data[1, i + 1] |= 1 << 10;
                                data[1, i + 2] |= 1 << 10;
                                data[1, i + 3] |= 1 << 10;
                            }
                        }
                    }
                }
                else if (this.comboBox_dataWidth.SelectedIndex == 1)
                {
                    data = new int[2, sampleLength * 8];

                    var j = 0;
                    for (var i = 0ul; i < sampleLength; i++)
                    {
                        if (i < (uint)samplesI.Length)
                        {
                            data[0, j++] = Convert.ToInt32(samplesI[i]) >> 10 & 0x3C;
                            data[0, j++] = Convert.ToInt32(samplesI[i]) >> 6 & 0x3C;
                            data[0, j++] = Convert.ToInt32(samplesI[i]) >> 2 & 0x3C;
                            data[0, j++] = Convert.ToInt32(samplesI[i]) << 2 & 0x3C;
                        }
                        else
                        {
                            data[0, j++] = 0;
                            data[0, j++] = 0;
                            data[0, j++] = 0;
                            data[0, j++] = 0;
                        }

                        if (i < (uint)samplesQ.Length)
                        {
                            data[0, j++] = Convert.ToInt32(samplesQ[i]) >> 10 & 0x3C;
                            data[0, j++] = Convert.ToInt32(samplesQ[i]) >> 6 & 0x3C;
                            data[0, j++] = Convert.ToInt32(samplesQ[i]) >> 2 & 0x3C;
                            data[0, j++] = Convert.ToInt32(samplesQ[i]) << 2 & 0x3C;
                        }
                        else
                        {
                            data[0, j++] = 0;
                            data[0, j++] = 0;
                            data[0, j++] = 0;
                            data[0, j++] = 0;
                        }
                    }
                }

                // The stride is the number of columns per sample, 4 for bytes and 8 for nibbles,
                // so txp still steps one TX enable entry per sample. An entry of 1.0 sets bit 12
                // across that whole sample.
                if (this.checkBox_txe.Checked)
                {
                    var txp = 0;
                    var stride = 4;
                    if (this.comboBox_dataWidth.SelectedIndex == 1)
                        stride = 8;

                    for (var i = 0; i < data.GetLength(1); i += stride)
                    {
                        if (TxEnableVector[txp++] == 1.0)
                        {
                            data[1, i + 0] |= 1 << 12;
                            data[1, i + 1] |= 1 << 12;
                            data[1, i + 2] |= 1 << 12;
                            data[1, i + 3] |= 1 << 12;
                            if (this.comboBox_dataWidth.SelectedIndex == 1)
                            {
                                data[1, i + 4] |= 1 << 12;
                                data[1, i + 5] |= 1 << 12;
                                data[1, i + 6] |= 1 << 12;
                                data[1, i + 7] |= 1 << 12;
                            }
                        }
                    }
                }
                else
                {
                    // With toggling off, bit 12 is set on every column, so TX enable is held on
                    // for the whole vector.
                    for (var i = 0; i < data.GetLength(1); i++)
                        data[1, i] |= 1 << 12;
                }

                // Sets frame-sync bit 0 in row 1 according to the combo index. Case 0 marks only
                // the first 8 columns, once per loop. Cases 1 to 4 mark the first half of every 4,
                // 8, 32 or 64 columns. The loops write up to i+31 with a step of 64, so the column
                // count must be a multiple of the step. The designer gives the selection boxes a
                // length divisor of 128 samples, which yields 512 or 1024 columns per 128 samples.
                switch(this.comboBox_frameSyncMode.SelectedIndex)
                {
                    case 0:
                        data[1, 0] |= 1 << 0;
                        data[1, 1] |= 1 << 0;
                        data[1, 2] |= 1 << 0;
                        data[1, 3] |= 1 << 0;
                        data[1, 4] |= 1 << 0;
                        data[1, 5] |= 1 << 0;
                        data[1, 6] |= 1 << 0;
                        data[1, 7] |= 1 << 0;
                            break;
                    case 1:
                        for (var i = 0; i < data.GetLength(1); i += 4)
                        {
                            data[1, i + 0] |= 1 << 0;
                            data[1, i + 1] |= 1 << 0;
                        }
                            break;
                    case 2:
                        for (var i = 0; i < data.GetLength(1); i += 8)
                        {
                            data[1, i + 0] |= 1 << 0;
                            data[1, i + 1] |= 1 << 0;
                            data[1, i + 2] |= 1 << 0;
                            data[1, i + 3] |= 1 << 0;
                        }
                            break;
                    case 3:
                        for (var i = 0; i < data.GetLength(1); i += 32)
                        {
                            data[1, i + 0] |= 1 << 0;
                            data[1, i + 1] |= 1 << 0;
                            data[1, i + 2] |= 1 << 0;
                            data[1, i + 3] |= 1 << 0;
                            data[1, i + 4] |= 1 << 0;
                            data[1, i + 5] |= 1 << 0;
                            data[1, i + 6] |= 1 << 0;
                            data[1, i + 7] |= 1 << 0;
                            data[1, i + 8] |= 1 << 0;
                            data[1, i + 9] |= 1 << 0;
                            data[1, i + 10] |= 1 << 0;
                            data[1, i + 11] |= 1 << 0;
                            data[1, i + 12] |= 1 << 0;
                            data[1, i + 13] |= 1 << 0;
                            data[1, i + 14] |= 1 << 0;
                            data[1, i + 15] |= 1 << 0;
                        }
                            break;
                    case 4:
                        for (var i = 0; i < data.GetLength(1); i += 64)
                        {
                            data[1, i + 0] |= 1 << 0;
                            data[1, i + 1] |= 1 << 0;
                            data[1, i + 2] |= 1 << 0;
                            data[1, i + 3] |= 1 << 0;
                            data[1, i + 4] |= 1 << 0;
                            data[1, i + 5] |= 1 << 0;
                            data[1, i + 6] |= 1 << 0;
                            data[1, i + 7] |= 1 << 0;
                            data[1, i + 8] |= 1 << 0;
                            data[1, i + 9] |= 1 << 0;
                            data[1, i + 10] |= 1 << 0;
                            data[1, i + 11] |= 1 << 0;
                            data[1, i + 12] |= 1 << 0;
                            data[1, i + 13] |= 1 << 0;
                            data[1, i + 14] |= 1 << 0;
                            data[1, i + 15] |= 1 << 0;
                        data[1, i + 16] |= 1 << 0;
                        data[1, i + 17] |= 1 << 0;
                        data[1, i + 18] |= 1 << 0;
                        data[1, i + 19] |= 1 << 0;
                        data[1, i + 20] |= 1 << 0;
                        data[1, i + 21] |= 1 << 0;
                        data[1, i + 22] |= 1 << 0;
                        data[1, i + 23] |= 1 << 0;
                        data[1, i + 24] |= 1 << 0;
                        data[1, i + 25] |= 1 << 0;
                        data[1, i + 26] |= 1 << 0;
                        data[1, i + 27] |= 1 << 0;
                        data[1, i + 28] |= 1 << 0;
                        data[1, i + 29] |= 1 << 0;
                        data[1, i + 30] |= 1 << 0;
                        data[1, i + 31] |= 1 << 0;
                        }
                        break;
                }
                
                // Only starts the download and returns; the status, completion and error events
                // report the result later.
                this.lvdsInterface.DownloadDataVectorAsync(data);

                // The start address is set after the download has started. The decimal value is
                // cut to ulong; the designer limits the hex field to 2^32.
                this.lvdsInterface.PlayStartAddress = (ulong)this.numericUpDown_startOffset.Value;
                this.Cursor = Cursors.Default;
            }
            catch(Exception ex)
            {
                // Restores the cursor and routes through the completion handler, so the controls
                // locked above are re-enabled.
                this.Cursor = Cursors.Default;
                MessageBox.Show("An error occured while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.device_DownloadDataVectorAsyncCompleted();
            }
        }

        /// <summary>
        /// A right click switches the play button between Standard and Popup. While it is Popup,
        /// device_DownloadDataVectorAsyncCompleted calls the play handler itself after each
        /// download.
        /// </summary>
        private void button_play_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (this.button_play.FlatStyle == FlatStyle.Standard)
                    this.button_play.FlatStyle = FlatStyle.Popup;
                else
                    this.button_play.FlatStyle = FlatStyle.Standard;
            }
        }

        private void UserInterface_48pin_MouseUp(object sender, MouseEventArgs e)
        {
            // Coordinates are in this control's client space. The strict comparisons leave out the
            // play button's edge pixels, and only the right button triggers the same toggle as
            // button_play_MouseUp.
            if (    e.X > this.button_play.Left
                 && e.X < this.button_play.Left + this.button_play.Width
                 && e.Y > this.button_play.Top
                 && e.Y < this.button_play.Top + this.button_play.Height
                 && e.Button == MouseButtons.Right)
            {
                if (this.button_play.FlatStyle == FlatStyle.Standard)
                    this.button_play.FlatStyle = FlatStyle.Popup;
                else
                    this.button_play.FlatStyle = FlatStyle.Standard;
            }
        }

        private void checkBox_txe_CheckedChanged(object sender, EventArgs e)
        {
            // The designer button is usable only while TX enable toggling is on, matching when the
            // download uses TxEnableVector.
            this.button_txe_designer.Enabled = this.checkBox_txe.Checked;
        }

        private void button_txe_designer_Click(object sender, EventArgs e)
        {
            // Shown modally with this control as owner, and disposed when it closes. Edits reach
            // TxEnableVector through the ITxEnablePanel members.
            using (var txe = new TxEnable(this))
                txe.ShowDialog(this);
        }

        /// <summary>
        /// Fires only on a user commit, not when SelectedIndex is set in code. Byte width picks
        /// "DCI / 16" (index 3) and nibble width picks "DCI / 4" (index 2).
        /// </summary>
        private void comboBox_dataWidth_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (this.comboBox_dataWidth.SelectedIndex == 0)
                this.comboBox_frameSyncMode.SelectedIndex = 3;
            else
                this.comboBox_frameSyncMode.SelectedIndex = 2;
        }

        private void comboBox_playMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d =>
            {
                // Compares the item text, so renaming the "Loop" entry in the designer makes every
                // choice act as Count.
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

        /// <summary>
        /// Also fires when the value is set in code. The decimal is cast to ulong and sent only to
        /// the extended interface; other interfaces ignore the change.
        /// </summary>
        private void numericUpDown_playModeCount_ValueChanged(object sender, EventArgs e)
        {
            this.lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d =>
            {
                d.PlayCount = (ulong)numericUpDown_playModeCount.Value;
            });
        }
    }
}
