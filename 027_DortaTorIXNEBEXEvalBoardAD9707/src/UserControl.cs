/*
 * Lets the user choose a data vector, reorders its sample bits for the attached converter,
 * downloads it through the controller's LVDS interface and drives playback. Committing a vector
 * enables the download button; a download packs the samples with ShiftBits and starts an
 * asynchronous transfer, whose driver events move the progress bar, report errors or finish by
 * re-enabling the controls, and can start playback. A one-second timer polls the data clock
 * frequency and the synchronization mode, and shows the transport buttons only outside Slave mode.
 * InitializePanelAfterFpgaImageIsLoaded must run before any download or playback, because it sets
 * the LVDS interface and subscribes to its events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.Csa;
using DortaTor.IXNEBEX;
using DortaTor.Vector;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.EvalBoard.AD9707
{
    public partial class UserControl : EvalBoardDeviceUserControl
    {
        /// <summary>
        /// Controller given to the constructor; it supplies the converter interface and is queried
        /// for the synchronization mode.
        /// </summary>
        IControllerDevice device;
        /// <summary>
        /// Null until InitializePanelAfterFpgaImageIsLoaded sets it; the download, play, pause,
        /// stop and timer handlers all use it.
        /// </summary>
        ILvds lvdsInterface;
        /// <summary>
        /// ShiftBits checks this name for a part number to choose its final right shift; a name
        /// with none of the checked part numbers keeps the full 14-bit result.
        /// </summary>
        string evalBoardResourceName = System.String.Empty;
        /// <summary>
        /// Last synchronization mode seen by the timer; it starts at the enum's default value, so
        /// the first tick calls the change handler if the device reports anything else.
        /// </summary>
        Interfaces.Enumerations.SynchronizationMode syncMode;

        /// <summary>
        /// Creates a new instance of the AD9707 User Control
        /// </summary>
        /// <param name="ixnebexDevice">The IXNEBEX device</param>
        /// <param name="resourceName">The resource name of the eval board device</param>
        public UserControl(IControllerDevice ixnebexDevice, string resourceName)
        {
            // The designer leaves the whole control disabled, and timer ticks do nothing until the
            // host enables it.
            InitializeComponent();
            this.device = ixnebexDevice;

            // A null or empty name keeps the empty default, so the Contains checks in ShiftBits
            // always get a string.
            if(!String.IsNullOrEmpty(resourceName))
                this.evalBoardResourceName = resourceName;
        }

        /// <summary>
        /// Determine what the valid port configurations are that can be selected.
        /// To work with any FPGA image, return null for this property.
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        {
            get 
            {
                // Builds a new array on each read; each of the three entries uses the same text
                // for file name and display name.
                return new PortConfiguration[]
                {
                     new PortConfiguration() { FileName = "LVCMOS-3.3V (DCO)", DisplayName = "LVCMOS-3.3V (DCO)" },
                     new PortConfiguration() { FileName = "LVCMOS-2.5V (DCO)", DisplayName = "LVCMOS-2.5V (DCO)" },
                     new PortConfiguration() { FileName = "LVCMOS-1.8V (DCO)", DisplayName = "LVCMOS-1.8V (DCO)" }
                };
            }
        }

        /// <summary>
        /// Determine what the array of DataVector objects is to be for the I-Vector. You can always
        /// override the list provided by the base calass if need be.
        /// </summary>
        public override IDataVector[] DataFilesI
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

        List<IDataVector> availableFilesQ = new List<IDataVector>();

        /// <summary>
        /// Determine what the array of DataVector objects is to be for the Q-Vector
        /// </summary>
        public override IDataVector[] DataFilesQ
        {
            get
            {
                // Returns a new array copied from the list on each read.
                return availableFilesQ.ToArray();
            }
            set
            {

            }
        }

        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            // The as-cast yields null when the converter interface is not ILvds; the panel then
            // shows a message and throws NotSupportedException.
            lvdsInterface = device.ConverterInterface as ILvds;

            if (lvdsInterface == null)
            {
                MessageBox.Show("LVDS Converter Interface is not supported by the controller board");
                throw new NotSupportedException("LVDS Converter Interface is not supported by the controller board");
            }

            // These three subscriptions are removed again in Dispose.
            lvdsInterface.DownloadDataVectorAsyncCompleted += new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            lvdsInterface.DownloadDataVectorStatusUpdate += new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
            lvdsInterface.DownloadDataVectorError += new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);

            // Hides play, pause and stop in Slave mode, where the download completion handler
            // starts playback itself.
            device.RunIfType<IDPGControllerDevice>(d =>
            {
                var isIndependentMode = d.SynchronizationMode != Interfaces.Enumerations.SynchronizationMode.Slave;

                this.button_play.Visible = isIndependentMode;
                this.button_pause.Visible = isIndependentMode;
                this.button_stop.Visible = isIndependentMode;
            });
        }

        /// <summary>
        /// Unsubscribing with new delegate instances still works, because delegates compare equal
        /// when target and method match; this stops the driver from calling into a disposed
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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

        /// <summary>
        /// Called from the timer only when the polled mode differs from the stored one; it applies
        /// the same visibility rule as the panel setup.
        /// </summary>
        void device_SynchronizationModeChanged(DortaTor.IXNEBEX.Interfaces.Enumerations.SynchronizationMode newMode)
        {
            var isIndependentMode=newMode!=DortaTor.IXNEBEX.Interfaces.Enumerations.SynchronizationMode.Slave;

            this.button_play.Visible = isIndependentMode;
            this.button_pause.Visible = isIndependentMode;
            this.button_stop.Visible = isIndependentMode;
        }

        #region Transport Graphical Controls

        private void button_download_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            // An empty selection warns and disables download until the next committed vector
            // re-enables it.
            if (vectorSelectionBoxI.SelectedVector.Count() == 0)
            {
                MessageBox.Show("Please select a valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;

                this.Cursor = Cursors.Default;
                return;
            }

            // Every transport control, the vector box and the clock poll stay off until the
            // completion handler or RestoreControlsAfterFailedDownload turns them back on.
            timer_dcoDetect.Enabled = false;
            button_pause.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;
            vectorSelectionBoxI.Enabled = false;

            try
            {
                var data = vectorSelectionBoxI.SelectedVector.Data;
                // Row 0 carries the converted samples and row 1 stays all zeros. A failed
                // conversion or download start lands in the catch, which restores the controls
                // without starting playback.
                var packedData = new int[2, data.Length];

                // Each sample is converted to int and bit-reordered; only row 0 is written.
                for (int i = 0; i < packedData.GetLength(1); i++)
                {
                    packedData[0, i] = ShiftBits(Convert.ToInt32(data[i]));
                }

                // Returns before the transfer ends; the rest of the flow continues in the driver
                // event handlers.
                this.lvdsInterface.DownloadDataVectorAsync(packedData);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                RestoreControlsAfterFailedDownload();
            }
        }

        /// <summary>
        /// Mirrors the low 14 bits of a sample, so input bit n ends at output bit 13 - n, then
        /// shifts right for the smaller parts. Bits above bit 13 are dropped. Example: input 1
        /// gives D13 = 1, placed at bit 13, giving 0x2000; for AD9706 this becomes 0x2000 &gt;&gt;
        /// 2 = 0x800, for AD9704 0x2000 &gt;&gt; 6 = 0x80.
        /// </summary>
        private int ShiftBits(int data)
        {
            const int d0 = 1 << 0x0000;
            const int d1 = 1 << 0x0001;
            const int d2 = 1 << 0x0002;
            const int d3 = 1 << 0x0003;
            const int d4 = 1 << 0x0004;
            const int d5 = 1 << 0x0005;
            const int d6 = 1 << 0x0006;
            const int d7 = 1 << 0x0007;
            const int d8 = 1 << 0x0008;
            const int d9 = 1 << 0x0009;
            const int d10 = 1 << 0x000A;
            const int d11 = 1 << 0x000B;
            const int d12 = 1 << 0x000C;
            const int d13 = 1 << 0x000D; //msb

            // Dk holds input bit 13 - k as 0 or 1.
            int D13 = data & d0;
            int D12 = (data & d1) >> 1;
            int D11 = (data & d2) >> 2;
            int D10 = (data & d3) >> 3;
            int D9 = (data & d4) >> 4;
            int D8 = (data & d5) >> 5;
            int D7 = (data & d6) >> 6;
            int D6 = (data & d7) >> 7;
            int D5 = (data & d8) >> 8;
            int D4 = (data & d9) >> 9;
            int D3 = (data & d10) >> 0x000A;
            int D2 = (data & d11) >> 0x000B;
            int D1 = (data & d12) >> 0x000C;
            int D0 = (data & d13) >> 0x000D;

            int rightShift = 1;
            int returnData = D0; //did not shift
            // Addition binds tighter than <<, so D1 << rightShift + 1 means D1 << (rightShift +
            // 1), and each Dk lands at bit k.
            returnData |= D1 << rightShift;
            returnData |= D2 << rightShift + 1;
            returnData |= D3 << rightShift + 2;
            returnData |= D4 << rightShift + 3;
            returnData |= D5 << rightShift + 4;
            returnData |= D6 << rightShift + 5;
            returnData |= D7 << rightShift + 6;
            returnData |= D8 << rightShift + 7;
            returnData |= D9 << rightShift + 8;
            returnData |= D10 << rightShift + 9;
            returnData |= D11 << rightShift + 10;
            returnData |= D12 << rightShift + 11;
            returnData |= D13 << rightShift + 12;

            //Data here is 14 bit by nature
            if (evalBoardResourceName.Contains("AD9706", true))
            {
                return returnData >> 2;
            }
            else if (evalBoardResourceName.Contains("AD9705", true))
            {
                return returnData >> 4;
            }
            else if (evalBoardResourceName.Contains("AD9704", true))
            {
                return returnData >> 6;
            }
            else
            {
                return returnData;
            }
        }


        private void button_play_Click(object sender, EventArgs e)
        {
            // Playback needs a detected data clock; without one nothing changes.
            if (!this.lvdsInterface.DataClockDetected)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning); 
                return;
            }

            // Only TimeoutException is caught here; other exceptions propagate, which the
            // auto-play path in the completion handler catches. The finally re-enables download in
            // every case.
            try
            {
                button_play.Enabled = false;
                button_download.Enabled = false;
                this.Cursor = Cursors.WaitCursor;

                this.lvdsInterface.StartPlayback();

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
                this.Cursor = Cursors.Default;
            }
        }

        private void button_pause_Click(object sender, EventArgs e)
        {
            // Pause only acts when the LVDS interface also implements
            // IConverterInterfaceIxnebexExtended; otherwise the click changes nothing.
            this.lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d=>
            {
                d.PausePlayback();
                button_play.Enabled = true;
                button_stop.Enabled = true;
                button_pause.Enabled = false;
            });
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            // After stopping, play and download are the only transport actions left.
            this.lvdsInterface.StopPlayback();
            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        #endregion

        #region Driver Control Events Handlers

        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            // The driver may raise this off the UI thread, so the update is marshalled.
            // ProgressBar throws ArgumentOutOfRangeException for values outside Minimum to
            // Maximum, which the designer leaves at 0 to 100.
            if (this.progressBar_downloadProgress.InvokeRequired)
            {
                this.progressBar_downloadProgress.Invoke(new Action(() =>
                {
                    this.progressBar_downloadProgress.Value = percentComplete;
                }));
                return;
            }

            this.progressBar_downloadProgress.Value = percentComplete;
        }

        void device_DownloadDataVectorAsyncCompleted()
        {
            // The driver event calls this. Invoke re-enters it on the UI thread, so all control
            // updates happen there.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(()=>{device_DownloadDataVectorAsyncCompleted();}));
                return;
            }

            // The timer restarts here because the download click turned it off.
            this.Cursor = Cursors.Default;
            this.timer_dcoDetect.Enabled = true;

            // In Slave mode playback starts at once after the download. The return on a missing
            // clock leaves only the lambda, so the controls below are still re-enabled.
            this.device.RunIfType<IDPGControllerDevice>(d =>
            {
                if (d.SynchronizationMode == DortaTor.IXNEBEX.Interfaces.Enumerations.SynchronizationMode.Slave)
                {
                    if (!this.lvdsInterface.DataClockDetected)
                    {
                        MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    try
                    {
                        this.lvdsInterface.StartPlayback();
                    }
                    catch (TimeoutException ex)
                    {
                        MessageBox.Show("A timeout error occurred while attempting to enter slave mode!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            });

            button_play.Enabled = true;
            button_download.Enabled = true;
            vectorSelectionBoxI.Enabled = true;
            // Resets the bar for the next download.
            progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;

            // Popup style is the auto-play flag, toggled by right-clicking play. Any exception
            // from the automatic start is reported to the user.
            if (button_play.FlatStyle == FlatStyle.Popup)
            {
                try
                {
                    // Calls the click handler directly, so it still checks for a data clock and
                    // sets the buttons as a normal click would.
                    button_play_Click(button_play, null);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while attempting to start playback!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    button_play.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Called from the download click's catch on the UI thread and from the driver error event,
        /// which may be on another thread; Invoke re-enters on the UI thread.
        /// </summary>
        private void RestoreControlsAfterFailedDownload()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(RestoreControlsAfterFailedDownload));
                return;
            }

            this.Cursor = Cursors.Default;
            this.timer_dcoDetect.Enabled = true;
            button_play.Enabled = true;
            button_download.Enabled = true;
            vectorSelectionBoxI.Enabled = true;
            progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
        }

        void device_DownloadDataVectorError(Exception ex)
        {
            MessageBox.Show("An error occured while attempting to download the data vector:\n\n" + ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Restore the controls and the timer after a failed download without starting
            // playback.
            RestoreControlsAfterFailedDownload();
        }

        /// <summary>
        /// A right click toggles the auto-play flag; the Click event still handles normal presses.
        /// </summary>
        private void button_play_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (button_play.FlatStyle == FlatStyle.Standard)
                    button_play.FlatStyle = FlatStyle.Popup;
                else
                    button_play.FlatStyle = FlatStyle.Standard;
            }
        }

        /// <summary>
        /// Runs every 1000 ms and does nothing while the control is disabled. Any exception from
        /// reading the frequency or the mode shows 0 Hz, and the mode check is skipped for that
        /// tick when the frequency read fails.
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            if (this.Enabled)
            {
                try
                {
                    this.numericEdit_dataClockFreq.Value = this.lvdsInterface.DataClockFrequency;

                    this.device.RunIfType<IDPGControllerDevice>(d =>
                        {
                            //check current sync mode and call method if it has changed
                            var tmpSyncMode = d.SynchronizationMode;
                            // Comparing with the stored mode means the handler runs only on a
                            // transition; for example, Master followed by Slave hides the
                            // transport buttons once.
                            if (syncMode != tmpSyncMode)
                            {
                                syncMode = tmpSyncMode;
                                device_SynchronizationModeChanged(syncMode);
                            }
                        });
                }
                catch
                {
                    this.numericEdit_dataClockFreq.Value = 0.0;
                }
            }
        }
        #endregion

        private void UserInterface_Load(object sender, EventArgs e)
        {
            // Starts the clock and mode polling as soon as the control loads.
            this.timer_dcoDetect.Enabled = true;
        }

        private void vectorSelectionBoxI_VectorChangeCommitted(IDataVector newSelectedVector)
        {
            // Reads the box's current selection and enables download only when it holds at least
            // one sample.
            this.button_download.Enabled = this.vectorSelectionBoxI.SelectedVector.Count() != 0;
        }
    }
}
