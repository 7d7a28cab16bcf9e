using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.Vector.Common;
using DortaTor.Csa;

namespace DortaTor.IXNEBEX.EvalBoard.AD9963
{
    public partial class UserInterface : EvalBoardDeviceUserControl
    {
        private IControllerDevice device;
        private ILvds lvdsInterface;
        /// <summary>
        /// Last synchronization mode seen by the timer. It starts at the enum's default value, so
        /// the first tick calls device_SynchronizationModeChanged only if the device reports a
        /// different mode.
        /// </summary>
        private SynchronizationMode syncMode;
        private List<IDataVector> availableFilesI = new List<IDataVector>();
        private List<IDataVector> availableFilesQ = new List<IDataVector>();
        private IDataVector noneFile = new NullVector();
        /// <summary>
        /// Substring tests on this name choose both the bit layout in ShiftBits and the marker bit
        /// value in button_download_Click.
        /// </summary>
        private string resourceName; 

        public UserInterface(IControllerDevice ixnebexDevice, string resourceName)
        {
            InitializeComponent();
            this.device = ixnebexDevice;
            this.resourceName = resourceName;
        }

        /// <summary>
        /// Builds a new one-element array on each read, so callers can change it without affecting
        /// later reads.
        /// </summary>
        public override DortaTor.IXNEBEX.Interfaces.PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                PortConfiguration p = new PortConfiguration();
                p.FileName = "LVCMOS-3.3V (DCO)";
                p.DisplayName = "3.3V CMOS";
                return new PortConfiguration[]
                {
                    p
                };
            }
        }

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

        public override IDataVector[] DataFilesQ
        {
            get
            {
                return vectorSelectionBoxQ.DataVectors;
            }
            set
            {
                vectorSelectionBoxQ.DataVectors = value;
            }
        }

        /// <summary>
        /// This should be called after the Contoller Device's control panel has performed an UpdateControls
        /// which means that the Controller Device is done updating/downloading/initializing the board.
        /// </summary>
        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            ///
            /// Get the LVDS Converter Interface from the Controller Device
            /// 
            lvdsInterface = device.ConverterInterface as ILvds;
            // The panel cannot work without the LVDS interface, so it shows a message and throws
            // before any event is subscribed.
            if (lvdsInterface == null)
            {
                MessageBox.Show("LVDS Converter Interface is not supported by the controller board");
                throw new NotSupportedException("LVDS Converter Interface is not supported by the controller board");
            }

            ///
            /// Setup event handlers
            /// 
            
            lvdsInterface.DownloadDataVectorAsyncCompleted += new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            lvdsInterface.DownloadDataVectorStatusUpdate += new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
            lvdsInterface.DownloadDataVectorError += new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);

            // The lambda reads d.SynchronizationMode, so this block applies to
            // IDPGControllerDevice controllers. In Slave mode playback is armed by download
            // completion instead, so play, pause and stop are hidden.
            device.RunIfType<IDPGControllerDevice>(d =>
                {
                    SynchronizationMode mode = d.SynchronizationMode;
                    bool buttonsEnabled = mode != SynchronizationMode.Slave;
                    button_pause.Visible = buttonsEnabled;
                    button_play.Visible = buttonsEnabled;
                    button_stop.Visible = buttonsEnabled;
                }
            );

            ///Set the test mode frame sync mode:
            lvdsInterface.FrameSyncMode = FrameSyncMode.Disabled;

            // The designer leaves this timer disabled, so DCO polling only begins once the
            // interface exists.
            timer_dcoDetect.Enabled = true;
            
        }

        /// <summary>
        /// Unsubscribing with a new delegate of the same target and method removes the earlier one.
        /// lvdsInterface is null if InitializePanelAfterFpgaImageIsLoaded never ran (the FPGA image
        /// did not load), and then there is nothing to unsubscribe.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (lvdsInterface != null)
            {
                lvdsInterface.DownloadDataVectorAsyncCompleted -= new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
                lvdsInterface.DownloadDataVectorStatusUpdate -= new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
                lvdsInterface.DownloadDataVectorError -= new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);
            }
            // Only components owned by the designer container, such as the timer, are disposed
            // here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void device_SynchronizationModeChanged(SynchronizationMode newMode)
        {
            // Shows or hides the same three buttons as InitializePanelAfterFpgaImageIsLoaded, for
            // a mode change found later by the timer.
            bool buttonsEnabled = newMode != SynchronizationMode.Slave;
            button_pause.Visible = buttonsEnabled;
            button_play.Visible = buttonsEnabled;
            button_stop.Visible = buttonsEnabled;
        }

        /// <summary>
        /// May be raised off the UI thread, so the write is marshalled. The designer keeps
        /// ProgressBar's default 0–100 range, and a value outside it makes the setter throw.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            if (progressBar_downloadProgress.InvokeRequired)
            {
                progressBar_downloadProgress.Invoke(() =>
                {
                    progressBar_downloadProgress.Value = percentComplete;
                });
                return;
            }

            progressBar_downloadProgress.Value = percentComplete;
        }

        private void device_DownloadDataVectorAsyncCompleted()
        {
            // Re-enters itself on the UI thread, so everything below runs there.
            if (this.InvokeRequired)
            {
                this.Invoke(() => device_DownloadDataVectorAsyncCompleted());
                return;
            }

            ///
            /// If this is a slave mode controller, the IDPGControllerDevice.SynchronizationMode 
            /// will be Slave. In slave mode, downloading the data vector should also put the 
            /// controller device in 'ready' mode (from where it can be enabled by a SYNC input).
            /// 
            device.RunIfType<IDPGControllerDevice>(d =>
                {
                    // A slave download arms the controller with StartPlayback, but only when a
                    // data clock is present. Without one it warns and arms nothing. The controls
                    // below are restored in either case.
                    if (d.SynchronizationMode == SynchronizationMode.Slave)
                    {
                        if (!lvdsInterface.DataClockDetected)
                        {
                            MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else
                        {
                            try
                            {
                                lvdsInterface.StartPlayback();
                            }
                            catch (TimeoutException ex)
                            {
                                MessageBox.Show("A timeout error occurred while attempting to enter slave mode!\n\n" +
                                    ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                }
            );

            // Brings back the state button_download_Click disabled, apart from pause and stop,
            // which stay off until play succeeds.
            button_play.Enabled = true;
            button_download.Enabled = true;
            vectorSelectionBoxI.Enabled = true;
            vectorSelectionBoxQ.Enabled = true;
            progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
            timer_dcoDetect.Enabled = true;
 
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Resets the same controls as the completion handler but never calls StartPlayback. It is
        /// used by both the error event and the synchronous catch in button_download_Click.
        /// </summary>
        private void RestoreControlsAfterFailedDownload()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(() => RestoreControlsAfterFailedDownload());
                return;
            }

            button_play.Enabled = true;
            button_download.Enabled = true;
            vectorSelectionBoxI.Enabled = true;
            vectorSelectionBoxQ.Enabled = true;
            progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
            timer_dcoDetect.Enabled = true;

            this.Cursor = Cursors.Default;
        }

        private void device_DownloadDataVectorError(Exception ex)
        {

            // The message box appears on whatever thread raised the error; only the control reset
            // below is marshalled.
            MessageBox.Show("An error occured while attempting to download the data vector:\n\n" +
                ex.Message +
                "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, "+
                "or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

            RestoreControlsAfterFailedDownload(); // Re-initialize controls without starting playback

        }


        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            // The designer sets the control's Enabled to false, so nothing is polled until the
            // control is enabled.
            if (this.Enabled)
            {
                try
                {
                    // Shows the data clock frequency once a second. Any exception here, including
                    // one from the mode check, shows 0 Hz instead.
                    numericEdit_DCOfreq.Value = lvdsInterface.DataClockFrequency;
                    device.RunIfType<IDPGControllerDevice>(d =>
                        {
                            SynchronizationMode newMode = d.SynchronizationMode;
                            // Reports a change only on a transition, so button visibility is not
                            // rewritten on every tick.
                            if (this.syncMode != newMode)
                            {
                                this.syncMode = newMode;
                                device_SynchronizationModeChanged(syncMode);
                            }
                        }
                    );
                }
                catch
                {
                    this.numericEdit_DCOfreq.Value = 0;
                }
            }
            
        }

        private void button_download_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            //Make sure at least one data vector was selected
            if (vectorSelectionBoxI.SelectedVector.Count() == 0 && vectorSelectionBoxQ.SelectedVector.Count() == 0)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Download stays disabled until vectorSelectionBox_VectorChangeCommitted sees a
                // real selection again.
                this.button_download.Enabled = false;
                this.Cursor = Cursors.Default;
                return; 
            }

            // Turns off the inputs and the DCO poll for the whole transfer. The completed and
            // error events, or the catch below, turn them back on.
            timer_dcoDetect.Enabled = false;
            button_pause.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;
            vectorSelectionBoxI.Enabled = false;
            vectorSelectionBoxQ.Enabled = false;

            try
            {
                lvdsInterface.LVDSPortWidth = LVDSPortWidth.DualPort;

                double[] dataVectorI = vectorSelectionBoxI.SelectedVector.Data;
                int nDataVI = dataVectorI.Length;

                double[] dataVectorQ = vectorSelectionBoxQ.SelectedVector.Data;
                int nDataVQ = dataVectorQ.Length;

                int maxI = Math.Max(nDataVI, nDataVQ);
                int[,] downloadData = new int[2, maxI * 2];
                // Only the row for the selected bus (0 = TXPORT, 1 = TRXPORT) is filled; the other
                // row stays all zeros. With no selection the index is -1, the array write throws,
                // and control goes to the catch below.
                int indexSF_Bus = comboBox_Bus.SelectedIndex;

                double[] dataBus0;
                double[] dataBus1;
                bool phz = false;

                if (comboBox_TX_QFIRST.SelectedIndex == 0)
                {
                    dataBus0 = dataVectorQ;
                    dataBus1 = dataVectorI;
                    if(comboBox_TXIQ_PHZ.SelectedIndex == 1)
                    {
                        phz = true;
                    }
                }
                else
                {
                    dataBus0 = dataVectorI;
                    dataBus1 = dataVectorQ;
                }

                // The marker bit sits outside the data bits ShiftBits produces. For RevB that is
                // bit 15, above bits 0–11. For the other layouts it is bit 0, which ShiftBits
                // leaves clear.
                int TX_FIRST = 32768;
                if (resourceName.Contains("AD9963 RevB",true))
                {
                    TX_FIRST = 0x8000;
                }
                else
                {
                    TX_FIRST = 0x01;
                }

                for (int i = 0; i < maxI; i++)
                {
                    if (i < dataBus0.Length)
                    {
                        // Convert.ToInt32 rounds halves to even and throws OverflowException
                        // outside the int range, which lands in the catch below. Negative
                        // two's-complement samples keep only their low bits after ShiftBits.
                        downloadData[indexSF_Bus, i * 2] = ShiftBits(Convert.ToInt32(dataBus0[i]));
                    }
                    else
                    {
                        downloadData[indexSF_Bus, i * 2] = 0;
                    }


                    // With phz true the marker goes on the even (first) word of each pair;
                    // otherwise it goes on the odd (second) word below.
                    if (phz)
                    {
                        downloadData[indexSF_Bus, i * 2] = downloadData[indexSF_Bus, i * 2] | TX_FIRST;
                    }

                    if (i < dataBus1.Length)
                    {
                        downloadData[indexSF_Bus, i * 2 + 1] = ShiftBits(Convert.ToInt32(dataBus1[i]));
                    }
                    else
                    {
                        downloadData[indexSF_Bus, i * 2 + 1] = 0;
                    }
                    if (!phz)
                    {
                        downloadData[indexSF_Bus, i * 2 + 1] = downloadData[indexSF_Bus, i * 2 + 1] | TX_FIRST;
                    }
                }

                // Returns once the transfer has started. Completion, progress and errors arrive
                // through the events subscribed in InitializePanelAfterFpgaImageIsLoaded.
                lvdsInterface.DownloadDataVectorAsync(downloadData);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occured while attempting to download vectors into the IXNEBEX:\n\n" +
                    ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                RestoreControlsAfterFailedDownload(); // Re-initialize controls without starting playback
            }
        }

        /// <summary>
        /// Reverses the order of the low sample bits and places them by device. With input 1 (bit 0
        /// only), the AD9961 result is 0x400, RevB gives 0x800 and the default gives 0x1000.
        /// </summary>
        private int ShiftBits(int data)
        {
            int bit0 = data & 0x01;
            int bit1 = (data & 0x02) >> 1;
            int bit2 = (data & 0x04) >> 2;
            int bit3 = (data & 0x08) >> 3;
            int bit4 = (data & 0x10) >> 4;
            int bit5 = (data & 0x20) >> 5;
            int bit6 = (data & 0x40) >> 6;
            int bit7 = (data & 0x80) >> 7;
            int bit8 = (data & 0x100) >> 8;
            int bit9 = (data & 0x200) >> 9;
            int bit10 = (data & 0x400) >> 10;
            int bit11 = (data & 0x800) >> 11;

            int newdata = 0;

            // AD9961 uses only bits 0–9, reversed into positions 10 down to 1. Bits 10 and 11 of
            // the input are dropped, and position 0 stays clear for the marker.
            if (resourceName.Contains("AD9961", true))
            {
                newdata = bit9 << 1;
                newdata = newdata | (bit8 << 2);
                newdata = newdata | (bit7 << 3);
                newdata = newdata | (bit6 << 4);
                newdata = newdata | (bit5 << 5);
                newdata = newdata | (bit4 << 6);
                newdata = newdata | (bit3 << 7);
                newdata = newdata | (bit2 << 8);
                newdata = newdata | (bit1 << 9);
                newdata = newdata | (bit0 << 10);
            }
            else if(resourceName.Contains("AD9963 RevB",true))
            {
                // RevB reverses all 12 bits into positions 11 down to 0.
                newdata = bit11;
                newdata = newdata | (bit10 << 1);
                newdata = newdata | (bit9 << 2);
                newdata = newdata | (bit8 << 3);
                newdata = newdata | (bit7 << 4);
                newdata = newdata | (bit6 << 5);
                newdata = newdata | (bit5 << 6);
                newdata = newdata | (bit4 << 7);
                newdata = newdata | (bit3 << 8);
                newdata = newdata | (bit2 << 9);
                newdata = newdata | (bit1 << 10);
                newdata = newdata | (bit0 << 11);
            }
            else
            {
                // The default layout reverses 12 bits into positions 12 down to 1, leaving bit 0
                // for the 0x01 marker.
                newdata = bit11 << 1;
                newdata = newdata | (bit10 << 2);
                newdata = newdata | (bit9 << 3);
                newdata = newdata | (bit8 << 4);
                newdata = newdata | (bit7 << 5);
                newdata = newdata | (bit6 << 6);
                newdata = newdata | (bit5 << 7);
                newdata = newdata | (bit4 << 8);
                newdata = newdata | (bit3 << 9);
                newdata = newdata | (bit2 << 10);
                newdata = newdata | (bit1 << 11);
                newdata = newdata | (bit0 << 12);
            }
            
            return newdata;
        }

        private void button_play_Click(object sender, EventArgs e)
        {
            // Playback needs the data clock. Without one it only warns, and the buttons are left
            // unchanged.
            if (!lvdsInterface.DataClockDetected)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.",
                    "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                try
                {
                    // Play and download are locked while StartPlayback runs. Pause and stop are
                    // enabled only after it returns without throwing.
                    button_play.Enabled = false;
                    button_download.Enabled = false;
                    this.Cursor = Cursors.WaitCursor;
                    lvdsInterface.StartPlayback();
                    button_pause.Enabled = true;
                    button_stop.Enabled = true;
                }
                catch (TimeoutException ex)
                {
                    MessageBox.Show("A timeout error occurred while attempting to start playback!\n\n" +
                        ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    button_play.Enabled = true; // Enable the play button for another chance
                }
                finally
                {
                    // Download comes back on success, on timeout, or on any other exception, which
                    // is not caught here and propagates after this block.
                    button_download.Enabled = true;
                    this.Cursor = Cursors.Default;
                }
            }
        }
        private void button_pause_Click(object sender, EventArgs e)
        {
            // Pause only works when the interface also implements IConverterInterfaceIxnebexExtended.
            // Otherwise the click does nothing and the buttons keep their state.
            lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d => 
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
            // After stopping, play is the only transport button left enabled. The downloaded
            // vector is not sent again.
            lvdsInterface.StopPlayback();
            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        private void vectorSelectionBox_VectorChangeCommitted(IDataVector newSelectedVector)
        {
            // Enables download when either box holds a non-none selection. The same handler serves
            // both boxes, so newSelectedVector is not read.
            if (!vectorSelectionBoxI.NoneVectorSelected || !vectorSelectionBoxQ.NoneVectorSelected)
            {
                button_download.Enabled = true;
            }
            else
            {
                button_download.Enabled = false;
            }
        }
    }
}
