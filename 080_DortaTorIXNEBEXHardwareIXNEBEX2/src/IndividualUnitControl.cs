#region NamespaceReferences
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DortaTor.Vector.Common;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;
using HardwareDeviceTypes = DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;
using NationalInstruments.VisaNS;
using System.IO;
#endregion

namespace DortaTor.IXNEBEX.Hardware.IXNEBEX2
{
    /// <summary>
    /// Panel for one IXNEBEX2 board. Device events arrive through the handlers below and reach the
    /// controls through Invoke; the form's own events run on the UI thread.
    /// </summary>
    public class IndividualUnitControl : DortaTor.IXNEBEX.UI.IndividualUnitControl
    {
        #region Private Variables

        /// <summary>
        /// Backing list for DataFilesI. After Load or the DataFilesI setter it always ends with
        /// NoneFile, so the combo box always offers a "no vector" choice.
        /// </summary>
        private List<DataVector> available_filesI = new List<DataVector>();
        private List<DataVector> available_filesQ = new List<DataVector>();
        private DataVector NoneFile = new NullVector();
        private int index;
        private dDataChanged dataChangedHandlers;

        private IXNEBEX2Device device;

        /// <summary>
        /// True once DeviceNowConfigured has run for the current configuration. A new port
        /// selection sets it back to false, and timer_dcoDetect_Tick updates the clock readout only
        /// while it is true.
        /// </summary>
        private bool isConfigured;
        private bool isFixedSource = false;

        /// <summary>
        /// Set to the current time just before each vector download call is made.
        /// </summary>
        private System.DateTime StartDownloadTime;

        /// <summary>
        /// Modal dialogs opened from this panel are kept here while they are showing, so
        /// IndividualUnitControl_VisibleChanged can close them when the panel is hidden.
        /// </summary>
        private List<Form> openWindows = new List<Form>();

        #endregion

        #region Events

        public delegate void dDataChanged();
        /// <summary>
        /// The add and remove accessors are marked Synchronized, so they lock on this instance
        /// while changing the shared invocation list.
        /// </summary>
        public event dDataChanged DataChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                dataChangedHandlers += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                dataChangedHandlers -= value;
            }
        }

        #endregion

        #region Public Properties      
        /// <summary>
        /// The argument is cast to IXNEBEX2Device, so any other IHardwareDevice throws
        /// InvalidCastException here. The event subscriptions are made on the argument itself.
        /// </summary>
        public IndividualUnitControl(IHardwareDevice device)
            : base()
        {
            InitializeComponent();
            this.device = (IXNEBEX2Device)device;

            device.DownloadDataVectorAsyncCompleted += new HardwareDeviceTypes.DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            device.DownloadDataVectorStatusUpdate += new HardwareDeviceTypes.DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
            device.DownloadDataVectorError += new HardwareDeviceTypes.DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);
            device.DownloadConfigurationAsyncCompleted += new HardwareDeviceTypes.DownloadConfigurationCompletedEventHandler(device_DownloadConfigurationAsyncCompleted);
            device.DownloadConfigurationStatusUpdate += new HardwareDeviceTypes.DownloadConfigurationStatusUpdateEventHandler(device_DownloadConfigurationStatusUpdate);
        }

        /// <summary>
        /// Board number shown in the group box caption. Load copies it from device.DeviceIndex, so
        /// after load the caption reads "IXNEBEX2 Board n" for that device.
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
                groupBox1.Text = "IXNEBEX2 Board " + index.ToString();
            }
        }
        public System.Drawing.Color BackgroundColor
        {
            get
            {
                return this.BackColor;
            }
            set
            {
                this.BackColor = value;
            }
        }
        public override bool FixedVectorSource
        {
            get
            {
                return isFixedSource;
            }
            set
            {
                isFixedSource = value;

                comboBox_dataVectorI.Visible = !isFixedSource;
                comboBox_dataVectorQ.Visible = !isFixedSource;

                textBox_fixedI.Visible = isFixedSource;
                textBox_fixedQ.Visible = isFixedSource;
            }
        }

        public override string FixedVectorSourceILabel
        {
            get
            {
                return textBox_fixedI.Text;
            }
            set
            {
                textBox_fixedI.Text = value;
            }
        }

        public override string FixedVectorSourceQLabel
        {
            get
            {
                return textBox_fixedQ.Text;
            }
            set
            {
                textBox_fixedQ.Text = value;
            }
        }

        /// <summary>
        /// The getter returns a copy of the list, including the trailing NoneFile entry. The setter
        /// rebuilds the list and the combo box and tries to keep the current selection.
        /// </summary>
        public override DataVector[] DataFilesI
        {
            get
            {
                return available_filesI.ToArray();
            }
            set
            {
                // The selection is captured before Items.Clear, because clearing the items also
                // clears SelectedItem.
                DataVector lastSelected = null;
                if (comboBox_dataVectorI.SelectedItem != null)
                {
                    lastSelected = (DataVector)comboBox_dataVectorI.SelectedItem;
                }

                available_filesI.Clear();
                foreach (DataVector a in value)
                {
                    available_filesI.Add(a);
                }
                // NoneFile goes last, after the caller's vectors, so a value of {A, B} gives the
                // items A, B, None.
                available_filesI.Add(NoneFile);

                comboBox_dataVectorI.Items.Clear();
                comboBox_dataVectorI.Items.AddRange(available_filesI.ToArray());

                // Example: B was selected and the new value is {A, C}. No item matches B, so None
                // is selected. If nothing was selected before, no item is selected afterwards.
                if (lastSelected != null)
                {
                    bool found = false;
                    foreach (DataVector check in comboBox_dataVectorI.Items)
                    {
                        if (check == lastSelected)
                        {
                            found = true;
                            comboBox_dataVectorI.SelectedItem = check;
                            break;
                        }
                    }

                    if (!found)
                    {
                        comboBox_dataVectorI.SelectedItem = NoneFile;
                    }
                }
            }
        }
        /// <summary>
        /// Same rules as DataFilesI, applied to the Q list and the Q combo box.
        /// </summary>
        public override DataVector[] DataFilesQ
        {
            get
            {
                return available_filesQ.ToArray();
            }
            set
            {
                DataVector lastSelected = null;
                if (comboBox_dataVectorQ.SelectedItem != null)
                {
                    lastSelected = (DataVector)comboBox_dataVectorQ.SelectedItem;
                }

                available_filesQ.Clear();
                foreach (DataVector a in value)
                {
                    available_filesQ.Add(a);
                }
                available_filesQ.Add(NoneFile);

                comboBox_dataVectorQ.Items.Clear();
                comboBox_dataVectorQ.Items.AddRange((object[])available_filesQ.ToArray());

                if (lastSelected != null)
                {
                    bool found = false;
                    foreach (DataVector check in comboBox_dataVectorQ.Items)
                    {
                        if (check == lastSelected)
                        {
                            found = true;
                            comboBox_dataVectorQ.SelectedItem = check;
                            break;
                        }
                    }

                    if (!found)
                    {
                        comboBox_dataVectorQ.SelectedItem = NoneFile;
                    }
                }
            }
        }

        /// <summary>
        /// The getter reports only the Play button's visibility, while the setter shows or hides
        /// Play, Pause and Stop together.
        /// </summary>
        public override bool PlayControlsVisible
        {
            get
            {
                return button_play.Visible;
            }
            set
            {
                button_play.Visible = value;
                button_pause.Visible = value;
                button_stop.Visible = value;
            }
        }

        public override bool DownloadButtonVisible
        {
            get
            {
                return button_download.Visible;
            }
            set
            {
                button_download.Visible = value;
            }
        }

        /// <summary>
        /// Maps the radio buttons to a channel count: independent vectors gives 2, interleaved
        /// gives 1, and neither checked gives 0. The setter accepts only 1 or 2, and any other
        /// value leaves both buttons as they are.
        /// </summary>
        public override int NumberOfChannels
        {
            get
            {
                if (radioButton_indepVectors.Checked)
                {
                    return 2;
                }
                else if (radioButton_interleavedVect.Checked)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (value == 1)
                {
                    radioButton_interleavedVect.Checked = true;
                    radioButton_indepVectors.Checked = false;
                }
                else if (value == 2)
                {
                    radioButton_indepVectors.Checked = true;
                    radioButton_interleavedVect.Checked = false;
                }
            }
        }

        public double[,] Data
        {
            get
            {
                double[] I = ((DataVector)comboBox_dataVectorI.SelectedItem).Data;
                double[] Q = ((DataVector)comboBox_dataVectorQ.SelectedItem).Data;
                int max_len = Math.Max(I.Length, Q.Length);

                double[,] result = new double[2, max_len];

                for (int i = 0; i < max_len; i++)
                {
                    if (I.Length > i)
                    {
                        result[0, i] = I[i];
                    }
                    else
                    {
                        result[0, i] = 0.0;
                    }
                    if (Q.Length > i)
                    {
                        result[1, i] = Q[i];
                    }
                    else
                    {
                        result[1, i] = 0.0;
                    }
                }
                return result;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised by the device while a vector download is in progress. Invoke blocks the calling
        /// thread until the UI thread has set the bar. The value must lie within the bar's Minimum
        /// and Maximum.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            this.progressBar_downloadProgress.Invoke((MethodInvoker)(() => this.progressBar_downloadProgress.Value = percentComplete));
        }
        /// <summary>
        /// Runs when a vector download ends, and re-enables the controls that button_download_Click
        /// disabled.
        /// </summary>
        private void device_DownloadDataVectorAsyncCompleted()
        {
            // In slave mode Play, Pause and Stop are hidden (see
            // comboBox_multiBoardSync_SelectionChangeCommitted), so playback is started here
            // instead of by the user.
            if (device.SynchronizationMode == SynchronizationModeE.Slave)
            {

                if (device.DataClockDetected)
                {
                    //as you go into slave-mode, the IXNEBEX basically sits in its own loop.
                    //Because of this, I need to have all my next steps in the same function
                    try
                    {
                        device.StartPlayback();
                        // Once playback starts, timer_pollPlaybackDone_Tick watches for the Idle
                        // status and updates the play buttons.
                        timer_pollPlaybackDone.Enabled = true;
                    }
                    catch (TimeoutException ex)
                    {
                        MessageBox.Show("A timeout error occured while attempting to enter slave mode!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else //data clock wasn't detected
                {
                    // Only a warning is shown; the controls disabled for the download are still
                    // re-enabled below.
                    MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            // Each control is updated with its own marshaled Invoke call, and these run on the UI
            // thread in this order. The set of controls matches what button_download_Click
            // disabled, except Pause and Stop.
            this.button_play.Invoke((MethodInvoker)(() => this.button_play.Enabled = true));
            this.button_download.Invoke((MethodInvoker)(() => this.button_download.Enabled = true));
            this.comboBox_portConfiguration.Invoke((MethodInvoker)(() => this.comboBox_portConfiguration.Enabled = true));
            this.comboBox_dataVectorI.Invoke((MethodInvoker)(() => this.comboBox_dataVectorI.Enabled = true));
            this.comboBox_dataVectorQ.Invoke((MethodInvoker)(() => this.comboBox_dataVectorQ.Enabled = true));
            this.numericUpDown_startOffset.Invoke((MethodInvoker)(() => this.numericUpDown_startOffset.Enabled = true));
            this.groupBox_spi.Invoke((MethodInvoker)(() => this.groupBox_spi.Enabled = true));
            this.progressBar_downloadProgress.Invoke((MethodInvoker)(() => this.progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum));
            this.comboBox_playMode.Invoke((MethodInvoker)(() => this.comboBox_playMode.Enabled = true));
            this.comboBox_multiBoardSync.Invoke((MethodInvoker)(() => this.comboBox_multiBoardSync.Enabled = true));
            this.button_idlePattern.Invoke((MethodInvoker)(() => this.button_idlePattern.Enabled = true));
            this.numericUpDown_dataWidth.Invoke((MethodInvoker)(() => this.numericUpDown_dataWidth.Enabled = true));
            this.comboBox_dataAlignment.Invoke((MethodInvoker)(() => this.comboBox_dataAlignment.Enabled = true));
            // Timer is not a Control, so the form's own Invoke is used to re-enable the data clock
            // polling that the download paused.
            this.Invoke((MethodInvoker)(() => this.timer_dcoDetect.Enabled = true));
            this.comboBox_framesync_mode.Invoke((MethodInvoker)(() => this.comboBox_framesync_mode.Enabled = true));
            this.panel1.Invoke((MethodInvoker)(() => this.panel1.Enabled = true));
        }

        /// <summary>
        /// Shows the error, then re-enables the controls so the panel leaves its downloading state,
        /// without starting playback.
        /// </summary>
        private void device_DownloadDataVectorError(Exception ex)
        {
            MessageBox.Show("An error occured while attempting to download the data vector:\n\n" + ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            RestoreControlsAfterFailedDownload();
        }

        /// <summary>
        /// Performs the same re-enable steps as the completion handler, but in one UI-thread pass.
        /// It is called from the device error callback and from the catch in button_download_Click.
        /// </summary>
        private void RestoreControlsAfterFailedDownload()
        {
            // When called off the UI thread, the method re-enters itself through Invoke and
            // returns. On the UI thread it runs directly, so both kinds of caller end up with the
            // same control state.
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)RestoreControlsAfterFailedDownload);
                return;
            }
            this.button_play.Enabled = true;
            this.button_download.Enabled = true;
            this.comboBox_portConfiguration.Enabled = true;
            this.comboBox_dataVectorI.Enabled = true;
            this.comboBox_dataVectorQ.Enabled = true;
            this.numericUpDown_startOffset.Enabled = true;
            this.groupBox_spi.Enabled = true;
            this.progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
            this.comboBox_playMode.Enabled = true;
            this.comboBox_multiBoardSync.Enabled = true;
            this.button_idlePattern.Enabled = true;
            this.numericUpDown_dataWidth.Enabled = true;
            this.comboBox_dataAlignment.Enabled = true;
            this.timer_dcoDetect.Enabled = true;
            this.comboBox_framesync_mode.Enabled = true;
            this.panel1.Enabled = true;
        }

        /// <summary>
        /// Reports progress while a configuration loads, marshaled to the configuration progress
        /// bar in the same way as the vector progress.
        /// </summary>
        private void device_DownloadConfigurationStatusUpdate(int percentComplete)
        {
            progressBar_configuration.Invoke((MethodInvoker)(() => progressBar_configuration.Value = percentComplete));
        }
        /// <summary>
        /// Runs when the device finishes loading a configuration. It resets the bar, shows the
        /// version and short build date, and then syncs every control from the device.
        /// </summary>
        private void device_DownloadConfigurationAsyncCompleted(Version ConfigVersion, DateTime ConfigBuildDate)
        {
            progressBar_configuration.Invoke((MethodInvoker)(() => progressBar_configuration.Value = progressBar_configuration.Minimum));
            label_configVersion.Invoke((MethodInvoker)(() => label_configVersion.Text = ConfigVersion.ToString() + " " + ConfigBuildDate.ToShortDateString()));

            DeviceNowConfigured();
        }

        /// <summary>
        /// Enables the playback and settings controls and copies the device's current settings into
        /// them. It is called from the configuration completion callback and, on the UI thread,
        /// from Load when the device is already configured. Control.Invoke runs the delegate
        /// directly when the caller is already on the UI thread.
        /// </summary>
        private void DeviceNowConfigured()
        {
            // groupBox_dataPlayback starts disabled in InitializeComponent, and this is the first
            // place it is enabled.
            this.groupBox_dataPlayback.Invoke((MethodInvoker)(() => this.groupBox_dataPlayback.Enabled = true));
            this.button_download.Invoke((MethodInvoker)(() => this.button_download.Enabled = true));
            this.comboBox_portConfiguration.Invoke((MethodInvoker)(() => this.comboBox_portConfiguration.Enabled = true));
            this.comboBox_dataVectorI.Invoke((MethodInvoker)(() => this.comboBox_dataVectorI.Enabled = true));
            this.comboBox_dataVectorQ.Invoke((MethodInvoker)(() => this.comboBox_dataVectorQ.Enabled = true));
            this.numericUpDown_startOffset.Invoke((MethodInvoker)(() => this.numericUpDown_startOffset.Enabled = true));
            this.groupBox_spi.Invoke((MethodInvoker)(() => this.groupBox_spi.Enabled = true));
            this.progressBar_downloadProgress.Invoke((MethodInvoker)(() => this.progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum));
            // Enabling comboBox_playMode raises comboBox_playMode_EnabledChanged. The PlayMode
            // branch below sets the final enabled state of the count controls anyway.
            this.comboBox_playMode.Invoke((MethodInvoker)(() => this.comboBox_playMode.Enabled = true));
            this.numericUpDown_playModeCount.Invoke((MethodInvoker)(() => this.numericUpDown_playModeCount.Enabled = true));
            this.button_idlePattern.Invoke((MethodInvoker)(() => this.button_idlePattern.Enabled = true));

            // Only the first SPI port is read. FourWire selects index 1 ("4-Wire"), and any other
            // mode selects index 0 ("3-Wire").
            if (device.SPIports[0].Mode == HardwareSPIport.SPIModes.FourWire)
            {
                // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so these
                // assignments update the view without writing the value back to the device.
                this.comboBox_spi_mode.Invoke((MethodInvoker)(() => this.comboBox_spi_mode.SelectedIndex = 1));
            }
            else
            {
                this.comboBox_spi_mode.Invoke((MethodInvoker)(() => this.comboBox_spi_mode.SelectedIndex = 0));
            }
            // MSBF selects index 0 ("MSB First"), and any other byte order selects index 1 ("LSB
            // First").
            if (device.SPIports[0].ByteOrder == HardwareSPIport.SPIByteOrdering.MSBF)
            {
                this.comboBox_spi_byteordering.Invoke((MethodInvoker)(() => this.comboBox_spi_byteordering.SelectedIndex = 0));
            }
            else
            {
                this.comboBox_spi_byteordering.Invoke((MethodInvoker)(() => this.comboBox_spi_byteordering.SelectedIndex = 1));
            }

            // Loop selects index 0 and disables the count. Every other play mode selects index 1
            // ("Count") and enables the count entry.
            if (device.PlayMode == PlayModeE.Loop)
            {
                this.comboBox_playMode.Invoke((MethodInvoker)(() => this.comboBox_playMode.SelectedIndex = 0));
                this.label_playModeCount.Invoke((MethodInvoker)(() => this.label_playModeCount.Enabled = false));
                this.numericUpDown_playModeCount.Invoke((MethodInvoker)(() => this.numericUpDown_playModeCount.Enabled = false));
            }
            else
            {
                this.comboBox_playMode.Invoke((MethodInvoker)(() => this.comboBox_playMode.SelectedIndex = 1));
                this.label_playModeCount.Invoke((MethodInvoker)(() => this.label_playModeCount.Enabled = true));
                this.numericUpDown_playModeCount.Invoke((MethodInvoker)(() => this.numericUpDown_playModeCount.Enabled = true));
            }

            // Unlike the combo boxes, a NumericUpDown raises ValueChanged on a code change, so
            // this writes PlayCount back to the device. The value must lie within the control's
            // Minimum and Maximum, or the setter throws.
            this.numericUpDown_playModeCount.Invoke((MethodInvoker)(() => this.numericUpDown_playModeCount.Value = device.PlayCount));
            // The start offset is written back to device.PlayStartAddress by the ValueChanged
            // handler in the same way.
            this.numericUpDown_startOffset.Invoke((MethodInvoker)(() => this.numericUpDown_startOffset.Value = device.PlayStartAddress));

            this.label_multiDPGsync.Invoke((MethodInvoker)(() => this.label_multiDPGsync.Enabled = true));
            this.comboBox_multiBoardSync.Invoke((MethodInvoker)(() => this.comboBox_multiBoardSync.Enabled = true));
            // Load fills the items from the SynchronizationModeE names before it can call this
            // method, so the name lookup finds a match. If IndexOf returns -1, the selection is
            // cleared.
            this.comboBox_multiBoardSync.Invoke((MethodInvoker)(() => this.comboBox_multiBoardSync.SelectedIndex = this.comboBox_multiBoardSync.Items.IndexOf(device.SynchronizationMode.ToString())));
            this.comboBox_dataAlignment.Invoke((MethodInvoker)(() => this.comboBox_dataAlignment.Enabled = true));
            this.numericUpDown_dataWidth.Invoke((MethodInvoker)(() => this.numericUpDown_dataWidth.Enabled = true));
            this.comboBox_framesync_mode.Invoke((MethodInvoker)(() => this.comboBox_framesync_mode.Enabled = true));
            this.panel1.Invoke((MethodInvoker)(() => this.panel1.Enabled = true));
            // Each case index matches the position of its text in the comboBox_framesync_mode item
            // list built in InitializeComponent. A mode not listed here leaves the selection
            // unchanged.
            switch (device.FrameSyncMode)
            {
                case eFrameSyncMode.FS_NONE:
                    this.comboBox_framesync_mode.Invoke((MethodInvoker)(() => this.comboBox_framesync_mode.SelectedIndex = 0));
                    break;
                case eFrameSyncMode.DIV2:
                    this.comboBox_framesync_mode.Invoke((MethodInvoker)(() => this.comboBox_framesync_mode.SelectedIndex = 1));
                    break;
                case eFrameSyncMode.DIV4:
                    this.comboBox_framesync_mode.Invoke((MethodInvoker)(() => this.comboBox_framesync_mode.SelectedIndex = 2));
                    break;
                case eFrameSyncMode.DIV8:
                    this.comboBox_framesync_mode.Invoke((MethodInvoker)(() => this.comboBox_framesync_mode.SelectedIndex = 3));
                    break;
                case eFrameSyncMode.DIV16:
                    this.comboBox_framesync_mode.Invoke((MethodInvoker)(() => this.comboBox_framesync_mode.SelectedIndex = 4));
                    break;
                case eFrameSyncMode.DIV32:
                    this.comboBox_framesync_mode.Invoke((MethodInvoker)(() => this.comboBox_framesync_mode.SelectedIndex = 5));
                    break;
                case eFrameSyncMode.DIV64:
                    this.comboBox_framesync_mode.Invoke((MethodInvoker)(() => this.comboBox_framesync_mode.SelectedIndex = 6));
                    break;
                case eFrameSyncMode.OneShot_1:
                    this.comboBox_framesync_mode.Invoke((MethodInvoker)(() => this.comboBox_framesync_mode.SelectedIndex = 7));
                    break;
                case eFrameSyncMode.OneShot_2:
                    this.comboBox_framesync_mode.Invoke((MethodInvoker)(() => this.comboBox_framesync_mode.SelectedIndex = 8));
                    break;
                case eFrameSyncMode.OneShot_3:
                    this.comboBox_framesync_mode.Invoke((MethodInvoker)(() => this.comboBox_framesync_mode.SelectedIndex = 9));
                    break;
                case eFrameSyncMode.OneShot_4:
                    this.comboBox_framesync_mode.Invoke((MethodInvoker)(() => this.comboBox_framesync_mode.SelectedIndex = 10));
                    break;
                case eFrameSyncMode.OneShot_5:
                    this.comboBox_framesync_mode.Invoke((MethodInvoker)(() => this.comboBox_framesync_mode.SelectedIndex = 11));
                    break;
                case eFrameSyncMode.OneShot_6:
                    this.comboBox_framesync_mode.Invoke((MethodInvoker)(() => this.comboBox_framesync_mode.SelectedIndex = 12));
                    break;
                case eFrameSyncMode.OneShot_7:
                    this.comboBox_framesync_mode.Invoke((MethodInvoker)(() => this.comboBox_framesync_mode.SelectedIndex = 13));
                    break;
            }
            
            // From this point timer_dcoDetect_Tick starts reading the data clock frequency every
            // second.
            this.isConfigured = true;
            this.timer_dcoDetect.Enabled = true;
        }

        #endregion

        #region Controls Events

        private void comboBox_dataVectorI_SelectionChangeCommitted(object sender, EventArgs e)
        {
            device.StopPlayback();
            button_play.Enabled = false;
            button_pause.Enabled = false;
            button_stop.Enabled = false;

            if (dataChangedHandlers != null)
            {
                dataChangedHandlers();
            }

            // Download stays possible as long as at least one of the two selected vectors has
            // data. It is disabled only when both are empty.
            if (((DataVector)comboBox_dataVectorI.SelectedItem).Data.Length == 0 && ((DataVector)comboBox_dataVectorQ.SelectedItem).Data.Length == 0)
            {
                button_download.Enabled = false;
            }
            else
            {
                button_download.Enabled = true;
            }
        }
        private void comboBox_dataVectorQ_SelectionChangeCommitted(object sender, EventArgs e)
        {
            device.StopPlayback();
            button_play.Enabled = false;
            button_pause.Enabled = false;
            button_stop.Enabled = false;

            if(dataChangedHandlers != null) 
            { 
                dataChangedHandlers(); 
            }

            if (((DataVector)comboBox_dataVectorI.SelectedItem).Data.Length == 0 && ((DataVector)comboBox_dataVectorQ.SelectedItem).Data.Length == 0)
            {
                button_download.Enabled = false;
            }
            else
            {
                button_download.Enabled = true;
            }
        }
        /// <summary>
        /// Starts an asynchronous vector download. The controls disabled here are re-enabled only
        /// by device_DownloadDataVectorAsyncCompleted, or by the error handler and the catch below.
        /// </summary>
        private void button_download_Click(object sender, EventArgs e)
        {
            // The wait cursor is shown while the controls are disabled and repainted. It is reset
            // before the asynchronous download call, which returns while the transfer continues on
            // the device side.
            this.Cursor = Cursors.WaitCursor;

            //if both fiels are null, do not allow data to be downloaded
            //Only 1 null field would be the same as downloading nothing to the IXNEBEX.
            if (((DataVector)comboBox_dataVectorI.SelectedItem).Data.Length == 0 && ((DataVector)comboBox_dataVectorQ.SelectedItem).Data.Length == 0)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;
                this.Cursor = Cursors.Default;
            }
            else
            {
                // Data clock polling is paused during the transfer and resumed by whichever path
                // ends the download: completion, the error event, or the catch below.
                timer_dcoDetect.Enabled = false;
                button_pause.Enabled = false;
                button_play.Enabled = false;
                button_stop.Enabled = false;
                button_download.Enabled = false;
                comboBox_portConfiguration.Enabled = false;
                comboBox_dataVectorI.Enabled = false;
                comboBox_dataVectorQ.Enabled = false;
                numericUpDown_startOffset.Enabled = false;
                groupBox_spi.Enabled = false;
                button_idlePattern.Enabled = false;
                comboBox_playMode.Enabled = false;
                comboBox_multiBoardSync.Enabled = false;
                numericUpDown_dataWidth.Enabled = false;
                comboBox_dataAlignment.Enabled = false;
                comboBox_framesync_mode.Enabled = false;
                panel1.Enabled = false;
                textBox_dcoFreq.Select(0, 0);
                // Refresh repaints synchronously, so the disabled state is visible before the
                // download call is made.
                this.Refresh();
                textBox_dcoFreq.Select(0, 0);
                this.Cursor = Cursors.Default;

                try
                {
                    StartDownloadTime = System.DateTime.Now;
                    // Both branches pass the same two-row Data matrix. Only the device method
                    // changes with the vector layout chosen by the radio buttons.
                    if (radioButton_interleavedVect.Checked)// 1 interleaved vector
                    {
                        device.DownloadInterleavedVectorAsyncDouble2D(Data, 2, false);
                    }
                    else //2 independant vectors
                    {
                        device.DownloadDataVectorAsyncDouble2D(Data, false);
                    }
                    // The start address is set after the download has been started, using the
                    // offset shown in the hexadecimal box.
                    device.PlayStartAddress = (UInt64)numericUpDown_startOffset.Value;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occured while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    RestoreControlsAfterFailedDownload();
                }
            }
        }

        /// <summary>
        /// Choosing a port configuration disables the settings and data controls and clears
        /// isConfigured. The device then loads the configuration asynchronously, and
        /// DeviceNowConfigured re-enables the controls when it finishes.
        /// </summary>
        private void comboBox_portConfiguration_SelectionChangeCommitted(object sender, EventArgs e)
        {
            label_configVersion.Text = "";
            button_pause.Enabled = false;
            button_play.Enabled = false;
            button_download.Enabled = false;
            comboBox_portConfiguration.Enabled = false;
            comboBox_dataVectorI.Enabled = false;
            comboBox_dataVectorQ.Enabled = false;
            numericUpDown_startOffset.Enabled = false;
            groupBox_spi.Enabled = false;
            comboBox_playMode.Enabled = false;
            numericUpDown_playModeCount.Enabled = false;
            numericUpDown_dataWidth.Enabled = false;
            comboBox_dataAlignment.Enabled = false;
            panel1.Enabled = false;
            button_idlePattern.Enabled = false;
            label_multiDPGsync.Enabled = false;
            comboBox_multiBoardSync.Enabled = false;
            comboBox_framesync_mode.Enabled = false;

            isConfigured = false;
            textBox_dcoFreq.Text = "";

            // "Browse..." is added by Load as the last item. Every other item is a name from
            // device.AvailableConfigurations and is passed to the device unchanged.
            if (comboBox_portConfiguration.SelectedItem.ToString() == "Browse...")
            {
                OpenFileDialog fileBrowser = new OpenFileDialog();
                fileBrowser.CheckFileExists = true;
                fileBrowser.CheckPathExists = true;
                fileBrowser.DefaultExt = ".bin";
                fileBrowser.Filter = "Configuration Files|*.bin|All Files|*.*";
                fileBrowser.Multiselect = false;
                fileBrowser.Title = "Select Configuration File";

                // CheckFileExists makes the dialog accept only an existing file, so a returned OK
                // always carries a file name.
                if(fileBrowser.ShowDialog() == DialogResult.OK)
                {
                    device.DownloadConfigurationAsync(fileBrowser.FileName);
                }
                else
                {
                    // On cancel no configuration is loaded. The port selector, idle pattern and
                    // sync controls come back, but the vector and playback controls stay disabled.
                    label_configVersion.Text = "";
                    button_pause.Enabled = false;
                    button_play.Enabled = false;
                    button_download.Enabled = false;
                    comboBox_portConfiguration.Enabled = true;
                    comboBox_dataVectorI.Enabled = false;
                    comboBox_dataVectorQ.Enabled = false;
                    numericUpDown_startOffset.Enabled = false;
                    groupBox_spi.Enabled = false;
                    button_idlePattern.Enabled = true;
                    label_multiDPGsync.Enabled = true;
                    comboBox_multiBoardSync.Enabled = true;
                }
            }
            else
            {
                device.DownloadConfigurationAsync(comboBox_portConfiguration.SelectedItem.ToString());
            }
        }

        /// <summary>
        /// Playback is started only when the device reports a data clock. Otherwise a warning is
        /// shown and no button changes.
        /// </summary>
        private void button_play_Click(object sender, EventArgs e)
        {
            if (device.DataClockDetected)
            {
                try
                {
                    // Play and Download are disabled while StartPlayback runs. The finally block
                    // restores Download whether or not a timeout occurred, and Play comes back
                    // only on timeout.
                    this.button_play.Enabled = false;
                    this.button_download.Enabled = false;
                    this.Cursor = Cursors.WaitCursor;
                    device.StartPlayback();
                    // While the timer runs, timer_pollPlaybackDone_Tick re-enables Play and
                    // disables Pause and Stop once the status returns to Idle.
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
                    this.button_download.Enabled = true;
                    this.Cursor = Cursors.Default;
                }
            }
            else
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        /// <summary>
        /// After a pause, Play resumes playback and Stop ends it, so both are enabled while Pause
        /// is disabled.
        /// </summary>
        private void button_pause_Click(object sender, EventArgs e)
        {
            device.PausePlayback();
            button_play.Enabled = true;
            button_stop.Enabled = true;
            button_pause.Enabled = false;
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            device.StopPlayback();
            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        /// <summary>
        /// Only the exact text "Loop" selects loop mode, and any other item sets the device to
        /// Count mode with the count entry enabled.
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

        /// <summary>
        /// The decimal value is cast to UInt64. The control's default Minimum of 0 keeps it
        /// non-negative.
        /// </summary>
        private void numericUpDown_playModeCount_ValueChanged(object sender, EventArgs e)
        {
            device.PlayCount = (UInt64)numericUpDown_playModeCount.Value;
        }

        private void numericUpDown_startOffset_ValueChanged(object sender, EventArgs e)
        {
            device.PlayStartAddress = (UInt64)numericUpDown_startOffset.Value;
        }

        /// <summary>
        /// The dialog is listed in openWindows only while ShowDialog is blocking. The using block
        /// disposes it after it closes.
        /// </summary>
        private void button_advancedDebug_Click(object sender, EventArgs e)
        {
            using (Form_advancedDebug advDebug = new Form_advancedDebug(device))
            {
                openWindows.Add(advDebug);
                advDebug.ShowDialog(this);
                openWindows.Remove(advDebug);
            }
        }

        /// <summary>
        /// Only the two designer strings change the device. Any other text leaves the first SPI
        /// port's mode as it was.
        /// </summary>
        private void comboBox_spi_mode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (comboBox_spi_mode.SelectedItem.ToString() == "3-Wire")
            {
                device.SPIports[0].Mode = HardwareSPIport.SPIModes.ThreeWire;
            }
            else if (comboBox_spi_mode.SelectedItem.ToString() == "4-Wire")
            {
                device.SPIports[0].Mode = HardwareSPIport.SPIModes.FourWire;
            }
        }

        private void comboBox_spi_byteordering_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (comboBox_spi_byteordering.SelectedItem.ToString() == "MSB First")
            {
                device.SPIports[0].ByteOrder = HardwareSPIport.SPIByteOrdering.MSBF;
            }
            else if (comboBox_spi_byteordering.SelectedItem.ToString() == "LSB First")
            {
                device.SPIports[0].ByteOrder = HardwareSPIport.SPIByteOrdering.LSBF;
            }
        }

        /// <summary>
        /// Reads one byte from the first SPI port. The address text is parsed as a base-10 Int16,
        /// for example "16", and text such as "0x10" or a value outside the Int16 range makes
        /// Convert throw.
        /// </summary>
        private void button_spi_read_Click(object sender, EventArgs e)
        {
            textBox_spi_data.Text = "";
            byte data = device.SPIports[0].Read(Convert.ToInt16(textBox_spi_address.Text));
            // The byte is formatted in hex without padding, so a read of 10 shows "0xA" and a read
            // of 255 shows "0xFF".
            textBox_spi_data.Text = "0x" + data.ToString("X");
        }

        /// <summary>
        /// The sync mode items must be added before DeviceNowConfigured runs, because that method
        /// selects the device's mode by name from this list.
        /// </summary>
        private void IndividualUnitControl_Load(object sender, EventArgs e)
        {
            foreach (string file in device.AvailableConfigurations)
            {
                comboBox_portConfiguration.Items.Add(file);
            }
            comboBox_portConfiguration.Items.Add("Browse...");

            // The items are the SynchronizationModeE names, and
            // comboBox_multiBoardSync_SelectionChangeCommitted acts only on the strings "Master",
            // "Slave" and "Single".
            foreach (string syncmode in Enum.GetNames(typeof(SynchronizationModeE)))
            {
                comboBox_multiBoardSync.Items.Add(syncmode);
            }

            //If a configuration was already downloaded into the object
            if(device.ConfigurationVersion > new Version(0,0,0,0))
            {
                // Version.ToString(4) needs all four version components to be defined.
                label_configVersion.Text = device.ConfigurationVersion.ToString(4) + " " + device.ConfigurationBuildDate.ToShortDateString();
                comboBox_portConfiguration.SelectedItem = (object)device.CurrentConfiguration;
                DeviceNowConfigured();
            }

            // At first load each list holds only NoneFile, so index 0 selects it in both combo
            // boxes until DataFilesI or DataFilesQ supplies vectors.
            available_filesI.Add(NoneFile);
            available_filesQ.Add(NoneFile);

            comboBox_dataVectorI.Items.AddRange(available_filesI.ToArray());
            comboBox_dataVectorQ.Items.AddRange(available_filesQ.ToArray());
            comboBox_dataVectorI.SelectedIndex = 0;
            comboBox_dataVectorQ.SelectedIndex = 0;

            Index = device.DeviceIndex;

            // Setting the value raises numericUpDown_dataWidth_ValueChanged, which writes the same
            // width back to device.DataWidth.
            numericUpDown_dataWidth.Value = device.DataWidth;
            // The cast relies on the numeric value of DataAlignment matching the item order, where
            // index 0 is "MSB Justified" and index 1 is "LSB Justified".
            comboBox_dataAlignment.SelectedIndex = (int)device.DataAlignment;
        }
        /// <summary>
        /// Writes the chosen mode to the device. Slave hides Play, Pause and Stop because
        /// device_DownloadDataVectorAsyncCompleted starts slave playback itself. Master and Single
        /// show them again.
        /// </summary>
        private void comboBox_multiBoardSync_SelectionChangeCommitted(object sender, EventArgs e)
        {
            switch (comboBox_multiBoardSync.SelectedItem.ToString())
            {
                case "Master":
                    device.SynchronizationMode = SynchronizationModeE.Master;
                    button_play.Visible = true;
                    button_pause.Visible = true;
                    button_stop.Visible = true;
                    break;
                case "Slave":
                    device.SynchronizationMode = SynchronizationModeE.Slave;
                    button_play.Visible = false;
                    button_pause.Visible = false;
                    button_stop.Visible = false;
                    break;
                case "Single":
                    device.SynchronizationMode = SynchronizationModeE.Single;
                    button_play.Visible = true;
                    button_pause.Visible = true;
                    button_stop.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// Runs every 1000 ms, as set in InitializeComponent. It converts the device's data clock
        /// frequency to MHz with at most two decimals.
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            if (isConfigured)
            {
                try
                {
                    // Example: 12,345,678 Hz / 1,000,000 = 12.345678, shown as "12.35 MHz". A
                    // reading of 10,000,000 Hz shows "10 MHz", because "0.##" drops trailing
                    // zeros.
                    textBox_dcoFreq.Text = (((double)(device.DataClockFrequency) / (double)1000000)).ToString("0.##") + " MHz";
                }
                catch (Exception) //Error occurs only when there's no data clock detected.
                {
                    textBox_dcoFreq.Text = "Error";
                }
            }
        }

        /// <summary>
        /// EnabledChanged fires both when this combo box is enabled or disabled directly and when a
        /// containing control changes its effective enabled state. The null check covers a call
        /// that comes before the count control exists.
        /// </summary>
        private void comboBox_playMode_EnabledChanged(object sender, EventArgs e)
        {
            if (this.numericUpDown_playModeCount != null)
            {
                //If program is in count playback, and it's now enabled
                //Will occur in SelectionChangeCommitted
                if (comboBox_playMode.Enabled == true && comboBox_playMode.SelectedItem != null && (string)comboBox_playMode.SelectedItem == "Count")
                {
                    this.numericUpDown_playModeCount.Enabled = true;
                }
                else //in loop playback
                {
                    this.numericUpDown_playModeCount.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Opens the idle pattern dialog modally for this device and tracks it in openWindows in
        /// the same way as the debug dialog.
        /// </summary>
        private void button_idlePattern_Click(object sender, EventArgs e)
        {
            using (Form_idlePattern idlePdialog = new Form_idlePattern(device))
            {
                openWindows.Add(idlePdialog);
                idlePdialog.ShowDialog(this);
                openWindows.Remove(idlePdialog);
            }
        }

        private void IndividualUnitControl_MouseClick(object sender, MouseEventArgs e)
        {
        }

        private void IndividualUnitControl_MouseMove(object sender, MouseEventArgs e)
        {
        }

        #endregion

        private void numericUpDown_dataWidth_ValueChanged(object sender, EventArgs e)
        {
            device.DataWidth = (int)(numericUpDown_dataWidth.Value);
        }

        private void button_readbackVectors_Click(object sender, EventArgs e)
        {
        }
        private void radioButton_indepVectors_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton_indepVectors.Checked)
            {
                label_Idatavector.Text = "I Data Vector";
                label_qdatavector.Text = "Q Data Vector";

                label_Idatavector.Visible = true;
                label_qdatavector.Visible = true;

                if (!textBox_fixedI.Visible)
                {
                    comboBox_dataVectorQ.Visible = true;
                }
                else
                {
                    textBox_fixedQ.Visible = true;
                }
            }
        }

        private void radioButton_interleavedVect_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton_interleavedVect.Checked)
            {
                label_Idatavector.Text = "Data Vector";
                label_Idatavector.Visible = true;
                label_qdatavector.Visible = false;
                comboBox_dataVectorQ.Visible = false;
                textBox_fixedQ.Visible = false;
            }
        }

        /// <summary>
        /// Only the exact text "LSB Justified" selects LSBJ, and anything else sets the device to
        /// MSBJ.
        /// </summary>
        private void comboBox_dataAlignment_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (comboBox_dataAlignment.SelectedItem.ToString() == "LSB Justified")
            {
                device.DataAlignment = HardwareDeviceTypes.DataAlignmentE.LSBJ;
            }
            else
            {
                device.DataAlignment = HardwareDeviceTypes.DataAlignmentE.MSBJ;
            }
        }

        /// <summary>
        /// Each string must match a designer item exactly. Text that matches no case hits default
        /// and leaves the device's frame sync mode unchanged.
        /// </summary>
        private void comboBox_framesync_mode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            string selection = comboBox_framesync_mode.SelectedItem.ToString();

            switch(selection)
            {
                case "None":
                    device.FrameSyncMode = eFrameSyncMode.FS_NONE;
                    break;
                case "DCI / 2":
                    device.FrameSyncMode = eFrameSyncMode.DIV2;
                    break;
                case "DCI / 4":
                    device.FrameSyncMode = eFrameSyncMode.DIV4;
                    break;
                case "DCI / 8":
                    device.FrameSyncMode = eFrameSyncMode.DIV8;
                    break;
                case "DCI / 16":
                    device.FrameSyncMode = eFrameSyncMode.DIV16;
                    break;
                case "DCI / 32":
                    device.FrameSyncMode = eFrameSyncMode.DIV32;
                    break;
                case "DCI / 64":
                    device.FrameSyncMode = eFrameSyncMode.DIV64;
                    break;
                case "One-Shot, 1 DCI cycles wide":
                    device.FrameSyncMode = eFrameSyncMode.OneShot_1;
                    break;
                case "One-Shot, 2 DCI cycles wide":
                    device.FrameSyncMode = eFrameSyncMode.OneShot_2;
                    break;
                case "One-Shot, 3 DCI cycles wide":
                    device.FrameSyncMode = eFrameSyncMode.OneShot_3;
                    break;
                case "One-Shot, 4 DCI cycles wide":
                    device.FrameSyncMode = eFrameSyncMode.OneShot_4;
                    break;
                case "One-Shot, 5 DCI cycles wide":
                    device.FrameSyncMode = eFrameSyncMode.OneShot_5;
                    break;
                case "One-Shot, 6 DCI cycles wide":
                    device.FrameSyncMode = eFrameSyncMode.OneShot_6;
                    break;
                case "One-Shot, 7 DCI cycles wide":
                    device.FrameSyncMode = eFrameSyncMode.OneShot_7;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Hiding the panel closes every dialog that is still tracked in openWindows. Showing it
        /// again does nothing.
        /// </summary>
        private void IndividualUnitControl_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible == false)
            {
                foreach (Form a in openWindows)
                {
                    a.Close();
                }
            }
        }

        /// <summary>
        /// Runs only after playback has been started, at the Timer default interval of 100 ms
        /// because no Interval is set in InitializeComponent. Statuses other than Playing and Idle
        /// leave the buttons and the timer as they are.
        /// </summary>
        private void timer_pollPlaybackDone_Tick(object sender, EventArgs e)
        {
            if (device.PlayStatus == PlayStatusE.Playing)
            {
                //do nothing. We're still playing
            }
            else if (device.PlayStatus == PlayStatusE.Idle)
            {
                // Idle means playback has ended, so Play is offered again and the timer stops
                // itself until the next start.
                this.button_play.Enabled = true;
                this.button_stop.Enabled = false;
                this.button_pause.Enabled = false;
                this.timer_pollPlaybackDone.Enabled = false;
            }
        }

        private void button_spi_write_Click(object sender, EventArgs e)
        {
        }

        #region Component Designer generated code

        /// <summary>
        /// Disposes the components container, which owns the tooltip and both timers, before the
        /// base control disposes its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The data playback, SPI and frame sync controls start disabled until a
        /// configuration completes, independent vectors is checked, timer_dcoDetect starts enabled
        /// at 1000 ms, and timer_pollPlaybackDone starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IndividualUnitControl));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBox_framesync_mode = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.button_readbackVectors = new System.Windows.Forms.Button();
            this.textBox_dcoFreq = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label_multiDPGsync = new System.Windows.Forms.Label();
            this.comboBox_multiBoardSync = new System.Windows.Forms.ComboBox();
            this.button_advancedDebug = new System.Windows.Forms.Button();
            this.label_configVersion = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.progressBar_configuration = new System.Windows.Forms.ProgressBar();
            this.button_idlePattern = new System.Windows.Forms.Button();
            this.groupBox_dataPlayback = new System.Windows.Forms.GroupBox();
            this.textBox_fixedQ = new System.Windows.Forms.TextBox();
            this.textBox_fixedI = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButton_interleavedVect = new System.Windows.Forms.RadioButton();
            this.radioButton_indepVectors = new System.Windows.Forms.RadioButton();
            this.comboBox_dataAlignment = new System.Windows.Forms.ComboBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.numericUpDown_dataWidth = new System.Windows.Forms.NumericUpDown();
            this.button_stop = new System.Windows.Forms.Button();
            this.numericUpDown_startOffset = new System.Windows.Forms.NumericUpDown();
            this.label_playModeCount = new System.Windows.Forms.Label();
            this.numericUpDown_playModeCount = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.comboBox_playMode = new System.Windows.Forms.ComboBox();
            this.progressBar_downloadProgress = new System.Windows.Forms.ProgressBar();
            this.label9 = new System.Windows.Forms.Label();
            this.comboBox_dataVectorQ = new System.Windows.Forms.ComboBox();
            this.label_qdatavector = new System.Windows.Forms.Label();
            this.comboBox_dataVectorI = new System.Windows.Forms.ComboBox();
            this.label_Idatavector = new System.Windows.Forms.Label();
            this.button_download = new System.Windows.Forms.Button();
            this.button_pause = new System.Windows.Forms.Button();
            this.button_play = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox_spi = new System.Windows.Forms.GroupBox();
            this.comboBox_spi_byteordering = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.button_spi_write = new System.Windows.Forms.Button();
            this.button_spi_read = new System.Windows.Forms.Button();
            this.textBox_spi_data = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBox_spi_address = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBox_spi_mode = new System.Windows.Forms.ComboBox();
            this.comboBox_portConfiguration = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.toolTip_general = new System.Windows.Forms.ToolTip(this.components);
            this.timer_dcoDetect = new System.Windows.Forms.Timer(this.components);
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.timer_pollPlaybackDone = new System.Windows.Forms.Timer(this.components);
            this.groupBox1.SuspendLayout();
            this.groupBox_dataPlayback.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_dataWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_startOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).BeginInit();
            this.groupBox_spi.SuspendLayout();
            this.SuspendLayout();

            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.BackColor = System.Drawing.SystemColors.Control;
            this.groupBox1.Controls.Add(this.comboBox_framesync_mode);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.button_readbackVectors);
            this.groupBox1.Controls.Add(this.textBox_dcoFreq);
            this.groupBox1.Controls.Add(this.label13);
            this.groupBox1.Controls.Add(this.label_multiDPGsync);
            this.groupBox1.Controls.Add(this.comboBox_multiBoardSync);
            this.groupBox1.Controls.Add(this.button_advancedDebug);
            this.groupBox1.Controls.Add(this.label_configVersion);
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.progressBar_configuration);
            this.groupBox1.Controls.Add(this.button_idlePattern);
            this.groupBox1.Controls.Add(this.groupBox_dataPlayback);
            this.groupBox1.Controls.Add(this.groupBox_spi);
            this.groupBox1.Controls.Add(this.comboBox_portConfiguration);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.helpProvider1.SetHelpKeyword(this.groupBox1, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Configuring_a_IXNEBEX2.htm");
            this.helpProvider1.SetHelpNavigator(this.groupBox1, System.Windows.Forms.HelpNavigator.Topic);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.MinimumSize = new System.Drawing.Size(616, 209);
            this.groupBox1.Name = "groupBox1";
            this.helpProvider1.SetShowHelp(this.groupBox1, true);
            this.groupBox1.Size = new System.Drawing.Size(676, 321);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "IXNEBEX2 Board 0";

            this.comboBox_framesync_mode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_framesync_mode.Enabled = false;
            this.comboBox_framesync_mode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_framesync_mode.FormattingEnabled = true;
            this.comboBox_framesync_mode.Items.AddRange(new object[] {
            "None",
            "DCI / 2",
            "DCI / 4",
            "DCI / 8",
            "DCI / 16",
            "DCI / 32",
            "DCI / 64",
            "One-Shot, 1 DCI cycles wide",
            "One-Shot, 2 DCI cycles wide",
            "One-Shot, 3 DCI cycles wide",
            "One-Shot, 4 DCI cycles wide",
            "One-Shot, 5 DCI cycles wide",
            "One-Shot, 6 DCI cycles wide",
            "One-Shot, 7 DCI cycles wide"});
            this.comboBox_framesync_mode.Location = new System.Drawing.Point(6, 188);
            this.comboBox_framesync_mode.Name = "comboBox_framesync_mode";
            this.comboBox_framesync_mode.Size = new System.Drawing.Size(172, 21);
            this.comboBox_framesync_mode.TabIndex = 3;
            this.comboBox_framesync_mode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_framesync_mode_SelectionChangeCommitted);

            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(3, 172);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(96, 13);
            this.label7.TabIndex = 22;
            this.label7.Text = "Frame-Sync Mode:";

            this.button_readbackVectors.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_readbackVectors.Enabled = false;
            this.button_readbackVectors.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_readbackVectors.Location = new System.Drawing.Point(6, 263);
            this.button_readbackVectors.Name = "button_readbackVectors";
            this.button_readbackVectors.Size = new System.Drawing.Size(110, 23);
            this.button_readbackVectors.TabIndex = 4;
            this.button_readbackVectors.Text = "Readback Vector";
            this.button_readbackVectors.UseVisualStyleBackColor = true;
            this.button_readbackVectors.Click += new System.EventHandler(this.button_readbackVectors_Click);

            this.textBox_dcoFreq.Location = new System.Drawing.Point(128, 149);
            this.textBox_dcoFreq.Name = "textBox_dcoFreq";
            this.textBox_dcoFreq.ReadOnly = true;
            this.textBox_dcoFreq.Size = new System.Drawing.Size(115, 20);
            this.textBox_dcoFreq.TabIndex = 20;

            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(3, 152);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(116, 13);
            this.label13.TabIndex = 19;
            this.label13.Text = "Data Clock Frequency:";

            this.label_multiDPGsync.AutoSize = true;
            this.label_multiDPGsync.Enabled = false;
            this.label_multiDPGsync.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_multiDPGsync.Location = new System.Drawing.Point(3, 93);
            this.label_multiDPGsync.Name = "label_multiDPGsync";
            this.label_multiDPGsync.Size = new System.Drawing.Size(136, 13);
            this.label_multiDPGsync.TabIndex = 17;
            this.label_multiDPGsync.Text = "Multi-IXNEBEX Synchronization:";

            this.comboBox_multiBoardSync.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_multiBoardSync.Enabled = false;
            this.comboBox_multiBoardSync.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_multiBoardSync.FormattingEnabled = true;
            this.comboBox_multiBoardSync.Location = new System.Drawing.Point(153, 90);
            this.comboBox_multiBoardSync.Name = "comboBox_multiBoardSync";
            this.comboBox_multiBoardSync.Size = new System.Drawing.Size(90, 21);
            this.comboBox_multiBoardSync.TabIndex = 1;
            this.comboBox_multiBoardSync.SelectionChangeCommitted += new System.EventHandler(this.comboBox_multiBoardSync_SelectionChangeCommitted);

            this.button_advancedDebug.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_advancedDebug.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_advancedDebug.Location = new System.Drawing.Point(6, 292);
            this.button_advancedDebug.Name = "button_advancedDebug";
            this.button_advancedDebug.Size = new System.Drawing.Size(110, 23);
            this.button_advancedDebug.TabIndex = 5;
            this.button_advancedDebug.Text = "Advanced/Debug";
            this.button_advancedDebug.UseVisualStyleBackColor = true;
            this.button_advancedDebug.Click += new System.EventHandler(this.button_advancedDebug_Click);

            this.label_configVersion.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label_configVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_configVersion.Location = new System.Drawing.Point(128, 68);
            this.label_configVersion.Name = "label_configVersion";
            this.label_configVersion.Size = new System.Drawing.Size(115, 19);
            this.label_configVersion.TabIndex = 14;

            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(3, 69);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(110, 13);
            this.label11.TabIndex = 13;
            this.label11.Text = "Configuration Version:";

            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(2, 49);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(124, 16);
            this.label10.TabIndex = 5;
            this.label10.Text = "Configuration Progress:";

            this.progressBar_configuration.Location = new System.Drawing.Point(128, 46);
            this.progressBar_configuration.Name = "progressBar_configuration";
            this.progressBar_configuration.Size = new System.Drawing.Size(115, 19);
            this.progressBar_configuration.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_configuration.TabIndex = 11;

            this.button_idlePattern.Enabled = false;
            this.button_idlePattern.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_idlePattern.Location = new System.Drawing.Point(6, 117);
            this.button_idlePattern.Name = "button_idlePattern";
            this.button_idlePattern.Size = new System.Drawing.Size(109, 23);
            this.button_idlePattern.TabIndex = 2;
            this.button_idlePattern.Text = "Idle Pattern...";
            this.button_idlePattern.UseVisualStyleBackColor = true;
            this.button_idlePattern.Click += new System.EventHandler(this.button_idlePattern_Click);

            this.groupBox_dataPlayback.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_dataPlayback.Controls.Add(this.textBox_fixedQ);
            this.groupBox_dataPlayback.Controls.Add(this.textBox_fixedI);
            this.groupBox_dataPlayback.Controls.Add(this.panel1);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_dataAlignment);
            this.groupBox_dataPlayback.Controls.Add(this.label16);
            this.groupBox_dataPlayback.Controls.Add(this.label15);
            this.groupBox_dataPlayback.Controls.Add(this.label14);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_dataWidth);
            this.groupBox_dataPlayback.Controls.Add(this.button_stop);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_startOffset);
            this.groupBox_dataPlayback.Controls.Add(this.label_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.numericUpDown_playModeCount);
            this.groupBox_dataPlayback.Controls.Add(this.label12);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_playMode);
            this.groupBox_dataPlayback.Controls.Add(this.progressBar_downloadProgress);
            this.groupBox_dataPlayback.Controls.Add(this.label9);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_dataVectorQ);
            this.groupBox_dataPlayback.Controls.Add(this.label_qdatavector);
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_dataVectorI);
            this.groupBox_dataPlayback.Controls.Add(this.label_Idatavector);
            this.groupBox_dataPlayback.Controls.Add(this.button_download);
            this.groupBox_dataPlayback.Controls.Add(this.button_pause);
            this.groupBox_dataPlayback.Controls.Add(this.button_play);
            this.groupBox_dataPlayback.Controls.Add(this.label2);
            this.groupBox_dataPlayback.Enabled = false;
            this.groupBox_dataPlayback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.helpProvider1.SetHelpKeyword(this.groupBox_dataPlayback, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Configuring_a_IXNEBEX2.htm");
            this.helpProvider1.SetHelpNavigator(this.groupBox_dataPlayback, System.Windows.Forms.HelpNavigator.Topic);
            this.groupBox_dataPlayback.Location = new System.Drawing.Point(249, 98);
            this.groupBox_dataPlayback.Name = "groupBox_dataPlayback";
            this.helpProvider1.SetShowHelp(this.groupBox_dataPlayback, true);
            this.groupBox_dataPlayback.Size = new System.Drawing.Size(421, 217);
            this.groupBox_dataPlayback.TabIndex = 7;
            this.groupBox_dataPlayback.TabStop = false;
            this.groupBox_dataPlayback.Text = "Data Playback";

            this.textBox_fixedQ.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_fixedQ.Location = new System.Drawing.Point(90, 75);
            this.textBox_fixedQ.Name = "textBox_fixedQ";
            this.textBox_fixedQ.ReadOnly = true;
            this.textBox_fixedQ.Size = new System.Drawing.Size(325, 20);
            this.textBox_fixedQ.TabIndex = 1;
            this.textBox_fixedQ.Visible = false;

            this.textBox_fixedI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_fixedI.Location = new System.Drawing.Point(90, 48);
            this.textBox_fixedI.Name = "textBox_fixedI";
            this.textBox_fixedI.ReadOnly = true;
            this.textBox_fixedI.Size = new System.Drawing.Size(325, 20);
            this.textBox_fixedI.TabIndex = 0;
            this.textBox_fixedI.Visible = false;

            this.panel1.Controls.Add(this.radioButton_interleavedVect);
            this.panel1.Controls.Add(this.radioButton_indepVectors);
            this.panel1.Location = new System.Drawing.Point(6, 19);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(409, 23);
            this.panel1.TabIndex = 22;

            this.radioButton_interleavedVect.AutoSize = true;
            this.radioButton_interleavedVect.Location = new System.Drawing.Point(154, 0);
            this.radioButton_interleavedVect.Name = "radioButton_interleavedVect";
            this.radioButton_interleavedVect.Size = new System.Drawing.Size(135, 17);
            this.radioButton_interleavedVect.TabIndex = 1;
            this.radioButton_interleavedVect.TabStop = true;
            this.radioButton_interleavedVect.Text = "One Interleaved Vector";
            this.radioButton_interleavedVect.UseVisualStyleBackColor = true;
            this.radioButton_interleavedVect.CheckedChanged += new System.EventHandler(this.radioButton_interleavedVect_CheckedChanged);

            this.radioButton_indepVectors.AutoSize = true;
            this.radioButton_indepVectors.Checked = true;
            this.radioButton_indepVectors.Location = new System.Drawing.Point(0, 0);
            this.radioButton_indepVectors.Name = "radioButton_indepVectors";
            this.radioButton_indepVectors.Size = new System.Drawing.Size(148, 17);
            this.radioButton_indepVectors.TabIndex = 0;
            this.radioButton_indepVectors.TabStop = true;
            this.radioButton_indepVectors.Text = "Two Independent Vectors";
            this.radioButton_indepVectors.UseVisualStyleBackColor = true;
            this.radioButton_indepVectors.CheckedChanged += new System.EventHandler(this.radioButton_indepVectors_CheckedChanged);

            this.comboBox_dataAlignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_dataAlignment.FormattingEnabled = true;
            this.comboBox_dataAlignment.Items.AddRange(new object[] {
            "MSB Justified",
            "LSB Justified"});
            this.comboBox_dataAlignment.Location = new System.Drawing.Point(245, 155);
            this.comboBox_dataAlignment.Name = "comboBox_dataAlignment";
            this.comboBox_dataAlignment.Size = new System.Drawing.Size(108, 21);
            this.comboBox_dataAlignment.TabIndex = 6;
            this.comboBox_dataAlignment.SelectionChangeCommitted += new System.EventHandler(this.comboBox_dataAlignment_SelectionChangeCommitted);

            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(183, 158);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(56, 13);
            this.label16.TabIndex = 20;
            this.label16.Text = "Alignment:";

            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 158);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(64, 13);
            this.label15.TabIndex = 19;
            this.label15.Text = "Data Width:";

            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(147, 158);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(23, 13);
            this.label14.TabIndex = 18;
            this.label14.Text = "bits";

            this.numericUpDown_dataWidth.Location = new System.Drawing.Point(90, 156);
            this.numericUpDown_dataWidth.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.numericUpDown_dataWidth.Name = "numericUpDown_dataWidth";
            this.numericUpDown_dataWidth.Size = new System.Drawing.Size(51, 20);
            this.numericUpDown_dataWidth.TabIndex = 5;
            this.numericUpDown_dataWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_dataWidth.ValueChanged += new System.EventHandler(this.numericUpDown_dataWidth_ValueChanged);

            this.button_stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_stop.Enabled = false;
            this.button_stop.Image = ((System.Drawing.Image)(resources.GetObject("button_stop.Image")));
            this.button_stop.Location = new System.Drawing.Point(385, 181);
            this.button_stop.Name = "button_stop";
            this.button_stop.Size = new System.Drawing.Size(30, 30);
            this.button_stop.TabIndex = 10;
            this.toolTip_general.SetToolTip(this.button_stop, "Stop Playback of Vector(s)");
            this.button_stop.UseVisualStyleBackColor = true;
            this.button_stop.Click += new System.EventHandler(this.button_stop_Click);

            this.numericUpDown_startOffset.Hexadecimal = true;
            this.numericUpDown_startOffset.Location = new System.Drawing.Point(90, 130);
            this.numericUpDown_startOffset.Maximum = new decimal(new int[] {
            0,
            1,
            0,
            0});
            this.numericUpDown_startOffset.Name = "numericUpDown_startOffset";
            this.numericUpDown_startOffset.Size = new System.Drawing.Size(119, 20);
            this.numericUpDown_startOffset.TabIndex = 4;
            this.numericUpDown_startOffset.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_startOffset.ValueChanged += new System.EventHandler(this.numericUpDown_startOffset_ValueChanged);

            this.label_playModeCount.AutoSize = true;
            this.label_playModeCount.Enabled = false;
            this.label_playModeCount.Location = new System.Drawing.Point(192, 105);
            this.label_playModeCount.Name = "label_playModeCount";
            this.label_playModeCount.Size = new System.Drawing.Size(38, 13);
            this.label_playModeCount.TabIndex = 14;
            this.label_playModeCount.Text = "Count:";

            this.numericUpDown_playModeCount.Enabled = false;
            this.numericUpDown_playModeCount.Location = new System.Drawing.Point(236, 103);
            this.numericUpDown_playModeCount.Maximum = new decimal(new int[] {
            0,
            1,
            0,
            0});
            this.numericUpDown_playModeCount.Name = "numericUpDown_playModeCount";
            this.numericUpDown_playModeCount.Size = new System.Drawing.Size(117, 20);
            this.numericUpDown_playModeCount.TabIndex = 3;
            this.numericUpDown_playModeCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_playModeCount.ThousandsSeparator = true;
            this.numericUpDown_playModeCount.ValueChanged += new System.EventHandler(this.numericUpDown_playModeCount_ValueChanged);

            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(6, 105);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(60, 13);
            this.label12.TabIndex = 12;
            this.label12.Text = "Play Mode:";

            this.comboBox_playMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_playMode.FormattingEnabled = true;
            this.comboBox_playMode.Items.AddRange(new object[] {
            "Loop",
            "Count"});
            this.comboBox_playMode.Location = new System.Drawing.Point(90, 102);
            this.comboBox_playMode.Name = "comboBox_playMode";
            this.comboBox_playMode.Size = new System.Drawing.Size(96, 21);
            this.comboBox_playMode.TabIndex = 2;
            this.comboBox_playMode.EnabledChanged += new System.EventHandler(this.comboBox_playMode_EnabledChanged);
            this.comboBox_playMode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_playMode_SelectionChangeCommitted);

            this.progressBar_downloadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar_downloadProgress.Location = new System.Drawing.Point(90, 191);
            this.progressBar_downloadProgress.Name = "progressBar_downloadProgress";
            this.progressBar_downloadProgress.Size = new System.Drawing.Size(119, 20);
            this.progressBar_downloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_downloadProgress.TabIndex = 10;

            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 185);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(55, 26);
            this.label9.TabIndex = 9;
            this.label9.Text = "Download\r\nProgress:";

            this.comboBox_dataVectorQ.AllowDrop = true;
            this.comboBox_dataVectorQ.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_dataVectorQ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_dataVectorQ.FormattingEnabled = true;
            this.comboBox_dataVectorQ.Location = new System.Drawing.Point(90, 75);
            this.comboBox_dataVectorQ.Name = "comboBox_dataVectorQ";
            this.comboBox_dataVectorQ.Size = new System.Drawing.Size(325, 21);
            this.comboBox_dataVectorQ.TabIndex = 3;
            this.comboBox_dataVectorQ.SelectionChangeCommitted += new System.EventHandler(this.comboBox_dataVectorQ_SelectionChangeCommitted);

            this.label_qdatavector.AutoSize = true;
            this.label_qdatavector.Location = new System.Drawing.Point(6, 78);
            this.label_qdatavector.Name = "label_qdatavector";
            this.label_qdatavector.Size = new System.Drawing.Size(78, 13);
            this.label_qdatavector.TabIndex = 7;
            this.label_qdatavector.Text = "Q Data Vector:";

            this.comboBox_dataVectorI.AllowDrop = true;
            this.comboBox_dataVectorI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_dataVectorI.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_dataVectorI.FormattingEnabled = true;
            this.comboBox_dataVectorI.Location = new System.Drawing.Point(90, 48);
            this.comboBox_dataVectorI.Name = "comboBox_dataVectorI";
            this.comboBox_dataVectorI.Size = new System.Drawing.Size(325, 21);
            this.comboBox_dataVectorI.TabIndex = 6;
            this.comboBox_dataVectorI.SelectionChangeCommitted += new System.EventHandler(this.comboBox_dataVectorI_SelectionChangeCommitted);

            this.label_Idatavector.AutoSize = true;
            this.label_Idatavector.Location = new System.Drawing.Point(6, 51);
            this.label_Idatavector.Name = "label_Idatavector";
            this.label_Idatavector.Size = new System.Drawing.Size(73, 13);
            this.label_Idatavector.TabIndex = 5;
            this.label_Idatavector.Text = "I Data Vector:";

            this.button_download.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_download.Image = global::DortaTor.IXNEBEX.Hardware.IXNEBEX2.Properties.Resources.FillDownHS;
            this.button_download.Location = new System.Drawing.Point(277, 181);
            this.button_download.Name = "button_download";
            this.button_download.Size = new System.Drawing.Size(30, 30);
            this.button_download.TabIndex = 7;
            this.toolTip_general.SetToolTip(this.button_download, "Download Vector(s) to Hardware");
            this.button_download.UseVisualStyleBackColor = true;
            this.button_download.Click += new System.EventHandler(this.button_download_Click);

            this.button_pause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_pause.Enabled = false;
            this.button_pause.Image = global::DortaTor.IXNEBEX.Hardware.IXNEBEX2.Properties.Resources.PauseHS;
            this.button_pause.Location = new System.Drawing.Point(349, 181);
            this.button_pause.Name = "button_pause";
            this.button_pause.Size = new System.Drawing.Size(30, 30);
            this.button_pause.TabIndex = 9;
            this.toolTip_general.SetToolTip(this.button_pause, "Pause Playback of Vector(s)");
            this.button_pause.UseVisualStyleBackColor = true;
            this.button_pause.Click += new System.EventHandler(this.button_pause_Click);

            this.button_play.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_play.Enabled = false;
            this.button_play.Image = global::DortaTor.IXNEBEX.Hardware.IXNEBEX2.Properties.Resources.PlayHS;
            this.button_play.Location = new System.Drawing.Point(313, 181);
            this.button_play.Name = "button_play";
            this.button_play.Size = new System.Drawing.Size(30, 30);
            this.button_play.TabIndex = 8;
            this.toolTip_general.SetToolTip(this.button_play, "Start/Resume Playback of Vector(s)");
            this.button_play.UseVisualStyleBackColor = true;
            this.button_play.Click += new System.EventHandler(this.button_play_Click);

            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 132);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Start Offset:";

            this.groupBox_spi.Controls.Add(this.comboBox_spi_byteordering);
            this.groupBox_spi.Controls.Add(this.label6);
            this.groupBox_spi.Controls.Add(this.button_spi_write);
            this.groupBox_spi.Controls.Add(this.button_spi_read);
            this.groupBox_spi.Controls.Add(this.textBox_spi_data);
            this.groupBox_spi.Controls.Add(this.label5);
            this.groupBox_spi.Controls.Add(this.textBox_spi_address);
            this.groupBox_spi.Controls.Add(this.label4);
            this.groupBox_spi.Controls.Add(this.label3);
            this.groupBox_spi.Controls.Add(this.comboBox_spi_mode);
            this.groupBox_spi.Enabled = false;
            this.groupBox_spi.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.helpProvider1.SetHelpKeyword(this.groupBox_spi, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Configuring_a_IXNEBEX2.htm");
            this.helpProvider1.SetHelpNavigator(this.groupBox_spi, System.Windows.Forms.HelpNavigator.Topic);
            this.groupBox_spi.Location = new System.Drawing.Point(249, 14);
            this.groupBox_spi.Name = "groupBox_spi";
            this.helpProvider1.SetShowHelp(this.groupBox_spi, true);
            this.groupBox_spi.Size = new System.Drawing.Size(359, 78);
            this.groupBox_spi.TabIndex = 4;
            this.groupBox_spi.TabStop = false;
            this.groupBox_spi.Text = "SPI Interface";

            this.comboBox_spi_byteordering.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_spi_byteordering.FormattingEnabled = true;
            this.comboBox_spi_byteordering.Items.AddRange(new object[] {
            "MSB First",
            "LSB First"});
            this.comboBox_spi_byteordering.Location = new System.Drawing.Point(207, 19);
            this.comboBox_spi_byteordering.Name = "comboBox_spi_byteordering";
            this.comboBox_spi_byteordering.Size = new System.Drawing.Size(74, 21);
            this.comboBox_spi_byteordering.TabIndex = 1;
            this.comboBox_spi_byteordering.SelectionChangeCommitted += new System.EventHandler(this.comboBox_spi_byteordering_SelectionChangeCommitted);

            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(127, 22);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(74, 13);
            this.label6.TabIndex = 8;
            this.label6.Text = "Byte Ordering:";

            this.button_spi_write.Location = new System.Drawing.Point(287, 44);
            this.button_spi_write.Name = "button_spi_write";
            this.button_spi_write.Size = new System.Drawing.Size(63, 23);
            this.button_spi_write.TabIndex = 5;
            this.button_spi_write.Text = "Write";
            this.button_spi_write.UseVisualStyleBackColor = true;
            this.button_spi_write.Click += new System.EventHandler(this.button_spi_write_Click);

            this.button_spi_read.Location = new System.Drawing.Point(287, 19);
            this.button_spi_read.Name = "button_spi_read";
            this.button_spi_read.Size = new System.Drawing.Size(63, 23);
            this.button_spi_read.TabIndex = 4;
            this.button_spi_read.Text = "Read";
            this.button_spi_read.UseVisualStyleBackColor = true;
            this.button_spi_read.Click += new System.EventHandler(this.button_spi_read_Click);

            this.textBox_spi_data.Location = new System.Drawing.Point(186, 46);
            this.textBox_spi_data.Name = "textBox_spi_data";
            this.textBox_spi_data.Size = new System.Drawing.Size(81, 20);
            this.textBox_spi_data.TabIndex = 3;

            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(147, 49);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(33, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Data:";

            this.textBox_spi_address.Location = new System.Drawing.Point(60, 46);
            this.textBox_spi_address.Name = "textBox_spi_address";
            this.textBox_spi_address.Size = new System.Drawing.Size(81, 20);
            this.textBox_spi_address.TabIndex = 2;

            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 49);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Address:";

            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 22);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(37, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Mode:";

            this.comboBox_spi_mode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_spi_mode.FormattingEnabled = true;
            this.comboBox_spi_mode.Items.AddRange(new object[] {
            "3-Wire",
            "4-Wire"});
            this.comboBox_spi_mode.Location = new System.Drawing.Point(49, 19);
            this.comboBox_spi_mode.Name = "comboBox_spi_mode";
            this.comboBox_spi_mode.Size = new System.Drawing.Size(72, 21);
            this.comboBox_spi_mode.TabIndex = 0;
            this.comboBox_spi_mode.SelectionChangeCommitted += new System.EventHandler(this.comboBox_spi_mode_SelectionChangeCommitted);

            this.comboBox_portConfiguration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_portConfiguration.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_portConfiguration.FormattingEnabled = true;
            this.comboBox_portConfiguration.Location = new System.Drawing.Point(106, 19);
            this.comboBox_portConfiguration.Name = "comboBox_portConfiguration";
            this.comboBox_portConfiguration.Size = new System.Drawing.Size(137, 21);
            this.comboBox_portConfiguration.TabIndex = 0;
            this.comboBox_portConfiguration.SelectionChangeCommitted += new System.EventHandler(this.comboBox_portConfiguration_SelectionChangeCommitted);

            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(3, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Port Configuration:";

            this.timer_dcoDetect.Enabled = true;
            this.timer_dcoDetect.Interval = 1000;
            this.timer_dcoDetect.Tick += new System.EventHandler(this.timer_dcoDetect_Tick);

            this.helpProvider1.HelpNamespace = "IXNEBEXDownloader.chm";

            this.timer_pollPlaybackDone.Tick += new System.EventHandler(this.timer_pollPlaybackDone_Tick);

            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.groupBox1);
            this.helpProvider1.SetHelpKeyword(this, "Software_Interfaces/IXNEBEXDownloader/IXNEBEX2/Configuring_a_IXNEBEX2.htm");
            this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            this.MinimumSize = new System.Drawing.Size(682, 327);
            this.Name = "IndividualUnitControl";
            this.helpProvider1.SetShowHelp(this, true);
            this.Size = new System.Drawing.Size(682, 327);
            this.Load += new System.EventHandler(this.IndividualUnitControl_Load);
            this.VisibleChanged += new System.EventHandler(this.IndividualUnitControl_VisibleChanged);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.IndividualUnitControl_MouseMove);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.IndividualUnitControl_MouseClick);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox_dataPlayback.ResumeLayout(false);
            this.groupBox_dataPlayback.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_dataWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_startOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_playModeCount)).EndInit();
            this.groupBox_spi.ResumeLayout(false);
            this.groupBox_spi.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Container created in InitializeComponent that owns toolTip_general, timer_dcoDetect and
        /// timer_pollPlaybackDone, and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox comboBox_portConfiguration;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox_spi;
        /// <summary>
        /// Holds the vector, play mode, offset, width, alignment and play control widgets.
        /// DeviceNowConfigured enables it.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox_dataPlayback;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button_pause;
        private System.Windows.Forms.Button button_play;
        private System.Windows.Forms.Button button_download;
        private System.Windows.Forms.ToolTip toolTip_general;
        private System.Windows.Forms.Button button_idlePattern;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBox_spi_mode;
        private System.Windows.Forms.TextBox textBox_spi_address;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button button_spi_write;
        private System.Windows.Forms.Button button_spi_read;
        private System.Windows.Forms.TextBox textBox_spi_data;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBox_spi_byteordering;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox comboBox_dataVectorI;
        private System.Windows.Forms.Label label_Idatavector;
        private System.Windows.Forms.ComboBox comboBox_dataVectorQ;
        private System.Windows.Forms.Label label_qdatavector;
        private System.Windows.Forms.ProgressBar progressBar_downloadProgress;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ProgressBar progressBar_configuration;
        private System.Windows.Forms.Label label_configVersion;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label_playModeCount;
        private System.Windows.Forms.NumericUpDown numericUpDown_playModeCount;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox comboBox_playMode;
        private System.Windows.Forms.NumericUpDown numericUpDown_startOffset;
        private System.Windows.Forms.Button button_advancedDebug;
        private System.Windows.Forms.Label label_multiDPGsync;
        private System.Windows.Forms.ComboBox comboBox_multiBoardSync;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox textBox_dcoFreq;
        /// <summary>
        /// Polls the data clock frequency. Downloads pause it, and it updates the readout only
        /// while isConfigured is true.
        /// </summary>
        private System.Windows.Forms.Timer timer_dcoDetect;
        private System.Windows.Forms.Button button_stop;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.NumericUpDown numericUpDown_dataWidth;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Button button_readbackVectors;
        private System.Windows.Forms.ComboBox comboBox_dataAlignment;
        private System.Windows.Forms.Label label16;
        /// <summary>
        /// Holds the two layout radio buttons, so disabling it during downloads and configuration
        /// changes locks the vector layout.
        /// </summary>
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton radioButton_interleavedVect;
        private System.Windows.Forms.RadioButton radioButton_indepVectors;
        private System.Windows.Forms.ComboBox comboBox_framesync_mode;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBox_fixedI;
        private System.Windows.Forms.TextBox textBox_fixedQ;
        /// <summary>
        /// Enabled after playback starts, and disables itself once the device reports Idle.
        /// </summary>
        private System.Windows.Forms.Timer timer_pollPlaybackDone;
    }
}
