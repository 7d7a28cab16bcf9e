/*
 * Drives playback on an LVDS-connected DAC board: the user picks a data vector, the panel turns it
 * into an integer matrix, downloads it asynchronously over the controller's LVDS interface, then
 * starts, pauses or stops playback. The constructor wires the device and vector box, and
 * InitializePanelAfterFpgaImageIsLoaded is expected to run next, since it fetches lvdsInterface,
 * subscribes to its download events and starts the poll timer. Each timer tick reads the data
 * clock and synchronization mode, updating the frequency display, the sample rate the vector box
 * checks against, and playback button visibility. Download completion, download errors and
 * synchronous download failures all end in device_DownloadDataVectorAsyncCompleted, which
 * re-enables the controls and restarts the timer.
 */
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.IdlePatternTool;
using DortaTor.Vector.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces.Enumerations;

namespace DortaTor.IXNEBEX.EvalBoard.AD9736
{
    public partial class UserInterface : EvalBoardDeviceUserControl
    {
        /// <summary>
        /// Controller board; lambdas passed to RunIfType receive it as an IDPGControllerDevice.
        /// </summary>
        private IControllerDevice device = null;
        /// <summary>
        /// Stays null until InitializePanelAfterFpgaImageIsLoaded succeeds, which is why Dispose
        /// checks it before unsubscribing.
        /// </summary>
        private ILvds lvdsInterface = null;
        /// <summary>
        /// Left unassigned when the constructor gets a null or empty name.
        /// </summary>
        private string resourceName;
        /// <summary>
        /// Last mode seen by the timer; it starts at the enum default, so the first tick reading a
        /// different mode applies the button visibility.
        /// </summary>
        private SynchronizationMode syncMode;

        private List<IDataVector> availableFilesI = new List<IDataVector>();
        /// <summary>
        /// Backs DataFilesQ; its setter always appends noneFile as the last entry.
        /// </summary>
        private List<IDataVector> availableFilesQ = new List<IDataVector>();
        private IDataVector noneFile = new NullVector();
        /// <summary>
        /// Picked in UserInterface_Load from the resource name and used by the download to choose
        /// the left shift; stays "AD9736" if no part name matches.
        /// </summary>
        private string prodVer = "AD9736";

        public UserInterface(IControllerDevice ixnebexDevice, string resourceName)
        {
            // Must come before the vector box is used below, since InitializeComponent creates it.
            this.InitializeComponent();
            device = ixnebexDevice;
            if (!String.IsNullOrEmpty(resourceName))
            {
                this.resourceName = resourceName;
            }
            vectorSelectionBox1.Initialize(device.FriendlyName);
        }

        public override PortConfiguration[] ValidPortConfigurations
        { get { return new PortConfiguration[] { new PortConfiguration() { FileName = "LVDS (DCO)", DisplayName = "LVDS" } }; } }

        public override IDataVector[] DataFilesI
        { get { return vectorSelectionBox1.DataVectors; } set { vectorSelectionBox1.DataVectors = value; } }

        /// <summary>
        /// The getter returns a new array; the setter replaces the contents and appends noneFile,
        /// so a "none" choice is always last. A null value makes AddRange throw after the list is
        /// already cleared.
        /// </summary>
        public override IDataVector[] DataFilesQ
        { get { return availableFilesQ.ToArray(); } set { availableFilesQ.Clear(); availableFilesQ.AddRange(value); availableFilesQ.Add(noneFile); } }

        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            // If the controller has no ILvds interface, the panel shows a message and throws,
            // leaving no events subscribed and the timer off.
            lvdsInterface = device.ConverterInterface as ILvds;
            if (lvdsInterface == null)
            {
                MessageBox.Show("LVDS Converter Interface is not supported by the controller board");
                throw new NotSupportedException("LVDS Converter Interface is not supported by the controller board");
            }

            // Undone in Dispose; without that the interface would keep calling into a disposed
            // control.
            lvdsInterface.DownloadDataVectorAsyncCompleted += this.device_DownloadDataVectorAsyncCompleted;
            lvdsInterface.DownloadDataVectorStatusUpdate += this.device_DownloadDataVectorStatusUpdate;
            lvdsInterface.DownloadDataVectorError += this.device_DownloadDataVectorError;

            // In Slave mode the buttons are hidden because playback is started by the download
            // completion handler instead.
            device.RunIfType<IDPGControllerDevice>(
                (d) =>
                {
                    bool visiblePlayback = d.SynchronizationMode != SynchronizationMode.Slave;
                    button_pause.Visible = visiblePlayback;
                    button_play.Visible = visiblePlayback;
                    button_stop.Visible = visiblePlayback;
                });
            timer_dcoDetect.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (lvdsInterface != null)
            {
                lvdsInterface.DownloadDataVectorAsyncCompleted -= device_DownloadDataVectorAsyncCompleted;
                lvdsInterface.DownloadDataVectorStatusUpdate -= device_DownloadDataVectorStatusUpdate;
                lvdsInterface.DownloadDataVectorError -= device_DownloadDataVectorError;
            }
            device.RunIfType<IDPGControllerDevice>(
                d =>
                {
                    d.SynchronizationModeChanged -= this.device_SynchronizationModeChanged;
                }
            );
            if (disposing && (components != null))
            { components.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Same visibility rule as in InitializePanelAfterFpgaImageIsLoaded, applied when the timer
        /// sees a mode change.
        /// </summary>
        private void device_SynchronizationModeChanged(SynchronizationMode newMode)
        {
            bool visiblePlayback = newMode != SynchronizationMode.Slave;
            button_pause.Visible = visiblePlayback;
            button_play.Visible = visiblePlayback;
            button_stop.Visible = visiblePlayback;
        }

        private void UserInterface_Load(object sender, EventArgs e)
        {
            // Resolution follows the part: 14 bits for AD9736, 12 for AD9735, 10 for AD9734; with
            // no match the designer's 16 stays.
            if (resourceName.Contains("AD9736", true))
            {
                vectorSelectionBox1.Resolution = 14;
                prodVer = "AD9736";
            }
            else if (resourceName.Contains("AD9735", true))
            {
                vectorSelectionBox1.Resolution = 12;
                prodVer = "AD9735";
            }
            else if (resourceName.Contains("AD9734", true))
            {
                vectorSelectionBox1.Resolution = 10;
                prodVer = "AD9734";
            }
            // Index 0 is "1x"; the download and timer both branch on this index.
            comboBox_interpolation.SelectedIndex = 0;
        }

        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            // The event may arrive off the UI thread, so the update is marshalled through Invoke.
            if (progressBar_downloadProgress.InvokeRequired)
            {
                progressBar_downloadProgress.Invoke(new Action(() => progressBar_downloadProgress.Value = percentComplete));
                return;
            }
            progressBar_downloadProgress.Value = percentComplete;
        }

        private void device_DownloadDataVectorAsyncCompleted()
        {
            if (this.InvokeRequired)
            {
                // Re-enters this same method on the UI thread, so all the control changes below
                // run there.
                this.Invoke(new Action(() => device_DownloadDataVectorAsyncCompleted()));
                return;
            }
            device.RunIfType<IDPGControllerDevice>(
                d =>
                {
                    if (d.SynchronizationMode == SynchronizationMode.Slave)
                    {
                        // The return below leaves only the lambda, so the controls are still
                        // re-enabled afterwards.
                        if (!(lvdsInterface.DataClockDetected))
                        {
                            MessageBox.Show("No Data Clock was detected. Slave download cannot finish.",
                                "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        try
                        {
                            lvdsInterface.StartPlayback();
                        }
                        catch (TimeoutException tEx)
                        {
                            MessageBox.Show("A timeout error occured while attempting to enter slave mode!" + "\n\n" + tEx.Message,
                                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            );
            // Pause and stop stay disabled; only play, download, vector selection, idle pattern
            // and the timer come back.
            button_play.Enabled = true;
            button_download.Enabled = true;
            vectorSelectionBox1.Enabled = true;
            progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
            button_idlePattern.Enabled = true;
            timer_dcoDetect.Enabled = true;
            Cursor = Cursors.Default;
        }

        private void device_DownloadDataVectorError(Exception ex)
        {
            MessageBox.Show("An error occured while attempting to download the data vector:" + "\n\n" + ex.Message + "\n\n"
                + "Many errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.",
                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Reuses the completion handler so an error restores the controls just like a finished
            // download.
            device_DownloadDataVectorAsyncCompleted();
        }

        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            // Polling is skipped while the control is disabled, which the designer sets as its
            // starting state.
            if (this.Enabled)
            {
                try 
                {
                    // Any exception in this block, including a null lvdsInterface, shows 0 Hz and
                    // skips the rest of the tick.
                    numericEdit_DCOfreq.Value = lvdsInterface.DataClockFrequency;
                    device.RunIfType<IDPGControllerDevice>(
                        d =>
                        {
                            SynchronizationMode newSyncMode = d.SynchronizationMode;
                            if (syncMode != newSyncMode)
                            {
                                syncMode = newSyncMode;
                                device_SynchronizationModeChanged(syncMode);
                            }
                        }
                    );

                    vectorSelectionBox1.SampleFrequencyTolerance = 0.1; // 100 mHz
                    // At 1x the vector must match twice the data clock, e.g. a 500 MHz clock
                    // expects 1 GHz; at 2x it must match the clock itself, because each sample is
                    // repeated.
                    if (comboBox_interpolation.SelectedIndex == 0)
                    { vectorSelectionBox1.SampleFrequency = 2 * lvdsInterface.DataClockFrequency; }
                    else
                    { vectorSelectionBox1.SampleFrequency = lvdsInterface.DataClockFrequency; }
                }
                catch
                { numericEdit_DCOfreq.Value = 0; }
            }
        }

        private void button_idlePattern_Click(object sender, EventArgs e)
        {
            device.RunIfType<IDPGControllerDevice>(
                d =>
                {
                    using (Form_idlePattern form = new Form_idlePattern(d))
                    {
                        form.ShowDialog(this);
                    }
                }
            );
        }

        /// <summary>
        /// Disables the timer and all playback controls for the duration; they come back only
        /// through device_DownloadDataVectorAsyncCompleted.
        /// </summary>
        private void button_download_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            if (vectorSelectionBox1.NoneVectorSelected)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;
                Cursor = Cursors.Default;
                return;
            }
            timer_dcoDetect.Enabled = false;
            button_pause.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;
            vectorSelectionBox1.Enabled = false;
            try
            {
                // Only row 0 of the 2-row matrix is filled; row 1 keeps int's default of 0. At 2x
                // every sample is written to two adjacent columns, so data [5, -3] on an AD9735
                // becomes row 0 = [20, 20, -12, -12].
                double[] tempI = vectorSelectionBox1.SelectedVector.Data;
                int[,] dataMatrixI = new int[0,0];
                if (comboBox_interpolation.SelectedIndex == 0)
                { dataMatrixI = new int[2, tempI.Length]; }
                else
                { dataMatrixI = new int[2, tempI.Length * 2]; }
                int tempIndex = 0;
                for (int j = 0; j < dataMatrixI.GetLength(1); j++)
                {
                    
                    // Convert.ToInt32 rounds halves to even and throws OverflowException for
                    // values outside int range, which the catch below handles.
                    if (tempIndex < tempI.Length)
                    {
                        // for 10/12-bit DACs must left-justify 
                        int val = Convert.ToInt32(tempI[tempIndex++]);
                        // Shifts left so the part's top bit lines up with bit 13: 12-bit 2047 << 2
                        // gives 8188, 10-bit 511 << 4 gives 8176; the sign of two's-complement
                        // values is kept.
                        if (prodVer.EqualsIgnoreCase("AD9736"))
                        { val <<= 0; }
                        else if (prodVer.EqualsIgnoreCase("AD9735"))
                        { val <<= 2; }
                        else if (prodVer.EqualsIgnoreCase("AD9734"))
                        { val <<= 4; }
                        if (comboBox_interpolation.SelectedIndex == 0)
                        { dataMatrixI[0, j] = val; }
                        else
                        {
                            dataMatrixI[0, j] = val;
                            j++;
                            dataMatrixI[0, j] = val;
                        }
                    }
                    else
                    { dataMatrixI[0, j] = 0; }
                }
                // Returns before the transfer ends; progress, completion and error arrive through
                // the events subscribed in InitializePanelAfterFpgaImageIsLoaded.
                lvdsInterface.DownloadDataVectorAsync(dataMatrixI); //download the data vectors to the LVDS board
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occured while attempting to download vectors into the IXNEBEX:" + "\n\n" + ex.Message,
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Restores controls and restarts the timer, since no completion event will follow
                // a synchronous failure.
                device_DownloadDataVectorAsyncCompleted();
                return;
            }
        }

        private void button_play_Click(object sender, EventArgs e)
        {
            // Playback needs a detected data clock; nothing is changed when it is missing.
            if (!(lvdsInterface.DataClockDetected))
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                button_play.Enabled = false;
                button_download.Enabled = false;
                Cursor = Cursors.WaitCursor;
                // On success pause and stop are enabled; on timeout only play comes back. The
                // finally block re-enables download and resets the cursor even if another
                // exception type escapes.
                lvdsInterface.StartPlayback();
                button_pause.Enabled = true;
                button_stop.Enabled = true;
            }
            catch (TimeoutException tEx)
            {
                MessageBox.Show("A timeout error occured while attempting to start playback!" + "\n\n" + tEx.Message,
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                button_play.Enabled = true;
            }
            finally
            {
                button_download.Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        private void button_pause_Click(object sender, EventArgs e)
        {
            // Pause works only when the interface supports the extended IXNEBEX operations. If it does
            // not, nothing happens and the buttons do not change.
            lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(
            d =>
            {
				d.PausePlayback();
                button_play.Enabled = true;
                button_stop.Enabled = true;
                button_pause.Enabled = false;
            }
            );
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            // If StopPlayback throws, the button states below are left unchanged.
            lvdsInterface.StopPlayback();
            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        private void vectorSelectionBox1_VectorChangeCommitted(IDataVector newSelectedVector)
        {
            // Keeps download enabled only while a real vector, not the none entry, is selected.
            button_download.Enabled = !vectorSelectionBox1.NoneVectorSelected;
        }
    }
}
