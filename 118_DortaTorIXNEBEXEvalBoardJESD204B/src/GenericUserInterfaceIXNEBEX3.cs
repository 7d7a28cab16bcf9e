/*
 * Provides a Windows Forms control that drives a hardware device through IHardwareDevice. The user
 * picks one data vector per converter and sets framing parameters, which are written to device
 * registers as soon as they change, then downloads the packed vectors and starts, pauses or stops
 * playback. A download runs from button_download_Click through zero-padding per converter,
 * ProcessTransportLayer (samples into bytes, frames and lanes), byte pairs rejoined into 16-bit
 * words, and FormatDataForLanes, before the device's asynchronous download call. Controls disabled
 * when a download starts come back only through device_DownloadDataVectorAsyncCompleted, which the
 * error and failure paths also call. A 500 ms timer, started when the control is enabled, shows
 * the data clock frequency and, in slave mode, restarts playback until the device reports Ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using DortaTor.IXNEBEX.UI;
using DortaTor.IXNEBEX.Interfaces;
using System.Drawing.Drawing2D;
using DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;
using DortaTor.Vector.Common;
using NationalInstruments.UI;

namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1
{
    class GenericUserInterfaceIXNEBEX3 : IEvalBoardDevice
    {
        private List<DataVector> available_filesI = new List<DataVector>();
        private List<DataVector> available_filesQ = new List<DataVector>();
        private DataVector NoneFile = new NullVector();

        /// <summary>
        /// The device this control drives. Every register read or write, playback command and event
        /// subscription goes through it, and it is set once in the constructor.
        /// </summary>
        IHardwareDevice device;

        /// <summary>
        /// Only its StopCommunicating flag is read here: while it is true, the data-clock timer
        /// does nothing with the device.
        /// </summary>
        private IndividualUnitControl parent_control;

        internal delegate void dDataChanged();

        /// <summary>
        /// InitializeComponent runs first so every control exists before any device event handler
        /// can touch one. The four device events are subscribed for the control's lifetime.
        /// </summary>
        public GenericUserInterfaceIXNEBEX3(IHardwareDevice device, IndividualUnitControl parent)
        {
            InitializeComponent();

            parent_control = parent;
            this.device = device;

            device.DownloadDataVectorAsyncCompleted += new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            device.DownloadDataVectorStatusUpdate += new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
            device.DownloadDataVectorError += new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);
            device.SynchronizationModeChanged += new SynchronizationModeEventHandler(device_SynchronizationModeChanged);

            vectorSelectionArray1.Initialize(device.FriendlyName);
        }

        /// <summary>
        /// Last mode received from SynchronizationModeChanged. The timer reads it to decide whether
        /// to show slave status and restart playback, and it holds the enum's default value until
        /// the first event arrives.
        /// </summary>
        SynchronizationModeE localSynchronizationMode;

        /// <summary>
        /// Disposing components also disposes the two timers, the tooltips and the image list
        /// created with it in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region IEvalBoardDevice Members

        public override string UID { get { return "AD80314"; } }
        public override bool CanBlink { get { return false; } }

        /// <summary>
        /// Each get builds a new array of six fixed clock configurations plus a last "Browse..."
        /// entry whose FileName is empty.
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations 
        {
            get
            {
                return new[] {
                    new PortConfiguration() { FileName = @"QBF_3G_78M", DisplayName = "3Gbps 78MHz clock" },
                    new PortConfiguration() { FileName = @"QBF_3G_156M", DisplayName = "3Gbps 156MHz clock" },
                    new PortConfiguration() { FileName = @"QBF_6G_156M", DisplayName = "6Gbps 156MHz clock" },
                    new PortConfiguration() { FileName = @"QBF_6G_312M", DisplayName = "6Gbps 312MHz clock" },
                    new PortConfiguration() { FileName = @"QBF_75G_375M", DisplayName = "7.5Gbps 375MHz clock" },
                    new PortConfiguration() { FileName = @"QBF_85G_425M", DisplayName = "8.5Gbps 425MHz clock" },
                    new PortConfiguration() { FileName = @"", DisplayName = "Browse..." }
                };               
            }
        }

        /// <summary>
        /// Only switching to true refreshes the controls from the device, and it marshals onto the
        /// UI thread when the setter is called from another thread. Setting false only disables the
        /// base control.
        /// </summary>
        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;

                if (value == true)
                {
                    if (this.InvokeRequired)
                    {
                        this.Invoke(new MethodInvoker(() => { nowEnabled(); }));
                    }
                    else
                        nowEnabled();
                }
            }
        }

        /// <summary>
        /// Loads play mode, play count and register 0x11 into the controls, then starts the
        /// data-clock timer. Register 0x11 is decoded with the same bit map
        /// checkBox_reg0x11_CheckedChanged writes: 0x20 reset Framer 1, 0x10 reset Framer 0, 0x02
        /// paging Framer 1, 0x01 paging Framer 0. For example, a read of 0x21 checks reset Framer 1
        /// and paging Framer 0 and clears the other two.
        /// </summary>
        private void nowEnabled()
        {
            try
            {
                // PLAY MODE
                if (device.PlayMode == PlayModeE.Loop)
                {
                    // Indices 0 and 1 are the combo's items "Loop" and "Count", in that order.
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

                // Setting Value raises ValueChanged, which writes PlayCount back to the device. A
                // count outside the up-down's range of 1 to 4294967296 throws and lands in the
                // catch below.
                numericUpDown_playModeCount.Value = (decimal) device.PlayCount;

                int paging_and_reset = device.ReadRegister(0x11);

                // Changing Checked raises checkBox_reg0x11_CheckedChanged, so each box that flips
                // rewrites register 0x11 from the boxes' states at that moment.
                checkBox_reset_Framer1.Checked = (paging_and_reset & 0x20) > 0;
                checkBox_reset_Framer0.Checked = (paging_and_reset & 0x10) > 0;

                checkBox_paging_Framer1.Checked = (paging_and_reset & 0x02) > 0;
                checkBox_paging_Framer0.Checked = (paging_and_reset & 0x01) > 0;

                timer_dcoDetect.Enabled = true;
            }
            catch (Exception)
            {
                // On any failure, such as a register read that throws, the controls fall back to
                // Loop with a count of 1, and the timer still starts.
                comboBox_playMode.SelectedIndex = 0;
                label_playModeCount.Enabled = false;
                numericUpDown_playModeCount.Enabled = false;
                numericUpDown_playModeCount.Value = 1;

                timer_dcoDetect.Enabled = true;
            }
            finally
            {
                
                // Runs on both the success and the failure path, so the vector selector is enabled
                // whenever the control becomes enabled.
                vectorSelectionArray1.Enabled = true;
            }
        }

        private void GenericUserInterface_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// There is no fixed vector source: these getters return constants and the setters discard
        /// their values.
        /// </summary>
        public override bool FixedVectorSource { get { return false; } set { } }
        public override string FixedVectorSourceILabel { get { return ""; } set { } }
        public override string FixedVectorSourceQLabel { get { return ""; } set { } }

        /// <summary>
        /// Only the setter is overridden, and it forwards to the base class unchanged.
        /// </summary>
        public override PortConfiguration LoadedConfiguration
        {  
            set
            {                
                base.LoadedConfiguration = value;
            }
        }

        public override DataVector[] DataFilesI
        {
            set            
            { 
                vectorSelectionArray1.DataVectors = value;
            }
        }

        public override DataVector[] DataFilesQ
        {
            set 
            {
            }
        }

        /// <summary>
        /// The getter reports only the play button's visibility, even though the setter sets all
        /// three buttons.
        /// </summary>
        public override bool PlayControlsVisible
        {
            get { return button_play.Visible; }
            set
            {   
                button_play.Visible = value;
                button_pause.Visible = value;
                button_stop.Visible = value;
            }
        }

        public override bool DownloadButtonVisible
        {
            get { return button_download.Visible; }
            set { button_download.Visible = value; }
        }

        /// <summary>
        /// Fixed at 2, independent of the converter count set in numericEdit_m.
        /// </summary>
        public override int NumberOfChannels
        {
            get { return 2; }
        }
        #endregion
        
        /// <summary>
        /// Called from the device, possibly on a worker thread. percentComplete is assigned
        /// directly, so it must lie within the bar's Minimum to Maximum or ProgressBar throws.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            // Cross-thread ...
            if (progressBar_downloadProgress.InvokeRequired)
                progressBar_downloadProgress.Invoke(new MethodInvoker(() => { progressBar_downloadProgress.Value = percentComplete; }));
            else
                progressBar_downloadProgress.Value = percentComplete;
        }

        /// <summary>
        /// Single path back to idle. It re-enables what button_download_Click disabled (play,
        /// download, play-mode combo, panel1, the data-clock timer) and resets the progress bar to
        /// its minimum. Each control is marshalled separately when called off the UI thread. Pause
        /// and stop stay disabled.
        /// </summary>
        private void device_DownloadDataVectorAsyncCompleted()
        {
            // Cross-thread ...
            if (button_play.InvokeRequired)
                button_play.Invoke(new MethodInvoker(() => { button_play.Enabled = true; }));
            else
                button_play.Enabled = true;

            if (button_download.InvokeRequired)
                button_download.Invoke(new MethodInvoker(() => { button_download.Enabled = true; }));
            else
                button_download.Enabled = true;

            if (progressBar_downloadProgress.InvokeRequired)
                progressBar_downloadProgress.Invoke(new MethodInvoker(() => { progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum; }));
            else
                progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;

            if (comboBox_playMode.InvokeRequired)
                comboBox_playMode.Invoke(new MethodInvoker(() => { comboBox_playMode.Enabled = true; }));
            else
                comboBox_playMode.Enabled = true;

            if (this.InvokeRequired)
                this.Invoke(new MethodInvoker(() => { timer_dcoDetect.Enabled = true; }));
            else
                timer_dcoDetect.Enabled = true;

            if (panel1.InvokeRequired)
                panel1.Invoke(new MethodInvoker(() => { panel1.Enabled = true; }));
            else
                panel1.Enabled = true;
        }

        /// <summary>
        /// Shows the message on the thread that raised the event, then runs the completion handler
        /// so the controls do not stay disabled.
        /// </summary>
        private void device_DownloadDataVectorError(Exception ex)
        {
            System.Windows.Forms.MessageBox.Show("An error occurred while attempting to download the data vector:\n\n" +
                ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);            

            device_DownloadDataVectorAsyncCompleted();
        }

        /// <summary>
        /// The mode is stored before the UI work so the timer sees it at once. Invoke is called
        /// unconditionally and blocks until the UI thread has run the lambda.
        /// </summary>
        private void device_SynchronizationModeChanged(SynchronizationModeE NewMode)
        {   
            localSynchronizationMode = NewMode;
            this.Invoke(new MethodInvoker(() => 
            {
                // The slave status panel sits at the same location as the play button, so the two
                // are shown alternately. Master hides pause only. Any other mode shows all three
                // buttons and hides the panel.
                if (NewMode == SynchronizationModeE.Slave)
                {
                    button_play.Visible = false;
                    button_pause.Visible = false;
                    button_stop.Visible = false;

                    panel_slaveStatus.Visible = true;
                }
                else if (NewMode == SynchronizationModeE.Master)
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
            }));
        }

        /// <summary>
        /// Runs every 500 ms while enabled and skips all device access when the parent has stopped
        /// communicating.
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            if (this.Enabled && !this.parent_control.StopCommunicating)
            {
                try
                {
                    // Dividing by 1e6 gives the MHz figure shown with up to two decimals. For
                    // example, 156250000 displays as "156.25 MHz".
                    textBox_dcoFreq.Text = (((double)device.DataClockFrequency) / 1e6).ToString("0.##") + " MHz";
                }
                catch (Exception ex)
                {
                    // Any exception from the frequency read is caught. A null device gets its own
                    // message, and other failures show their exception message.
                    if (device == null)
                        textBox_dcoFreq.Text = "device is null";
                    else
                        textBox_dcoFreq.Text = "Error: " + ex.Message;
                }

                // In slave mode, while the device is not Ready, every tick stops and restarts
                // playback, so a restart is tried about twice a second until Ready is reported.
                if (localSynchronizationMode == SynchronizationModeE.Slave)
                {
                    if (device.PlayStatus == PlayStatusE.Ready)
                        pictureBox_slaveStatus.Image = Properties.Resources.playhs;
                    else
                    {
                        pictureBox_slaveStatus.Image = Properties.Resources.stophs;

                        // Be insistent ...
                        device.StopPlayback();
                        device.StartPlayback();
                    }
                }
            }
        }

        #region Play Controls
        /// <summary>
        /// Compares the item text. "Loop" disables the count entry, and any other item selects
        /// count mode and enables the count entry.
        /// </summary>
        private void comboBox_playMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (comboBox_playMode.SelectedItem.ToString() == "Loop")
            {
                label_playModeCount.Enabled = false;
                numericUpDown_playModeCount.Enabled = false;

                device.PlayMode = PlayModeE.Loop;
            }
            else
            {
                label_playModeCount.Enabled = true;
                numericUpDown_playModeCount.Enabled = true;

                device.PlayMode = PlayModeE.Count;
            }
        }

        private void numericUpDown_playModeCount_ValueChanged(object sender, EventArgs e)
        {
            // The decimal is cast to ulong. The up-down's minimum of 1 keeps the count positive.
            device.PlayCount = (ulong)numericUpDown_playModeCount.Value;
        }

        /// <summary>
        /// Packs the selected vectors into lane data on the UI thread and starts an asynchronous
        /// download. The edits for M, S, F and L hold the count minus one, so each is used as Value
        /// + 1.
        /// </summary>
        private void button_download_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            // With nothing selected, the user is warned, the download button is disabled and the
            // cursor is restored before returning.
            if (!vectorSelectionArray1.AtLeastOneVectorSelected)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;
                this.Cursor = Cursors.Default;
                return;
            }

            // Stopped so the tick does not query the device during the download. The completion
            // handler turns it back on.
            timer_dcoDetect.Enabled = false;

            // Begin Download - First disable all buttons
            button_pause.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;
            comboBox_playMode.Enabled = false;
            panel1.Enabled = false;

            textBox_dcoFreq.Select(0, 0);
            // Forces an immediate repaint so the disabled controls are drawn before the packing
            // below blocks the UI thread.
            Refresh();
            textBox_dcoFreq.Select(0, 0);
            Cursor = Cursors.Default;
            
            try
            {
                // Create an array holding, for each converter (first index), the list of 16-bit codes to write (second index)

                // Find the longest vector
                int maxVectorSize = 0;
                // Finds the longest selected vector across the M+1 converter boxes. For example, a
                // numericEdit_m value of 1 means two boxes.
                for (int m = 0; m < numericEdit_m.Value + 1; m++)
                {
                    int VectorSize = vectorSelectionArray1.VectorSelectionBoxes[m].SelectedVector.Count();
                    if (VectorSize > maxVectorSize)
                        maxVectorSize = VectorSize;
                }

                // Make the array that large
                UInt16[][] FormattedData = new UInt16[(int)(numericEdit_m.Value + 1)][];
                // Each converter's row is padded with zeros to the longest length, and each double
                // is cast to UInt16 with its fraction dropped. For example, vectors of 4 and 2
                // samples give two rows of 4, the second ending in two zeros.
                for (int m = 0; m < numericEdit_m.Value + 1; m++)
                {
                    FormattedData[m] = new UInt16[maxVectorSize];

                    // Fold in the data
                    double[] OrigVector = vectorSelectionArray1.VectorSelectionBoxes[m].SelectedVector.Data;
                    for (int vi = 0; vi < maxVectorSize; vi++)
                    {
                        // Use 0 for shorter vectors
                        if (OrigVector.Length <= (int)vi)
                            FormattedData[m][vi] = 0;
                        else
                            FormattedData[m][vi] = (UInt16)OrigVector[(int)vi];
                    }                                        
                }
                
                // Figure out how to put together 1 byte of data at a time, from the given parameters to make one "lane".
                byte[][] Lanes = ProcessTransportLayer(FormattedData);

                // Next, take each lane (byte array), and interpret it as 16-bit values signifying analog samples
                double[][] Lanes2 = new double[(int)(numericEdit_l.Value + 1)][];
                // Rejoins each lane's bytes big-endian into 16-bit words. For example, bytes 0x12
                // and 0x34 become 4660 (0x1234). An odd trailing byte is dropped by the division
                // by 2.
                for (int l = 0; l < numericEdit_l.Value + 1; l++)
                {
                    Lanes2[l] = new double[Lanes[l].Length / 2];

                    int i = 0;
                    for (int s = 0; s < Lanes2[l].Length; s++)
                    {
                        Lanes2[l][s] = (Lanes[l][i] << 8) | Lanes[l][i + 1];
                        i += 2;
                    }
                }

                // Format the lanes in the way that the IXNEBEX will expect, as packed 32-bit values with LSB = Lane 0, MSB = Lane 1 (masking out unused Lanes)
                double[,] FormattedDataForLanes = FormatDataForLanes(Lanes2);

                // Returns before the transfer finishes. The device's completion or error event
                // restores the controls.
                device.DownloadDataVectorAsyncDouble2D(FormattedDataForLanes, false);
            }
            catch (Exception ex)
            {
                // Any exception during packing, including the argument and support checks in
                // ProcessTransportLayer, is reported here, and the completion handler restores the
                // controls.
                MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                device_DownloadDataVectorAsyncCompleted();
            }
        }

        /// <summary>
        /// Turns per-converter 16-bit samples into per-lane byte streams in four steps: check the
        /// row count, interleave samples into big-endian bytes, cut the bytes into frames of F+1
        /// octets, and deal the frames to lanes. Data must have exactly M+1 rows of equal length.
        /// </summary>
        byte[][] ProcessTransportLayer(UInt16[][] Data)
        {
            // Format data from front panel into "M" size 1-D arrays
            if (Data.Length != (numericEdit_m.Value + 1))
                throw new ArgumentException("First dimension of Data should be M elements", "M");

            // Create output array Data -> expand by S elements at a time into byte stream
            byte[] Bytes = new byte[(int)(numericEdit_m.Value + 1) * Data[0].Length * 2];
            // The outer index advances by S+1 (the s += S below plus the loop's s++), taking S+1
            // consecutive samples from each converter in turn. For example, with two converters
            // and S+1 = 2, the order is A0 A1 B0 B1 A2 A3 B2 B3, two bytes each. The row length
            // must be a multiple of S+1, or Data[m][s+i] runs past the row and throws.
            int iByte = 0;
            
            for(int s = 0; s < Data[0].Length; s++)
            {
                for (int m = 0; m < numericEdit_m.Value + 1; m++)
                {
                    for (int i = 0; i < numericEdit_s.Value + 1; i++)
                    {
                        Bytes[iByte++] = (byte)(Data[m][s+i] >> 8);
                        Bytes[iByte++] = (byte)(Data[m][s+i] & 0xFF);
                    }
                }
                s += (int)numericEdit_s.Value;
            }
            
            // Separate the bytes into frames
            if ((numericEdit_n.Value + 1) != 16)
                throw new NotSupportedException("N other than 16 is not yet supported");

            // The frame count is Bytes.Length divided by F+1, so any leftover bytes that do not
            // fill a frame are dropped.
            byte[][] FrameArray = new byte[Bytes.Length / (int)(numericEdit_f.Value + 1)][];
            iByte = 0;
            for (int f = 0; f < FrameArray.Length; f++)
            {
                FrameArray[f] = new byte[(int)(numericEdit_f.Value + 1)];
                for (int i = 0; i < numericEdit_f.Value + 1; i++)
                {
                    FrameArray[f][i] = Bytes[iByte];
                    iByte++;
                }
            }

            // Distribute the bytes into Lane arrays
            byte[][] Lanes = new byte[(int)(numericEdit_l.Value + 1)][];
            for (int i = 0; i < numericEdit_l.Value + 1; i++)
            {
                // Frame f goes to lane f mod (L+1). For example, with two lanes, lane 0 gets
                // frames 0, 2, 4 and lane 1 gets frames 1, 3, 5. Each lane is sized for whole
                // rounds only, so the frame count must be a multiple of L+1 or a lane overruns its
                // array and throws.
                Lanes[i] = new byte[(FrameArray.Length / (int)(numericEdit_l.Value + 1)) * (int)(numericEdit_f.Value + 1)];
                int iLane = 0;
                for (int f = i; f < FrameArray.Length; f+=(int)(numericEdit_l.Value + 1))
                    for (int c = 0; c < FrameArray[f].Length; c++)
                        Lanes[i][iLane++] = FrameArray[f][c];
            }

            return Lanes;
        }

        // Takes variable number of lanes to a packed 32-bit format for the IXNEBEX (LSB = Lane 0, MSB = Lane 1...)
        private double[,] FormatDataForLanes(double[][] Lanes)
        {
            // Only 1 to 4 lanes are handled. Missing lanes are passed as empty arrays, which the
            // packer fills with zeros. More lanes throw, even though numericEdit_l allows up to
            // 32.
            switch (Lanes.Length)
            {
                case 1: return FormatDataForLanes(Lanes[0], new double[0], new double[0], new double[0]);
                case 2: return FormatDataForLanes(Lanes[0], Lanes[1], new double[0], new double[0]);
                case 3: return FormatDataForLanes(Lanes[0], Lanes[1], Lanes[2], new double[0]);
                case 4: return FormatDataForLanes(Lanes[0], Lanes[1], Lanes[2], Lanes[3]);
                default: throw new Exception("Unsupported value of L");
            }
        }

        //Packed 32-bit format for the IXNEBEX
        private double[,] FormatDataForLanes(double[] Lane1, double[] Lane2, double[] Lane3, double[] Lane4)
        {            
            // There are twice as many rows as the longest lane has words, in two columns. Each
            // block of four rows takes two consecutive words from each lane: column 0 gets Lane1
            // then Lane2, and column 1 gets Lane3 then Lane4. For example, Lane1 = a0..a3 and
            // Lane2 = b0..b3 give 8 rows, with column 0 holding a0 a1 b0 b1 a2 a3 b2 b3 and column
            // 1 all zeros.
            ulong sampleArraySize = (ulong)(2 * Math.Max(Math.Max(Lane1.Length, Lane2.Length), Math.Max(Lane3.Length, Lane4.Length)));
            double[,] sampleArray = new double[sampleArraySize, 2];
            // Interpret each byte[] (Lane) at 16-bit Analog Words

            int iLaneAll = 0;
            // The bound of sampleArraySize - 2 with a step of 4 fills only whole blocks of four.
            // For example, a size of 6 fills rows 0 to 3 and leaves rows 4 and 5 zero.
            for (ulong i = 0; i < sampleArraySize - 2; i += 4)
            {
                // A lane shorter than the current position contributes zeros for the rest of the
                // array.
                if (Lane1.Length > iLaneAll)
                {
                    sampleArray[i + 0, 0] = Lane1[iLaneAll];
                    sampleArray[i + 1, 0] = Lane1[iLaneAll + 1];
                }
                else
                {
                    sampleArray[i + 0, 0] = 0; 
                    sampleArray[i + 1, 0] = 0; 
                }

                if (Lane2.Length > iLaneAll)
                {
                    sampleArray[i + 2, 0] = Lane2[iLaneAll];
                    sampleArray[i + 3, 0] = Lane2[iLaneAll + 1];
                }
                else
                {
                    sampleArray[i + 2, 0] = 0; 
                    sampleArray[i + 3, 0] = 0; 
                }

                if (Lane3.Length > iLaneAll)
                {
                    sampleArray[i + 0, 1] = Lane3[iLaneAll];
                    sampleArray[i + 1, 1] = Lane3[iLaneAll + 1];
                }
                else
                {
                    sampleArray[i + 0, 1] = 0; 
                    sampleArray[i + 1, 1] = 0; 
                }

                if (Lane4.Length > iLaneAll)
                {
                    sampleArray[i + 2, 1] = Lane4[iLaneAll];
                    sampleArray[i + 3, 1] = Lane4[iLaneAll + 1];
                }
                else
                {
                    sampleArray[i + 2, 1] = 0; 
                    sampleArray[i + 3, 1] = 0; 
                }

                iLaneAll += 2;
            }
            
            return sampleArray;
        }

        /// <summary>
        /// Playback starts only when the device reports a data clock. Otherwise a warning is shown
        /// and no button state changes.
        /// </summary>
        private void button_play_Click(object sender, EventArgs e)
        {
            if (!device.DataClockDetected)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                button_play.Enabled = false;
                button_download.Enabled = false;
                Cursor = Cursors.WaitCursor;

                // Only TimeoutException is caught here, and it re-enables play. Other exceptions
                // propagate after the finally block has re-enabled download and reset the cursor.
                device.StartPlayback();

                timer_pollPlaybackDone.Enabled = true; 
                button_pause.Enabled = true;
                button_stop.Enabled = true;
            }
            catch (TimeoutException ex)
            {
                MessageBox.Show("A timeout error occured while attempting to start playback!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                button_play.Enabled = true;
            }
            finally
            {                
                button_download.Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// After a pause, play resumes and stop stays available.
        /// </summary>
        private void button_pause_Click(object sender, EventArgs e)
        {
            device.PausePlayback();

            button_play.Enabled = true;
            button_stop.Enabled = true;
            button_pause.Enabled = false;
        }

        /// <summary>
        /// After a stop, only play is available.
        /// </summary>
        private void button_stop_Click(object sender, EventArgs e)
        {
            device.StopPlayback();

            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }
        #endregion

        /// <summary>
        /// Passes straight through to the control's own BackColor.
        /// </summary>
        public Color BackgroundColor
        {
            get { return this.BackColor; }
            set { this.BackColor = value; }
        }

        #region Timer Event Handlers

        private void timer_pollPlaybackDone_Tick(object sender, EventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Owner-draws one DataVector entry. A red cross marks a vector whose sample count is not a
        /// multiple of 256, and a green tick marks one that is. For example, 1000 samples give 1000
        /// % 256 = 232 (red), and 1024 give 0 (green).
        /// </summary>
        private void comboBox_dataVector_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index == -1)
                return;

            DataVector vector = (DataVector)((ComboBox)sender).Items[e.Index];

            // The background is left undrawn for disabled items.
            if ((e.State & DrawItemState.Disabled) != DrawItemState.Disabled)
                e.DrawBackground();

            if ((vector.Count() % 256) > 0)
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

            // A font is created and disposed for each item drawn. The text starts 14 px in, past
            // the mark.
            Font ArialBlack = new Font("Microsoft Sans Serif", 8, FontStyle.Regular); ;

            // Highlighted or selected items get white text, and all others get black.
            if ((e.State & DrawItemState.HotLight) == DrawItemState.HotLight || (e.State & DrawItemState.Selected) == DrawItemState.Selected)
                e.Graphics.DrawString(vector.ToString(), ArialBlack, Brushes.White, new RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            else
                e.Graphics.DrawString(vector.ToString(), ArialBlack, Brushes.Black, new RectangleF(e.Bounds.X + 14, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));

            ArialBlack.Dispose();
            e.DrawFocusRectangle();
        }

        private void vectorSelectionBox_VectorChangeCommitted(DataVector NewSelectedVector) { }

        private void textBox_dcoFreq_TextChanged(object sender, EventArgs e)
        {}

        private void checkBox_sync_CheckedChanged(object sender, EventArgs e)
        {
            // Both sync checkboxes share this handler and write the whole register 0x14: bit 0 for
            // Sync Select and bit 4 for Internal Sync. For example, both checked writes 0x11.
            device.WriteRegister(0x14, (checkBox_sync_sel.Checked ? 1U : 0U) | (checkBox_sync_int.Checked ? 0x10U : 0U));
        }

        private void flowLayoutPanel1_SizeChanged(object sender, EventArgs e)
        {
            // The flow panel grows and shrinks with its contents, so the control's height follows
            // it with a fixed 51 px margin below.
            Height = flowLayoutPanel1.Bottom + 51;
        }

        private void numericEdit_jesdv_cfg_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            // Register 0x16 packs the JESD value above bit 8 and the subclass in the low bits,
            // both limited to 0 to 7. Both handlers compute it from both edits, so either change
            // writes the full value. For example, 1 and 2 give 0x102.
            device.WriteRegister(0x16, (uint)(((int)numericEdit_jesdv_cfg.Value << 8) | (int)numericEdit_subclass_cfg.Value));
        }

        private void numericEdit_subclass_cfg_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            device.WriteRegister(0x16, (uint)(((int)numericEdit_jesdv_cfg.Value << 8) | (int)numericEdit_subclass_cfg.Value));
        }

        private void numericEdit_qbf_test_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            // Writes the edit's current Value, while the handlers below write the event's
            // NewValue.
            device.WriteRegister(0x18, (uint)numericEdit_qbf_test.Value);
        }

        private void numericEdit_ilas_delay_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            device.WriteRegister(0x19, (uint)e.NewValue);
        }

        private void numericEdit_mfcntr_offset_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            device.WriteRegister(0x1A, (uint)e.NewValue);
        }

        private void numericEdit_kf_ilas_cfg_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            device.WriteRegister(0x1C, (uint)e.NewValue);
        }

        /// <summary>
        /// The raw edit value is written, so register 0x20 holds the lane count minus one. The
        /// download path uses the same edit as Value + 1, meaning an edit value of 1 packs two
        /// lanes.
        /// </summary>
        private void numericEdit_l_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            device.WriteRegister(0x20, (uint)e.NewValue);
        }

        private void numericEdit_f_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            device.WriteRegister(0x21, (uint)e.NewValue);
        }

        private void numericEdit_k_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            device.WriteRegister(0x22, (uint)e.NewValue);
        }

        private void numericEdit_n_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            // Register 0x23 gets the raw value. ProcessTransportLayer rejects any value other than
            // 15 (16-bit samples).
            device.WriteRegister(0x23, (uint)e.NewValue);
        }

        private void numericEdit_np_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            device.WriteRegister(0x24, (uint)e.NewValue);
        }

        /// <summary>
        /// Writes register 0x25 first, then resizes the vector selector to match.
        /// </summary>
        private void numericEdit_m_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            device.WriteRegister(0x25, (uint)e.NewValue);
            UpdateConverterCount();
        }

        /// <summary>
        /// One selection box per converter. For example, an edit value of 3 gives 4 boxes.
        /// </summary>
        private void UpdateConverterCount()
        {
            // Update the number of converters in this Tx device
            int ConverterCount = (int)numericEdit_m.Value;

            // Based on this value, change the number of vector selection boxes
            vectorSelectionArray1.VectorSelectionCount = (ConverterCount + 1);
        }

        private void numericEdit_s_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {
            device.WriteRegister(0x26, (uint)e.NewValue);
        }

        private void checkBox_lsync_en_cfg_CheckedChanged(object sender, EventArgs e)
        {
            // Bit 0 of register 0x1B follows the checkbox. HD and Scrambling below do the same for
            // registers 0x27 and 0x28.
            device.WriteRegister(0x1B, (checkBox_lsync_en_cfg.Checked ? (uint)0x1 : (uint)0x0));
        }

        private void checkBox_hd_CheckedChanged(object sender, EventArgs e)
        {
            device.WriteRegister(0x27, (checkBox_hd.Checked ? (uint)0x1 : (uint)0x0));
        }

        private void checkBox_scr_CheckedChanged(object sender, EventArgs e)
        {
            device.WriteRegister(0x28, (checkBox_scr.Checked ? (uint)0x1 : (uint)0x0));
        }

        private void checkBox_reg0x11_CheckedChanged(object sender, EventArgs e)
        {
            // Rebuilds all of register 0x11 from the four framer boxes with the bit map nowEnabled
            // decodes. Paging Framer 0 starts checked in the designer, so the first write from any
            // box includes 0x01.
            device.WriteRegister(0x11, ((checkBox_paging_Framer0.Checked ? (uint)0x01 : (uint)0x00) |
                      (checkBox_paging_Framer1.Checked ? (uint)0x02 : (uint)0x00) |
                      (checkBox_reset_Framer0.Checked ? (uint)0x10 : (uint)0x00) |
                      (checkBox_reset_Framer1.Checked ? (uint)0x20 : (uint)0x00)));
        }

        /// <summary>
        /// The download button is enabled exactly when at least one vector is selected.
        /// </summary>
        private void vectorSelectionArray1_VectorChangeCommitted(object sender, EventArgs e)
        {
            // Enable Download Button
            if (vectorSelectionArray1.AtLeastOneVectorSelected)
                button_download.Enabled = true;
            else
                button_download.Enabled = false;
        }

        #region Component Designer generated code

        /// <summary>
        /// Container that owns the timers, tooltips and image list, and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox textBox_dcoFreq;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.GroupBox groupBox_dataPlayback;
        private System.Windows.Forms.Button button_stop;
        private System.Windows.Forms.Label label_playModeCount;
        private System.Windows.Forms.NumericUpDown numericUpDown_playModeCount;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox comboBox_playMode;
        private System.Windows.Forms.ProgressBar progressBar_downloadProgress;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button button_download;
        private System.Windows.Forms.Button button_pause;
        private System.Windows.Forms.Button button_play;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Timer timer_dcoDetect;
        private System.Windows.Forms.Timer timer_pollPlaybackDone;
        private System.Windows.Forms.ToolTip toolTip_IQcombo;
        private System.Windows.Forms.PictureBox pictureBox_slaveStatus;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel panel_slaveStatus;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox checkBox_sync_sel;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_subclass_cfg;
        private System.Windows.Forms.Label label5;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_jesdv_cfg;
        private System.Windows.Forms.Label label4;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_qbf_test;
        private System.Windows.Forms.Label label6;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_ilas_delay;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox checkBox_lsync_en_cfg;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_mfcntr_offset;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.CheckBox checkBox_sync_int;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.Panel panel9;
        private System.Windows.Forms.Panel panel10;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_kf_ilas_cfg;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Panel panel11;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_l;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Panel panel12;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_f;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Panel panel13;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_k;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Panel panel14;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_n;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Panel panel15;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_np;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Panel panel16;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_m;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Panel panel17;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_s;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Panel panel18;
        private System.Windows.Forms.CheckBox checkBox_hd;
        private System.Windows.Forms.Panel panel19;
        private System.Windows.Forms.CheckBox checkBox_scr;
        private System.Windows.Forms.Panel panel20;
        private System.Windows.Forms.CheckBox checkBox_reset_Framer0;
        private System.Windows.Forms.CheckBox checkBox_reset_Framer1;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Panel panel21;
        private System.Windows.Forms.CheckBox checkBox_paging_Framer0;
        private System.Windows.Forms.CheckBox checkBox_paging_Framer1;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.ToolTip toolTip1;
        private VectorSelectionArray vectorSelectionArray1;

        /// <summary>
        /// Builds the layout and wires every event handler. timer_dcoDetect ticks every 500 ms.
        /// Play, pause, stop and download start disabled. The slave status panel starts hidden at
        /// the play button's location. The numeric edits coerce out-of-range entries into their
        /// ranges. Edits belong to panels inside an auto-sizing flow panel, whose SizeChanged
        /// handler sets the control's height.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenericUserInterfaceIXNEBEX3));
            this.groupBox_dataPlayback = new System.Windows.Forms.GroupBox();
            this.vectorSelectionArray1 = new VectorSelectionArray();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel20 = new System.Windows.Forms.Panel();
            this.checkBox_reset_Framer0 = new System.Windows.Forms.CheckBox();
            this.checkBox_reset_Framer1 = new System.Windows.Forms.CheckBox();
            this.label20 = new System.Windows.Forms.Label();
            this.panel21 = new System.Windows.Forms.Panel();
            this.checkBox_paging_Framer0 = new System.Windows.Forms.CheckBox();
            this.checkBox_paging_Framer1 = new System.Windows.Forms.CheckBox();
            this.label21 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.checkBox_sync_sel = new System.Windows.Forms.CheckBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.checkBox_sync_int = new System.Windows.Forms.CheckBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.numericEdit_jesdv_cfg = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label4 = new System.Windows.Forms.Label();
            this.panel5 = new System.Windows.Forms.Panel();
            this.numericEdit_subclass_cfg = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label5 = new System.Windows.Forms.Label();
            this.panel6 = new System.Windows.Forms.Panel();
            this.numericEdit_qbf_test = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label6 = new System.Windows.Forms.Label();
            this.panel7 = new System.Windows.Forms.Panel();
            this.numericEdit_ilas_delay = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label7 = new System.Windows.Forms.Label();
            this.panel8 = new System.Windows.Forms.Panel();
            this.numericEdit_mfcntr_offset = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label8 = new System.Windows.Forms.Label();
            this.panel9 = new System.Windows.Forms.Panel();
            this.checkBox_lsync_en_cfg = new System.Windows.Forms.CheckBox();
            this.panel10 = new System.Windows.Forms.Panel();
            this.numericEdit_kf_ilas_cfg = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label10 = new System.Windows.Forms.Label();
            this.panel11 = new System.Windows.Forms.Panel();
            this.numericEdit_l = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label11 = new System.Windows.Forms.Label();
            this.panel12 = new System.Windows.Forms.Panel();
            this.numericEdit_f = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label14 = new System.Windows.Forms.Label();
            this.panel13 = new System.Windows.Forms.Panel();
            this.numericEdit_k = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label15 = new System.Windows.Forms.Label();
            this.panel14 = new System.Windows.Forms.Panel();
            this.numericEdit_n = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label16 = new System.Windows.Forms.Label();
            this.panel15 = new System.Windows.Forms.Panel();
            this.numericEdit_np = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label17 = new System.Windows.Forms.Label();
            this.panel16 = new System.Windows.Forms.Panel();
            this.numericEdit_m = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label18 = new System.Windows.Forms.Label();
            this.panel17 = new System.Windows.Forms.Panel();
            this.numericEdit_s = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label19 = new System.Windows.Forms.Label();
            this.panel18 = new System.Windows.Forms.Panel();
            this.checkBox_hd = new System.Windows.Forms.CheckBox();
            this.panel19 = new System.Windows.Forms.Panel();
            this.checkBox_scr = new System.Windows.Forms.CheckBox();
            this.label13 = new System.Windows.Forms.Label();
            this.textBox_dcoFreq = new System.Windows.Forms.TextBox();
            this.button_pause = new System.Windows.Forms.Button();
            this.button_play = new System.Windows.Forms.Button();
            this.button_stop = new System.Windows.Forms.Button();
            this.panel_slaveStatus = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureBox_slaveStatus = new System.Windows.Forms.PictureBox();
            this.label_playModeCount = new System.Windows.Forms.Label();
            this.numericUpDown_playModeCount = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.comboBox_playMode = new System.Windows.Forms.ComboBox();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label9 = new System.Windows.Forms.Label();
            this.button_download = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.timer_pollPlaybackDone = new System.Windows.Forms.Timer(this.components);
            this.toolTip_IQcombo = new System.Windows.Forms.ToolTip(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox_dataPlayback.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel20.SuspendLayout();
            this.panel21.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_jesdv_cfg)).BeginInit();
            this.panel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_subclass_cfg)).BeginInit();
            this.panel6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_qbf_test)).BeginInit();
            this.panel7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_ilas_delay)).BeginInit();
            this.panel8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_mfcntr_offset)).BeginInit();
            this.panel9.SuspendLayout();
            this.panel10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_kf_ilas_cfg)).BeginInit();
            this.panel11.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_l)).BeginInit();
            this.panel12.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_f)).BeginInit();
            this.panel13.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_k)).BeginInit();
            this.panel14.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_n)).BeginInit();
            this.panel15.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_np)).BeginInit();
            this.panel16.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_m)).BeginInit();
            this.panel17.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_s)).BeginInit();
            this.panel18.SuspendLayout();
            this.panel19.SuspendLayout();
            this.panel_slaveStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_slaveStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_dataPlayback
            // 
            this.groupBox_dataPlayback.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_dataPlayback.Controls.Add(this.vectorSelectionArray1);
            this.groupBox_dataPlayback.Controls.Add(this.flowLayoutPanel1);
            this.groupBox_dataPlayback.Controls.Add(this.label13);
            this.groupBox_dataPlayback.Controls.Add(this.textBox_dcoFreq);
            this.groupBox_dataPlayback.Controls.Add(this.button_pause);
            this.groupBox_dataPlayback.Controls.Add(this.button_play);
            this.groupBox_dataPlayback.Controls.Add(this.button_stop);
            this.groupBox_dataPlayback.Controls.Add(this.panel_slaveStatus);
            this.groupBox_dataPlayback.Controls.Add(this.label_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.label12);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_playMode);
            this.groupBox_dataPlayback.Controls.Add(this.progressBar_downloadProgress);
            this.groupBox_dataPlayback.Controls.Add(this.label9);
            this.groupBox_dataPlayback.Controls.Add(this.button_download);
            this.groupBox_dataPlayback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_dataPlayback.Location = new System.Drawing.Point(3, 3);
            this.groupBox_dataPlayback.Name = "groupBox_dataPlayback";
            this.groupBox_dataPlayback.Size = new System.Drawing.Size(503, 415);
            this.groupBox_dataPlayback.TabIndex = 8;
            this.groupBox_dataPlayback.TabStop = false;
            this.groupBox_dataPlayback.Text = "Data Playback";
            // 
            // vectorSelectionArray1
            // 
            this.vectorSelectionArray1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionArray1.AutoScroll = true;
            this.vectorSelectionArray1.Location = new System.Drawing.Point(6, 19);
            this.vectorSelectionArray1.Name = "vectorSelectionArray1";
            this.vectorSelectionArray1.Size = new System.Drawing.Size(491, 137);
            this.vectorSelectionArray1.TabIndex = 46;
            this.vectorSelectionArray1.VectorChangeCommitted += new System.EventHandler(this.vectorSelectionArray1_VectorChangeCommitted);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.panel20);
            this.flowLayoutPanel1.Controls.Add(this.panel21);
            this.flowLayoutPanel1.Controls.Add(this.panel2);
            this.flowLayoutPanel1.Controls.Add(this.panel3);
            this.flowLayoutPanel1.Controls.Add(this.panel4);
            this.flowLayoutPanel1.Controls.Add(this.panel5);
            this.flowLayoutPanel1.Controls.Add(this.panel6);
            this.flowLayoutPanel1.Controls.Add(this.panel7);
            this.flowLayoutPanel1.Controls.Add(this.panel8);
            this.flowLayoutPanel1.Controls.Add(this.panel9);
            this.flowLayoutPanel1.Controls.Add(this.panel10);
            this.flowLayoutPanel1.Controls.Add(this.panel11);
            this.flowLayoutPanel1.Controls.Add(this.panel12);
            this.flowLayoutPanel1.Controls.Add(this.panel13);
            this.flowLayoutPanel1.Controls.Add(this.panel14);
            this.flowLayoutPanel1.Controls.Add(this.panel15);
            this.flowLayoutPanel1.Controls.Add(this.panel16);
            this.flowLayoutPanel1.Controls.Add(this.panel17);
            this.flowLayoutPanel1.Controls.Add(this.panel18);
            this.flowLayoutPanel1.Controls.Add(this.panel19);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(6, 215);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(486, 160);
            this.flowLayoutPanel1.TabIndex = 44;
            this.flowLayoutPanel1.SizeChanged += new System.EventHandler(this.flowLayoutPanel1_SizeChanged);
            // 
            // panel20
            // 
            this.panel20.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel20.Controls.Add(this.checkBox_reset_Framer0);
            this.panel20.Controls.Add(this.checkBox_reset_Framer1);
            this.panel20.Controls.Add(this.label20);
            this.panel20.Location = new System.Drawing.Point(3, 3);
            this.panel20.Name = "panel20";
            this.panel20.Size = new System.Drawing.Size(196, 26);
            this.panel20.TabIndex = 18;
            // 
            // checkBox_reset_Framer0
            // 
            this.checkBox_reset_Framer0.AutoSize = true;
            this.checkBox_reset_Framer0.Location = new System.Drawing.Point(121, 5);
            this.checkBox_reset_Framer0.Name = "checkBox_reset_Framer0";
            this.checkBox_reset_Framer0.Size = new System.Drawing.Size(67, 17);
            this.checkBox_reset_Framer0.TabIndex = 2;
            this.checkBox_reset_Framer0.Text = "Framer 0";
            this.checkBox_reset_Framer0.UseVisualStyleBackColor = true;
            this.checkBox_reset_Framer0.CheckedChanged += new System.EventHandler(this.checkBox_reg0x11_CheckedChanged);
            // 
            // checkBox_reset_Framer1
            // 
            this.checkBox_reset_Framer1.AutoSize = true;
            this.checkBox_reset_Framer1.Location = new System.Drawing.Point(47, 5);
            this.checkBox_reset_Framer1.Name = "checkBox_reset_Framer1";
            this.checkBox_reset_Framer1.Size = new System.Drawing.Size(67, 17);
            this.checkBox_reset_Framer1.TabIndex = 1;
            this.checkBox_reset_Framer1.Text = "Framer 1";
            this.checkBox_reset_Framer1.UseVisualStyleBackColor = true;
            this.checkBox_reset_Framer1.CheckedChanged += new System.EventHandler(this.checkBox_reg0x11_CheckedChanged);
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(3, 6);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(38, 13);
            this.label20.TabIndex = 0;
            this.label20.Text = "Reset:";
            // 
            // panel21
            // 
            this.panel21.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel21.Controls.Add(this.checkBox_paging_Framer0);
            this.panel21.Controls.Add(this.checkBox_paging_Framer1);
            this.panel21.Controls.Add(this.label21);
            this.panel21.Location = new System.Drawing.Point(205, 3);
            this.panel21.Name = "panel21";
            this.panel21.Size = new System.Drawing.Size(200, 26);
            this.panel21.TabIndex = 19;
            // 
            // checkBox_paging_Framer0
            // 
            this.checkBox_paging_Framer0.AutoSize = true;
            this.checkBox_paging_Framer0.Checked = true;
            this.checkBox_paging_Framer0.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_paging_Framer0.Location = new System.Drawing.Point(125, 5);
            this.checkBox_paging_Framer0.Name = "checkBox_paging_Framer0";
            this.checkBox_paging_Framer0.Size = new System.Drawing.Size(67, 17);
            this.checkBox_paging_Framer0.TabIndex = 3;
            this.checkBox_paging_Framer0.Text = "Framer 0";
            this.checkBox_paging_Framer0.UseVisualStyleBackColor = true;
            this.checkBox_paging_Framer0.CheckedChanged += new System.EventHandler(this.checkBox_reg0x11_CheckedChanged);
            // 
            // checkBox_paging_Framer1
            // 
            this.checkBox_paging_Framer1.AutoSize = true;
            this.checkBox_paging_Framer1.Location = new System.Drawing.Point(52, 5);
            this.checkBox_paging_Framer1.Name = "checkBox_paging_Framer1";
            this.checkBox_paging_Framer1.Size = new System.Drawing.Size(67, 17);
            this.checkBox_paging_Framer1.TabIndex = 2;
            this.checkBox_paging_Framer1.Text = "Framer 1";
            this.checkBox_paging_Framer1.UseVisualStyleBackColor = true;
            this.checkBox_paging_Framer1.CheckedChanged += new System.EventHandler(this.checkBox_reg0x11_CheckedChanged);
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(3, 6);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(43, 13);
            this.label21.TabIndex = 0;
            this.label21.Text = "Paging:";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.checkBox_sync_sel);
            this.panel2.Location = new System.Drawing.Point(3, 35);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(89, 26);
            this.panel2.TabIndex = 0;
            // 
            // checkBox_sync_sel
            // 
            this.checkBox_sync_sel.AutoSize = true;
            this.checkBox_sync_sel.Location = new System.Drawing.Point(3, 5);
            this.checkBox_sync_sel.Name = "checkBox_sync_sel";
            this.checkBox_sync_sel.Size = new System.Drawing.Size(83, 17);
            this.checkBox_sync_sel.TabIndex = 32;
            this.checkBox_sync_sel.Text = "Sync Select";
            this.checkBox_sync_sel.UseVisualStyleBackColor = true;
            this.checkBox_sync_sel.CheckedChanged += new System.EventHandler(this.checkBox_sync_CheckedChanged);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.checkBox_sync_int);
            this.panel3.Location = new System.Drawing.Point(98, 35);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(94, 26);
            this.panel3.TabIndex = 1;
            // 
            // checkBox_sync_int
            // 
            this.checkBox_sync_int.AutoSize = true;
            this.checkBox_sync_int.Location = new System.Drawing.Point(3, 5);
            this.checkBox_sync_int.Name = "checkBox_sync_int";
            this.checkBox_sync_int.Size = new System.Drawing.Size(88, 17);
            this.checkBox_sync_int.TabIndex = 31;
            this.checkBox_sync_int.Text = "Internal Sync";
            this.checkBox_sync_int.UseVisualStyleBackColor = true;
            this.checkBox_sync_int.CheckedChanged += new System.EventHandler(this.checkBox_sync_CheckedChanged);
            // 
            // panel4
            // 
            this.panel4.AutoSize = true;
            this.panel4.Controls.Add(this.numericEdit_jesdv_cfg);
            this.panel4.Controls.Add(this.label4);
            this.panel4.Location = new System.Drawing.Point(198, 35);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(110, 26);
            this.panel4.TabIndex = 2;
            // 
            // numericEdit_jesdv_cfg
            // 
            this.numericEdit_jesdv_cfg.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(0, true);
            this.numericEdit_jesdv_cfg.Location = new System.Drawing.Point(67, 3);
            this.numericEdit_jesdv_cfg.Name = "numericEdit_jesdv_cfg";
            this.numericEdit_jesdv_cfg.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_jesdv_cfg.Range = new NationalInstruments.UI.Range(0D, 7D);
            this.numericEdit_jesdv_cfg.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_jesdv_cfg.TabIndex = 34;
            this.numericEdit_jesdv_cfg.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_jesdv_cfg_AfterChangeValue);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 7);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(61, 13);
            this.label4.TabIndex = 33;
            this.label4.Text = "JESD CFG:";
            // 
            // panel5
            // 
            this.panel5.AutoSize = true;
            this.panel5.Controls.Add(this.numericEdit_subclass_cfg);
            this.panel5.Controls.Add(this.label5);
            this.panel5.Location = new System.Drawing.Point(314, 35);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(129, 26);
            this.panel5.TabIndex = 3;
            // 
            // numericEdit_subclass_cfg
            // 
            this.numericEdit_subclass_cfg.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(0, true);
            this.numericEdit_subclass_cfg.Location = new System.Drawing.Point(86, 3);
            this.numericEdit_subclass_cfg.Name = "numericEdit_subclass_cfg";
            this.numericEdit_subclass_cfg.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_subclass_cfg.Range = new NationalInstruments.UI.Range(0D, 7D);
            this.numericEdit_subclass_cfg.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_subclass_cfg.TabIndex = 36;
            this.numericEdit_subclass_cfg.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_subclass_cfg_AfterChangeValue);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 7);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(77, 13);
            this.label5.TabIndex = 35;
            this.label5.Text = "Subclass CFG:";
            // 
            // panel6
            // 
            this.panel6.AutoSize = true;
            this.panel6.Controls.Add(this.numericEdit_qbf_test);
            this.panel6.Controls.Add(this.label6);
            this.panel6.Location = new System.Drawing.Point(3, 67);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(107, 26);
            this.panel6.TabIndex = 4;
            // 
            // numericEdit_qbf_test
            // 
            this.numericEdit_qbf_test.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(2, true);
            this.numericEdit_qbf_test.Location = new System.Drawing.Point(64, 3);
            this.numericEdit_qbf_test.Name = "numericEdit_qbf_test";
            this.numericEdit_qbf_test.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_qbf_test.Range = new NationalInstruments.UI.Range(0D, 31D);
            this.numericEdit_qbf_test.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_qbf_test.TabIndex = 38;
            this.numericEdit_qbf_test.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_qbf_test_AfterChangeValue);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(3, 7);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(55, 13);
            this.label6.TabIndex = 37;
            this.label6.Text = "QBF Test:";
            // 
            // panel7
            // 
            this.panel7.AutoSize = true;
            this.panel7.Controls.Add(this.numericEdit_ilas_delay);
            this.panel7.Controls.Add(this.label7);
            this.panel7.Location = new System.Drawing.Point(116, 67);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(115, 26);
            this.panel7.TabIndex = 5;
            // 
            // numericEdit_ilas_delay
            // 
            this.numericEdit_ilas_delay.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(1, true);
            this.numericEdit_ilas_delay.Location = new System.Drawing.Point(72, 3);
            this.numericEdit_ilas_delay.Name = "numericEdit_ilas_delay";
            this.numericEdit_ilas_delay.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_ilas_delay.Range = new NationalInstruments.UI.Range(0D, 15D);
            this.numericEdit_ilas_delay.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_ilas_delay.TabIndex = 40;
            this.numericEdit_ilas_delay.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_ilas_delay_AfterChangeValue);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(3, 7);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(63, 13);
            this.label7.TabIndex = 39;
            this.label7.Text = "ILAS Delay:";
            // 
            // panel8
            // 
            this.panel8.AutoSize = true;
            this.panel8.Controls.Add(this.numericEdit_mfcntr_offset);
            this.panel8.Controls.Add(this.label8);
            this.panel8.Location = new System.Drawing.Point(237, 67);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(148, 26);
            this.panel8.TabIndex = 6;
            // 
            // numericEdit_mfcntr_offset
            // 
            this.numericEdit_mfcntr_offset.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(2, true);
            this.numericEdit_mfcntr_offset.Location = new System.Drawing.Point(105, 3);
            this.numericEdit_mfcntr_offset.Name = "numericEdit_mfcntr_offset";
            this.numericEdit_mfcntr_offset.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_mfcntr_offset.Range = new NationalInstruments.UI.Range(0D, 31D);
            this.numericEdit_mfcntr_offset.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_mfcntr_offset.TabIndex = 42;
            this.numericEdit_mfcntr_offset.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_mfcntr_offset_AfterChangeValue);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(3, 7);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(96, 13);
            this.label8.TabIndex = 41;
            this.label8.Text = "MF Counter Offset:";
            // 
            // panel9
            // 
            this.panel9.Controls.Add(this.checkBox_lsync_en_cfg);
            this.panel9.Location = new System.Drawing.Point(391, 67);
            this.panel9.Name = "panel9";
            this.panel9.Size = new System.Drawing.Size(92, 26);
            this.panel9.TabIndex = 7;
            // 
            // checkBox_lsync_en_cfg
            // 
            this.checkBox_lsync_en_cfg.AutoSize = true;
            this.checkBox_lsync_en_cfg.Location = new System.Drawing.Point(3, 3);
            this.checkBox_lsync_en_cfg.Name = "checkBox_lsync_en_cfg";
            this.checkBox_lsync_en_cfg.Size = new System.Drawing.Size(86, 17);
            this.checkBox_lsync_en_cfg.TabIndex = 43;
            this.checkBox_lsync_en_cfg.Text = "lsync Enable";
            this.checkBox_lsync_en_cfg.UseVisualStyleBackColor = true;
            this.checkBox_lsync_en_cfg.CheckedChanged += new System.EventHandler(this.checkBox_lsync_en_cfg_CheckedChanged);
            // 
            // panel10
            // 
            this.panel10.AutoSize = true;
            this.panel10.Controls.Add(this.numericEdit_kf_ilas_cfg);
            this.panel10.Controls.Add(this.label10);
            this.panel10.Location = new System.Drawing.Point(3, 99);
            this.panel10.Name = "panel10";
            this.panel10.Size = new System.Drawing.Size(125, 26);
            this.panel10.TabIndex = 8;
            // 
            // numericEdit_kf_ilas_cfg
            // 
            this.numericEdit_kf_ilas_cfg.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(2, true);
            this.numericEdit_kf_ilas_cfg.Location = new System.Drawing.Point(82, 3);
            this.numericEdit_kf_ilas_cfg.Name = "numericEdit_kf_ilas_cfg";
            this.numericEdit_kf_ilas_cfg.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_kf_ilas_cfg.Range = new NationalInstruments.UI.Range(0D, 255D);
            this.numericEdit_kf_ilas_cfg.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_kf_ilas_cfg.TabIndex = 42;
            this.numericEdit_kf_ilas_cfg.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_kf_ilas_cfg_AfterChangeValue);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(3, 7);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(73, 13);
            this.label10.TabIndex = 41;
            this.label10.Text = "KF ILAS CFG:";
            // 
            // panel11
            // 
            this.panel11.AutoSize = true;
            this.panel11.Controls.Add(this.numericEdit_l);
            this.panel11.Controls.Add(this.label11);
            this.panel11.Location = new System.Drawing.Point(134, 99);
            this.panel11.Name = "panel11";
            this.panel11.Size = new System.Drawing.Size(68, 26);
            this.panel11.TabIndex = 9;
            // 
            // numericEdit_l
            // 
            this.numericEdit_l.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(1, true);
            this.numericEdit_l.Location = new System.Drawing.Point(25, 3);
            this.numericEdit_l.Name = "numericEdit_l";
            this.numericEdit_l.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_l.Range = new NationalInstruments.UI.Range(0D, 31D);
            this.numericEdit_l.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_l.TabIndex = 42;
            this.toolTip1.SetToolTip(this.numericEdit_l, "Number of lanes per converter device");
            this.numericEdit_l.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_l_AfterChangeValue);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(3, 7);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(16, 13);
            this.label11.TabIndex = 41;
            this.label11.Text = "L:";
            // 
            // panel12
            // 
            this.panel12.AutoSize = true;
            this.panel12.Controls.Add(this.numericEdit_f);
            this.panel12.Controls.Add(this.label14);
            this.panel12.Location = new System.Drawing.Point(208, 99);
            this.panel12.Name = "panel12";
            this.panel12.Size = new System.Drawing.Size(68, 26);
            this.panel12.TabIndex = 10;
            // 
            // numericEdit_f
            // 
            this.numericEdit_f.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(2, true);
            this.numericEdit_f.Location = new System.Drawing.Point(25, 3);
            this.numericEdit_f.Name = "numericEdit_f";
            this.numericEdit_f.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_f.Range = new NationalInstruments.UI.Range(0D, 255D);
            this.numericEdit_f.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_f.TabIndex = 42;
            this.toolTip1.SetToolTip(this.numericEdit_f, "Number of octets per frame");
            this.numericEdit_f.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_f_AfterChangeValue);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(3, 7);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(16, 13);
            this.label14.TabIndex = 41;
            this.label14.Text = "F:";
            // 
            // panel13
            // 
            this.panel13.AutoSize = true;
            this.panel13.Controls.Add(this.numericEdit_k);
            this.panel13.Controls.Add(this.label15);
            this.panel13.Location = new System.Drawing.Point(282, 99);
            this.panel13.Name = "panel13";
            this.panel13.Size = new System.Drawing.Size(69, 26);
            this.panel13.TabIndex = 11;
            // 
            // numericEdit_k
            // 
            this.numericEdit_k.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(2, true);
            this.numericEdit_k.Location = new System.Drawing.Point(26, 3);
            this.numericEdit_k.Name = "numericEdit_k";
            this.numericEdit_k.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_k.Range = new NationalInstruments.UI.Range(0D, 31D);
            this.numericEdit_k.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_k.TabIndex = 42;
            this.toolTip1.SetToolTip(this.numericEdit_k, "Number of frames per multiframe");
            this.numericEdit_k.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_k_AfterChangeValue);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(3, 7);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(17, 13);
            this.label15.TabIndex = 41;
            this.label15.Text = "K:";
            // 
            // panel14
            // 
            this.panel14.AutoSize = true;
            this.panel14.Controls.Add(this.numericEdit_n);
            this.panel14.Controls.Add(this.label16);
            this.panel14.Location = new System.Drawing.Point(357, 99);
            this.panel14.Name = "panel14";
            this.panel14.Size = new System.Drawing.Size(70, 26);
            this.panel14.TabIndex = 12;
            // 
            // numericEdit_n
            // 
            this.numericEdit_n.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(2, true);
            this.numericEdit_n.Location = new System.Drawing.Point(27, 3);
            this.numericEdit_n.Name = "numericEdit_n";
            this.numericEdit_n.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_n.Range = new NationalInstruments.UI.Range(0D, 31D);
            this.numericEdit_n.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_n.TabIndex = 42;
            this.toolTip1.SetToolTip(this.numericEdit_n, "Converter resolution");
            this.numericEdit_n.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_n_AfterChangeValue);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(3, 7);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(18, 13);
            this.label16.TabIndex = 41;
            this.label16.Text = "N:";
            // 
            // panel15
            // 
            this.panel15.AutoSize = true;
            this.panel15.Controls.Add(this.numericEdit_np);
            this.panel15.Controls.Add(this.label17);
            this.panel15.Location = new System.Drawing.Point(3, 131);
            this.panel15.Name = "panel15";
            this.panel15.Size = new System.Drawing.Size(76, 26);
            this.panel15.TabIndex = 13;
            // 
            // numericEdit_np
            // 
            this.numericEdit_np.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(2, true);
            this.numericEdit_np.Location = new System.Drawing.Point(33, 3);
            this.numericEdit_np.Name = "numericEdit_np";
            this.numericEdit_np.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_np.Range = new NationalInstruments.UI.Range(0D, 31D);
            this.numericEdit_np.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_np.TabIndex = 42;
            this.toolTip1.SetToolTip(this.numericEdit_np, "Total number of bits per sample in the user data format");
            this.numericEdit_np.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_np_AfterChangeValue);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(3, 7);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(24, 13);
            this.label17.TabIndex = 41;
            this.label17.Text = "Np:";
            // 
            // panel16
            // 
            this.panel16.AutoSize = true;
            this.panel16.Controls.Add(this.numericEdit_m);
            this.panel16.Controls.Add(this.label18);
            this.panel16.Location = new System.Drawing.Point(85, 131);
            this.panel16.Name = "panel16";
            this.panel16.Size = new System.Drawing.Size(71, 26);
            this.panel16.TabIndex = 14;
            // 
            // numericEdit_m
            // 
            this.numericEdit_m.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(2, true);
            this.numericEdit_m.Location = new System.Drawing.Point(28, 3);
            this.numericEdit_m.Name = "numericEdit_m";
            this.numericEdit_m.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_m.Range = new NationalInstruments.UI.Range(0D, 255D);
            this.numericEdit_m.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_m.TabIndex = 42;
            this.toolTip1.SetToolTip(this.numericEdit_m, "Number of converters per device");
            this.numericEdit_m.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_m_AfterChangeValue);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(3, 7);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(19, 13);
            this.label18.TabIndex = 41;
            this.label18.Text = "M:";
            // 
            // panel17
            // 
            this.panel17.AutoSize = true;
            this.panel17.Controls.Add(this.numericEdit_s);
            this.panel17.Controls.Add(this.label19);
            this.panel17.Location = new System.Drawing.Point(162, 131);
            this.panel17.Name = "panel17";
            this.panel17.Size = new System.Drawing.Size(69, 26);
            this.panel17.TabIndex = 15;
            // 
            // numericEdit_s
            // 
            this.numericEdit_s.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(2, true);
            this.numericEdit_s.Location = new System.Drawing.Point(26, 3);
            this.numericEdit_s.Name = "numericEdit_s";
            this.numericEdit_s.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_s.Range = new NationalInstruments.UI.Range(0D, 31D);
            this.numericEdit_s.Size = new System.Drawing.Size(40, 20);
            this.numericEdit_s.TabIndex = 42;
            this.toolTip1.SetToolTip(this.numericEdit_s, "Number of samples transmitted per single converter per frame cycle");
            this.numericEdit_s.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_s_AfterChangeValue);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(3, 7);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(17, 13);
            this.label19.TabIndex = 41;
            this.label19.Text = "S:";
            // 
            // panel18
            // 
            this.panel18.Controls.Add(this.checkBox_hd);
            this.panel18.Location = new System.Drawing.Point(237, 131);
            this.panel18.Name = "panel18";
            this.panel18.Size = new System.Drawing.Size(48, 26);
            this.panel18.TabIndex = 16;
            // 
            // checkBox_hd
            // 
            this.checkBox_hd.AutoSize = true;
            this.checkBox_hd.Location = new System.Drawing.Point(3, 5);
            this.checkBox_hd.Name = "checkBox_hd";
            this.checkBox_hd.Size = new System.Drawing.Size(42, 17);
            this.checkBox_hd.TabIndex = 32;
            this.checkBox_hd.Text = "HD";
            this.checkBox_hd.UseVisualStyleBackColor = true;
            this.checkBox_hd.CheckedChanged += new System.EventHandler(this.checkBox_hd_CheckedChanged);
            // 
            // panel19
            // 
            this.panel19.Controls.Add(this.checkBox_scr);
            this.panel19.Location = new System.Drawing.Point(291, 131);
            this.panel19.Name = "panel19";
            this.panel19.Size = new System.Drawing.Size(89, 26);
            this.panel19.TabIndex = 17;
            // 
            // checkBox_scr
            // 
            this.checkBox_scr.AutoSize = true;
            this.checkBox_scr.Location = new System.Drawing.Point(3, 5);
            this.checkBox_scr.Name = "checkBox_scr";
            this.checkBox_scr.Size = new System.Drawing.Size(78, 17);
            this.checkBox_scr.TabIndex = 32;
            this.checkBox_scr.Text = "Scrambling";
            this.checkBox_scr.UseVisualStyleBackColor = true;
            this.checkBox_scr.CheckedChanged += new System.EventHandler(this.checkBox_scr_CheckedChanged);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(10, 192);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(116, 13);
            this.label13.TabIndex = 29;
            this.label13.Text = "Data Clock Frequency:";
            // 
            // textBox_dcoFreq
            // 
            this.textBox_dcoFreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_dcoFreq.Location = new System.Drawing.Point(132, 189);
            this.textBox_dcoFreq.Name = "textBox_dcoFreq";
            this.textBox_dcoFreq.ReadOnly = true;
            this.textBox_dcoFreq.Size = new System.Drawing.Size(133, 20);
            this.textBox_dcoFreq.TabIndex = 30;
            this.textBox_dcoFreq.TextChanged += new System.EventHandler(this.textBox_dcoFreq_TextChanged);
            // 
            // button_pause
            // 
            this.button_pause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_pause.Enabled = false;
            this.button_pause.Image = Properties.Resources.pausehs;
            this.button_pause.Location = new System.Drawing.Point(431, 379);
            this.button_pause.Name = "button_pause";
            this.button_pause.Size = new System.Drawing.Size(30, 30);
            this.button_pause.TabIndex = 9;
            this.button_pause.UseVisualStyleBackColor = true;
            this.button_pause.Click += new System.EventHandler(this.button_pause_Click);
            // 
            // button_play
            // 
            this.button_play.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_play.Enabled = false;
            this.button_play.Image = Properties.Resources.playhs;
            this.button_play.Location = new System.Drawing.Point(395, 379);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(30, 30);
            this.button_play.TabIndex = 8;
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);
            // 
            // button_stop
            // 
            this.button_stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_stop.Enabled = false;
            this.button_stop.Image = Properties.Resources.stophs;
            this.button_stop.Location = new System.Drawing.Point(467, 379);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 10;
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // panel_slaveStatus
            // 
            this.panel_slaveStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_slaveStatus.Controls.Add(this.label3);
            this.panel_slaveStatus.Controls.Add(this.pictureBox_slaveStatus);
            this.panel_slaveStatus.Location = new System.Drawing.Point(395, 379);
            this.panel_slaveStatus.Name = "panel_slaveStatus";
            this.panel_slaveStatus.Size = new System.Drawing.Size(102, 30);
            this.panel_slaveStatus.TabIndex = 26;
            this.panel_slaveStatus.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 13);
            this.label3.TabIndex = 26;
            this.label3.Text = "Status:";
            // 
            // pictureBox_slaveStatus
            // 
            this.pictureBox_slaveStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox_slaveStatus.Location = new System.Drawing.Point(50, 0);
            this.pictureBox_slaveStatus.Name = "pictureBox_slaveStatus";
            this.pictureBox_slaveStatus.Size = new System.Drawing.Size(30, 30);
            this.pictureBox_slaveStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox_slaveStatus.TabIndex = 25;
            this.pictureBox_slaveStatus.TabStop = false;
            // 
            // label_playModeCount
            // 
            this.label_playModeCount.AutoSize = true;
            this.label_playModeCount.Enabled = false;
            this.label_playModeCount.Location = new System.Drawing.Point(196, 165);
            this.label_playModeCount.Name = "label_playModeCount";
            this.label_playModeCount.Size = new System.Drawing.Size(38, 13);
            this.label_playModeCount.TabIndex = 14;
            this.label_playModeCount.Text = "Count:";
            // 
            // numericUpDown_playModeCount
            // 
            this.numericUpDown_playModeCount.Enabled = false;
            this.numericUpDown_playModeCount.Location = new System.Drawing.Point(240, 163);
            this.numericUpDown_playModeCount.Maximum = new decimal(new int[] { 0, 1, 0, 0 });
            this.numericUpDown_playModeCount.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown_playModeCount.Name = "numericUpDown_playModeCount";
            this.numericUpDown_playModeCount.Size = new System.Drawing.Size(117, 20);
            this.numericUpDown_playModeCount.TabIndex = 3;
            this.numericUpDown_playModeCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_playModeCount.ThousandsSeparator = true;
            this.numericUpDown_playModeCount.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown_playModeCount.ValueChanged += new System.EventHandler(this.numericUpDown_playModeCount_ValueChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(10, 165);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(60, 13);
            this.label12.TabIndex = 12;
            this.label12.Text = "Play Mode:";
            // 
            // comboBox_playMode
            // 
            this.comboBox_playMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_playMode.FormattingEnabled = true;
            this.comboBox_playMode.Items.AddRange(new object[] {
            "Loop",
            "Count"});
            this.comboBox_playMode.Location = new System.Drawing.Point(94, 162);
            this.comboBox_playMode.Name = "comboBox_playMode";
            this.comboBox_playMode.Size = new System.Drawing.Size(96, 21);
            this.comboBox_playMode.TabIndex = 2;
            this.comboBox_playMode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_playMode_SelectionChangeCommitted);
            // 
            // progressBar_downloadProgress
            // 
            this.progressBar_downloadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(90, 389);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 10;
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 383);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(55, 26);
            this.label9.TabIndex = 9;
            this.label9.Text = "Download\r\nProgress:";
            // 
            // button_download
            // 
            this.button_download.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_download.Enabled = false;
            this.button_download.Image = Properties.Resources.FillDownHS;
            this.button_download.Location = new System.Drawing.Point(359, 379);
            this.button_download.Name = "button_download";
            this.button_download.Size = new System.Drawing.Size(30, 30);
            this.button_download.TabIndex = 7;
            this.button_download.UseVisualStyleBackColor = true;
            this.button_download.Click += new System.EventHandler(this.button_download_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox_dataPlayback);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(509, 421);
            this.panel1.TabIndex = 9;
            // 
            // timer_dcoDetect
            // 
            this.timer_dcoDetect.Interval = 500;
            this.timer_dcoDetect.Tick += new System.EventHandler(this.timer_dcoDetect_Tick);
            // 
            // timer_pollPlaybackDone
            // 
            this.timer_pollPlaybackDone.Tick += new System.EventHandler(this.timer_pollPlaybackDone_Tick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Download");
            // 
            // GenericUserInterfaceIXNEBEX3
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.Controls.Add(this.panel1);
            this.MinimumSize = new System.Drawing.Size(509, 421);
            this.Name = "GenericUserInterfaceIXNEBEX3";
            this.Size = new System.Drawing.Size(509, 421);
            this.Load += new System.EventHandler(this.GenericUserInterface_Load);
            this.groupBox_dataPlayback.ResumeLayout(false);
            this.groupBox_dataPlayback.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panel20.ResumeLayout(false);
            this.panel20.PerformLayout();
            this.panel21.ResumeLayout(false);
            this.panel21.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_jesdv_cfg)).EndInit();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_subclass_cfg)).EndInit();
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_qbf_test)).EndInit();
            this.panel7.ResumeLayout(false);
            this.panel7.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_ilas_delay)).EndInit();
            this.panel8.ResumeLayout(false);
            this.panel8.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_mfcntr_offset)).EndInit();
            this.panel9.ResumeLayout(false);
            this.panel9.PerformLayout();
            this.panel10.ResumeLayout(false);
            this.panel10.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_kf_ilas_cfg)).EndInit();
            this.panel11.ResumeLayout(false);
            this.panel11.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_l)).EndInit();
            this.panel12.ResumeLayout(false);
            this.panel12.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_f)).EndInit();
            this.panel13.ResumeLayout(false);
            this.panel13.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_k)).EndInit();
            this.panel14.ResumeLayout(false);
            this.panel14.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_n)).EndInit();
            this.panel15.ResumeLayout(false);
            this.panel15.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_np)).EndInit();
            this.panel16.ResumeLayout(false);
            this.panel16.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_m)).EndInit();
            this.panel17.ResumeLayout(false);
            this.panel17.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_s)).EndInit();
            this.panel18.ResumeLayout(false);
            this.panel18.PerformLayout();
            this.panel19.ResumeLayout(false);
            this.panel19.PerformLayout();
            this.panel_slaveStatus.ResumeLayout(false);
            this.panel_slaveStatus.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_slaveStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
