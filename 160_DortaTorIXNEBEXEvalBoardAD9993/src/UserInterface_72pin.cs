/*
 * Drives a panel that sends two selected data vectors, labelled A and B, to an IXNEBEX hardware
 * device and controls their playback. The constructor subscribes to the device's download and
 * synchronization events, and Dispose removes those handlers again. A download packs both vectors
 * into one row of 14-bit words, moves their bits to new positions and starts an asynchronous
 * transfer. The device then reports progress, an error or completion through events that may
 * arrive off the UI thread, so those handlers marshal their control updates. Play, pause and stop
 * call the device directly, a one-second timer shows the measured data-clock frequency, and
 * right-clicking Play toggles auto-play after each download.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.EvalBoard.AD9993
{
    public partial class UserInterface_72pin : IEvalBoardDevice
    {
        /// <summary>
        /// Every handler in this panel reads from and commands this device. It is set once in the
        /// constructor, and both the constructor and Dispose use it without a null check.
        /// </summary>
        private IHardwareDevice device;
        /// <summary>
        /// Returned unchanged as UID.
        /// </summary>
        private string eval_board_resourceName = "";

        /// <summary>
        /// InitializeComponent must run first, because it creates the vector boxes used below.
        /// Resolution is set to 16 after Initialize, which matches the designer value.
        /// </summary>
        public UserInterface_72pin(IHardwareDevice ixnebex_device, string resourceName)
        {
            InitializeComponent();

            eval_board_resourceName = resourceName;
            device = ixnebex_device;

            //Register for hardware events
            device.DownloadDataVectorAsyncCompleted += new HardwareDeviceTypes.DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            device.DownloadDataVectorStatusUpdate += new HardwareDeviceTypes.DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
            device.DownloadDataVectorError += new HardwareDeviceTypes.DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);
            device.SynchronizationModeChanged += new HardwareDeviceTypes.SynchronizationModeEventHandler(device_SynchronizationModeChanged);

            //Set dialogs to get options for the Sample Clock and Data Clock
            vectorSelectionBoxI.Initialize(device.FriendlyName);
            vectorSelectionBoxQ.Initialize(device.FriendlyName);            
            vectorSelectionBoxI.Resolution = 16;
            vectorSelectionBoxQ.Resolution = 16;
        }

        /// <summary>
        /// Removing a newly built delegate works because C# delegate equality compares target and
        /// method. That detaches the handlers added in the constructor, so the device no longer
        /// calls into this panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            //Un-Register for hardware events
            device.DownloadDataVectorAsyncCompleted -= new HardwareDeviceTypes.DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            device.DownloadDataVectorStatusUpdate -= new HardwareDeviceTypes.DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
            device.DownloadDataVectorError -= new HardwareDeviceTypes.DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);
            device.SynchronizationModeChanged -= new HardwareDeviceTypes.SynchronizationModeEventHandler(device_SynchronizationModeChanged);

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The device raises this when an asynchronous download fails.
        /// </summary>
        private void device_DownloadDataVectorError(Exception ex)
        {
            MessageBox.Show("An error occured while attempting to download the data vector:"
                + "\n\n" + ex.Message
                + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX,"
                + " or by power-cycling the IXNEBEX.",
                "Error",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            // The controls are re-enabled the same way as after a successful download, but no
            // playback starts.
            RestoreControlsAfterFailedDownload();
        }

        /// <summary>
        /// When called from another thread, this method re-invokes itself on the UI thread. It then
        /// re-enables the controls that button_download_Click disabled, except pause and stop,
        /// resets the progress bar and restarts the DCO timer.
        /// </summary>
        private void RestoreControlsAfterFailedDownload()
        {
            if (this.InvokeRequired == true)
            {
                this.Invoke((MethodInvoker)RestoreControlsAfterFailedDownload);
                return;
            }
            button_play.Enabled = true;
            button_download.Enabled = true;
            vectorSelectionBoxI.Enabled = true;
            vectorSelectionBoxQ.Enabled = true;
            numericUpDown_startOffset.Enabled = true;
            this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
            this.comboBox_playMode.Enabled = true;
            this.timer_dcoDetect.Enabled = true;
        }

        /// <summary>
        /// percentComplete is written straight into the bar, whose default range is 0 to 100.
        /// ProgressBar.Value throws if given a value outside Minimum to Maximum.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            if (progressBar_downloadProgress.InvokeRequired == true)
            {
                progressBar_downloadProgress.Invoke((MethodInvoker)delegate()
                {
                    progressBar_downloadProgress.Value = percentComplete;
                });
            }
            else
            {
                progressBar_downloadProgress.Value = percentComplete;
            }
        }

        /// <summary>
        /// The device raises this when a transfer finishes. In slave mode the transport buttons are
        /// hidden, so playback is started here instead. The rest re-enables the controls that were
        /// locked for the download.
        /// </summary>
        private void device_DownloadDataVectorAsyncCompleted()
        {
            if (device.SynchronizationMode == HardwareDeviceTypes.SynchronizationModeE.SlaveMode)
            {
                // Without a data clock only a warning is shown, and the controls are still
                // re-enabled below.
                if (device.DataClockDetected == false)
                {
                    MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                try
                {
                    // This try statement is the body of the else above, so playback starts only
                    // when a data clock is detected. Only a TimeoutException is caught here.
                    device.StartPlayback();
                    timer_pollPlaybackDone.Enabled = true;
                }
                catch (TimeoutException ex)
                {
                    MessageBox.Show("A timeout error occured while attempting to enter slave mode!\n\n" + ex.Message, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // Each control is checked and invoked on its own. The end state matches
            // RestoreControlsAfterFailedDownload, plus the auto-play step below.
            if (button_play.InvokeRequired == true)
            {
                button_play.Invoke((MethodInvoker)delegate()
                {
                    button_play.Enabled = true;
                });
            }
            else
            {
                button_play.Enabled = true;
            }

            if (button_download.InvokeRequired == true)
            {
                button_download.Invoke((MethodInvoker)delegate()
                {
                    button_download.Enabled = true;
                });
            }
            else
            {
                button_download.Enabled = true;
            }

            if (vectorSelectionBoxI.InvokeRequired == true)
            {
                vectorSelectionBoxI.Invoke((MethodInvoker)delegate()
                {
                    vectorSelectionBoxI.Enabled = true;
                });
            }
            else
            {
                vectorSelectionBoxI.Enabled = true;
            }

            if (vectorSelectionBoxQ.InvokeRequired == true)
            {
                vectorSelectionBoxQ.Invoke((MethodInvoker)delegate()
                {
                    vectorSelectionBoxQ.Enabled = true;
                });
            }
            else
            {
                vectorSelectionBoxQ.Enabled = true;
            }

            if (numericUpDown_startOffset.InvokeRequired == true)
            {
                numericUpDown_startOffset.Invoke((MethodInvoker)delegate()
                {
                    numericUpDown_startOffset.Enabled = true;
                });
            }
            else
            {
                numericUpDown_startOffset.Enabled = true;
            }

            if (this.progressBar_downloadProgress.InvokeRequired == true)
            {
                this.progressBar_downloadProgress.Invoke((MethodInvoker)delegate()
                {
                    this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
                });
            }
            else
            {
                this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
            }

            if (this.comboBox_playMode.InvokeRequired == true)
            {
                this.comboBox_playMode.Invoke((MethodInvoker)delegate()
                {
                    this.comboBox_playMode.Enabled = true;
                });
            }
            else
            {
                this.comboBox_playMode.Enabled = true;
            }

            // timer_dcoDetect is a component, not a control, so the panel's own InvokeRequired is
            // used to reach the UI thread.
            if (this.InvokeRequired == true)
            {
                this.Invoke((MethodInvoker)delegate()
                {
                    this.timer_dcoDetect.Enabled = true;
                });
            }
            else
            {
                this.timer_dcoDetect.Enabled = true;
            }

            // The Popup style on the play button acts as an auto-play flag, toggled by
            // right-clicking the button. When it is set, playback starts right after each
            // download. Any exception from that start is reported to the user.
            if (this.button_play.FlatStyle == FlatStyle.Popup)
            {
                // Invoke runs the click handler on the UI thread and rethrows any exception on
                // this thread. The catch below therefore sees failures other than the
                // TimeoutException that the handler catches itself.
                try { this.Invoke((MethodInvoker)delegate() { this.button_play_Click(this.button_play, null); }); }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occured while attempting to start playback!\n\n" + ex.Message, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Play is re-enabled because the click handler disables it before calling
                    // StartPlayback.
                    this.Invoke((MethodInvoker)delegate() { this.button_play.Enabled = true; });
                }
            }
        }

        #region overrides of IEvalBoardDevice

        /// <summary>
        /// The resource name passed to the constructor identifies this board.
        /// </summary>
        public override string UID
        {
            get { return eval_board_resourceName; }
        }

        /// <summary>
        /// This reports false, and Blink below has an empty body, so callers see the board as
        /// unable to blink.
        /// </summary>
        public override bool CanBlink
        {
            get { return false; }
        }

        public override void Blink()
        {
        }

        /// <summary>
        /// A new one-element array is built on every read, so only the LVDS configuration is
        /// offered.
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                return new PortConfiguration[]{
                new PortConfiguration(){ FileName = "LVDS (DCO) Std", DisplayName = "LVDS"} };
            }
        }

        #endregion

        /// <summary>
        /// Only the setter is overridden. After storing the value in the base class, it copies the
        /// device's current play mode into the combo box and count controls. It also hides the
        /// transport buttons in slave mode, where device_DownloadDataVectorAsyncCompleted starts
        /// playback.
        /// </summary>
        public override PortConfiguration LoadedConfiguration
        {
            set
            {
                base.LoadedConfiguration = value;
                
                if (device.PlayMode == HardwareDeviceTypes.PlayModeE.LoopMode)
                {
                    comboBox_playMode.SelectedIndex = 0;
                    label_playModeCount.Enabled = false;
                    numericUpDown_playModeCount.Enabled = false;
                }
                else
                {
                    comboBox_playMode.SelectedIndex = 1;
                    label_playModeCount.Enabled = true;
                    numericUpDown_playModeCount.Enabled = true;
                }

                if (device.SynchronizationMode == HardwareDeviceTypes.SynchronizationModeE.SlaveMode)
                {
                    button_play.Visible = false;
                    button_pause.Visible = false;
                    button_stop.Visible = false;
                }
                else
                {
                    button_play.Visible = true;
                    button_pause.Visible = true;
                    button_stop.Visible = true;
                }
            }
        }

        /// <summary>
        /// The visibility rule is the same as in LoadedConfiguration and is decided from
        /// device.SynchronizationMode; NewMode is not read.
        /// </summary>
        void device_SynchronizationModeChanged(HardwareDeviceTypes.SynchronizationModeE NewMode)
        {
            if (device.SynchronizationMode == HardwareDeviceTypes.SynchronizationModeE.SlaveMode)
            {
                button_play.Visible = false;
                button_pause.Visible = false;
                button_stop.Visible = false;
            }
            else
            {
                button_play.Visible = true;
                button_pause.Visible = true;
                button_stop.Visible = true;
            }
        }

        /// <summary>
        /// Enabling the panel restarts the DCO timer. Disabling it leaves the timer running, but
        /// timer_dcoDetect_Tick skips its work while Enabled is false.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;

                if (value == true)
                {
                    timer_dcoDetect.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Setting the list updates the A box and resizes tx_enable_vector to follow the selected
        /// lengths.
        /// </summary>
        public override Vector.Common.DataVector[] DataFilesI
        {
            get
            {
                return vectorSelectionBoxI.DataVectors;
            }
            set
            {
                vectorSelectionBoxI.DataVectors = value;
                ResizeTxEnableVector();
            }
        }

        public override Vector.Common.DataVector[] DataFilesQ
        {
            get
            {
                return vectorSelectionBoxQ.DataVectors;
            }
            set
            {
                vectorSelectionBoxQ.DataVectors = value;
                ResizeTxEnableVector();
            }
        }

        public override double[,] Data
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The designer wires this to the VectorChangeCommitted event of both boxes, so it runs for
        /// A and B changes alike. Download needs only one selected vector, but the tx-enable list
        /// resizes only when both are selected.
        /// </summary>
        private void vectorSelectionBoxQ_VectorChangeCommitted(DortaTor.Vector.Common.DataVector NewSelectedVector)
        {
            if (vectorSelectionBoxI.NoneVectorSelected == false
                || vectorSelectionBoxQ.NoneVectorSelected == false)
            {
                button_download.Enabled = true;
            }
            else
            {
                button_download.Enabled = false;
            }
            
            ResizeTxEnableVector();            
        }

        /// <summary>
        /// Keeps tx_enable_vector as long as the longer of the two selected vectors, padding with
        /// zeros or trimming from the end. It does nothing while either box has no selection.
        /// Example: A has 256 samples, B has 512 and the list holds 128, so 384 zeros are appended
        /// to reach 512. If B then drops to 128, RemoveRange(256, 256) removes the tail.
        /// </summary>
        private void ResizeTxEnableVector()
        {
            if (vectorSelectionBoxI.NoneVectorSelected == false
                && vectorSelectionBoxQ.NoneVectorSelected == false)
            {
                UInt64 new_count = (UInt64)Math.Max(vectorSelectionBoxI.SelectedVector.Count(), vectorSelectionBoxQ.SelectedVector.Count());

                if (new_count > (UInt64)tx_enable_vector.Count)
                {
                    tx_enable_vector.InsertRange(tx_enable_vector.Count, new double[new_count - (UInt64)tx_enable_vector.Count]);
                }
                else if ((UInt64)tx_enable_vector.Count > new_count)
                {
                    tx_enable_vector.RemoveRange((int)new_count, (int)((UInt64)(tx_enable_vector.Count) - new_count));
                }
            }
        }

        /// <summary>
        /// The designer sets this to run every 1000 ms. Any exception from reading the frequency
        /// shows 0 and leaves the timer running.
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            if (Enabled == true)
            {
                try { numericEdit_DCOfreq.Value = device.DataClockFrequency; }
                catch (Exception) { numericEdit_DCOfreq.Value = 0; }
            }
        }

        /// <summary>
        /// After a stop only Play stays enabled. Pause and stop become available again only after a
        /// successful start.
        /// </summary>
        private void button_stop_Click(object sender, EventArgs e)
        {
            device.StopPlayback();
            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        /// <summary>
        /// After a pause, Play resumes and Stop remains available.
        /// </summary>
        private void button_pause_Click(object sender, EventArgs e)
        {
            device.PausePlayback();
            button_play.Enabled = true;
            button_stop.Enabled = true;
            button_pause.Enabled = false;
        }

        /// <summary>
        /// With no data clock detected, this warns and returns without changing any button.
        /// Download is re-enabled in the finally on every path, and Play too on a timeout. Any
        /// other exception propagates after the finally, which is how the auto-play path in
        /// device_DownloadDataVectorAsyncCompleted reports it.
        /// </summary>
        private void button_play_Click(object sender, EventArgs e)
        {
            if (device.DataClockDetected == false)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                button_play.Enabled = false;
                button_download.Enabled = false;
                this.Cursor = Cursors.WaitCursor;
                device.StartPlayback();
                timer_pollPlaybackDone.Enabled = true;
                button_pause.Enabled = true;
                button_stop.Enabled = true;
            }
            catch (TimeoutException ex)
            {
                MessageBox.Show("A timeout error occured while attempting to start playback!\n\n" + ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                button_play.Enabled = true;
            }
            finally
            {
                button_download.Enabled = true;
                this.Cursor = Cursors.Default;
            }
        }

        //Download the vectors to the IXNEBEX and prepare for play
        private void button_download_Click(object sender, EventArgs e)
        {
            // The wait cursor is reset on each exit path below. It covers only the packing and the
            // start of the asynchronous transfer, not the transfer itself.
            this.Cursor = Cursors.WaitCursor;

            //Check that at least one vector is selected
            if (vectorSelectionBoxI.NoneVectorSelected == true
                && vectorSelectionBoxQ.NoneVectorSelected == true)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;
                this.Cursor = Cursors.Default;
                return;
            }

            //Do not allow configuration changes during download
            timer_dcoDetect.Enabled = false;
            // The completion handler, the error handler and the catch below turn these controls
            // back on. Pause and stop are the exception: only button_play_Click enables them.
            button_pause.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;
            vectorSelectionBoxI.Enabled = false;
            vectorSelectionBoxQ.Enabled = false;
            numericUpDown_startOffset.Enabled = false;
            comboBox_playMode.Enabled = false;

            try
            {
                #region Type Conversion from Double to Int (and apply mask)
                
                //Get data to write to IXNEBEX
                double[] data_Idata = vectorSelectionBoxI.SelectedVector.Data;
                double[] data_Qdata = vectorSelectionBoxQ.SelectedVector.Data;

                // The longer vector sets the length, rounded up to a multiple of 128 samples.
                // Example: A with 300 samples and B with 200 gives 300, and ceil(300/128) is 3, so
                // 384 samples and 768 words result. Samples 300 to 383 are zero.
                UInt64 data_length = (UInt64)Math.Max(data_Idata.Length, data_Qdata.Length);
                double data_length_mod128 = Math.Ceiling((double)data_length / 128);
                data_length = (UInt64)(data_length_mod128 * 128);

                //Prepare data in 2D array
                int[,] data_2dimensional = new int[0, 0];
                // Each sample becomes two consecutive words in row 0, so that row holds
                // 2*data_length entries. Row 1 is never written and stays all zeros.
                data_2dimensional = new int[2, (UInt64)2 * data_length];
                int i = 0;

                // Convert.ToInt32 rounds each double to the nearest integer, with ties to even. It
                // throws OverflowException for NaN or out-of-range values, which the catch below
                // reports. When one vector is shorter, its missing samples add nothing: a missing
                // A sample writes 0, and a missing B sample only advances i.
                for (UInt64 n = 0; n < data_length; n++)
                {
                    //Add data, masking with 0b0011111110000000
                    if (n < (UInt64)data_Idata.Length) data_2dimensional[0, i] = (byte)(System.Convert.ToInt32(data_Idata[n]) >> 7); else data_2dimensional[0, i] = 0;
                    // In the first word, the byte cast places A bits 7 to 14 in bits 0 to 7, and B
                    // bits 7 to 13 stay where they are. Example: A=300 and B=200 give 300>>7=2 and
                    // 200&0x3F80=128, so the word is 130.
                    if (n < (UInt64)data_Qdata.Length) data_2dimensional[0, i++] |= (System.Convert.ToInt32(data_Qdata[n]) & 0b0011111110000000); else i++;
                    //Add data, masking with 7 bits (0b0000000001111111)
                    if (n < (UInt64)data_Idata.Length) data_2dimensional[0, i] = (byte)(System.Convert.ToInt32(data_Idata[n]) & 0b000000001111111); else data_2dimensional[0, i] = 0;
                    // The second word holds A bits 0 to 6 in bits 0 to 6, and B bits 0 to 6
                    // shifted into bits 7 to 13. With A=300 and B=200 this is 44 | (72<<7), which
                    // is 44 + 9216 = 9260.
                    if (n < (UInt64)data_Qdata.Length) data_2dimensional[0, i++] |= ((System.Convert.ToInt32(data_Qdata[n]) & 0b000000001111111) << 7); else i++;
                }
                #endregion

                #region Swizzle bits for placing on board
                // The 14 low bits of each word move to new positions, and bits above 13 are
                // dropped. Source to destination: 0 to 9, 1 to 8, 2 to 11, 3 to 10, 4 to 12, 5 to
                // 13, 6 to 14, 7 to 7, 8 to 1, 9 to 6, 10 to 4, 11 to 2, 12 to 5, 13 to 3, so
                // output bit 0 is never set. Example: 5, with bits 0 and 2 set, becomes 512 + 2048
                // = 2560.
                int swizzler = 0;

                for (UInt64 i_bit = 0; i_bit < ((UInt64)2 * data_length); i_bit++)
                {
                    // This reset runs for every word, so bits from the previous word do not carry
                    // over.
                    swizzler = 0;
                    uint tmp_bit;

                    tmp_bit = (uint)(((uint)data_2dimensional[0, i_bit]) & (0b1));
                    swizzler |= (int)(tmp_bit << 9);

                    tmp_bit = (uint)(((uint)data_2dimensional[0, i_bit]) & (0b10));
                    tmp_bit = (tmp_bit >> 1);
                    swizzler |= (int)(tmp_bit << 8);

                    tmp_bit = (uint)(((uint)data_2dimensional[0, i_bit]) & (0b100));
                    tmp_bit = (tmp_bit >> 2);
                    swizzler |= (int)(tmp_bit << 11);

                    tmp_bit = (uint)(((uint)data_2dimensional[0, i_bit]) & (0b1000));
                    tmp_bit = (tmp_bit >> 3);
                    swizzler |= (int)(tmp_bit << 10);

                    tmp_bit = (uint)(((uint)data_2dimensional[0, i_bit]) & (0b10000));
                    tmp_bit = (tmp_bit >> 4);
                    swizzler |= (int)(tmp_bit << 12);

                    tmp_bit = (uint)(((uint)data_2dimensional[0, i_bit]) & (0b100000));
                    tmp_bit = (tmp_bit >> 5);
                    swizzler |= (int)(tmp_bit << 13);

                    tmp_bit = (uint)(((uint)data_2dimensional[0, i_bit]) & (0b1000000));
                    tmp_bit = (tmp_bit >> 6);
                    swizzler |= (int)(tmp_bit << 14);

                    tmp_bit = (uint)(((uint)data_2dimensional[0, i_bit]) & (0b10000000));
                    tmp_bit = (tmp_bit >> 7);
                    swizzler |= (int)(tmp_bit << 7);

                    tmp_bit = (uint)(((uint)data_2dimensional[0, i_bit]) & (0b100000000));
                    tmp_bit = (tmp_bit >> 8);
                    swizzler |= (int)(tmp_bit << 1);

                    tmp_bit = (uint)(((uint)data_2dimensional[0, i_bit]) & (0b1000000000));
                    tmp_bit = (tmp_bit >> 9);
                    swizzler |= (int)(tmp_bit << 6);

                    tmp_bit = (uint)(((uint)data_2dimensional[0, i_bit]) & (0b10000000000));
                    tmp_bit = (tmp_bit >> 10);
                    swizzler |= (int)(tmp_bit << 4);

                    tmp_bit = (uint)(((uint)data_2dimensional[0, i_bit]) & (0b100000000000));
                    tmp_bit = (tmp_bit >> 11);
                    swizzler |= (int)(tmp_bit << 2);

                    tmp_bit = (uint)(((uint)data_2dimensional[0, i_bit]) & (0b1000000000000));
                    tmp_bit = (tmp_bit >> 12);
                    swizzler |= (int)(tmp_bit << 5);

                    tmp_bit = (uint)(((uint)data_2dimensional[0, i_bit]) & (0b10000000000000));
                    tmp_bit = (tmp_bit >> 13);
                    swizzler |= (int)(tmp_bit << 3);

                    data_2dimensional[0, i_bit] = swizzler;
                }
                #endregion

                // The transfer runs asynchronously. Progress, error and completion arrive through
                // the handlers registered in the constructor, and those handlers re-enable the
                // controls. The hexadecimal start offset, limited by the designer to 0 through
                // 2^32, is written to the device only after the transfer has started.
                device.DownloadDataVectorAsyncInt2D(data_2dimensional, false);

                //Setup other stuff
                device.PlayStartAddress = (ulong)numericUpDown_startOffset.Value;
                this.Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                // This catches exceptions from packing, rounding or starting the transfer.
                MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Cursor = Cursors.Default;
                // This re-enables the controls that were disabled for the download, so the panel is
                // not left locked after a failure, and starts no playback.
                RestoreControlsAfterFailedDownload();
            }
        }

        /// <summary>
        /// A right-click toggles FlatStyle between Standard and Popup. Popup is the auto-play flag
        /// that device_DownloadDataVectorAsyncCompleted reads, and left clicks still go to
        /// button_play_Click.
        /// </summary>
        private void button_play_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                if (button_play.FlatStyle == FlatStyle.Standard)
                {
                    button_play.FlatStyle = FlatStyle.Popup;
                }
                else
                {
                    button_play.FlatStyle = FlatStyle.Standard;
                }
            }
        }

        /// <summary>
        /// This toggles the same flag for a right-click that the panel receives inside the play
        /// button's rectangle. The strict comparisons exclude the border pixels: with the button at
        /// (466,133) and 30 by 30 in size, only X 467 to 495 and Y 134 to 162 count.
        /// </summary>
        private void UserInterface_72pin_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.X > button_play.Left && e.X < button_play.Left + button_play.Width
                && e.Y > button_play.Top && e.Y < button_play.Top + button_play.Height)
            {
                if (e.Button == MouseButtons.Right)
                {
                    if (button_play.FlatStyle == System.Windows.Forms.FlatStyle.Standard)
                    {
                        button_play.FlatStyle = FlatStyle.Popup;
                    }
                    else
                    {
                        button_play.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
                    }
                }
            }
        }

        private void UserInterface_72pin_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Index 0 is Loop and index 1 is Count, following the designer's item order. The device
        /// mode changes at once, not at the next download.
        /// </summary>
        private void comboBox_playMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (comboBox_playMode.SelectedIndex == 0)
            {
                numericUpDown_playModeCount.Enabled = false;
                device.PlayMode = HardwareDeviceTypes.PlayModeE.LoopMode;
            }
            else
            {
                numericUpDown_playModeCount.Enabled = true;
                device.PlayMode = HardwareDeviceTypes.PlayModeE.CountMode;
            }
        }

        /// <summary>
        /// The designer limits this value to whole numbers from 1 to 65535, so the UInt64 cast
        /// always receives a positive integer. Each change is written to the device immediately.
        /// </summary>
        private void numericUpDown_playModeCount_ValueChanged(object sender, EventArgs e)
        {
            device.PlayCount = (UInt64)numericUpDown_playModeCount.Value;
        }

        private void button_idlePattern_Click(object sender, EventArgs e)
        {
            // The dialog receives the same device and is shown modally, and the using block
            // disposes it once it closes.
            using (Hardware.IXNEBEX2.Form_idlePattern idlePatternForm = new Hardware.IXNEBEX2.Form_idlePattern(device))
                idlePatternForm.ShowDialog(this);
        }
    }
}
