/*
 * Lets a user set up and drive playback on a DPGIODevice through Windows Forms controls. When the
 * control is enabled, the device's current settings are read into the controls. Each later edit is
 * written straight back to the matching device property. The download button packs the selected
 * I/Q vectors in one of three layouts and starts an asynchronous download. Either the device's
 * completion event or its error event then turns the controls back on, and in slave mode
 * completion also starts playback. A one-second timer shows the data clock frequency and, in slave
 * mode, restarts playback whenever the device is not playing; both it and the button handlers read
 * localSynchronizationMode, which the mode-change event keeps current.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Hardware.DPGIO;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;
using DortaTor.IXNEBEX.UI;
using DortaTor.Vector.Common;
using NationalInstruments.UI.WindowsForms;

using DortaTor.IXNEBEX.EvalBoard.Generic.Properties;


namespace DortaTor.IXNEBEX.EvalBoard.Generic
{
    internal partial class GenericUserInterfaceEVALC : IEvalBoardDevice
    {
        /// <summary>
        /// The same object the constructor received, cast to its concrete type; every setting
        /// handler writes through it and nowEnabled reads from it.
        /// </summary>
        private DPGIODevice device;
        /// <summary>
        /// Last mode passed to device_SynchronizationModeChanged; the frequency timer checks it on
        /// each tick rather than asking the device.
        /// </summary>
        private SynchronizationModeE localSynchronizationMode;
        List<DataVector> available_filesI = new List<DataVector>();
        List<DataVector> available_filesQ = new List<DataVector>();
        DataVector NoneFile = new NullVector();
        /// <summary>
        /// timer_dcoDetect_Tick casts this to IndividualUnitPlugin to read StopCommunicating, so on
        /// any other type a tick throws InvalidCastException.
        /// </summary>
        private IndividualUnitControl parent_control;
        /// <summary>
        /// Backing value for FixedVectorSource; its setter also copies it into both selection
        /// boxes.
        /// </summary>
        private bool isFixedSource;

        /// <summary>
        /// Initializes a new instance of the GenericUserInterfaceEVALC class
        /// </summary>
        public GenericUserInterfaceEVALC(IHardwareDevice device, IndividualUnitControl parent)
        {
            //This call is required by the designer.
            InitializeComponent();

            // InitializeComponent has already built the controls, so later code can assume every
            // control field is set.
            parent_control = parent;

            // Throws InvalidCastException here if the device is not a DPGIODevice, before any
            // event is subscribed.
            this.device = (DPGIODevice)device;

            // These subscriptions go through the parameter, not the field, but both hold the same
            // reference, so Dispose's removals through the field match them. Handlers may run off
            // the UI thread, which is why most of them check InvokeRequired.
            device.DownloadDataVectorAsyncCompleted += device_DownloadDataVectorAsyncCompleted;
            device.DownloadDataVectorStatusUpdate += device_DownloadDataVectorStatusUpdate;
            device.DownloadDataVectorError += device_DownloadDataVectorError;
            device.SynchronizationModeChanged += device_SynchronizationModeChanged;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Unsubscribing first stops the device from calling handlers on a control that is
            // being torn down.
            device.DownloadDataVectorAsyncCompleted -= device_DownloadDataVectorAsyncCompleted;
            device.DownloadDataVectorStatusUpdate -= device_DownloadDataVectorStatusUpdate;
            device.DownloadDataVectorError -= device_DownloadDataVectorError;
            device.SynchronizationModeChanged -= device_SynchronizationModeChanged;

            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }

            base.Dispose( disposing );
        }

        #region Public Methods And Properties

        /// <summary>
        /// UID
        /// </summary>
        public override String UID
        {
            // Fixed identifier string returned for this interface.
            get { return "Generic"; }
        }


        /// <summary>
        /// Indicates whether the interface supports blink
        /// </summary>
        public override bool CanBlink
        {
            get { return false; }
        }


        /// <summary>
        /// Builds a new array on every read, one entry per name in device.AvailableConfigurations,
        /// with the name used as both file and display name; no names gives an empty array.
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                List<PortConfiguration> portConfigs = new List<PortConfiguration>();
                foreach (string config in device.AvailableConfigurations)
                {
                    portConfigs.Add( new PortConfiguration() { FileName = config, DisplayName = config } );
                }
                return portConfigs.ToArray();
            }
        }


        /// <summary>
        /// Enables the interface and refreshes the controls from the device
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                // The base state is set first; only enabling triggers a refresh from the device,
                // while disabling leaves the control values as they are.
                base.Enabled = value;

                if (value)
                {
                    // Invoke runs nowEnabled on the UI thread and blocks the caller until it
                    // finishes, so the controls are filled in before the setter returns.
                    if (this.InvokeRequired)
                    {
                        this.Invoke(new MethodInvoker((new Action(() => { nowEnabled(); }))));
                    }
                    else
                    {
                        nowEnabled();
                    }
                }
            }
        }

        /// <summary>
        /// Copies device state into the controls. Writing a NumericUpDown value raises its
        /// ValueChanged handler, which sends the same value back to the device.
        /// </summary>
        private void nowEnabled()
        {
            try
            {
                // dataWidth accepts 0 to 16; a device width outside that range throws
                // ArgumentOutOfRangeException and sends control to the catch block below.
                numericUpDown_dataWidth.Value = device.DataWidth;
                // The enum's numeric value is used directly as the list index, so it must be 0 or
                // 1 (the two items). Setting SelectedIndex from code does not raise
                // SelectionChangeCommitted, so nothing is written back here.
                comboBox_dataAlignment.SelectedIndex = (int)device.DataAlignment;
                if (device.PlayMode == PlayModeE.LOOP)
                {
                    comboBox_playMode.SelectedIndex = 0;
                    this.label_playModeCount.Enabled = false;
                    this.numericUpDown_playModeCount.Enabled = false;
                }
                else
                {
                    comboBox_playMode.SelectedIndex = 1;
                    label_playModeCount.Enabled = true;
                    this.numericUpDown_playModeCount.Enabled = true;
                }

                // The count and start-offset boxes share a Maximum of 4294967296 (the decimal
                // built from {0,1,0,0}); a larger device value throws and falls into the catch
                // block.
                this.numericUpDown_playModeCount.Value = device.PlayCount;
                numericUpDown_startOffset.Value = device.PlayStartAddress;

                comboBox_dataAlignment.Enabled = true;
                numericUpDown_dataWidth.Enabled = true;
                timer_dcoDetect.Enabled = true;

                // Calling the event handler directly gives the transport buttons the visibility
                // that fits the current mode, exactly as if the device had raised the event.
                device_SynchronizationModeChanged(device.SynchronizationMode);
            }
            catch (Exception)
            {
                // Fallback when any read above throws: Loop mode, count and offset 0, width and
                // alignment editable, polling on. Setting the two values to 0 fires ValueChanged,
                // which writes 0 to PlayCount and PlayStartAddress. The mode-dependent button
                // visibility is not applied on this path.
                comboBox_playMode.SelectedIndex = 0;
                this.label_playModeCount.Enabled = false;
                this.numericUpDown_playModeCount.Enabled = false;
                numericUpDown_playModeCount.Value = 0;
                numericUpDown_startOffset.Value = 0;
                comboBox_dataAlignment.Enabled = true;
                numericUpDown_dataWidth.Enabled = true;
                timer_dcoDetect.Enabled = true;
            }
            finally
            {
                // Runs on both paths, so both selection boxes are shown whatever layout radio
                // button is checked.
                vectorSelectionBoxI.Visible = true;
                vectorSelectionBoxQ.Visible = true;
            }
        }

        

        private void GenericUserInterface_Load(object sender, EventArgs e)
        {
            // Selects "I High" at load, so the multiplexed packing in button_download_Click reads
            // a defined polarity index.
            comboBox_IQpolatiry.SelectedIndex = 0;
        }
        /// <summary>
        /// Sets the loaded port configuration.
        /// </summary>
        public override PortConfiguration LoadedConfiguration
        {
            set
            {
                // Passes the value through to the base class with no local handling.
                base.LoadedConfiguration = value;
            }
        }


        /// <summary>
        /// percentComplete must lie within the bar's Minimum..Maximum (0..100 unless changed
        /// elsewhere), or the Value setter throws.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(Int32 percentComplete)
        {
            if (progressBar_downloadProgress.InvokeRequired)
            {
                progressBar_downloadProgress.Invoke(new MethodInvoker(()=>{progressBar_downloadProgress.Value = percentComplete;}));
            }
            else
            {
                progressBar_downloadProgress.Value = percentComplete;
            }
        }

        /// <summary>
        /// Update the user interface when the asynchronous download
        /// completes
        /// </summary>
        private void device_DownloadDataVectorAsyncCompleted()
        {

            // In slave mode the play button is hidden (see device_SynchronizationModeChanged), so
            // a successful download starts playback here, provided a data clock is present.
            if(device.SynchronizationMode == SynchronizationModeE.SLAVE)
            {
                if (!device.DataClockDetected)
                {
                    MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    try
                    {
                        device.StartPlayback();
                        timer_pollPlaybackDone.Enabled = true;
                    }
                    catch (TimeoutException error)
                    {
                        MessageBox.Show("A timeout error occured while attempting to enter slave mode!\n\n" + error.Message,
                                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            // Each control is re-enabled with its own InvokeRequired check because the event may
            // arrive on a worker thread. This covers what button_download_Click disabled except
            // pause and stop; play is enabled even in slave mode, where it is hidden.
            if (button_play.InvokeRequired)
            {
                button_play.Invoke(new MethodInvoker(() => { button_play.Enabled = true; }));
            }
            else
            {
                button_play.Enabled = true;    
            }

            if (button_download.InvokeRequired)
            {
                button_download.Invoke(new MethodInvoker(() => { button_download.Enabled = true; }));
            }
            else
            {
                button_download.Enabled = true;    
            }

            if (vectorSelectionBoxI.InvokeRequired)
            {
                vectorSelectionBoxI.Invoke(new MethodInvoker(()=>{vectorSelectionBoxI.Enabled = true;}));
            }
            else
            {
                vectorSelectionBoxI.Enabled = true;
            }

            if (vectorSelectionBoxQ.InvokeRequired)
            {
                vectorSelectionBoxQ.Invoke(new MethodInvoker(()=>{vectorSelectionBoxQ.Enabled = true;}));
            }
            else
            {
                vectorSelectionBoxQ.Enabled = true;
            }

            if (numericUpDown_startOffset.InvokeRequired)
            {
                numericUpDown_startOffset.Invoke( new MethodInvoker(() => { numericUpDown_startOffset.Enabled = true; } ) );
            }
            else
            {
                numericUpDown_startOffset.Enabled = true;
            }

            if (progressBar_downloadProgress.InvokeRequired)
            {
                // Resets the bar to empty so the next download starts from zero.
                progressBar_downloadProgress.Invoke( new MethodInvoker( () => { progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum; }));
            }
            else
            {
                progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
            }

            if (comboBox_playMode.InvokeRequired)
            {
                comboBox_playMode.Invoke(new MethodInvoker(() => { comboBox_playMode.Enabled = true; }));
            }
            else
            {
                comboBox_playMode.Enabled = true;
            }

            if (numericUpDown_dataWidth.InvokeRequired)
            {
                numericUpDown_dataWidth.Invoke(new MethodInvoker(() => { numericUpDown_dataWidth.Enabled = true; }));
            }
            else
            {
                numericUpDown_dataWidth.Enabled = true;
            }

            if( comboBox_dataAlignment.InvokeRequired )
            {
                comboBox_dataAlignment.Invoke( new MethodInvoker(()=>{comboBox_dataAlignment.Enabled = true;}) );
            }
            else
            {
                comboBox_dataAlignment.Enabled = true;
            }

            // The Timer is a component, not a control, so the change goes through this control's
            // Invoke.
            if (this.InvokeRequired)
            {
                this.Invoke( new MethodInvoker( ()=>{ timer_dcoDetect.Enabled = true; }));
            }
            else
            {
                timer_dcoDetect.Enabled = true;
            }

            // panel1 holds the whole playback group box, so until this line runs every child stays
            // effectively disabled even after its own Enabled was set.
            if( panel1.InvokeRequired )
            {
                panel1.Invoke(new MethodInvoker(()=>{panel1.Enabled = true;}));
            }
            else
            {
                panel1.Enabled = true;    
            }
        }

        /// <summary>
        /// Shows the device's exception text plus a recovery hint, then re-enables the inputs.
        /// </summary>
        private void device_DownloadDataVectorError(Exception ex)
        {
            MessageBox.Show("An error occured while attempting to download the data vector:\n\n" +
                ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.",
                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

            // The controls disabled by the download button are turned back on, without starting
            // playback.
            RestoreControlsAfterFailedDownload();
        }

        /// <summary>
        /// When called off the UI thread it re-invokes itself there and returns, so the body only
        /// ever runs on the UI thread. It re-enables the same set as the completion handler but
        /// never starts playback.
        /// </summary>
        private void RestoreControlsAfterFailedDownload()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(RestoreControlsAfterFailedDownload));
                return;
            }
            button_play.Enabled = true;
            button_download.Enabled = true;
            vectorSelectionBoxI.Enabled = true;
            vectorSelectionBoxQ.Enabled = true;
            numericUpDown_startOffset.Enabled = true;
            progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
            comboBox_playMode.Enabled = true;
            numericUpDown_dataWidth.Enabled = true;
            comboBox_dataAlignment.Enabled = true;
            timer_dcoDetect.Enabled = true;
            panel1.Enabled = true;
        }


        private void device_SynchronizationModeChanged(SynchronizationModeE NewMode)
        {
            // Saved first so the timer's slave check sees the new mode right away.
            localSynchronizationMode = NewMode;

            // The status panel sits at the same location as the play/pause/stop buttons (278,238),
            // so in slave mode it takes their place. MASTER shows play and stop without pause; any
            // other mode shows all three.
            if(NewMode == SynchronizationModeE.SLAVE)
            {
                button_play.Visible = false;
                button_pause.Visible = false;
                button_stop.Visible = false;
                panel_slaveStatus.Visible = true;
                
            }
            else if(NewMode == SynchronizationModeE.MASTER)
            {
                button_play.Visible = true;
                button_pause.Visible = false;
                button_stop.Visible = true;
                panel_slaveStatus.Visible = false;
            }
            else
            {
                button_play.Visible = true;
                button_pause.Visible = true;
                button_stop.Visible = true;
                panel_slaveStatus.Visible = false;
            }
            
        }
        #endregion

        #region Form Elements


        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            // Skips the tick while the control is disabled or while the parent has set
            // StopCommunicating.
            if (this.Enabled && !((IndividualUnitPlugin)parent_control).StopCommunicating)
            {
                try
                {
                    // Hz to MHz; for example 122880000 gives "122.88 MHz", and "0.##" drops
                    // trailing zeros, so 100000000 gives "100 MHz".
                    textBox_dcoFreq.Text = (device.DataClockFrequency / 1e6).ToString("0.##") + " MHz";
                }
                catch (Exception)
                {
                    // Any failure reading the frequency just shows "Error", and the slave check
                    // below still runs.
                    textBox_dcoFreq.Text = "Error";
                }

                if (localSynchronizationMode == SynchronizationModeE.SLAVE)
                {
                    // The status image reflects the device's play state on each one-second tick.
                    if (device.PlayStatus == PlayStatusE.PLAYING)
                    {
                        pictureBox_slaveStatus.Image = Resources.playhs;
                    }
                    else
                    {
                        pictureBox_slaveStatus.Image = Resources.stophs;
                        // When the device reports anything but PLAYING, playback is stopped and
                        // started again on this tick, so a restart is attempted at most once per
                        // timer interval.
                        device.StopPlayback();
                        device.StartPlayback(); //hopes someone resets the clock in slave mode between this being idle
                    }
                }
            }
        }

        #region -------vector box methods---------

        /// <summary>
        /// Event handler for when the independent vectors radio button changes.
        /// </summary>
        /// <param name="sender">The object whose event was raised</param>
        /// <param name="e">The arguments for the event</param>
        private void radioButton_indepVectors_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both when a radio button gains and when it loses its check, so
            // the work is done only for the newly checked one.
            if (radioButton_indepVectors.Checked)
            {
                this.label_Idatavector.Text = "I Data Vector:";
                this.label_qdatavector.Text = "Q Data Vector:";
                this.label_Idatavector.Visible = true;
                this.label_qdatavector.Visible = true;
                this.vectorSelectionBoxQ.Visible = true;

                vectorSelectionBoxQ.FixedVector = vectorSelectionBoxI.FixedVector;

                // The IQ select-bit controls only feed the multiplexed packing, so they are
                // disabled in this layout.
                checkBox_IQenable.Enabled = false;
                numericUpDown_IQbitpos.Enabled = false;
                comboBox_IQpolatiry.Enabled = false;
            }
        }



        /// <summary>
        /// Event handler for when the interleaved vector radio button checked state changes
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="e">The event arguments</param>
        private void radioButton_interleavedVect_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton_interleavedVect.Checked)
            {
                this.label_Idatavector.Text = "Data Vector:";
                this.label_Idatavector.Visible = true;
                this.label_qdatavector.Visible = false;
                this.vectorSelectionBoxQ.Visible = false;
                checkBox_IQenable.Enabled = false;
                numericUpDown_IQbitpos.Enabled = false;
                comboBox_IQpolatiry.Enabled = false;
            }
        }

        private void radioButton_twovectmux_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton_twovectmux.Checked)
            {
                this.label_Idatavector.Text = "I Data Vector:";
                this.label_qdatavector.Text = "Q Data Vector:";
                this.label_Idatavector.Visible = true;
                this.label_qdatavector.Visible = true;
                this.vectorSelectionBoxQ.Visible = true;

                vectorSelectionBoxQ.FixedVector = vectorSelectionBoxI.FixedVector;

                // These three controls decide whether, and where, a marker bit is ORed into each
                // packed sample during download.
                checkBox_IQenable.Enabled = true;
                numericUpDown_IQbitpos.Enabled = true;
                comboBox_IQpolatiry.Enabled = true;
            }
        }
        #endregion

        #region ----------Play mode methods--------

        /// <summary>
        /// Event handler for when the Play Mode selection is committed
        /// </summary>
        /// <param name="sender">The object that sent the event</param>
        /// <param name="e">The event parameters</param>
        private void comboBox_playMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Compares against the item text, which InitializeComponent sets as "Loop" and
            // "Count"; Loop disables the count input because it does not apply in that mode.
            if (this.comboBox_playMode.SelectedItem.ToString() == "Loop")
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
            // Fires for both user edits and programmatic changes (nowEnabled, its catch block),
            // writing the value to the device each time.
            device.PlayCount = (UInt64)numericUpDown_playModeCount.Value;
        }
        #endregion

        private void numericUpDown_startOffset_ValueChanged(object sender, EventArgs e)
        {
            // The box shows the offset in hexadecimal; the device receives the same number as
            // UInt64.
            device.PlayStartAddress = (UInt64)numericUpDown_startOffset.Value;
        }

        private void numericUpDown_dataWidth_ValueChanged(object sender, EventArgs e)
        {
            // Range 0 to 16 bits, as set in InitializeComponent.
            device.DataWidth = (Int32)numericUpDown_dataWidth.Value;
        }

        private void comboBox_dataAlignment_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // "LSB Justified" maps to RIGHT_JUSTIFIED; any other item, that is "MSB Justified",
            // maps to LEFT_JUSTIFIED.
            if (comboBox_dataAlignment.SelectedItem.ToString() == "LSB Justified")
            {
                device.DataAlignment = DataAlignmentE.RIGHT_JUSTIFIED;
            }
            else
            {
                device.DataAlignment = DataAlignmentE.LEFT_JUSTIFIED;
            }
        }

        private void button_download_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            // Both selections empty: warns, disables download, and returns before any other
            // control has been disabled.
            if (vectorSelectionBoxI.SelectedVector.Count() == 0 && vectorSelectionBoxQ.SelectedVector.Count() == 0)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;
                this.Cursor = Cursors.Default;
                return;
            }

            // Stops frequency polling and locks every input for the whole download; only the
            // completion or error path turns them back on.
            timer_dcoDetect.Enabled = false;
            this.button_pause.Enabled = false;
            this.button_play.Enabled = false;
            this.button_stop.Enabled = false;
            this.button_download.Enabled = false;
            this.vectorSelectionBoxI.Enabled = false;
            this.vectorSelectionBoxQ.Enabled = false;
            this.numericUpDown_startOffset.Enabled = false;
            this.comboBox_playMode.Enabled = false;
            this.numericUpDown_dataWidth.Enabled = false;
            this.comboBox_dataAlignment.Enabled = false;

            this.panel1.Enabled = false;
            
            // Refresh repaints the disabled controls before the download call; Select(0, 0) clears
            // any text selection in the read-only frequency box before and after that repaint.
            textBox_dcoFreq.Select(0, 0);
            this.Refresh();
            textBox_dcoFreq.Select(0, 0);
            this.Cursor = Cursors.Default;

            try
            {
                if (radioButton_twovectmux.Checked)
                {
                    double[] I = vectorSelectionBoxI.SelectedVector.Data;
                    double[] Q = vectorSelectionBoxQ.SelectedVector.Data;

                    int maxVectLength = Math.Max(I.Length, Q.Length);

                    double[,] DataVector = new double[2, 2 * maxVectLength];

                    for (int i = 0; i < (2 * maxVectLength); i = i + 2)
                    {

                        DataVector[0, i] = ((i / 2 < I.Length) ? (int)I[i / 2] : 0) | ((checkBox_IQenable.Checked ? 1 : 0) * (((comboBox_IQpolatiry.SelectedIndex == 1 ? 1 : 0) << (int)numericUpDown_IQbitpos.Value)));
                        DataVector[0, i + 1] = ((i / 2 < Q.Length) ? (int)Q[i / 2] : 0) | ((checkBox_IQenable.Checked ? 1 : 0) * (((comboBox_IQpolatiry.SelectedIndex == 1 ? 0 : 1) << (int)numericUpDown_IQbitpos.Value)));
                    }

                    device.DownloadDataVectorAsyncDouble2D(DataVector, false);
                
                
                }
                else if (radioButton_interleavedVect.Checked)
                {
                    device.DownloadInterleavedVectorAsync(vectorSelectionBoxI.SelectedVector, 2);
                }
                else if (radioButton_indepVectors.Checked)
                {
                     device.DownloadDataVectorAsync(
                                                      vectorSelectionBoxI.SelectedVector,
                                                     vectorSelectionBoxQ.SelectedVector);
                }

                // Written again right after the download call returns, so the device holds the
                // value shown in the box.
                device.PlayStartAddress = (UInt64)numericUpDown_startOffset.Value;
            }
            catch (Exception error)
            {
                MessageBox.Show("An error occured while attempting to download vectors into the IXNEBEX:\n\n" + error.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A synchronous failure never raises the device completion event, so the controls
                // are restored here, without starting playback.
                RestoreControlsAfterFailedDownload();
            }
        }

        private void button_play_Click(object sender, EventArgs e)
        {
            // Without a detected data clock the method returns with every button unchanged.
            if (!device.DataClockDetected)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // Play and download are disabled before the blocking StartPlayback call to prevent
                // a second click meanwhile. On success pause and stop become available; on timeout
                // only play is re-enabled. The finally block re-enables download on every path,
                // including other exception types, which propagate after it runs.
                button_play.Enabled = false;
                button_download.Enabled = false;
                this.Cursor = Cursors.WaitCursor;
                device.StartPlayback();
                timer_pollPlaybackDone.Enabled = true;
                button_pause.Enabled = true;
                button_stop.Enabled = true;                
            }
            catch (TimeoutException error)
            {
                MessageBox.Show("A timeout error occured while attempting to start playback!\n\n" + error.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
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
            // Play and stop stay available after a pause, so the user can resume or stop.
            device.PausePlayback();
            button_play.Enabled = true;
            button_stop.Enabled = true;
            button_pause.Enabled = false;
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            // After a stop only play is enabled.
            device.StopPlayback();
            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        public Color BackgroundColor
        {
            // Exposes the control's BackColor under another name.
            get { return this.BackColor; }
            set { this.BackColor = value; }
        }
        #endregion

        public override bool FixedVectorSource 
        {
            get
            {
                return isFixedSource;
            }
            set
            {
                isFixedSource = value;

                vectorSelectionBoxI.FixedVector = isFixedSource;
                vectorSelectionBoxQ.FixedVector = isFixedSource;
            }
        }

        public override string FixedVectorSourceILabel
        {
            get
            {
                return vectorSelectionBoxI.FixedVectorText;
            }
            set
            {
                vectorSelectionBoxI.FixedVectorText = value;
            }
        }

        public override string FixedVectorSourceQLabel
        {
            get
            {
                return vectorSelectionBoxQ.FixedVectorText;
            }
            set
            {
                vectorSelectionBoxQ.FixedVectorText = value;
            }
        }

        public override bool PlayControlsVisible
        {
            get
            {
                // Reports only the play button's visibility; device_SynchronizationModeChanged can
                // later set the three buttons differently, for example hiding pause in MASTER
                // mode.
                return button_play.Visible;
            }
            set
            {
                this.button_play.Visible = value;
                this.button_pause.Visible = value;
                this.button_stop.Visible = value;

            }
        }

        public override bool DownloadButtonVisible
        {
            get
            {
                return this.button_download.Visible;
            }
            set
            {
                // Only the download button's visibility changes; its enabled state stays with the
                // download and selection handlers.
                this.button_download.Visible = value;
            }
        }

        public override int NumberOfChannels 
        {
            get 
            { 
                // Independent gives 2, interleaved gives 1, and the multiplexed layout falls
                // through to 0.
                if (this.radioButton_indepVectors.Checked)
                    return 2;
                else if (this.radioButton_interleavedVect.Checked)
                    return 1;
       
                return 0;
            }  
            set
            {
                // Values other than 1 or 2 are ignored. Setting Checked to true raises that
                // button's CheckedChanged handler, which updates the labels and boxes.
                if (value == 1)
                {
                    this.radioButton_interleavedVect.Checked = true;
                    this.radioButton_indepVectors.Checked = false;
                }
                else if (value == 2)
                {
                    this.radioButton_indepVectors.Checked = true;
                    this.radioButton_interleavedVect.Checked = false;
                }
            }
        }

        public override DortaTor.Vector.Common.DataVector[] DataFilesI 
        { 
            get
            {
                return vectorSelectionBoxI.DataVectors;
            }
            set
            {
                vectorSelectionBoxI.DataVectors = value;
            }
        }

        public override DortaTor.Vector.Common.DataVector[] DataFilesQ 
        { 
            get
            {
                // Lists of vectors the Q box offers for selection.
                return vectorSelectionBoxQ.DataVectors;
            }
            set 
            {
                vectorSelectionBoxQ.DataVectors = value;
            }
        }

        public override double[,] Data 
        {
            get
            {
                double[] I = vectorSelectionBoxI.SelectedVector.Data;
                double[] Q = vectorSelectionBoxQ.SelectedVector.Data;

                int maxVectLength = Math.Max(I.Length, Q.Length);


                double[,] DataVector = new double[2, maxVectLength];

                for (int i = 0; i < maxVectLength; i++)
                {
                    if (I.Length > i)
                    {
                        DataVector[0, i] = I[i];
                    }
                    else
                    {
                        DataVector[0, i] = 0.0;
                    }

                    if (Q.Length > i)
                    {
                        DataVector[1, i] = Q[i];
                    }
                    else
                    {
                        DataVector[1, i] = 0.0;
                    }
                }

                return DataVector;
            }
        }

        #region combobox cosmetics

        /// <summary>
        /// Provide a update if the download button is linked to valid data vector.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBox_dataVector_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Download is allowed as soon as either box holds a real vector.
            if (!vectorSelectionBoxI.NoneVectorSelected || !vectorSelectionBoxQ.NoneVectorSelected)
            {
                button_download.Enabled = true;
            }
            else
            {
                button_download.Enabled = false;
            }
        }

        private void timer_pollPlaybackDone_Tick(object sender, EventArgs e)
        {
        }

        private void comboBox_dataVector_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index -1 means there is no item to draw, so nothing is painted.
            if (e.Index == -1)
                return;
            DataVector dataVector = (DataVector)((ComboBox)sender).Items[e.Index];
            // The background is painted only for items that are not disabled.
            if ((e.State & DrawItemState.Disabled) != DrawItemState.Disabled)
            {
                e.DrawBackground();
            }

            // Vectors whose sample count is not a multiple of 256 get a red cross; the rest get a
            // green tick. Example: 1000 % 256 = 232 gives a cross, 1024 gives a tick.
            if ((dataVector.Count()) % 256 > 0)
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
            // The text starts 14 pixels to the right, clearing the 12-pixel mark; it is white on a
            // selected or hot-tracked row and black otherwise. The font is created and disposed on
            // each draw.
            Font font = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            if ((e.State & DrawItemState.HotLight) == DrawItemState.HotLight || (e.State & DrawItemState.Selected) == DrawItemState.Selected)
                e.Graphics.DrawString(dataVector.ToString(), font, Brushes.White, new RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            else
                e.Graphics.DrawString(dataVector.ToString(), font, Brushes.Black, new RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));

            font.Dispose();
            e.DrawFocusRectangle();


        }

        private void comboBox_dataVectorI_DropDown(object sender, EventArgs e)
        {

        }

        private void comboBox_dataVectorI_MouseHover(object sender, EventArgs e)
        {

        }

        private void toolTip_IQcombo_Popup(object sender, PopupEventArgs e)
        {

        }
        #endregion

        private void vectorSelectionBox_VectorChangeCommitted(DataVector NewSelectedVector)
        {
            // The new vector argument is not consulted; both boxes are checked, so download stays
            // enabled while either one has a real selection.
            if (!vectorSelectionBoxI.NoneVectorSelected || !vectorSelectionBoxQ.NoneVectorSelected)
            {
                button_download.Enabled = true;
            }
            else
            {
                button_download.Enabled = false;
            }
        }

        internal delegate void dDataChanged();

    }
}
