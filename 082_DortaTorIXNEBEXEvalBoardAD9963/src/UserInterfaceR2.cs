using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.VisaNS;
using DortaTor.IXNEBEX.Hardware.IXNEBEX2;
using
    DortaTor.IXNEBEX.Hardware.DPGIO;
using DortaTor.IXNEBEX.Interfaces.DeviceFiles;

using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Vector.Common;
using DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;

namespace DortaTor.IXNEBEX.EvalBoard.AD9963
{
    public partial class UserInterfaceR2 : IEvalBoardDevice
    {
        /// <summary>
        /// Every download, playback and clock query goes through this device, and its four events
        /// are subscribed in the constructor and released in Dispose.
        /// </summary>
        IHardwareDevice device;
        UsbRaw eval_board;

        /// <summary>
        /// Read only by ShiftBits: a name containing "AD9961" selects the 10-bit mapping, and any
        /// other name selects the 12-bit one.
        /// </summary>
        string resourceName = "";

        PortConfiguration loaded_config;

        public UserInterfaceR2(IHardwareDevice ixnebex_device, string resourceName)
        {
            InitializeComponent();

            device = ixnebex_device;

            this.resourceName = resourceName;            


            if (resourceName != "")
                this.resourceName = resourceName;

            // The same four handlers are removed in Dispose; without that the device would keep a
            // reference to this control and still call into it after disposal.
            device.DownloadDataVectorAsyncCompleted += device_DownloadDataVectorAsyncCompleted;
            device.DownloadDataVectorStatusUpdate += device_DownloadDataVectorStatusUpdate;
            device.DownloadDataVectorError += device_DownloadDataVectorError;
            device.SynchronizationModeChanged += device_SynchronizationModeChanged;
        }

        protected override void Dispose(bool disposing)
        {
            // Handlers are detached before the components are disposed, so no device event reaches
            // controls that are being torn down.
            device.DownloadDataVectorAsyncCompleted -= device_DownloadDataVectorAsyncCompleted;
            device.DownloadDataVectorStatusUpdate -= device_DownloadDataVectorStatusUpdate;
            device.DownloadDataVectorError -= device_DownloadDataVectorError;
            device.SynchronizationModeChanged -= device_SynchronizationModeChanged;

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region IEvalBoard Members

        public override string UID
        {
            get { return ((UsbRaw)eval_board).ResourceName; }
        }

        public override bool CanBlink
        {
            get { return false; }
        }

        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                // The configurations offered depend on the concrete device type: six LVCMOS levels
                // with DCO or SMA clocking for an IXNEBEX2 device, three AD9963 levels for a DPGIO
                // device, and null for any other type, which callers must handle.
                if (device is IXNEBEX2Device)
                    return new PortConfiguration[] {                        
                        new PortConfiguration{FileName = "LVCMOS-3.3V (DCO)", DisplayName = "3.3V"},
                        new PortConfiguration{FileName = "LVCMOS-2.5V (DCO)", DisplayName = "2.5V"},
                        new PortConfiguration{FileName = "LVCMOS-1.8V (DCO)", DisplayName = "1.8V"},
                        new PortConfiguration{FileName = "LVCMOS-3.3V (SMA)", DisplayName = "3.3V (SMA)"},
                        new PortConfiguration{FileName = "LVCMOS-2.5V (SMA)", DisplayName = "2.5V (SMA)"},
                        new PortConfiguration{FileName = "LVCMOS-1.8V (SMA)", DisplayName = "1.8V (SMA)"}
                    };
                else if (device is DPGIODevice)
                {
                    PortConfiguration[] configs = new PortConfiguration[]
                    {
                        new PortConfiguration{FileName = "AD9963 - 3.3V", DisplayName = "3.3V"},
                        new PortConfiguration{FileName = "AD9963 - 2.5V", DisplayName = "2.5V"},
                        new PortConfiguration{FileName = "AD9963 - 1.8V", DisplayName = "1.8V"}
                    };
                    return configs;

                }
                else
                    return null;
            }
        }

        public override PortConfiguration LoadedConfiguration
        {
            set
            {
                // Button visibility is set from the device's current synchronization mode, so the
                // panel matches the mode even if no mode-change event has fired since.
                loaded_config = value;

                //this is for the synchronized mode of operation
                if (device.SynchronizationMode == SynchronizationModeE.SYNCHRONIZED_SLAVE)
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
        /// In synchronized-slave mode playback is started by the download-completion handler rather
        /// than by the user, so play, pause and stop are hidden; any other mode shows them again.
        /// </summary>
        void device_SynchronizationModeChanged(SynchronizationModeE NewMode)
        {
            if (NewMode == SynchronizationModeE.SYNCHRONIZED_SLAVE)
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
        #endregion

        List<DataVector> available_filesI = new List<DataVector>();

        public override DataVector[] DataFilesI
        {
            get
            {
                return available_filesI.ToArray();
            }
            set
            {
                // The current selection is remembered and compared with == against the rebuilt
                // items. Example: with A selected, setting {B, A} keeps A selected, while setting
                // {B} selects NoneFile.
                DataVector old_sel = null;
                if (comboBox_dataVectorI.SelectedItem != null)
                    old_sel = (DataVector)comboBox_dataVectorI.SelectedItem;

                available_filesI.Clear();
                // AddRange throws ArgumentNullException for a null value, and by then the list has
                // already been cleared.
                available_filesI.AddRange(value);
                available_filesI.Add(NoneFile);

                comboBox_dataVectorI.Items.Clear();
                comboBox_dataVectorI.Items.AddRange(available_filesI.ToArray());

                if (old_sel != null)
                {
                    bool found = false;

                    foreach (DataVector df in comboBox_dataVectorI.Items)
                    {
                        if (df == old_sel)
                        {
                            found = true;
                            // Setting SelectedItem from code does not raise
                            // SelectionChangeCommitted, so button_download keeps whatever enabled
                            // state it had.
                            comboBox_dataVectorI.SelectedItem = df;
                            break;
                        }
                    }
                    if (!found)
                        comboBox_dataVectorI.SelectedItem = NoneFile;
                }
                else
                    comboBox_dataVectorI.SelectedItem = NoneFile;
            }
        }


        List<DataVector> available_filesQ = new List<DataVector>();

        public override DataVector[] DataFilesQ
        {
            get
            {
                return available_filesQ.ToArray();
            }
            set
            {
                // Same rebuild as in DataFilesI, applied to the Q list and combo box.
                DataVector old_sel = null;
                if (comboBox_dataVectorQ.SelectedItem != null)
                    old_sel = (DataVector)comboBox_dataVectorQ.SelectedItem;

                available_filesQ.Clear();
                available_filesQ.AddRange(value);
                available_filesQ.Add(NoneFile);

                comboBox_dataVectorQ.Items.Clear();
                comboBox_dataVectorQ.Items.AddRange(available_filesQ.ToArray());

                if (old_sel != null)
                {
                    bool found = false;

                    foreach (DataVector df in comboBox_dataVectorQ.Items)
                    {
                        if (df == old_sel)
                        {
                            found = true;
                            comboBox_dataVectorQ.SelectedItem = df;
                            break;
                        }
                    }
                    if (!found)
                        comboBox_dataVectorQ.SelectedItem = NoneFile;
                }
                else
                    comboBox_dataVectorQ.SelectedItem = NoneFile;
            }
        }


        readonly DataVector NoneFile = new NullVector();

        private void button_download_Click(object sender, EventArgs e)
        {
            //get the data vector
            this.Cursor = Cursors.WaitCursor;
            if (((DataVector)comboBox_dataVectorI.SelectedItem).Count() == 0 && ((DataVector)comboBox_dataVectorQ.SelectedItem).Count() == 0)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;
                this.Cursor = Cursors.Default;
                return;
            }

            // The clock timer and every control that could start another download or playback stay
            // off until the completion or error handler turns them back on.
            timer_dcoDetect.Enabled = false;

            button_pause.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;

            comboBox_dataVectorI.Enabled = false;
            comboBox_dataVectorQ.Enabled = false;

            try
            {
                double[] i = ((DataVector)comboBox_dataVectorI.SelectedItem).Data;
                double[] q = ((DataVector)comboBox_dataVectorQ.SelectedItem).Data;


                  int[,] arb = new int[2,2*Math.Max(i.Length,q.Length)];

                  int pos = 0;

                  int tempPos =  0;

                // Only the selected bus row is filled and the other row stays all zero: index 1
                // (TRXPORT) writes row 1, and index 0 (TXPORT) writes row 0.
                if (comboBox_Bus.SelectedIndex == 1)
                {
                    tempPos = 1;
                }
                else
                {
                    tempPos = 0;
                }

                  // The loop body advances s a second time, so each pass writes columns s and s+1
                  // for one value of pos. The column count is even, so the inner s++ never runs
                  // past the array.
                  for (int s = 0; s < arb.GetLength(1); s++ )
                  {
                      if (comboBox_TX_QFIRST.SelectedIndex ==0)
                      {
                          // Convert.ToInt32 rounds the double to the nearest integer (ties to
                          // even) and throws OverflowException outside the int range, which ends
                          // up in the catch below.
                          if (pos < q.Length)
                              arb[tempPos, s] = ShiftBits(Convert.ToInt32(q[pos]));
                          else
                              arb[tempPos, s] = 0;
                          if (comboBox_TXIQ_PHZ.SelectedIndex == 0)
                              arb[tempPos, s] |= 0x0000;
                          else
                              arb[tempPos, s] |= 0x1;
                          s++;

                          if (pos < i.Length)
                              arb[tempPos, s] = ShiftBits(Convert.ToInt32(i[pos]));
                          else
                              arb[tempPos, s] = 0;



                          if (comboBox_TXIQ_PHZ.SelectedIndex==0)
                              arb[tempPos, s] |= 0x0001;
                          else
                              arb[tempPos, s] |= 0x0000;
                      }
                      else
                      {
                          if (pos < i.Length)
                              arb[tempPos, s] = ShiftBits(Convert.ToInt32(i[pos]));
                          else
                              arb[tempPos, s] = 0;

                          if (comboBox_TXIQ_PHZ.SelectedIndex==0)
                              arb[tempPos, s] |= 0x0001;
                          else
                              arb[tempPos, s] |= 0x0000;
                          s++;
                           if (pos < q.Length)
                               arb[tempPos, s] = ShiftBits(Convert.ToInt32(q[pos]));
                           else
                               arb[tempPos, s] = 0;

                           if (comboBox_TXIQ_PHZ.SelectedIndex == 0)
                              arb[tempPos, s] |= 0x0000;
                          else
                               arb[tempPos, s] |= 0x0001;

                      }
                      pos++;
                  }
                  // The call returns before the transfer ends; progress, completion and errors
                  // arrive later through the subscribed device events.
                  device.DownloadDataVectorAsyncInt2D(arb, false);

            }
            catch (Exception ex)
            {
                // Only failures while building the pattern or starting the call land here; errors
                // reported later by the device go to device_DownloadDataVectorError.
                MessageBox.Show("An error occured while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A failure while building the pattern restores the cursor, buttons and timer
                // without starting playback.
                RestoreControlsAfterFailedDownload();
            }
        }

        /// <summary>
        /// Reverses the sample's bit order and moves it up by one, leaving bit 0 for the phase
        /// flag. For an AD9961 resource name the low 10 bits are used (bit 0 goes to bit 10, bit 9
        /// to bit 1); otherwise the low 12 bits are used (bit 0 goes to bit 12, bit 11 to bit 1).
        /// </summary>
        private int ShiftBits(int data)
            {
            if (resourceName.Contains("AD9961"))
            {
                // Higher bits are dropped. Example: 1 gives 1024 and 512 gives 2; a negative value
                // uses its two's-complement low bits, so -1 gives 0x7FE.
                int d0 = data & 1;
                int d1 = (data & 2) >> 1;
                int d2 = (data & 4) >> 2;
                int d3 = (data & 8) >> 3;
                int d4 = (data & 16) >> 4;
                int d5 = (data & 32) >> 5;
                int d6 = (data & 64) >> 6;
                int d7 = (data & 128) >> 7;
                int d8 = (data & 256) >> 8;
                int d9 = (data & 512) >> 9;

                int val = 0;
                val = d9 << 1;
                val |= d8 << 2;
                val |= d7 << 3;
                val |= d6 << 4;
                val |= d5 << 5;
                val |= d4 << 6;
                val |= d3 << 7;
                val |= d2 << 8;
                val |= d1 << 9;
                val |= d0 << 10;

                return val;
            }
            else
            {

                // Example: 1 gives 4096 (1 << 12) and 2048 gives 2; -1 gives 0x1FFE.
                int d0 = data & 1;
                int d1 = (data & 2) >> 1;
                int d2 = (data & 4) >> 2;
                int d3 = (data & 8) >> 3;
                int d4 = (data & 16) >> 4;
                int d5 = (data & 32) >> 5;
                int d6 = (data & 64) >> 6;
                int d7 = (data & 128) >> 7;
                int d8 = (data & 256) >> 8;
                int d9 = (data & 512) >> 9;
                int d10 = (data & 1024) >> 10;
                int d11 = (data & 2048) >> 11;

                int val = 0;
                val = d11 << 1;
                val |= d10 << 2;
                val |= d9 << 3;
                val |= d8 << 4;
                val |= d7 << 5;
                val |= d6 << 6;
                val |= d5 << 7;
                val |= d4 << 8;
                val |= d3 << 9;
                val |= d2 << 10;
                val |= d1 << 11;
                val |= d0 << 12;

                return val;
            }
        }

        private void button_play_Click(object sender, EventArgs e)
        {
            // Playback needs a detected data clock; without one no control changes and the user is
            // only warned.
            if (!device.DataClockDetected)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                button_play.Enabled = false;
                button_download.Enabled = false;
                this.Cursor = Cursors.WaitCursor;

                // On success only pause and stop are enabled, and play stays off until pause or
                // stop. A TimeoutException re-enables play. Any other exception leaves the method
                // after the finally block, and the completion handler's auto-play path catches it
                // there.
                device.StartPlayback();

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
                // Download is re-enabled on every outcome, success included, so a new pattern can
                // be loaded during playback.
                button_download.Enabled = true;
                this.Cursor = Cursors.Default;
            }
        }

        private void button_pause_Click(object sender, EventArgs e)
        {
            // After a pause the user can resume with play or stop; pause itself stays off until
            // play succeeds again.
            device.PausePlayback();

            button_play.Enabled = true;
            button_stop.Enabled = true;
            button_pause.Enabled = false;
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            // After stop only play is offered.
            device.StopPlayback();

            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        void thread_process_data()
        {
            // Builds a double-valued pattern with process_data, downloads it, then sets the play
            // start address to zero.
            double[,] arb = process_data(true);
                        
            device.DownloadDataVectorAsyncDouble2D(arb, false);

            device.PlayStartAddress = 0;
        }

        double[,] process_data(bool reportProgress)
        {

            // Returns an empty 0-by-0 array whatever reportProgress is, so Data and
            // thread_process_data both get no samples.
            return new double[0,0];
        }

        public override double[,] Data
        {
            get
            {
                return process_data(false);
            }
        }


        void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            // Status events may be raised on a worker thread, so the value is marshaled to the UI
            // thread when required.
            if (progressBar_downloadProgress.InvokeRequired)
                progressBar_downloadProgress.Invoke((MethodInvoker)delegate
                {
                    progressBar_downloadProgress.Value = percentComplete;
                });
            else
                progressBar_downloadProgress.Value = percentComplete;
        }

        /// <summary>
        /// Runs when the device finishes the asynchronous download, possibly off the UI thread. It
        /// restores the cursor and the controls that button_download_Click disabled, resets the
        /// progress bar, and may start playback.
        /// </summary>
        void device_DownloadDataVectorAsyncCompleted()
        {
            if (this.InvokeRequired)
                this.Invoke((MethodInvoker)delegate() { this.Cursor = Cursors.Default; });
            else
                this.Cursor = Cursors.Default;

            // A synchronized slave has no visible play button, so playback starts here once the
            // data clock is present. A timeout is reported, and the controls are still restored
            // below.
            if (device.SynchronizationMode == SynchronizationModeE.SYNCHRONIZED_SLAVE)
            {
                if (!device.DataClockDetected)
                {
                    MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                try
                {
                    device.StartPlayback();
                }
                catch (TimeoutException ex)
                {
                    MessageBox.Show("A timeout error occured while attempting to enter slave mode!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            if (button_play.InvokeRequired)
                button_play.Invoke((MethodInvoker)delegate
                {
                    button_play.Enabled = true;
                });
            else
                button_play.Enabled = true;

            if (button_download.InvokeRequired)
                button_download.Invoke((MethodInvoker)delegate
                {
                    button_download.Enabled = true;
                });
            else
                button_download.Enabled = true;

            if (comboBox_dataVectorI.InvokeRequired)
                comboBox_dataVectorI.Invoke((MethodInvoker)delegate
                {
                    comboBox_dataVectorI.Enabled = true;
                });
            else
                comboBox_dataVectorI.Enabled = true;

            if (comboBox_dataVectorQ.InvokeRequired)
                comboBox_dataVectorQ.Invoke((MethodInvoker)delegate
                {
                    comboBox_dataVectorQ.Enabled = true;
                });
            else
                comboBox_dataVectorQ.Enabled = true;

            if (progressBar_downloadProgress.InvokeRequired)
                progressBar_downloadProgress.Invoke((MethodInvoker)delegate
                {
                    progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
                });
            else
                progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;


            // A Popup-style play button, set by right-clicking, means start automatically. The
            // play handler runs on the UI thread through Invoke, and any exception it lets through
            // is reported here with play re-enabled.
            if (button_play.FlatStyle == FlatStyle.Popup)
            {
                try
                {
                    this.Invoke((MethodInvoker)delegate()
                    {
                        button_play_Click(button_play, null);
                    });
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occured while attempting to start playback!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Invoke((MethodInvoker)delegate() { button_play.Enabled = true; });
                }
            }

            // The clock timer comes back on last, after any auto-play attempt.
            this.Invoke((MethodInvoker)delegate()
            {
                timer_dcoDetect.Enabled = true;
            });
        }

        /// <summary>
        /// Errors from the device restore the controls as a normal completion does, but start no
        /// playback.
        /// </summary>
        void device_DownloadDataVectorError(Exception ex)
        {
            MessageBox.Show("An error occured while attempting to download the data vector:\n\n" + ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

            RestoreControlsAfterFailedDownload();
        }

        /// <summary>
        /// Shared by the build-failure path and the device error path. Off the UI thread it reruns
        /// itself through Invoke and returns, so the lines below always run on the UI thread. Pause
        /// and stop stay disabled as the download click left them.
        /// </summary>
        private void RestoreControlsAfterFailedDownload()
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)RestoreControlsAfterFailedDownload);
                return;
            }
            this.Cursor = Cursors.Default;
            button_play.Enabled = true;
            button_download.Enabled = true;
            comboBox_dataVectorI.Enabled = true;
            comboBox_dataVectorQ.Enabled = true;
            progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
            timer_dcoDetect.Enabled = true;
        }

        private void button_play_MouseUp(object sender, MouseEventArgs e)
        {
            // Right-click toggles between Standard and Popup, and any other style becomes Standard
            // on the first toggle. The completion handler reads Popup as the signal to start
            // playback automatically.
            if (e.Button == MouseButtons.Right)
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
        /// Fires every 1000 ms while the timer is on and skips the query when the panel itself is
        /// disabled. Any exception from the device is shown as 0 Hz.
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            if (this.Enabled)
            {
                try
                {
                    numericEdit_dataClockFreq.Value = device.DataClockFrequency;
                }
                catch (Exception)
                {
                    numericEdit_dataClockFreq.Value = 0;
                }
            }
        }

        private void UserInterface_Load(object sender, EventArgs e)
        {
            // The defaults are bus TXPORT (row 0), order "I First" and phase "High = I". A DPGIO
            // device has no bus choice, so the selector and its label are hidden and row 0 is
            // kept.
            timer_dcoDetect.Enabled = true;
            comboBox_Bus.SelectedIndex = 0;
            comboBox_TX_QFIRST.SelectedIndex = 1;
            comboBox_TXIQ_PHZ.SelectedIndex = 0;

            if (device is DPGIODevice)
            {
                comboBox_Bus.Visible = false;
                label6.Visible = false;

                comboBox_Bus.SelectedIndex = 0;
            }
        }

        private void comboBox_dataVectorI_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }

        private void comboBox_dataVectorQ_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }

        private void comboBox_dataVectorI_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (((DataVector)comboBox_dataVectorI.SelectedItem).Count() == 0 && ((DataVector)comboBox_dataVectorQ.SelectedItem).Count() == 0)
            {
                button_download.Enabled = false;
                return;
            }

            button_download.Enabled = true;
        }

        private void comboBox_dataVectorQ_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (((DataVector)comboBox_dataVectorI.SelectedItem).Count() == 0 && ((DataVector)comboBox_dataVectorQ.SelectedItem).Count() == 0)
            {
                button_download.Enabled = false;
                return;
            }

            button_download.Enabled = true;
        }
    }
}
