/*
 * Drives playback of up to four data vectors through a controller's LVDS converter interface. The
 * constructor binds the four vector selection boxes to the device.
 * InitializePanelAfterFpgaImageIsLoaded must run next, because it fetches the LVDS interface that
 * later handlers use without a null check, subscribes to its download events and starts the
 * one-second clock-polling timer. A download packs the selected vectors into a two-row integer
 * array laid out for the chosen interface mode and starts an asynchronous transfer. Its
 * completion, progress and error callbacks are marshalled onto the UI thread, and the completion
 * and error paths re-enable the controls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using DortaTor.Csa;
using DortaTor.IXNEBEX.Hardware.SDPH1;
using DortaTor.IXNEBEX.IdlePatternTool;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.EvalBoard.AD9148
{
    public partial class UserInterface : EvalBoardDeviceUserControl
    {
        /// <summary>
        /// The controller passed to the constructor. Behaviour branches on its runtime type through
        /// RunIfType and on its FriendlyName.
        /// </summary>
        private IControllerDevice device;
        /// <summary>
        /// Stays null until InitializePanelAfterFpgaImageIsLoaded assigns it. Dispose checks it
        /// before detaching events, because initialization may have thrown before the events were
        /// attached.
        /// </summary>
        private ILvds lvdsInterface;
        /// <summary>
        /// The last synchronization mode seen by the timer. It starts at the enum's default value,
        /// so the first tick on which the device reports a different mode triggers a button
        /// visibility update.
        /// </summary>
        private SynchronizationMode syncMode;
        private List<IDataVector> availableFiles = new List<IDataVector>();
        private IDataVector noneFile =  new NullVector();

        /// <summary>
        /// InitializeComponent must come first, because it creates the four selection boxes that
        /// are initialized just below.
        /// </summary>
        public UserInterface(IControllerDevice device, string resourceName)
        {
            InitializeComponent();
            this.device = device;

            vectorSelectionBox1.Initialize(this.device.FriendlyName);
            vectorSelectionBox2.Initialize(this.device.FriendlyName);
            vectorSelectionBox3.Initialize(this.device.FriendlyName);
            vectorSelectionBox4.Initialize(this.device.FriendlyName);

            // The idle pattern button appears only for IXNEBEX-type controllers, and its click handler
            // has the same guard.
            device.RunIfType((IDPGControllerDevice _) => { button_idlePattern.Visible = true; });

            // This controller gets only the first two frame sync entries. The only reachable
            // indices are then 0 and 1, which comboBox_frameSync_SelectionChangeCommitted maps to
            // None and DCI_2.
            if( this.device.FriendlyName.EqualsIgnoreCase("SDPH1"))
            {
                comboBox_frameSync.Items.Clear();
                comboBox_frameSync.Items.AddRange(new object[] { "DCI", "DCI/2" });
            }
        }

        /// <summary>
        /// Offers exactly one configuration, the LVDS (DCO) file shown as LVDS. Each read builds a
        /// new array.
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        {
            get { return new PortConfiguration[] { new PortConfiguration() { FileName = "LVDS (DCO)", DisplayName = "LVDS" } }; }
        }

        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            // An SDPH1Device has its register data width set to 16 before the converter interface
            // is read.
            device.RunIfType((SDPH1Device sdph1) => { sdph1.RegisterDataWidth = 16; });

            lvdsInterface = device.ConverterInterface as ILvds;
            // Without an LVDS interface the user sees a message and the method throws. None of the
            // event subscriptions, control seeding or timer start below takes place.
            if (lvdsInterface == null)
            {
                System.Windows.Forms.MessageBox.Show("LVDS Converter Interface is not supported by the controller board");
                throw new NotSupportedException("LVDS Converter Interface is not supported by the controller board");
            }

            // Dispose removes these three handlers again. Delegate equality lets the freshly built
            // delegates there match these subscriptions.
            lvdsInterface.DownloadDataVectorAsyncCompleted += new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            lvdsInterface.DownloadDataVectorStatusUpdate += new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
            lvdsInterface.DownloadDataVectorError += new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);

            // Only extended interfaces show the play mode, count and pause controls, and they are
            // seeded from the interface's current state. Any play mode other than Loop selects
            // index 1 (Count) and enables the count box.
            lvdsInterface.RunIfType((IConverterInterfaceIxnebexExtended e) =>
            {
                lPlayMode.Visible = true;
                comboBox_playMode.Visible = true;
                label_playModeCount.Visible = true;
                numericUpDown_playModeCount.Visible = true;
                button_pause.Visible = true;
                switch (e.PlayMode)
                {
                    case PlayMode.Loop:
                        comboBox_playMode.SelectedIndex = 0;
                        label_playModeCount.Enabled = false;
                        numericUpDown_playModeCount.Enabled = false;
                        break;
                    case PlayMode.Count:
                    default:
                        comboBox_playMode.SelectedIndex = 1;
                        label_playModeCount.Enabled = true;
                        numericUpDown_playModeCount.Enabled = true;
                        break;
                }
                // Setting Value raises numericUpDown_playModeCount_ValueChanged, which writes the
                // same count back to the interface. The designer caps this box at 2^32
                // (4294967296), so any count above that makes this assignment throw.
                numericUpDown_playModeCount.Value = e.PlayCount;
            });

            // A slave-mode controller hides play, stop and pause. Pause also stays hidden unless
            // the interface is the extended type. The same rule is repeated in
            // device_SynchronizationModeChanged.
            device.RunIfType((IDPGControllerDevice d) =>
            {
                bool visible = d.SynchronizationMode != SynchronizationMode.Slave;
                button_pause.Visible = visible && lvdsInterface is IConverterInterfaceIxnebexExtended;
                button_play.Visible = visible;
                button_stop.Visible = visible;
            });

            // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the
            // interface mode is written directly. Each pair matches the handler's mapping: index 0
            // maps to None, and index 4 (DCI/16) maps to DCI_16.
            if (device.FriendlyName.EqualsIgnoreCase("SDPH1"))
            {
                lvdsInterface.FrameSyncMode = FrameSyncMode.None;
                comboBox_frameSync.SelectedIndex = 0;
            }
            else
            {
                lvdsInterface.FrameSyncMode = FrameSyncMode.DCI_16;
                comboBox_frameSync.SelectedIndex = 4;
            }

            // Raises numericUpDown_startOffset_ValueChanged, which writes the address back to the
            // interface. The box accepts 0 to 2^32.
            numericUpDown_startOffset.Value = lvdsInterface.PlayStartAddress;

            // Polling starts only here, because the tick handler reads lvdsInterface.
            timer_dcoDetect.Enabled = true;
        }

        /// <summary>
        /// The setter gives the same array to all four boxes and then recomputes whether
        /// downloading is allowed. It is allowed when at least one box holds a non-none vector with
        /// more than zero samples. The getter returns a copy of availableFiles.
        /// </summary>
        public override IDataVector[] DataFilesI
        {
            get
            {
                return availableFiles.ToArray();
            }
            set
            {
                vectorSelectionBox1.DataVectors = value;
                vectorSelectionBox2.DataVectors = value;
                vectorSelectionBox3.DataVectors = value;
                vectorSelectionBox4.DataVectors = value;

                button_download.Enabled = ((!vectorSelectionBox1.NoneVectorSelected && vectorSelectionBox1.SelectedVector.Count() > 0) ||
                     (!vectorSelectionBox2.NoneVectorSelected && vectorSelectionBox2.SelectedVector.Count() > 0) ||
                     (!vectorSelectionBox3.NoneVectorSelected && vectorSelectionBox3.SelectedVector.Count() > 0) ||
                     (!vectorSelectionBox4.NoneVectorSelected && vectorSelectionBox4.SelectedVector.Count() > 0));
            }
        }

        /// <summary>
        /// Returns the same copy of availableFiles as DataFilesI.
        /// </summary>
        public override IDataVector[] DataFilesQ
        {
            get
            {
                return availableFiles.ToArray();
            }
            set
            {

            }
        }
        #region IDisposable Members

        /// <summary>
        /// The download events are detached whether or not disposing is true, provided
        /// initialization reached the point where lvdsInterface was set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (device != null && lvdsInterface != null)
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

        /// <summary>
        /// Called only from the timer tick, and only when the mode has changed since the previous
        /// tick.
        /// </summary>
        private void device_SynchronizationModeChanged(SynchronizationMode newMode)
        {
            if (newMode == SynchronizationMode.Slave)
            {
                button_pause.Visible = false;
                button_play.Visible = false;
                button_stop.Visible = false;
            }
            else
            {
                button_pause.Visible = lvdsInterface is IConverterInterfaceIxnebexExtended;
                button_play.Visible = true;
                button_stop.Visible = true;
            }
        }

        /// <summary>
        /// The progress bar keeps its default range of 0 to 100, so percentComplete must stay
        /// within it. Calls from another thread are forwarded through Invoke.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            if (progressBar_downloadProgress.InvokeRequired)
            {
                progressBar_downloadProgress.Invoke(new Action(() => { progressBar_downloadProgress.Value = percentComplete; }));
            }
            else
            {
                progressBar_downloadProgress.Value = percentComplete;
            }
        }

        /// <summary>
        /// Off the UI thread, the method re-invokes itself there and returns, so its body runs
        /// exactly once, on the UI thread.
        /// </summary>
        private void device_DownloadDataVectorAsyncCompleted()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => { device_DownloadDataVectorAsyncCompleted(); }));
                return;
            }

            // In slave mode, a finished download starts playback at once. The return after the
            // clock warning leaves only the lambda, so the controls below are still re-enabled.
            device.RunIfType((IDPGControllerDevice d) =>
            {
                if (d.SynchronizationMode == SynchronizationMode.Slave)
                {
                    if (lvdsInterface.DataClockDetected == false)
                    {
                        MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    try { lvdsInterface.StartPlayback(); }
                    catch (TimeoutException ex)
                    {
                        MessageBox.Show("A timeout error occured while attempting to enter slave mode!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            });

            button_play.Enabled = true;
            button_download.Enabled = true;
            vectorSelectionBox1.Enabled = true;
            vectorSelectionBox2.Enabled = true;
            vectorSelectionBox3.Enabled = true;
            vectorSelectionBox4.Enabled = true;
            numericUpDown_startOffset.Enabled = true;
            // Resets the bar to its minimum so the next download starts from empty.
            progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
            comboBox_playMode.Enabled = true;
            button_idlePattern.Enabled = true;
            timer_dcoDetect.Enabled = true;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// This restores the controls so the UI leaves its disabled download state after an
        /// error, without starting playback.
        /// </summary>
        private void device_DownloadDataVectorError(Exception ex)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => { device_DownloadDataVectorError(ex); }));
                return;
            }

            Cursor = Cursors.Default;
            Trace.WriteLine(ex);
            MessageBox.Show("An error occured while attempting to download the data vector:\n\n" + ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

            RestoreControlsAfterFailedDownload();
        }

        /// <summary>
        /// Runs the same re-enable sequence as the completion handler, without the slave-mode
        /// playback start. It marshals itself onto the UI thread in the same way.
        /// </summary>
        private void RestoreControlsAfterFailedDownload()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(RestoreControlsAfterFailedDownload));
                return;
            }

            button_play.Enabled = true;
            button_download.Enabled = true;
            vectorSelectionBox1.Enabled = true;
            vectorSelectionBox2.Enabled = true;
            vectorSelectionBox3.Enabled = true;
            vectorSelectionBox4.Enabled = true;
            numericUpDown_startOffset.Enabled = true;
            progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
            comboBox_playMode.Enabled = true;
            button_idlePattern.Enabled = true;
            timer_dcoDetect.Enabled = true;
            Cursor = Cursors.Default;
        }

        #region EventHandlers
        /// <summary>
        /// Fires every 1000 ms. Enabled reads false while this control or any parent is disabled,
        /// so no hardware query is made then. An exception from either query shows 0 Hz, and it
        /// also skips the synchronization check for that tick.
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            if (Enabled)
            {
                try
                {
                    numericEdit_DCOfreq.Value = lvdsInterface.DataClockFrequency;
                    device.RunIfType((IDPGControllerDevice d) =>
                    {
                        SynchronizationMode currentMode = d.SynchronizationMode;
                        if (syncMode != currentMode)
                        {
                            syncMode = currentMode;
                            device_SynchronizationModeChanged(syncMode);
                        }
                    });
                }
                catch (Exception)
                {
                    numericEdit_DCOfreq.Value = 0;
                }
            }
        }

        private void button_idlePattern_Click(object sender, EventArgs e)
        {
            device.RunIfType((IDPGControllerDevice d) =>
            {
                // The dialog is modal and owned by this control, and the using block disposes it
                // when it closes.
                using (Form_idlePattern f = new Form_idlePattern(d))
                {
                    f.ShowDialog(this);
                }
            });
        }

        /// <summary>
        /// Index 0 is Loop and any other index is Count, which matches the item order Loop, Count.
        /// </summary>
        private void comboBox_playMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            lvdsInterface.RunIfType((IConverterInterfaceIxnebexExtended d) =>
            {
                if (comboBox_playMode.SelectedIndex == 0)
                {
                    d.PlayMode = PlayMode.Loop;
                    numericUpDown_playModeCount.Enabled = false;
                }
                else
                {
                    d.PlayMode = PlayMode.Count;
                    numericUpDown_playModeCount.Enabled = true;
                }
            });
        }

        private void numericUpDown_playModeCount_ValueChanged(object sender, EventArgs e)
        {
            lvdsInterface.RunIfType((IConverterInterfaceIxnebexExtended d) =>
            {
                // The box's minimum of 0 keeps the cast to ulong non-negative.
                d.PlayCount = (ulong)numericUpDown_playModeCount.Value;
            });
        }

        private void numericUpDown_startOffset_ValueChanged(object sender, EventArgs e)
        {
            // Runs on every change, including the assignment in
            // InitializePanelAfterFpgaImageIsLoaded. The box shows and edits the value in
            // hexadecimal.
            lvdsInterface.PlayStartAddress = (ulong)(numericUpDown_startOffset.Value);
        }

        /// <summary>
        /// Checks that a vector is selected, disables the timer and the transport and selection
        /// controls, builds the sample array for the interface mode and starts the asynchronous
        /// download. The controls come back through the completion or error callback, or through
        /// the catch block below.
        /// </summary>
        private void button_download_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;

            if (vectorSelectionBox1.NoneVectorSelected && vectorSelectionBox2.NoneVectorSelected
                && vectorSelectionBox3.NoneVectorSelected && vectorSelectionBox4.NoneVectorSelected)
            {
                // With nothing selected, the download button is disabled and the cursor restored.
                // The button is enabled again by a later vector choice or DataFilesI assignment.
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;
                this.Cursor = Cursors.Default;
                return;
            }

            timer_dcoDetect.Enabled = false;
            button_pause.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;
            vectorSelectionBox1.Enabled = false;
            vectorSelectionBox2.Enabled = false;
            vectorSelectionBox3.Enabled = false;
            vectorSelectionBox4.Enabled = false;

            try
            {
                double[] dataI = vectorSelectionBox1.SelectedVector.Data;
                double[] dataQ = vectorSelectionBox2.SelectedVector.Data;
                double[] dataI2 = vectorSelectionBox3.SelectedVector.Data;
                double[] dataQ2 = vectorSelectionBox4.SelectedVector.Data;
                // The longest vector sets the array width, and shorter vectors are padded with
                // zeros. For example, lengths 128, 256, 0 and 0 give 256. Convert.ToInt32 rounds
                // each double to the nearest integer, with ties going to even, and throws
                // OverflowException outside the int range, which the catch below reports.
                int longest = Math.Max(Math.Max(dataI.Length, dataQ.Length), Math.Max(dataI2.Length, dataQ2.Length));

                if ((string)comboBox_interfaceMode.SelectedItem == "Two Port Mode")
                {
                    lvdsInterface.LVDSPortWidth = LVDSPortWidth.Bit16;
                    // Two Port Mode puts vectors 1 and 2 on row 0 and vectors 3 and 4 on row 1,
                    // interleaved sample by sample. The column count is twice the longest vector's
                    // length. For example, 128-sample vectors 1 and 2 give 256
                    // columns laid out as I0,Q0,I1,Q1 and so on.
                    int[,] data = new int[2, longest * 2];
                    // i advances twice per pass and j once, so pass j fills columns 2j and 2j+1 of
                    // both rows.
                    for (int i = 0, j = 0; i < data.GetLength(1); i++, j++, i++)
                    {
                        if (j < dataI.Length) data[0, i] = Convert.ToInt32(dataI[j]); else data[0, i] = 0;
                        if (j < dataQ.Length) data[0, i + 1] = Convert.ToInt32(dataQ[j]); else data[0, i + 1] = 0;
                        if (j < dataI2.Length) data[1, i] = Convert.ToInt32(dataI2[j]); else data[1, i] = 0;
                        if (j < dataQ2.Length) data[1, i + 1] = Convert.ToInt32(dataQ2[j]); else data[1, i + 1] = 0;
                    }
                    // Returns before the transfer ends. The controls stay disabled until
                    // device_DownloadDataVectorAsyncCompleted or device_DownloadDataVectorError
                    // runs.
                    lvdsInterface.DownloadDataVectorAsync(data);
                }
                else if ((string)comboBox_interfaceMode.SelectedItem == "One Port Mode")
                {
                    lvdsInterface.LVDSPortWidth = LVDSPortWidth.Bit8;
                    // One Port Mode packs all four vectors into row 0 only, so the width is four
                    // times the longest vector's length to hold four samples per pass. Row 1 is
                    // allocated but left at 0.
                    int[,] data = new int[2, longest * 4];
                    // i advances by 1 and then by 3, so pass j fills columns 4j to 4j+3 with the
                    // samples of vectors 1 to 4 in order.
                    for (int i = 0, j = 0; i < data.GetLength(1); i++, i += 3, j++)
                    {
                        if (j < dataI.Length) data[0, i] = Convert.ToInt32(dataI[j]); else data[0, i] = 0;
                        if (j < dataQ.Length) data[0, i + 1] = Convert.ToInt32(dataQ[j]); else data[0, i + 1] = 0;
                        if (j < dataI2.Length) data[0, i + 2] = Convert.ToInt32(dataI2[j]); else data[0, i + 2] = 0;
                        if (j < dataQ2.Length) data[0, i + 3] = Convert.ToInt32(dataQ2[j]); else data[0, i + 3] = 0;
                    }
                    lvdsInterface.DownloadDataVectorAsync(data);
                }
                else if ((string)comboBox_interfaceMode.SelectedItem == "Byte Mode")
                {
                    // Splits each 16-bit sample into a high byte (>>8) and a low byte (&0xff).
                    // Column 4j holds the high bytes of vectors 1 and 3, column 4j+1 their low
                    // bytes, and columns 4j+2 and 4j+3 do the same for vectors 2 and 4.
                    lvdsInterface.LVDSPortWidth = LVDSPortWidth.Bit8;
                    int[,] data = new int[2, longest * 4];
                    for (int i = 0, j = 0; i < data.GetLength(1); i++, i += 3, j++)
                    {
                        // Missing samples keep these zero defaults. For example, vector 1 sample
                        // 0x1234 and vector 3 sample 0xABCD give 0x12AB in column 4j and 0x34CD in
                        // column 4j+1.
                        byte dI1 = 0, dI0 = 0, dQ1 = 0, dQ0 = 0, dI21 = 0, dI20 = 0, dQ21 = 0, dQ20 = 0;
                        // The shift is arithmetic and the byte cast keeps the low 8 bits in the
                        // default unchecked context. A sample of -2 therefore yields a high byte
                        // of 0xFF and a low byte of 0xFE, its two's complement form.
                        if (j < dataI.Length) dI1 = (byte)(Convert.ToInt32(dataI[j]) >> 8);
                        if (j < dataI.Length) dI0 = (byte)(Convert.ToInt32(dataI[j]) & 0xff);
                        if (j < dataQ.Length) dQ1 = (byte)(Convert.ToInt32(dataQ[j]) >> 8);
                        if (j < dataQ.Length) dQ0 = (byte)(Convert.ToInt32(dataQ[j]) & 0xff);
                        if (j < dataI2.Length) dI21 = (byte)(Convert.ToInt32(dataI2[j]) >> 8);
                        if (j < dataI2.Length) dI20 = (byte)(Convert.ToInt32(dataI2[j]) & 0xff);
                        if (j < dataQ2.Length) dQ21 = (byte)(Convert.ToInt32(dataQ2[j]) >> 8);
                        if (j < dataQ2.Length) dQ20 = (byte)(Convert.ToInt32(dataQ2[j]) & 0xff);
                        data[0, i] = (dI1 << 8) | dI21;
                        data[0, i + 1] = (dI0 << 8) | dI20;
                        data[0, i + 2] = (dQ1 << 8) | dQ21;
                        data[0, i + 3] = (dQ0 << 8) | dQ20;
                    }

                    lvdsInterface.DownloadDataVectorAsync(data);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occured while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // This re-enables the controls and timer and restores the cursor after a failed
                // start, without starting playback.
                RestoreControlsAfterFailedDownload();
            }
        }

        private void button_play_Click(object sender, EventArgs e)
        {
            // Playback needs a detected data clock, and without one no control changes state.
            if (lvdsInterface.DataClockDetected == false)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // Play and download are disabled while the start call runs. Pause and stop are
                // enabled only if StartPlayback returns.
                button_play.Enabled = false;
                button_download.Enabled = false;
                Cursor = Cursors.WaitCursor;
                lvdsInterface.StartPlayback();
                button_pause.Enabled = true;
                button_stop.Enabled = true;
            }
            catch (TimeoutException ex)
            {
                // Only a timeout re-enables play. Any other exception propagates after the finally
                // block has run.
                MessageBox.Show("A timeout error occured while attempting to start playback!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                button_play.Enabled = true;
            }
            finally
            {
                // Runs on success and on failure, so download is always available again once the
                // start attempt ends.
                button_download.Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        private void button_pause_Click(object sender, EventArgs e)
        {
            lvdsInterface.RunIfType((IConverterInterfaceIxnebexExtended d) =>
            {
                // Only the extended interface can pause. Afterwards, play can resume and stop
                // remains available.
                d.PausePlayback();
                button_play.Enabled = true;
                button_stop.Enabled = true;
                button_pause.Enabled = false;
            });
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            // Leaves play as the only enabled transport button.
            lvdsInterface.StopPlayback();
            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        private void vectorSelectionBox_VectorChangeCommitted(IDataVector newSelectedVector)
        {
            // Uses the same rule as the DataFilesI setter. All four selection boxes share this
            // handler, so a change in any one of them re-evaluates all four.
            button_download.Enabled = ((!vectorSelectionBox1.NoneVectorSelected && vectorSelectionBox1.SelectedVector.Count() > 0) ||
                (!vectorSelectionBox2.NoneVectorSelected && vectorSelectionBox2.SelectedVector.Count() > 0) ||
                (!vectorSelectionBox3.NoneVectorSelected && vectorSelectionBox3.SelectedVector.Count() > 0) ||
                (!vectorSelectionBox4.NoneVectorSelected && vectorSelectionBox4.SelectedVector.Count() > 0));
        }

        private void comboBox_frameSync_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Maps the seven designer entries by index. Entry 0 (DCI) maps to None and entry 6
            // (Off) maps to Off. For the SDPH1 controller only indices 0 and 1 exist.
            if (comboBox_frameSync.SelectedIndex == 0)
            {
                lvdsInterface.FrameSyncMode = FrameSyncMode.None;
            }
            else if (comboBox_frameSync.SelectedIndex == 1)
            {
                lvdsInterface.FrameSyncMode = FrameSyncMode.DCI_2;
            }
            else if (comboBox_frameSync.SelectedIndex == 2)
            {
                lvdsInterface.FrameSyncMode = FrameSyncMode.DCI_4;
            }
            else if (comboBox_frameSync.SelectedIndex == 3)
            {
                lvdsInterface.FrameSyncMode = FrameSyncMode.DCI_8;
            }
            else if (comboBox_frameSync.SelectedIndex == 4)
            {
                lvdsInterface.FrameSyncMode = FrameSyncMode.DCI_16;
            }
            else if (comboBox_frameSync.SelectedIndex == 5)
            {
                lvdsInterface.FrameSyncMode = FrameSyncMode.DCI_64;
            }
            else if (comboBox_frameSync.SelectedIndex == 6)
            {
                lvdsInterface.FrameSyncMode = FrameSyncMode.Off;
            }
        }
        #endregion
    }
}
