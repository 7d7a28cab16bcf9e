/*
 * Provides a Windows Forms control that drives one DAC evaluation board through an IHardwareDevice
 * pattern generator. The user picks a data vector, Download converts each sample with ShiftBits
 * and sends it to the device, and Play, Pause and Stop then control playback. Device events for
 * progress, completion, errors and synchronization mode may arrive off the UI thread, so most
 * handlers marshal control updates through Invoke. Controls are disabled while a download runs and
 * re-enabled by the completion or error path, and a timer polls the data clock frequency except
 * during downloads. In slave synchronization mode the playback buttons are hidden and a finished
 * download starts playback itself.
 */
using DortaTor.Vector.Common;
using NationalInstruments.UI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9707
{
	/// <summary>
	/// Implements IEvalBoardDevice for the AD9707 board family; RevA.GenerateUI creates it from the
	/// pattern generator and the board's VISA resource name.
	/// </summary>
	public class IXNEBEX2UserInterface : IEvalBoardDevice
	{
        // hardware connection strings
        string eval_board_resourceName = "";

		/// <summary>
		/// Pattern generator that receives downloads and playback commands; its events are
		/// subscribed in the constructor and removed in Dispose.
		/// </summary>
		IHardwareDevice device;
        NationalInstruments.VisaNS.UsbRaw eval_board;
        PortConfiguration loaded_config = null;


        /// <summary>
        /// InitializeComponent runs first so the buttons and timer exist before any device event
        /// handler, subscribed at the end, can touch them.
        /// </summary>
        public IXNEBEX2UserInterface(IHardwareDevice ixnebex_device, string resourceName)
		{
			InitializeComponent();
			// get target device
			this.device = ixnebex_device;
            // An empty resource name opens no USB session; UID is then empty.
            if (resourceName != "")
            {
                this.eval_board = new NationalInstruments.VisaNS.UsbRaw(resourceName);
                this.eval_board_resourceName = resourceName;
            }


			// These handlers may be raised from a non-UI thread, which is why most of them check
			// InvokeRequired before touching controls.
			this.device.DownloadDataVectorAsyncCompleted+=new HardwareDeviceTypes.DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            this.device.DownloadDataVectorStatusUpdate+=new HardwareDeviceTypes.DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
			this.device.DownloadDataVectorError+=new HardwareDeviceTypes.DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);
            this.device.SynchronizationModeChanged+=new HardwareDeviceTypes.SynchronizationModeEventHandler(device_SynchronizationModeChanged);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // Removing with a newly built delegate works because delegate equality compares target
            // and method; the handlers are detached whether or not disposing is true, so the
            // device stops calling into this control.
            this.device.DownloadDataVectorAsyncCompleted-=new HardwareDeviceTypes.DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            this.device.DownloadDataVectorStatusUpdate -= new HardwareDeviceTypes.DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
			this.device.DownloadDataVectorError-=new HardwareDeviceTypes.DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);
            this.device.SynchronizationModeChanged-=new HardwareDeviceTypes.SynchronizationModeEventHandler(device_SynchronizationModeChanged);
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Also read by ShiftBits, which picks the sample bit width from substrings of this name.
        /// </summary>
        public override string UID
        {
            get { return this.eval_board_resourceName; } 
        }

        public override bool CanBlink
        {
            get { return false; }
        }

        /// <summary>
        /// A new array is built on each read; FileName and DisplayName carry the same text for each
        /// of the three entries.
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        {
            get { return new PortConfiguration[]{
                new PortConfiguration(){FileName = "LVCMOS-3.3V (DCO)", DisplayName = "LVCMOS-3.3V (DCO)"},
                new PortConfiguration(){FileName = "LVCMOS-2.5V (DCO)", DisplayName = "LVCMOS-2.5V (DCO)"},
                new PortConfiguration(){FileName = "LVCMOS-1.8V (DCO)", DisplayName = "LVCMOS-1.8V (DCO)"}
            }; }
        }
        /// <summary>
        /// Set-only: stores the configuration and applies the same visibility rule as
        /// device_SynchronizationModeChanged, hiding Play, Pause and Stop in slave mode because
        /// there the download completion handler starts playback itself.
        /// </summary>
        public override PortConfiguration LoadedConfiguration
        {
            set 
            {
                this.loaded_config = value;

                if (this.device.SynchronizationMode == HardwareDeviceTypes.SynchronizationModeE.SYNC_SLAVE)
                {
                    button_play.Visible = false;
                    button_pause.Visible = false;
                    button_stop.Visible = false;
                    return;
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
        /// Keeps the playback buttons hidden in SYNC_SLAVE and shown in every other mode.
        /// </summary>
        void device_SynchronizationModeChanged(HardwareDeviceTypes.SynchronizationModeE NewMode)
        {
            if (NewMode == HardwareDeviceTypes.SynchronizationModeE.SYNC_SLAVE)
            {
                button_play.Visible = false;
                button_pause.Visible = false;
                button_stop.Visible = false;
                return;
            }
            else
            {
                button_play.Visible = true;
                button_pause.Visible = true;
                button_stop.Visible = true;
            }
        }

        /// <summary>
        /// DataFilesQ returns a new array copied from this list on each read, so callers cannot
        /// change the list through it.
        /// </summary>
        List<DataVector> available_filesQ = new List<DataVector>();
        /// <summary>
        /// The I-channel vectors live in the selection box, so getting and setting pass straight
        /// through to it.
        /// </summary>
        public override DataVector[] DataFilesI
        {
            get { return this.vectorSelectionBoxI.DataVectors; }
            set { this.vectorSelectionBoxI.DataVectors = value;}
        }
        public override DataVector[] DataFilesQ
        {
            get { return available_filesQ.ToArray(); }
            set { }
        }
        #region Control Events
        /// <summary>
        /// Starts the download of the selected vector; on success the controls stay disabled and
        /// the wait cursor stays until device_DownloadDataVectorAsyncCompleted or
        /// device_DownloadDataVectorError restores them.
        /// </summary>
        private void button_download_Click(object sender, System.EventArgs e)
		{
			Cursor = Cursors.WaitCursor;


            // With no samples selected the Download button is disabled;
            // vectorSelectionBoxI_VectorChangeCommitted enables it again once a non-empty vector
            // is committed.
            if (vectorSelectionBoxI.SelectedVector.Count() == 0)
            {
                MessageBox.Show("Please select a valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;
                Cursor = Cursors.Default;
                return;
            }



			// Disable DCO Detect
			timer_dcoDetect.Enabled = false;

			// Disable all buttons during the download
			button_pause.Enabled = false;
			button_play.Enabled = false;
			button_stop.Enabled = false;
			button_download.Enabled = false;
			this.vectorSelectionBoxI.Enabled = false;

			// Exceptions thrown while converting or starting the download are caught here; errors
			// the device raises later arrive through device_DownloadDataVectorError instead.
			try
			{

				// Start the process
                double[] files_to_send = vectorSelectionBoxI.SelectedVector.Data;

                //convert the data types
                int[,] data = new int[2,files_to_send.Length];

                // Only row 0 is filled; row 1 keeps its default zeros. Convert.ToInt32 rounds each
                // double to the nearest integer (ties to even), and a value outside the int range
                // throws OverflowException, which the catch below reports.
                for(int i = 0; i < data.GetLength(1); i++)
                    data[0, i] = ShiftBits(Convert.ToInt32( files_to_send[i]));

                // Progress and completion are reported through the device events subscribed in the
                // constructor, not by this call.
                device.DownloadDataVectorAsyncInt2D(data, false);

			}
			catch(Exception except)
			{
				
				MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + except.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Re-enables the controls and the clock timer after a failure, without starting
				// playback.
				RestoreControlsAfterFailedDownload();
			}
		}

        /// <summary>
        /// Reverses the bit order to match the DAC eval board labeling scheme
        /// </summary>
        private int ShiftBits(int data)
        {
            int output = 0;

            // Each letter holds one input bit, A the least significant through N at bit 13; bits
            // 14 and up, including the sign bit of negative input, are dropped.
            int A = (data & 0x1);
            int B = (data & 0x2) >> 1;
            int C = (data & 0x4) >> 2;
            int D = (data & 0x8) >> 3;
            int E = (data & 0x10) >> 4;
            int F = (data & 0x20) >> 5;
            int G = (data & 0x40) >> 6;
            int H = (data & 0x80) >> 7;
            int I = (data & 0x100) >> 8;
            int J = (data & 0x200) >> 9;
            int K = (data & 0x400) >> 10;
            int L = (data & 0x800) >> 11;
            int M = (data & 0x1000) >> 12;
            int N = (data & 0x2000) >> 13;

            // The bits are written back mirrored, N to bit 0 and A to bit 13. Example: input 1
            // (only A) gives 0x2000 = 8192, and input 3 gives 0x3000 = 12288.
            output = N;
            output |= (M << 1);
            output |= (L << 2);
            output |= (K << 3);
            output |= (J << 4);
            output |= (I << 5);
            output |= (H << 6);
            output |= (G << 7);
            output |= (F << 8);
            output |= (E << 9);
            output |= (D << 10);
            output |= (C << 11);
            output |= (B << 12);
            output |= (A << 13);

            //for lower resolution boards, shift them appropriately...
            if (this.eval_board_resourceName.Contains("AD9706"))
                return output >> 2;
            else if (this.eval_board_resourceName.Contains("AD9705"))
                return output >> 4;
            else if (this.eval_board_resourceName.Contains("AD9704"))
                return output >> 6;

            // Reached when no board name matched, as for an AD9707 resource or an empty name, so
            // all 14 bits are kept. For the matched names the mirrored value is shifted right by
            // 2, 4 or 6: input 3 gives 12288 >> 4 = 768 on an AD9705 name.
            return output;
        }

		/// <summary>
		/// Refuses to start without a detected data clock. Only a TimeoutException is handled here;
		/// any other exception from StartPlayback propagates to the caller after the finally block
		/// has re-enabled Download and reset the cursor, and the auto-play path in
		/// device_DownloadDataVectorAsyncCompleted reports it.
		/// </summary>
		private void button_play_Click(object sender, System.EventArgs e)
		{
            if (!device.DataClockDetected)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

			try
			{
                this.button_play.Enabled = false;
                this.button_download.Enabled = false;
				Cursor = Cursors.WaitCursor;
				device.StartPlayback();
				// Pause and Stop are enabled only after StartPlayback returns without throwing.
				button_pause.Enabled = true;
				button_stop.Enabled = true;
			}
			catch(TimeoutException timeout)
			{
				MessageBox.Show("A timeout error occured while attempting to start playback!\n\n" + timeout.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				button_play.Enabled = true;
			}
			finally
			{
                this.button_download.Enabled = true;
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Pause leaves Stop enabled and lets Play resume; neither Pause nor Stop catches
		/// exceptions from the device.
		/// </summary>
		private void button_pause_Click(object sender, System.EventArgs e)
		{
			device.PausePlayback();
			button_play.Enabled = true;
			button_stop.Enabled = true;
			button_pause.Enabled = false;
		}

		/// <summary>
		/// After Stop only Play stays enabled.
		/// </summary>
		private void button_stop_Click(object sender, System.EventArgs e)
		{
			device.StopPlayback();
			button_pause.Enabled = false;
			button_play.Enabled = true;
			button_stop.Enabled = false;
		}
        #endregion



        #region Thread Methods
        /// <summary>
        /// Builds the sample array with progress reporting, starts the double-valued download, then
        /// sets PlayStartAddress to 0 right after starting it rather than in the completion
        /// handler.
        /// </summary>
        private void thread_process_data()
        {
            double[,] data = process_data(true);
            device.DownloadDataVectorAsyncDouble2D(data, false);
            
            device.PlayStartAddress = 0;
        }

        /// <summary>
        /// Process Data
        /// </summary>
        /// <param name="reportProgress">Report progress (periodically updates progress bar)</param>
        /// <returns>Data in convenient format for IXNEBEX download</returns>
        private double[,] process_data(bool reportProgress)
        {
            // Returns an empty 0-by-0 array whatever reportProgress is.
            return new double[0,0];
        }
        #endregion

        #region Properties

        /// <summary>
        /// Recomputed on every read via process_data with progress reporting off.
        /// </summary>
        public override double[,] Data
        {
            get { return process_data(false); }
        }

        #endregion

        #region IXNEBEXDevice events
        /// <summary>
        /// percentComplete is assigned unchanged; ProgressBar.Value throws
        /// ArgumentOutOfRangeException outside Minimum to Maximum, which the designer leaves at the
        /// defaults 0 and 100.
        /// </summary>
        void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            if (this.progressBar_downloadProgress.InvokeRequired)
                this.progressBar_downloadProgress.Invoke(new MethodInvoker(delegate
                {
                    this.progressBar_downloadProgress.Value = percentComplete;
                }));
            else
                this.progressBar_downloadProgress.Value = percentComplete;
        }

        /// <summary>
        /// Resets the cursor and restarts clock polling on the UI thread, starts playback itself in
        /// slave mode, re-enables Play, Download and the vector box, clears the progress bar, and
        /// last triggers auto-play if it is armed. Pause and Stop stay disabled until playback
        /// starts.
        /// </summary>
        void device_DownloadDataVectorAsyncCompleted()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    this.Cursor = Cursors.Default;
                }));

                this.Invoke(new MethodInvoker(delegate
                {
                    this.timer_dcoDetect.Enabled = true;
                }));
            }
            else
            {
                this.Cursor = Cursors.Default;
                this.timer_dcoDetect.Enabled = true;
            }

            // In slave mode the playback buttons are hidden, so this is the only path that starts
            // playback; without a detected data clock it only warns.
            if (this.device.SynchronizationMode == HardwareDeviceTypes.SynchronizationModeE.SYNC_SLAVE)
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
                    MessageBox.Show("A timeout error occurred while attempting to enter slave mode!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }

          
            // Each control is checked separately, so this works whether the device raises the
            // event on the UI thread or not.
            if (this.button_play.InvokeRequired)
                this.button_play.Invoke(new MethodInvoker(delegate { this.button_play.Enabled = true; }));
            else
                this.button_play.Enabled = true;

            if (this.button_download.InvokeRequired)
                this.button_download.Invoke(new MethodInvoker(delegate { this.button_download.Enabled = true; }));
            else
                this.button_download.Enabled = true;


            if (this.vectorSelectionBoxI.InvokeRequired)
                this.vectorSelectionBoxI.Invoke(new MethodInvoker(delegate { this.vectorSelectionBoxI.Enabled = true; }));
            else
                this.vectorSelectionBoxI.Enabled = true;

            // Resetting to Minimum leaves the bar empty for the next download.
            if (this.progressBar_downloadProgress.InvokeRequired)
                this.progressBar_downloadProgress.Invoke(new MethodInvoker(delegate
                {
                    this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
                }));
            else
                this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;

            // A Popup flat style is the auto-play flag set by right-clicking Play. Any failure of
            // the automatic start is reported to the user.
            if (this.button_play.FlatStyle == System.Windows.Forms.FlatStyle.Popup)
                try
                {
                    // Control.Invoke rethrows an exception from the delegate on this thread, so
                    // non-timeout errors from button_play_Click reach the catch below. Passing
                    // null event args works because button_play_Click does not read them.
                    this.Invoke(new MethodInvoker(delegate
                    {
                        button_play_Click(button_play, null);
                    }));
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occured while attempting to start playback!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Invoke(new MethodInvoker(delegate { this.button_play.Enabled = true; }));
                }
            
        }

        /// <summary>
        /// Called off the UI thread, it re-invokes itself through Invoke and returns, so the body
        /// below always runs on the UI thread. Unlike the completion handler it never starts
        /// playback and leaves Pause and Stop disabled as the download click left them.
        /// </summary>
        private void RestoreControlsAfterFailedDownload()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(RestoreControlsAfterFailedDownload));
                return;
            }
            this.Cursor = Cursors.Default;
            this.timer_dcoDetect.Enabled = true;
            this.button_play.Enabled = true;
            this.button_download.Enabled = true;
            this.vectorSelectionBoxI.Enabled = true;
            this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
        }

        void device_DownloadDataVectorError(Exception ex)
        {
            // After reporting the error, the controls are restored without starting playback.
            MessageBox.Show("An error occured while attempting to download the data vector:\n\n" + ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            RestoreControlsAfterFailedDownload();
        }
        #endregion

        /// <summary>
        /// Only a right-click toggles: Standard becomes Popup, and Popup or any other style becomes
        /// Standard.
        /// </summary>
        private void button_play_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Right)
                return;

            if (button_play.FlatStyle == System.Windows.Forms.FlatStyle.Standard)
                button_play.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            else
                button_play.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
        }

        /// <summary>
        /// Runs every 1000 ms while the timer is on, but reads nothing while the control is
        /// disabled, as GenerateUI leaves it. Any exception from the device shows 0 Hz, and the
        /// indicator's range coerces negative readings to 0.
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, System.EventArgs e)
        {
            if (this.Enabled)
            {
                try
                {
                    numericEdit_dataClockFreq.Value = device.DataClockFrequency;
                }
                catch (Exception)
                {
                    numericEdit_dataClockFreq.Value = 0.0;
                }
            }
        }

        /// <summary>
        /// Polling starts when the control loads; button_download_Click turns it off during
        /// downloads and the completion and failure paths turn it back on.
        /// </summary>
        private void UserInterface_Load(object sender, EventArgs e)
        {
            this.timer_dcoDetect.Enabled = true;
        }

        /// <summary>
        /// The committed vector argument is not used; the button state follows the selection box's
        /// current SelectedVector.
        /// </summary>
        private void vectorSelectionBoxI_VectorChangeCommitted(DataVector NewSelectedVector)
        {
            if (this.vectorSelectionBoxI.SelectedVector.Count() == 0)
                button_download.Enabled = false;
            else
                button_download.Enabled = true;
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_stop;
        private System.Windows.Forms.Button button_download;
        private System.Windows.Forms.Button button_pause;
        private System.Windows.Forms.Button button_play;
        private System.Windows.Forms.ProgressBar progressBar_downloadProgress;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_dataClockFreq;
        private System.Windows.Forms.Timer timer_dcoDetect;
        private DortaTor.IXNEBEX.Interfaces.VectorSelectionBox vectorSelectionBoxI;

        /// <summary>
        /// Play, Pause, Stop and Download start disabled; Download is enabled by a non-empty
        /// selection and Play by a finished download.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IXNEBEX2UserInterface));
            this.button_stop = new System.Windows.Forms.Button();
            this.button_download = new System.Windows.Forms.Button();
            this.button_pause = new System.Windows.Forms.Button();
            this.button_play = new System.Windows.Forms.Button();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label9 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.numericEdit_dataClockFreq = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.vectorSelectionBoxI = new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_dataClockFreq)).BeginInit();
            this.SuspendLayout();
            // 
            // button_stop
            // 
            this.button_stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_stop.Enabled = false;
            this.button_stop.Image = ((System.Drawing.Image)(resources.GetObject("button_stop.Image")));
            this.button_stop.Location = new System.Drawing.Point(467, 42);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 40;
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);
            // 
            // button_download
            // 
            this.button_download.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_download.Enabled = false;
            this.button_download.Image = ((System.Drawing.Image)(resources.GetObject("button_download.Image")));
            this.button_download.Location = new System.Drawing.Point(359, 42);
            this.button_download.Name = "button_download";
            this.button_download.Size = new System.Drawing.Size(30, 30);
            this.button_download.TabIndex = 37;
            this.button_download.UseVisualStyleBackColor = true;
            this.button_download.Click += new System.EventHandler(this.button_download_Click);
            // 
            // button_pause
            // 
            this.button_pause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_pause.Enabled = false;
            this.button_pause.Image = ((System.Drawing.Image)(resources.GetObject("button_pause.Image")));
            this.button_pause.Location = new System.Drawing.Point(431, 42);
            this.button_pause.Name = "button_pause";
            this.button_pause.Size = new System.Drawing.Size(30, 30);
            this.button_pause.TabIndex = 39;
            this.button_pause.UseVisualStyleBackColor = true;
            this.button_pause.Click += new System.EventHandler(this.button_pause_Click);
            // 
            // button_play
            // 
            this.button_play.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_play.Enabled = false;
            this.button_play.Image = ((System.Drawing.Image)(resources.GetObject("button_play.Image")));
            this.button_play.Location = new System.Drawing.Point(395, 42);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(30, 30);
            this.button_play.TabIndex = 38;
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);
            this.button_play.MouseUp += new System.Windows.Forms.MouseEventHandler(this.button_play_MouseUp);
            // 
            // progressBar_downloadProgress
            // 
            this.progressBar_downloadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(234, 48);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 42;
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(126, 51);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(102, 13);
            this.label9.TabIndex = 41;
            this.label9.Text = "Download Progress:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(4, 6);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 13);
            this.label1.TabIndex = 43;
            this.label1.Text = "Data Vector:";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(4, 34);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(116, 13);
            this.label3.TabIndex = 47;
            this.label3.Text = "Data Clock Frequency:";
            // 
            // numericEdit_dataClockFreq
            // 
            this.numericEdit_dataClockFreq.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.numericEdit_dataClockFreq.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_dataClockFreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericEdit_dataClockFreq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_dataClockFreq.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.Indicator;
            this.numericEdit_dataClockFreq.Location = new System.Drawing.Point(7, 50);
            this.numericEdit_dataClockFreq.Name = "numericEdit_dataClockFreq";
            this.numericEdit_dataClockFreq.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_dataClockFreq.Range = new NationalInstruments.UI.Range(0D, double.PositiveInfinity);
            this.numericEdit_dataClockFreq.Size = new System.Drawing.Size(108, 20);
            this.numericEdit_dataClockFreq.TabIndex = 48;
            this.numericEdit_dataClockFreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericEdit_dataClockFreq.ValidationMode = NationalInstruments.UI.NumericEditValidationMode.ValidateOnLostFocus;
            // 
            // timer_dcoDetect
            // 
            this.timer_dcoDetect.Interval = 1000;
            this.timer_dcoDetect.Tick += new System.EventHandler(this.timer_dcoDetect_Tick);
            // 
            // vectorSelectionBoxI
            // 
            this.vectorSelectionBoxI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.vectorSelectionBoxI.DataVectors = new DortaTor.Vector.Common.DataVector[0];
            this.vectorSelectionBoxI.FixedVector = false;
            this.vectorSelectionBoxI.FixedVectorText = "";
            this.vectorSelectionBoxI.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vectorSelectionBoxI.Location = new System.Drawing.Point(78, 3);
            this.vectorSelectionBoxI.Name = "vectorSelectionBoxI";
            this.vectorSelectionBoxI.NumberFormat = DortaTor.Vector.Common.DataVectorNumberFormat.OffsetBinary;
            this.vectorSelectionBoxI.Resolution = 16;
            this.vectorSelectionBoxI.SampleFrequency = 0D;
            this.vectorSelectionBoxI.SampleFrequencyTolerance = 0D;
            this.vectorSelectionBoxI.SelectedVector = null;
            this.vectorSelectionBoxI.Size = new System.Drawing.Size(419, 21);
            this.vectorSelectionBoxI.TabIndex = 49;
            this.vectorSelectionBoxI.VectorLengthDivisor = 128;
            this.vectorSelectionBoxI.VectorLengthMaximum = 1073741824;
            this.vectorSelectionBoxI.VectorLengthMinimum = 128;
            this.vectorSelectionBoxI.VectorChangeCommitted += new DortaTor.IXNEBEX.Interfaces.VectorSelectionBox.dVectorChangeCommitted(this.vectorSelectionBoxI_VectorChangeCommitted);
            // 
            // IXNEBEX2UserInterface
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.vectorSelectionBoxI);
            this.Controls.Add(this.numericEdit_dataClockFreq);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar_downloadProgress);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.button_stop);
            this.Controls.Add(this.button_download);
            this.Controls.Add(this.button_pause);
            this.Controls.Add(this.button_play);
            this.MinimumSize = new System.Drawing.Size(500, 0);
            this.Name = "IXNEBEX2UserInterface";
            this.Size = new System.Drawing.Size(500, 75);
            this.Load += new System.EventHandler(this.UserInterface_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_dataClockFreq)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
	}


}
