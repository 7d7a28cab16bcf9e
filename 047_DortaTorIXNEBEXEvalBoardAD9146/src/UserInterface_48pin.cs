using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;
using DortaTor.Vector.Common;
namespace DortaTor.IXNEBEX.EvalBoard.AD9146
{
	public partial class UserInterface_48pin : IEvalBoardDevice
	{
		// our local instantiation of the device we are connected to
		IHardwareDevice device;
		/// <summary>
		/// Returned as UID; stays null when the constructor receives an empty string, since it is
		/// only assigned for a non-empty name.
		/// </summary>
		string resourceName;

		// data structures for keeping track of available Vector files
		List<DataVector> available_filesI = new List<DataVector>();
		List<DataVector> available_filesQ = new List<DataVector>();
		
		internal VectorSelectionBox vectorSelectionBoxI;
		internal VectorSelectionBox vectorSelectionBoxQ;

		/// <summary>
		/// One entry per sample of the longer selected channel, sized by ResizeTxEnableVector;
		/// during download an entry equal to exactly 1 sets TX ENABLE (bit 12) on every column of
		/// that sample, and any other value leaves it clear.
		/// </summary>
		internal List<double> tx_enable_vector = new List<double>();

		// A data vector to represent the "none" option
		private DataVector NoneFile = new NullVector();

		public UserInterface_48pin(IHardwareDevice ixnebex_device, string resourceName)
		{
			InitializeComponent();

			device = ixnebex_device;

			if (resourceName != "") this.resourceName = resourceName;

			// All four subscriptions are removed again in Dispose; the handlers below check
			// InvokeRequired before touching controls, so they can run on any thread.
			device.DownloadDataVectorAsyncCompleted += new HardwareDeviceTypes.DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
			device.DownloadDataVectorStatusUpdate += new HardwareDeviceTypes.DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
			device.DownloadDataVectorError += new HardwareDeviceTypes.DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);
            device.SynchronizationModeChanged += new HardwareDeviceTypes.SynchronizationModeEventHandler(device_SynchronizationModeChanged);

			if(resourceName.Contains("AD80225")){ // This is a 48-pin device when combined with the Samtec connector, and it only accepts the "one shot" frame sync. Disable the Data Width combobox.
				comboBox_dataWidth.Enabled = false;
			}
            vectorSelectionBoxI.Initialize(device.FriendlyName);
            vectorSelectionBoxQ.Initialize(device.FriendlyName);
            // Index 3 is DCI / 16, the same choice comboBox_dataWidth_SelectionChangeCommitted
            // makes for byte width, which is the width LoadedConfiguration selects.
            comboBox_frameSyncMode.SelectedIndex = 3;
		}

		/// <summary>
		/// Removing freshly built delegates works because delegates compare equal when they wrap
		/// the same method on the same target; without this the device would keep calling into a
		/// disposed control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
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

		private void device_DownloadDataVectorError(Exception ex)
		{
			// Once the box is dismissed the completion path runs, so every control locked by
			// button_download_Click is unlocked and the progress bar reset.
			MessageBox.Show("An error occurred while attempting to download the data vector:\n\n" + ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.",
				"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

			device_DownloadDataVectorAsyncCompleted();
		}

		private void device_DownloadDataVectorStatusUpdate(int percentComplete)
		{
			// percentComplete must lie within the bar's Minimum..Maximum (0..100 unless changed)
			// or setting Value throws.
			if (progressBar_downloadProgress.InvokeRequired)
			{
				progressBar_downloadProgress.Invoke(new MethodInvoker(() => progressBar_downloadProgress.Value = percentComplete));
			}
			else
			{
				progressBar_downloadProgress.Value = percentComplete;
			}

            
		}

		private void device_DownloadDataVectorAsyncCompleted()
		{
            // In slave mode playback starts right after the download, because the play buttons are
            // hidden. If no data clock is seen, a warning is shown and the controls are still
            // re-enabled.
            if (device.SynchronizationMode == SynchronizationModeE.Slave)
            {
                if (!device.DataClockDetected)
                {
                    MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    try
                    {
                        device.StartPlayback();
                        // Starts the same playback-done poll that button_play_Click starts after a
                        // manual start.
                        timer_pollPlaybackDone.Enabled = true;
                    }
                    catch (TimeoutException ex)
                    {
                        MessageBox.Show("A timeout error occured while attempting to enter slave mode!\n\n" + ex.Message,
                                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    }
                }
            }
    
            
			// Each unlock goes through Invoke when this runs off the UI thread; when called
			// directly from the UI thread (the error paths) the property is set in place.
			if(button_play.InvokeRequired){
				button_play.Invoke(new MethodInvoker(() => button_play.Enabled = true));
			}else{
				button_play.Enabled = true;
			}

			if(button_download.InvokeRequired){
				button_download.Invoke(new MethodInvoker(() => button_download.Enabled = true));
			}else{
				button_download.Enabled = true;
			}

			if(vectorSelectionBoxI.InvokeRequired){
				vectorSelectionBoxI.Invoke(new MethodInvoker(() => vectorSelectionBoxI.Enabled = true));
				vectorSelectionBoxQ.Invoke(new MethodInvoker(() => vectorSelectionBoxQ.Enabled = true));
			}else{
				vectorSelectionBoxI.Enabled = true;
				vectorSelectionBoxQ.Enabled = true;
			}

			if(numericUpDown_startOffset.InvokeRequired){
				numericUpDown_startOffset.Invoke(new MethodInvoker(() => numericUpDown_startOffset.Enabled = true));
			}else{
				numericUpDown_startOffset.Enabled = true;
			}

			if(progressBar_downloadProgress.InvokeRequired){
				progressBar_downloadProgress.Invoke(new MethodInvoker(() => progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum));
			}else{
				progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
			}

			if(comboBox_playMode.InvokeRequired){
				comboBox_playMode.Invoke(new MethodInvoker(() => comboBox_playMode.Enabled = true));
			}else{
				comboBox_playMode.Enabled = true;
			}

			if(comboBox_frameSyncMode.InvokeRequired){
				comboBox_frameSyncMode.Invoke(new MethodInvoker(() => comboBox_frameSyncMode.Enabled = true));
			}else{
				comboBox_frameSyncMode.Enabled = true;
			}

			if(comboBox_dataWidth.InvokeRequired){
				comboBox_dataWidth.Invoke(new MethodInvoker(() => comboBox_dataWidth.Enabled = true));
			}else{
				comboBox_dataWidth.Enabled = true;
			}

            // The DCO poll timer was stopped when the download began; restarting it here resumes
            // the frequency display after success or error alike.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => timer_dcoDetect.Enabled = true));
            }
            else
            {
                timer_dcoDetect.Enabled = true;
            }

            // A Popup-styled play button, toggled by right-clicking it, acts as an auto-play flag:
            // after each completed download the play handler runs as if clicked, and it still
            // checks the data clock first.
            if (button_play.FlatStyle == FlatStyle.Popup)
            {
                try
                {
                    this.Invoke(new MethodInvoker(() => this.button_play_Click(this.button_play, null)));
                }
                catch (Exception ex) { };
            }

		}

		// Our fixed communication properties
		public override string UID
		{
			get { return resourceName; }
		}

		public override bool CanBlink
		{
			get { return true; }
		}

		public override PortConfiguration[] ValidPortConfigurations
		{
			get
			{
				// Only a single LVDS port configuration is offered.
				return new PortConfiguration[] { 
					 new PortConfiguration(){FileName="LVDS (DCO) Std", DisplayName="LVDS"}
				};
			}
		}

		public override PortConfiguration LoadedConfiguration
		{
			set
			{
				base.LoadedConfiguration = value;

				// Setting SelectedIndex in code does not raise SelectionChangeCommitted, so these
				// lines only mirror the device's play mode in the UI and write nothing back.
				if (device.PlayMode == PlayModeE.Loop)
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

				// For the same reason, resetting to byte width here leaves comboBox_frameSyncMode
				// as it was.
				comboBox_dataWidth.SelectedIndex = 0;

                // Transport buttons are hidden in slave mode because
                // device_DownloadDataVectorAsyncCompleted starts playback on its own.
                if (device.SynchronizationMode == SynchronizationModeE.Slave)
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
		
        private void device_SynchronizationModeChanged(SynchronizationModeE NewMode)
        {
            // Same visibility rule as LoadedConfiguration, reapplied on each mode change; it reads
            // the device's current mode rather than the NewMode argument.
            if (device.SynchronizationMode == SynchronizationModeE.Slave)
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

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
                // Enabling restarts the DCO poll timer; disabling leaves it running, but each tick
                // does nothing while Enabled is false.
                if (value == true) timer_dcoDetect.Enabled = true;
            }
        }

		public override DataVector[] DataFilesI
		{
			get
			{
				return vectorSelectionBoxI.DataVectors;
			}
			set
			{
				// The TX ENABLE vector is resized after the list is replaced so its length follows
				// whatever is selected now.
				vectorSelectionBoxI.DataVectors = value;
				ResizeTxEnableVector();
			}
		}

		public override DataVector[] DataFilesQ
		{
			get { return vectorSelectionBoxQ.DataVectors;}
			set { vectorSelectionBoxQ.DataVectors=value; ResizeTxEnableVector(); }
		}
        public override double[,] Data
        {
            // This panel exposes no readable data array; callers get NotSupportedException.
            get { throw new NotSupportedException(); }
        }

        private void vectorSelectionBox_VectorChangeCommitted(DataVector NewSelectedVector)
        {
            // Shared by both selection boxes; download is allowed while at least one channel has a
            // real selection.
            if ((vectorSelectionBoxI.NoneVectorSelected == false)
                || (vectorSelectionBoxQ.NoneVectorSelected == false))
                button_download.Enabled = true;
            else
                button_download.Enabled = false;
            
            ResizeTxEnableVector();
       }

		/// <summary>
		/// This keeps tx_enable_vector at the longer selected length. It pads with zeros, meaning
		/// TX ENABLE is off, and trims the tail. Existing entries are kept. It does nothing unless
		/// a channel has a selection.
		/// </summary>
		private void ResizeTxEnableVector()
		{
			if (!vectorSelectionBoxI.NoneVectorSelected || !vectorSelectionBoxQ.NoneVectorSelected)
			{
				int max_size = Math.Max(vectorSelectionBoxI.SelectedVector?.Count() ?? 0, vectorSelectionBoxQ.SelectedVector?.Count() ?? 0);

				if (max_size > tx_enable_vector.Count)
				{
					tx_enable_vector.InsertRange(tx_enable_vector.Count, new double[max_size - tx_enable_vector.Count]);
				}
				else if (tx_enable_vector.Count > max_size)
				{
					tx_enable_vector.RemoveRange(max_size, tx_enable_vector.Count - max_size);
				}
			}
		}

        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            // Runs every 1000 ms; any exception while reading the frequency shows 0 Hz instead of
            // escaping the tick.
            if (Enabled)
            {
                try
                {
                    numericEdit_DCOfreq.Value = device.DataClockFrequency;
                }
                catch (Exception ex)
                {
                    numericEdit_DCOfreq.Value = 0.0;
                }
            }
        }

		#region Play Controls
        private void button_stop_Click(object sender, EventArgs e)
        {
            // After stopping only play stays available; pause and stop have no running playback
            // left to act on.
            device.StopPlayback();
            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        private void button_pause_Click(object sender, EventArgs e)
        {
            // Pausing enables play to resume and stop to end playback.
            device.PausePlayback();

            button_play.Enabled = true;
            button_stop.Enabled = true;
            button_pause.Enabled = false;
        }

        private void button_play_Click(object sender, EventArgs e)
        {
            // Returns before touching any button, so the panel keeps its current state when no
            // data clock is present.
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


                // On TimeoutException pause and stop stay disabled and play is re-enabled; other
                // exceptions propagate after the finally block runs.
                device.StartPlayback();

                timer_pollPlaybackDone.Enabled = true;

                button_pause.Enabled = true;
                button_stop.Enabled = true;

            }
            catch (TimeoutException ex)
            {
                MessageBox.Show("A timeout error occured while attempting to start playback!\n\n" + ex.Message,
                                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                button_play.Enabled = true;

            }
            finally
            {
                // Download is re-enabled in every outcome, including a successful start.
                button_download.Enabled = true;

                this.Cursor = Cursors.Default;
            }
        }

        private void button_download_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            // When neither selection holds samples, the download button stays disabled until a new
            // selection is committed.
            if (vectorSelectionBoxI.SelectedVector.Count() == 0 && vectorSelectionBoxQ.SelectedVector.Count() == 0)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;
                this.Cursor = Cursors.Default;
                return;
            }
            
            // Update UI
            timer_dcoDetect.Enabled = false;
			// Every input that shapes the packed vector stays locked until
			// device_DownloadDataVectorAsyncCompleted unlocks it; the DCO timer is stopped over
			// the same span.
			button_pause.Enabled = false;
			button_play.Enabled = false;
			button_stop.Enabled = false;

			button_download.Enabled = false;
			vectorSelectionBoxI.Enabled = false;
			vectorSelectionBoxQ.Enabled = false;
			numericUpDown_startOffset.Enabled = false;
			comboBox_playMode.Enabled = false;
			comboBox_frameSyncMode.Enabled = false;
			comboBox_dataWidth.Enabled = false;

			try
			{
				// get our data
				double[] dataI = vectorSelectionBoxI.SelectedVector.Data;
				double[] dataQ = vectorSelectionBoxQ.SelectedVector.Data;

				// Determinge how many vectors we need to create (Zero-pad the shorter vector if they aren't equal)
                
				ulong max_size = (ulong)Math.Max(dataI.Length, dataQ.Length);

				// Row 0 carries the data for each clock column and row 1 the control bits of the
				// same column: bit 12 for TX ENABLE and bit 0 for frame sync. The shorter channel
				// is zero-padded up to max_size, the longer length.
				int[,] cmosDataVector = new int[0, 0];

				// Download the data vector to the device
                if (device.FriendlyName == "SDPH1")
                {
                    device.LVDSPortWidth = eLVDSPortWidth.Nibble;
                }
                
				if (comboBox_dataWidth.SelectedIndex == 0)
				{
					cmosDataVector = new int[2, max_size * 4]; // Each vector will have 16 bits for I and 16 bits for Q. 

					int index = 0;

					for (ulong i = 0; i < max_size; i++)
					{
						// Set I
						if (i < (ulong)dataI.Length)
						{
							cmosDataVector[0, index++] = (Convert.ToInt32(dataI[i]) >> 8) & 0xFF;
							cmosDataVector[0, index++] = (Convert.ToInt32(dataI[i])) & 0xFF;
						}
						else
						{
							cmosDataVector[0, index++] = 0x00;
							cmosDataVector[0, index++] = 0x00;
						}
						// Set Q
						if (i < (ulong)dataQ.Length)
						{
							cmosDataVector[0, index++] = (Convert.ToInt32(dataQ[i]) >> 8) & 0xFF;
							cmosDataVector[0, index++] = (Convert.ToInt32(dataQ[i])) & 0xFF;
						}
						else
						{
							cmosDataVector[0, index++] = 0x00;
							cmosDataVector[0, index++] = 0x00;
						}
					}

					if (checkBox_txe.Checked)
					{
						int index_txe = 0;

						for (int i = 0; i < cmosDataVector.GetLength(1); i += 4)
						{
							if (tx_enable_vector[index_txe++] == 1)
							{
								cmosDataVector[1, i] |= 1 << 10;
								cmosDataVector[1, i + 1] |= 1 << 10;
								cmosDataVector[1, i + 2] |= 1 << 10;
								cmosDataVector[1, i + 3] |= 1 << 10;
							}
						}
					}

				}
				else if (comboBox_dataWidth.SelectedIndex == 1)
				{
					cmosDataVector = new int[2, max_size * 8]; // Each vector will have 16 bits for I and 16 bits for Q. 

					int index = 0;
					for (ulong i = 0; i < max_size; i++)
					{
						if (i < (ulong)dataI.Length)
						{
							cmosDataVector[0, index++] = ((Convert.ToInt32(dataI[i]) >> 10) & 0x3C);
							cmosDataVector[0, index++] = ((Convert.ToInt32(dataI[i]) >> 6) & 0x3C);
							cmosDataVector[0, index++] = ((Convert.ToInt32(dataI[i]) >> 2) & 0x3C);
							cmosDataVector[0, index++] = ((Convert.ToInt32(dataI[i]) << 2) & 0x3C);
						}
						else
						{
							cmosDataVector[0, index++] = 0;
							cmosDataVector[0, index++] = 0;
							cmosDataVector[0, index++] = 0;
							cmosDataVector[0, index++] = 0;
						}
						if (i < (ulong)dataQ.Length)
						{
							cmosDataVector[0, index++] = ((Convert.ToInt32(dataQ[i]) >> 10) & 0x3C);
							cmosDataVector[0, index++] = ((Convert.ToInt32(dataQ[i]) >> 6) & 0x3C);
							cmosDataVector[0, index++] = ((Convert.ToInt32(dataQ[i]) >> 2) & 0x3C);
							cmosDataVector[0, index++] = ((Convert.ToInt32(dataQ[i]) << 2) & 0x3C);
						}
						else
						{
							cmosDataVector[0, index++] = 0;
							cmosDataVector[0, index++] = 0;
							cmosDataVector[0, index++] = 0;
							cmosDataVector[0, index++] = 0;
						}
					}
				}

				// The step equals the columns per sample (4 or 8), so index_txe advances one entry
				// per sample and tx_enable_vector must hold at least max_size entries.
				if (checkBox_txe.Checked)
				{
					int index_txe = 0;
					int step_size = 4;
					if (comboBox_dataWidth.SelectedIndex == 1)
					{
						step_size = 8;
					}
					for (int i = 0; i < cmosDataVector.GetLength(1); i += step_size)
					{
						if (tx_enable_vector[index_txe++] == 1)
						{
							cmosDataVector[1, i] |= 1 << 12;
							cmosDataVector[1, i + 1] |= 1 << 12;
							cmosDataVector[1, i + 2] |= 1 << 12;
							cmosDataVector[1, i + 3] |= 1 << 12;
							if (comboBox_dataWidth.SelectedIndex == 1)
							{
								// In the case of 4-bit mode, the TX ENABLE is actually every 8th byte of data to account for this
								cmosDataVector[1, i + 4] |= 1 << 12;
								cmosDataVector[1, i + 5] |= 1 << 12;
								cmosDataVector[1, i + 6] |= 1 << 12;
								cmosDataVector[1, i + 7] |= 1 << 12;
							}
						}
					}
				}
				else
				{
					// Without toggling, TX ENABLE is held set on every column.
					for (int i = 0; i < cmosDataVector.GetLength(1); i++)
					{
						cmosDataVector[1, i] |= 1 << 12;
					}
				}
				
				// Frame sync (bit 0) is set over the first half of each repeating period: 2 of 4
				// columns for index 1, 4 of 8 for index 2, 16 of 32 for index 3, 32 of 64 for
				// index 4. Each loop writes up to i + step - 1, so the column count must be a
				// multiple of the step.
				switch (comboBox_frameSyncMode.SelectedIndex)
				{
					// A single pulse on the first eight columns, which is two samples at byte
					// width or one at nibble width.
					case 0:	// One Shot Per Loop
						cmosDataVector[1, 0] |= 1 << 0;
						cmosDataVector[1, 1] |= 1 << 0;
						cmosDataVector[1, 2] |= 1 << 0;
						cmosDataVector[1, 3] |= 1 << 0;
						cmosDataVector[1, 4] |= 1 << 0;
						cmosDataVector[1, 5] |= 1 << 0;
						cmosDataVector[1, 6] |= 1 << 0;
						cmosDataVector[1, 7] |= 1 << 0;
						break;
					case 1:	// DCI/2
						for (int i = 0; i < cmosDataVector.GetLength(1); i += 4)
						{
							cmosDataVector[1, i + 0] |= 1 << 0;
							cmosDataVector[1, i + 1] |= 1 << 0;
						}
						break;
					case 2:	// DCI/4
						for (int i = 0; i < cmosDataVector.GetLength(1); i += 8)
						{
							cmosDataVector[1, i + 0] |= 1 << 0;
							cmosDataVector[1, i + 1] |= 1 << 0;
							cmosDataVector[1, i + 2] |= 1 << 0;
							cmosDataVector[1, i + 3] |= 1 << 0;
						}
						break;
					case 3: // DCI/16
						for (int i = 0; i < cmosDataVector.GetLength(1); i += 32)
						{
							cmosDataVector[1, i + 0] |= 1 << 0;
							cmosDataVector[1, i + 1] |= 1 << 0;
							cmosDataVector[1, i + 2] |= 1 << 0;
							cmosDataVector[1, i + 3] |= 1 << 0;
							cmosDataVector[1, i + 4] |= 1 << 0;
							cmosDataVector[1, i + 5] |= 1 << 0;
							cmosDataVector[1, i + 6] |= 1 << 0;
							cmosDataVector[1, i + 7] |= 1 << 0;
							cmosDataVector[1, i + 8] |= 1 << 0;
							cmosDataVector[1, i + 9] |= 1 << 0;
							cmosDataVector[1, i + 10] |= 1 << 0;
							cmosDataVector[1, i + 11] |= 1 << 0;
							cmosDataVector[1, i + 12] |= 1 << 0;
							cmosDataVector[1, i + 13] |= 1 << 0;
							cmosDataVector[1, i + 14] |= 1 << 0;
							cmosDataVector[1, i + 15] |= 1 << 0;
						}
						break;
					case 4: // DCI/32
						for (int i = 0; i < cmosDataVector.GetLength(1); i += 64)
						{
							cmosDataVector[1, i + 0] |= 1 << 0;
							cmosDataVector[1, i + 1] |= 1 << 0;
							cmosDataVector[1, i + 2] |= 1 << 0;
							cmosDataVector[1, i + 3] |= 1 << 0;
							cmosDataVector[1, i + 4] |= 1 << 0;
							cmosDataVector[1, i + 5] |= 1 << 0;
							cmosDataVector[1, i + 6] |= 1 << 0;
							cmosDataVector[1, i + 7] |= 1 << 0;
							cmosDataVector[1, i + 8] |= 1 << 0;
							cmosDataVector[1, i + 9] |= 1 << 0;
							cmosDataVector[1, i + 10] |= 1 << 0;
							cmosDataVector[1, i + 11] |= 1 << 0;
							cmosDataVector[1, i + 12] |= 1 << 0;
							cmosDataVector[1, i + 13] |= 1 << 0;
							cmosDataVector[1, i + 14] |= 1 << 0;
							cmosDataVector[1, i + 15] |= 1 << 0;
							cmosDataVector[1, i + 16] |= 1 << 0;
							cmosDataVector[1, i + 17] |= 1 << 0;
							cmosDataVector[1, i + 18] |= 1 << 0;
							cmosDataVector[1, i + 19] |= 1 << 0;
							cmosDataVector[1, i + 20] |= 1 << 0;
							cmosDataVector[1, i + 21] |= 1 << 0;
							cmosDataVector[1, i + 22] |= 1 << 0;
							cmosDataVector[1, i + 23] |= 1 << 0;
							cmosDataVector[1, i + 24] |= 1 << 0;
							cmosDataVector[1, i + 25] |= 1 << 0;
							cmosDataVector[1, i + 26] |= 1 << 0;
							cmosDataVector[1, i + 27] |= 1 << 0;
							cmosDataVector[1, i + 28] |= 1 << 0;
							cmosDataVector[1, i + 29] |= 1 << 0;
							cmosDataVector[1, i + 30] |= 1 << 0;
							cmosDataVector[1, i + 31] |= 1 << 0;
						}
						break;
				}
				
				// The download runs asynchronously; progress, errors and completion return through
				// the handlers hooked in the constructor, and the start address is taken from the
				// hex offset box after this call returns.
				device.DownloadDataVectorAsyncInt2D(cmosDataVector,false);
				device.PlayStartAddress = (ulong)numericUpDown_startOffset.Value;
                    this.Cursor = Cursors.Default;
			}
			catch (Exception ex)
			{
                MessageBox.Show("An error occured while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Cursor = Cursors.Default;

				// When packing or starting the download throws, the completion path runs here
				// directly so the locked controls are released.
				device_DownloadDataVectorAsyncCompleted();
			}
        }
        #endregion

        private void UserInterface_48pin_Load(object sender, EventArgs e)
		{

		}


		private void button_play_MouseUp(object sender, MouseEventArgs e)
		{
            if (e.Button == MouseButtons.Right)
            {
                // Right-click flips between Standard and Popup; Popup is the auto-play flag read
                // in device_DownloadDataVectorAsyncCompleted.
                button_play.FlatStyle = button_play.FlatStyle == FlatStyle.Standard ? FlatStyle.Popup : FlatStyle.Standard;
            }
		}

		private void UserInterface_48pin_MouseUp(object sender, MouseEventArgs e)
		{
            // Catches right-clicks that reach this control inside the play button's rectangle,
            // using strict bounds so edge pixels don't count, and flips the same flag.
            if ((e.X > button_play.Left) && (e.X < button_play.Left + button_play.Width) && (e.Y > button_play.Top) &&
                 (e.Y < (button_play.Top + button_play.Height)) && (e.Button == MouseButtons.Right))
            {
                button_play.FlatStyle = button_play.FlatStyle == FlatStyle.Standard ? FlatStyle.Popup : FlatStyle.Standard;
            }
		}

		private void checkBox_txe_CheckedChanged(object sender, EventArgs e)
		{
			// The designer is reachable only while toggling is on; unchecking leaves
			// tx_enable_vector as it is.
			button_txe_designer.Enabled = checkBox_txe.Checked;
		}

		private void button_txe_designer_Click(object sender, EventArgs e)
		{
			// Shown modally, so this returns only after the form closes; the form is given this
			// control.
			Form_txenable form_txe = new Form_txenable(this);
			form_txe.ShowDialog(this);
		}

		private void comboBox_dataWidth_SelectionChangeCommitted(object sender, EventArgs e)
		{
			if (comboBox_dataWidth.SelectedIndex == 0)
			{
				// Byte width selects index 3 (DCI / 16) and nibble width index 2 (DCI / 4); the
				// user may still change it afterwards.
				comboBox_frameSyncMode.SelectedIndex = 3;
			}
			else
			{
				comboBox_frameSyncMode.SelectedIndex = 2;
			}
		}

		private void comboBox_playMode_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// Compared by item text, so any item other than "Loop" selects Count mode.
			if (comboBox_playMode.SelectedItem.ToString() == "Loop")
			{
				label_playModeCount.Enabled = false;
				numericUpDown_playModeCount.Enabled = false;
				device.PlayMode = PlayModeE.Loop;
			}
			else
			{
				label_playModeCount.Enabled = true;
				numericUpDown_playModeCount.Enabled=true;
				device.PlayMode = PlayModeE.Count;
			}
		}

		private void numericUpDown_playModeCount_ValueChanged(object sender, EventArgs e)
		{
			// The decimal-to-ulong cast drops any fraction; the box's range starts at 0, so the
			// value is never negative.
			device.PlayCount = (ulong)numericUpDown_playModeCount.Value;
		}
	}
}
