/*
 * Hosts a control panel for a board that is fed over an LVDS converter interface: the user picks A
 * and B data vectors, downloads them and controls playback. The download click packs the two
 * vectors into 14-bit words, permutes their bits and hands them to the interface asynchronously.
 * The interface's completion, progress and error events come back through the handlers below,
 * which re-enable the controls that the download disabled. A one-second timer shows the data clock
 * frequency and notices changes of synchronization mode. InitializePanelAfterFpgaImageIsLoaded
 * must run before any playback, download or timer handler, because those handlers all use
 * lvdsInterface, which it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.Vector.Common;
using DortaTor.IXNEBEX.IdlePatternTool;
using DortaTor.Csa;

namespace DortaTor.IXNEBEX.EvalBoard.AD9993
{
    public partial class UserInterface72pin : EvalBoardDeviceUserControl
    {
        #region Private Field(s)
        private IControllerDevice device;
        private ILvds lvdsInterface;
        string evalBoardResourceName = string.Empty;
        /// <summary>
        /// Starts at the enum's default value; the timer tick compares it with the device's mode
        /// and reports the first difference it sees.
        /// </summary>
        SynchronizationMode syncMode;
        /// <summary>
        /// Kept as long as the longer of the two selected vectors and padded with zeros; it is
        /// resized only while both a vector A and a vector B are selected.
        /// </summary>
        private List<double> txEnableVector = new List<double>();
        #endregion

        public UserInterface72pin(IControllerDevice ixnebexDevice, string resourceName)
        {
            InitializeComponent();
            this.evalBoardResourceName = resourceName;

            this.device = ixnebexDevice;

            // The idle pattern button is shown only when the device is an IDPGControllerDevice;
            // its click handler checks the type again before opening the form.
            device.RunIfType<IDPGControllerDevice>((d) =>
            {
                this.button_idlePattern.Visible = true;
            });

            this.vectorSelectionBoxI.Initialize(this.device.FriendlyName);
            this.vectorSelectionBoxQ.Initialize(this.device.FriendlyName);
            // Resolution is set again after Initialize, so these boxes stay at 16 bits whatever
            // the designer or Initialize set.
            this.vectorSelectionBoxI.Resolution = 16;   // Force to 16 bit
            this.vectorSelectionBoxQ.Resolution = 16;
        }

        #region Properties

        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                // Offers exactly one port configuration, so the host has no other interface to
                // choose for this board.
                return new PortConfiguration[1] { new PortConfiguration { FileName = "LVDS (DCO) Std", DisplayName = "LVDS" } };
            }
        }

        public override IDataVector[] DataFilesI
        {
            get { return vectorSelectionBoxI.DataVectors; }
            set
            {
                this.vectorSelectionBoxI.DataVectors = value;
                // Replacing the vector list can change the selections, so the tx-enable list is
                // sized again.
                ResizeTxEnableVector();
            }
        }

        public override IDataVector[] DataFilesQ
        {
            get { return this.vectorSelectionBoxQ.DataVectors; }
            set
            {
                this.vectorSelectionBoxQ.DataVectors = value;
                ResizeTxEnableVector();
            }
        }

        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            // Must be called before the timer or any button handler runs, since each of them reads
            // lvdsInterface.
            this.lvdsInterface = device.ConverterInterface as ILvds;

            if (this.lvdsInterface == null)
            {
                MessageBox.Show("LVDS Converter Interface is not supported by the controller board");
                // After the message box it throws, so no handlers are attached and the timer stays
                // off.
                throw new System.NotSupportedException("LVDS Converter Interface is not supported by the controller board");
            }

            this.lvdsInterface.DownloadDataVectorAsyncCompleted += new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            this.lvdsInterface.DownloadDataVectorStatusUpdate += new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
            this.lvdsInterface.DownloadDataVectorError += new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);

            // The play mode controls and the pause button are shown only for the extended
            // interface; the combo index follows the device's current mode (0 = Loop, 1 = Count,
            // as in the item list).
            this.lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>((e) =>
            {
                this.lPlayMode.Visible = true;
                this.comboBox_playMode.Visible = true;
                this.label_playModeCount.Visible = true;
                this.numericUpDown_playModeCount.Visible = true;
                button_pause.Visible = true;
                var b = (e.PlayMode != PlayMode.Loop);
                this.comboBox_playMode.SelectedIndex = (b) ? 1 : 0;
                this.label_playModeCount.Enabled = b;
                this.numericUpDown_playModeCount.Enabled = b;
            });

            // Runs after the extended block, so in slave mode it hides the pause button again even
            // though that block showed it.
            device.RunIfType<IDPGControllerDevice>((d) =>
            {
                bool b = (d.SynchronizationMode != SynchronizationMode.Slave);
                button_play.Visible = b;
                button_pause.Visible = b;
                button_stop.Visible = b;
            });
            
            // Started last, once lvdsInterface and the event handlers are in place, because each
            // tick reads the data clock frequency.
            this.timer_dcoDetect.Enabled = true;
        }

        #endregion Properties

        #region Destructor
        protected override void Dispose(bool disposing)
        {
            if (this.lvdsInterface != null)
            {
                // Removing a new delegate instance works because delegates compare equal by target
                // and method; this runs whether or not disposing is true.
                this.lvdsInterface.DownloadDataVectorAsyncCompleted -= new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
                this.lvdsInterface.DownloadDataVectorStatusUpdate -= new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
                this.lvdsInterface.DownloadDataVectorError -= new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods

        #region Download Event Handling
        private void device_DownloadDataVectorError(Exception ex)
        {
            MessageBox.Show("An error occured while attempting to download the data vector:\n\n" + ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // An error restores the controls as a completion does, but starts no playback.
            RestoreControlsAfterFailedDownload();
        }

        /// <summary>
        /// Re-enables the controls that button_download_Click disabled, resets the progress bar and
        /// restarts the timer; unlike the completion handler it starts no playback, and stop and
        /// pause stay disabled.
        /// </summary>
        private void RestoreControlsAfterFailedDownload()
        {
            if (this.InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread has run this same method,
                // which then takes the branch below.
                this.Invoke(new Action(RestoreControlsAfterFailedDownload));
                return;
            }
            button_play.Enabled = true;
            button_download.Enabled = true;
            this.vectorSelectionBoxI.Enabled = true;
            this.vectorSelectionBoxQ.Enabled = true;
            this.numericUpDown_startOffset.Enabled = true;
            progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
            comboBox_playMode.Enabled = true;
            timer_dcoDetect.Enabled = true;
        }

        /// <summary>
        /// Assigns percentComplete straight to the bar, whose range is left at the default 0 to
        /// 100, so values outside that range throw.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            if (progressBar_downloadProgress.InvokeRequired)
            {
                progressBar_downloadProgress.Invoke(new Action(() =>
                {
                    progressBar_downloadProgress.Value = percentComplete;
                }));
            }
            else
                progressBar_downloadProgress.Value = percentComplete;
        }

        private void device_DownloadDataVectorAsyncCompleted()
        {
            if (this.InvokeRequired)
            {
                // Re-enters this method on the UI thread; Invoke waits until it finishes.
                this.Invoke(new Action(() =>
                {
                    device_DownloadDataVectorAsyncCompleted();
                }));
            }
            else
            {
                // When download is completed in slave mode, start playback
                device.RunIfType<IDPGControllerDevice>((d) =>
                {
                    if (d.SynchronizationMode == SynchronizationMode.Slave)
                    {
                        // Check if Data clock is detected before entering slave mode 
                        if (!lvdsInterface.DataClockDetected)
                        {
                            MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            // This return leaves only the lambda, so the controls below are still
                            // re-enabled when no data clock is found.
                            return;
                        }

                        try
                        {
                            lvdsInterface.StartPlayback();
                        }
                        catch (TimeoutException ex)
                        {
                            MessageBox.Show("A timeout error occured while attempting to enter slave mode!" +
                                            "\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                });

                // The same restore steps as RestoreControlsAfterFailedDownload, done here after
                // any slave-mode start.
                button_play.Enabled = true;
                button_download.Enabled = true;
                this.vectorSelectionBoxI.Enabled = true;
                this.vectorSelectionBoxQ.Enabled = true;
                this.numericUpDown_startOffset.Enabled = true;
                progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
                comboBox_playMode.Enabled = true;
                timer_dcoDetect.Enabled = true;

                // Automatically start playback if the play button is in popup style
                if (button_play.FlatStyle == FlatStyle.Popup)
                {
                    try
                    {
                        button_play_Click(button_play, null);
                    }
                    catch (Exception ex)
                    {
                        // button_play_Click catches only TimeoutException; any other exception it
                        // throws ends here.
                        MessageBox.Show("An error occured while attempting to start playback!" +
                                        "\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        button_play.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Called only from the timer tick, and only when the mode differs from the last value
        /// seen; slave mode hides play, pause and stop.
        /// </summary>
        private void device_SynchronizationModeChanged(SynchronizationMode newMode)
        {
            bool b = (newMode != SynchronizationMode.Slave);
            this.button_play.Visible = b;
            this.button_pause.Visible = b;
            this.button_stop.Visible = b;
        }
        #endregion

        /// <summary>
        /// The designer wires both vector boxes to this handler, so a change in either one lands
        /// here.
        /// </summary>
        private void vectorSelectionBoxQ_VectorChangeCommitted(IDataVector newSelectedVector)
        {
            // Download is allowed when at least one of the two boxes has a real vector;
            // ResizeTxEnableVector needs both.
            if (!vectorSelectionBoxI.NoneVectorSelected || !vectorSelectionBoxQ.NoneVectorSelected)// valid I or Q selected
            {
                button_download.Enabled = true;
            }
            else
            {
                button_download.Enabled = false;
            }

            ResizeTxEnableVector();
        }

        private void ResizeTxEnableVector()
        {
            if (!vectorSelectionBoxI.NoneVectorSelected && !vectorSelectionBoxQ.NoneVectorSelected)
            {
                // Example: lengths 256 and 384 with an empty list add 384 zeros; a later pair of
                // 128 and 128 removes the last 256 entries.
                int maxLength = Math.Max(vectorSelectionBoxI.SelectedVector.Count(),
                                         vectorSelectionBoxQ.SelectedVector.Count());

                if (maxLength > this.txEnableVector.Count)
                {
                    this.txEnableVector.InsertRange(this.txEnableVector.Count,
                                                    new double[maxLength - this.txEnableVector.Count]);
                }
                else if (this.txEnableVector.Count > maxLength)
                {
                    this.txEnableVector.RemoveRange(maxLength, this.txEnableVector.Count - maxLength);
                }
            }
        }

        #region Control Events
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            // The designer creates the control disabled, so nothing is read until the host enables
            // it.
            if (this.Enabled)
            {
                try
                {
                    // Any exception from reading the clock or the mode shows 0 Hz instead of
                    // stopping the timer.
                    numericEdit_DCOfreq.Value = this.lvdsInterface.DataClockFrequency;

                    device.RunIfType<IDPGControllerDevice>((d) =>
                    {
                        SynchronizationMode syncModeRuntime = d.SynchronizationMode;
                        if (this.syncMode != syncModeRuntime)
                        {
                            this.syncMode = syncModeRuntime;
                            device_SynchronizationModeChanged(this.syncMode);
                        }
                    });
                }
                catch { numericEdit_DCOfreq.Value = 0; }
            }
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            // Stop leaves play enabled, so playback can be started again without a new download.
            this.lvdsInterface.StopPlayback();
            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        private void button_pause_Click(object sender, EventArgs e)
        {
            // Without the extended interface the click does nothing and the buttons keep their
            // state.
            this.lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>((d) =>
            {
                d.PausePlayback();
                button_play.Enabled = true;
                button_stop.Enabled = true;
                button_pause.Enabled = false;
            });
        }

        private void button_play_Click(object sender, EventArgs e)
        {
            // Check if Data clock is detected before attempting playback
            if (!lvdsInterface.DataClockDetected)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // Play stays disabled after a successful start; stop or pause enable it again.
                button_play.Enabled = false;
                button_download.Enabled = false;

                // Start playback
                this.Cursor = Cursors.WaitCursor;
                lvdsInterface.StartPlayback();
                button_pause.Enabled = true;
                button_stop.Enabled = true;
            }
            catch (TimeoutException ex)
            {
                MessageBox.Show("A timeout error occured while attempting to start playback!" +
                                "\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Only a timeout restores the play button; any other exception skips this and
                // leaves the handler once the finally block has run.
                button_play.Enabled = true;
            }
            finally
            {
                // Download is enabled again whether or not playback started.
                button_download.Enabled = true;
                this.Cursor = Cursors.Default;
            }
        }

        private void button_download_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            if (this.vectorSelectionBoxI.NoneVectorSelected && this.vectorSelectionBoxQ.NoneVectorSelected)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;
                this.Cursor = Cursors.Default;
                return;
            }

            // The timer stays off until the completion or error handler, or the catch below, turns
            // it back on.
            timer_dcoDetect.Enabled = false;

            button_pause.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;
            this.vectorSelectionBoxI.Enabled = false;
            this.vectorSelectionBoxQ.Enabled = false;
            this.numericUpDown_startOffset.Enabled = false;
            comboBox_playMode.Enabled = false;

            try
            {
                double[] DataI = this.vectorSelectionBoxI.SelectedVector.Data;
                double[] DataQ = this.vectorSelectionBoxQ.SelectedVector.Data;

                // The longer vector sets the length, rounded up to a multiple of 128; for example
                // 300 samples give 384, and packedVectors gets 2 rows of 768 words.
                UInt64 origVectLength = Convert.ToUInt64(Math.Max(DataI.Length, DataQ.Length));
                UInt64 vectLength = Convert.ToUInt64(Math.Ceiling(Convert.ToDouble(origVectLength) / 128) * 128); // for ADC2
                int[,] packedVectors = new int[0, 0];
                // Only row 0 is written below; row 1 keeps its zeros.
                packedVectors = new int[2, (Convert.ToInt32(vectLength) * 2)];

                // Each sample index i yields two words: word 2i has the upper bits of A in bits
                // 0..7 and bits 7..13 of B; word 2i+1 has bits 0..6 of A and bits 0..6 of B
                // shifted up to bits 7..13.
                int inc = 0;
                for (UInt64 i = 0; i < vectLength; i++)
                {
                    // Extract 14-bits out of 16 bit number.
                    if (i < Convert.ToUInt64(DataI.Length)) packedVectors[0, inc] = (byte)(Convert.ToInt32(DataI[i]) >> 7);
                    else packedVectors[0, inc] = 0;

                    // The mask keeps B's bits 7..13, which land in bits 7..13 of the word; if A's
                    // byte uses bit 7 as well, the two are ORed together.
                    if (i < Convert.ToUInt64(DataQ.Length)) packedVectors[0, inc] |= (Convert.ToInt32(DataQ[i]) & 0b0011_1111_1000_0000);
                    inc++;

                    // Past the end of a shorter vector its share of each word stays 0, which pads
                    // the output up to vectLength.
                    if (i < Convert.ToUInt64(DataI.Length)) packedVectors[0, inc] = (byte)(Convert.ToInt32(DataI[i]) & 0b0000_0000_0111_1111);
                    else packedVectors[0, inc] = 0;

                    // Continuing the example, A's low bits give 0x34, and B's low bits 0x3C
                    // shifted left by 7 give 0x1E00, so this word is 0x1E34.
                    if (i < Convert.ToUInt64(DataQ.Length)) packedVectors[0, inc] |= ((Convert.ToInt32(DataQ[i]) & 0b0000_0000_0111_1111) << 7);
                    inc++;
                }

                #region Remap bit positions
                // Permutes bits 0..13 of each word: 0→9, 1→8, 2→11, 3→10, 4→12, 5→13, 6→14, 7→7,
                // 8→1, 9→6, 10→4, 11→2, 12→5, 13→3; bits 14 and above are dropped and output bit 0
                // is never set. Example: 0x0001 becomes 0x0200.
                for (UInt64 i = 0; i < (2 * vectLength); i++)
                {
                    uint d0 = (uint)(packedVectors[0, i] & 0b0000_0000_0000_0001);
                    uint d1 = (uint)((packedVectors[0, i] & 0b0000_0000_0000_0010) >> 1);
                    uint d2 = (uint)((packedVectors[0, i] & 0b0000_0000_0000_0100) >> 2);
                    uint d3 = (uint)((packedVectors[0, i] & 0b0000_0000_0000_1000) >> 3);
                    uint d4 = (uint)((packedVectors[0, i] & 0b0000_0000_0001_0000) >> 4);
                    uint d5 = (uint)((packedVectors[0, i] & 0b0000_0000_0010_0000) >> 5);
                    uint d6 = (uint)((packedVectors[0, i] & 0b0000_0000_0100_0000) >> 6);
                    uint d7 = (uint)((packedVectors[0, i] & 0b0000_0000_1000_0000) >> 7);
                    uint d8 = (uint)((packedVectors[0, i] & 0b0000_0001_0000_0000) >> 8);
                    uint d9 = (uint)((packedVectors[0, i] & 0b0000_0010_0000_0000) >> 9);
                    uint d10 = (uint)((packedVectors[0, i] & 0b0000_0100_0000_0000) >> 10);
                    uint d11 = (uint)((packedVectors[0, i] & 0b0000_1000_0000_0000) >> 11);
                    uint d12 = (uint)((packedVectors[0, i] & 0b0001_0000_0000_0000) >> 12);
                    uint d13 = (uint)((packedVectors[0, i] & 0b0010_0000_0000_0000) >> 13);

                    uint packedValues = 0;

                    packedValues = packedValues | (d0 << 9);
                    packedValues = packedValues | (d1 << 8);
                    packedValues = packedValues | (d2 << 11);
                    packedValues = packedValues | (d3 << 10);
                    packedValues = packedValues | (d4 << 12);
                    packedValues = packedValues | (d5 << 13);
                    packedValues = packedValues | (d6 << 14);
                    packedValues = packedValues | (d7 << 7);
                    packedValues = packedValues | (d8 << 1);
                    packedValues = packedValues | (d9 << 6);
                    packedValues = packedValues | (d10 << 4);
                    packedValues = packedValues | (d11 << 2);
                    packedValues = packedValues | (d12 << 5);
                    packedValues = packedValues | (d13 << 3);

                    packedVectors[0, i] = (int)packedValues;
                }
                #endregion

                // The call returns before the transfer ends; progress, completion and errors come
                // back through the handlers attached in InitializePanelAfterFpgaImageIsLoaded.
                lvdsInterface.DownloadDataVectorAsync(packedVectors);

                // The start offset is given to the interface after the download has been started.
                lvdsInterface.PlayStartAddress = Convert.ToUInt64(numericUpDown_startOffset.Value);
                this.Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Cursor = Cursors.Default;
                // A failure here enables the controls disabled above again, without starting
                // playback.
                RestoreControlsAfterFailedDownload();
            }
        }

        private void button_play_MouseUp(object sender, MouseEventArgs e)
        {
            // A right-click toggles the play button between Standard and Popup; Popup makes a
            // finished download start playback on its own.
            if (e.Button == MouseButtons.Right)
            {
                if (button_play.FlatStyle == FlatStyle.Standard)
                    button_play.FlatStyle = FlatStyle.Popup;
                else
                    button_play.FlatStyle = FlatStyle.Standard;
            }
        }

        private void UserInterface_72pin_MouseUp(object sender, MouseEventArgs e)
        {
            #region Check if the mouse event is inside the button_play boundary
            // Same toggle, taken from this control's own mouse-up when the point lies strictly
            // inside the play button's bounds in this control's coordinates.
            if (e.X > button_play.Left       && e.X < (button_play.Left + button_play.Width) &&
                e.Y > button_play.Top        && e.Y < (button_play.Top + button_play.Height) &&
                e.Button == MouseButtons.Right
                )
            #endregion
            {
                #region Change the look and feel between Standard and near realtime
                if (button_play.FlatStyle == FlatStyle.Standard)
                    button_play.FlatStyle = FlatStyle.Popup;
                else
                    button_play.FlatStyle = FlatStyle.Standard;
                #endregion
            }
        }

        private void comboBox_playMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            this.lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>((d) =>
            {
                // Index 0 is Loop and 1 is Count; the count field is editable only in Count mode.
                if (comboBox_playMode.SelectedIndex == 0)
                {
                    this.numericUpDown_playModeCount.Enabled = false;
                    d.PlayMode = PlayMode.Loop;
                }
                else
                {
                    this.numericUpDown_playModeCount.Enabled = true;
                    d.PlayMode = PlayMode.Count;
                }
            });
        }

        private void numericUpDown_playModeCount_ValueChanged(object sender, EventArgs e)
        {
            this.lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>((d) =>
            {
                // The count field is limited to 1..65535, so the value always fits the unsigned
                // conversion.
                d.PlayCount = Convert.ToUInt64(this.numericUpDown_playModeCount.Value);
            });
        }

        private void button_idlePattern_Click(object sender, EventArgs e)
        {
            device.RunIfType<IDPGControllerDevice>((d) =>
            {
                // The form is shown modally with this control as owner and disposed when it
                // closes.
                using (Form_idlePattern form_IdlePattern = new Form_idlePattern(d))
                {
                    form_IdlePattern.ShowDialog(this);
                }
            });
        }
        #endregion
        #endregion
    }
}
