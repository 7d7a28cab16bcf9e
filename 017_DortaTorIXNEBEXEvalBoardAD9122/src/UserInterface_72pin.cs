using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.IXNEBEX.IdlePatternTool;
using DortaTor.Vector.Common;
using DortaTor.Csa;

namespace DortaTor.IXNEBEX.EvalBoard.AD9122
{
    public partial class UserInterface_72pin : EvalBoardDeviceUserControl
    {
        /// <summary>
        /// Resource name of the evaluation board. Case-insensitive substring matches on it pick the
        /// resolution in the constructor and the modulator checkbox visibility; case-sensitive
        /// matches pick the sample scaling in the download handler.
        /// </summary>
        private string evalBoardResourceName = string.Empty;
        /// <summary>
        /// Controller device given to the constructor; its FriendlyName selects port configurations
        /// and port width.
        /// </summary>
        private IControllerDevice device;
        /// <summary>
        /// Set only in InitializePanelAfterFpgaImageIsLoaded; it stays null until then, so handlers
        /// that touch it depend on that call having happened.
        /// </summary>
        private ILvds lvdsInterface;
        /// <summary>
        /// Last synchronization mode seen by the timer. It starts at the enum's default value, so
        /// the first tick that reads a different mode updates the button visibility.
        /// </summary>
        private SynchronizationMode syncMode;
        /// <summary>
        /// Chooses the CMOS packing layouts and port configurations instead of LVDS, and turns off
        /// the frame-sync bits in row 1.
        /// </summary>
        private bool isCMOS;

        private List<IDataVector> availableFilesI = new List<IDataVector>();
        private List<IDataVector> availableFilesQ = new List<IDataVector>();
        private IDataVector noneFile = new NullVector();

        /// <summary>
        /// Sets the resolution on both selection boxes: 14 or 12 bits for the two pairs of
        /// resource-name substrings checked here, and 16 bits for any other name. The idle-pattern
        /// button is shown only when RunIfType passes the device on as IDPGControllerDevice.
        /// </summary>
        public UserInterface_72pin(IControllerDevice ixnebexDevice, string resourceName, bool isCMOS)
        {
            InitializeComponent();

            this.evalBoardResourceName = resourceName;
            this.device = ixnebexDevice;
            this.isCMOS = isCMOS;

            // Both boxes are initialized with the device's friendly name before their Resolution
            // is set below.
            vectorSelectionBoxI.Initialize(device.FriendlyName);
            vectorSelectionBoxQ.Initialize(device.FriendlyName);

            if (StringExtensions.Contains(evalBoardResourceName, "AD9121", true) || StringExtensions.Contains(evalBoardResourceName, "AD9124", true))
            {
                vectorSelectionBoxI.Resolution = 14;
                vectorSelectionBoxQ.Resolution = 14;
            }
            else if (StringExtensions.Contains(evalBoardResourceName, "AD9120", true) || StringExtensions.Contains(evalBoardResourceName, "AD9123", true))
            {
                vectorSelectionBoxI.Resolution = 12;
                vectorSelectionBoxQ.Resolution = 12;
            }
            else
            {
                vectorSelectionBoxI.Resolution = 16;
                vectorSelectionBoxQ.Resolution = 16;
            }

            device.RunIfType<IDPGControllerDevice>(d =>
            {
                button_idlePattern.Visible = true;
            });
        }
        /// <summary>
        /// The device-name check comes first, so a match returns the single LVDS entry even when
        /// isCMOS is true. Otherwise CMOS boards get one LVCMOS entry whose name depends on a
        /// second device-name check, and all other boards get one LVDS entry.
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                if (StringExtensions.Contains(device.FriendlyName, "ADS7-V2", true))
                {
                    return new[]
                    {
                        new PortConfiguration
                        {
                            FileName    = "LVDS",
                            DisplayName = "LVDS"
                        }
                    };
                }
                if (isCMOS)
                {
                    if (StringExtensions.Contains(device.FriendlyName, "SDPH1", true))
                    {
                        return new[]
                        {
                            new PortConfiguration
                            {
                                FileName    = "LVCMOS-1.8V",
                                DisplayName = "LVCMOS-1.8V"
                            }
                        };
                    }
                    else
                    {
                        return new[]
                        {
                            new PortConfiguration
                            {
                                FileName    = "LVCMOS-1.8V (DCO)",
                                DisplayName = "LVCMOS-1.8V (DCO)"
                            }
                        };
                    }
                    
                }
                
                return new[]
                {
                    new PortConfiguration
                    {
                        // FileName and DisplayName differ only in this entry.
                        FileName    = "LVDS (DCO)",
                        DisplayName = "LVDS"
                    }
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
        /// Must run before any download, playback or timer handler, because they all dereference
        /// lvdsInterface. A controller without ILvds gets a message box and a
        /// NotSupportedException, and no events are subscribed.
        /// </summary>
        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            //Check that this controller is compatible - i.e. that the ILvds interface exists
            lvdsInterface = device.ConverterInterface as ILvds;
            if(lvdsInterface == null)
            {
                MessageBox.Show("LVDS Converter Interface is not supported by the controller board");
                throw new NotSupportedException("LVDS Converter Interface is not supported by the controller board");
            }

            //Register the Asynchronous Download Callback functions
            lvdsInterface.DownloadDataVectorAsyncCompleted += device_DownloadDataVectorAsyncCompleted;
            lvdsInterface.DownloadDataVectorStatusUpdate += device_DownloadDataVectorStatusUpdate;
            lvdsInterface.DownloadDataVectorError += device_DownloadDataVectorError;

            //Setup the different options for the DAC
            comboBox_dataWidth.SelectedIndex = 0;
            // Both combos start at their first entry, so the download switch always finds a
            // SelectedItem.
            comboBox_frameSyncMode.SelectedIndex = 0;

            if (StringExtensions.Contains(evalBoardResourceName, "AD5375", true))
            {
                checkBox_enableModulator.Visible = true;
            }
            else
            {
                checkBox_enableModulator.Visible = false;
            }

            // Play-mode, count and pause controls are shown only for the extended interface. The
            // combo and count box reflect the interface's current PlayMode, with any mode other
            // than Loop shown as Count.
            lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(e =>
            {
                comboBox_playMode.Visible = true;
                lPlaymode.Visible = true;
                label_playModeCount.Visible = true;
                numericUpDown_playModeCount.Visible = true;
                button_pause.Visible = true;

                bool isCount = e.PlayMode != PlayMode.Loop;

                comboBox_playMode.SelectedIndex = isCount ? 1 : 0;
                label_playModeCount.Enabled = isCount;
                numericUpDown_playModeCount.Enabled = isCount;
            });

            device.RunIfType<IDPGControllerDevice>(d =>
            {
                // slaveModeSelected is true when the mode is anything other than Slave, so the
                // transport buttons are hidden only in Slave mode.
                bool slaveModeSelected = !(d.SynchronizationMode == SynchronizationMode.Slave);
                button_play.Visible = slaveModeSelected;
                button_pause.Visible = slaveModeSelected;
                button_stop.Visible = slaveModeSelected;
            });

            // CMOS boards hide both frame-sync combos and their label. Setting the DCI combo's
            // index to 0 fires its SelectedIndexChanged handler, which sets FrameSyncMode.None on
            // the interface that was fetched above.
            if (isCMOS == true)
            {
                comboBox_frameSyncMode.Visible = false;
                comboBox_dciFrameSync.Visible = false;
                label2.Visible = false;
                comboBox_dciFrameSync.SelectedIndex = 0;
            }

            //Enable dco frequency detection
            timer_dcoDetect.Enabled = true;
        }
        /// <summary>
        /// Unsubscribes only if InitializePanelAfterFpgaImageIsLoaded got as far as fetching the
        /// interface, so a panel disposed before that skips the event removal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (device != null && lvdsInterface != null)
            {
                //Unregister Callbacks
                lvdsInterface.DownloadDataVectorAsyncCompleted -= device_DownloadDataVectorAsyncCompleted;
                lvdsInterface.DownloadDataVectorStatusUpdate -= device_DownloadDataVectorStatusUpdate;
                lvdsInterface.DownloadDataVectorError -= device_DownloadDataVectorError;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Asynchronous Download Callback Functions
        /// <summary>
        /// Errors restore the controls and the timer without starting playback. That path
        /// marshals itself onto the UI thread.
        /// </summary>
        private void device_DownloadDataVectorError(Exception ex)
        {
            // The message and trace run on whatever thread raised the event; only the control
            // restore below is marshalled.
            MessageBox.Show("An error occurred while attempting to download the data vector:\n\n"+ex.Message +
                "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            System.Diagnostics.Trace.WriteLine(ex);
            RestoreControlsAfterFailedDownload();
        }
        /// <summary>
        /// Re-invokes itself through Invoke when called off the UI thread, then undoes the
        /// lock-down done by button_download_Click. It leaves play enabled but does not start
        /// playback.
        /// </summary>
        private void RestoreControlsAfterFailedDownload()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(RestoreControlsAfterFailedDownload));
                return;
            }
            Cursor = Cursors.Default;
            button_play.Enabled = true;
            button_download.Enabled = true;
            vectorSelectionBoxI.Enabled = true;
            vectorSelectionBoxQ.Enabled = true;
            numericUpDown_startOffset.Enabled = true;
            // Resetting to Minimum clears the bar for the next download.
            progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
            comboBox_playMode.Enabled = true;
            timer_dcoDetect.Enabled = true;
        }
        /// <summary>
        /// Writes the reported percentage to the bar, marshalling onto the bar's thread when
        /// needed. The value must lie in the bar's range, which the designer leaves at its
        /// defaults.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            if (progressBar_downloadProgress.InvokeRequired)
            {
                progressBar_downloadProgress.Invoke(() =>
                {
                    progressBar_downloadProgress.Value = percentComplete;
                });
            }
            else
            {
                progressBar_downloadProgress.Value = percentComplete;
            }
        }
        /// <summary>
        /// Re-enters itself on the UI thread when raised elsewhere. In Slave mode it starts
        /// playback immediately if a data clock is present, then re-enables the controls and
        /// optionally auto-plays.
        /// </summary>
        private void device_DownloadDataVectorAsyncCompleted()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() =>
                {
                    device_DownloadDataVectorAsyncCompleted();
                }));
            }
            else
            {
                device.RunIfType<IDPGControllerDevice>(d =>
                {
                    if (d.SynchronizationMode == SynchronizationMode.Slave)
                    {
                        if (!lvdsInterface.DataClockDetected)
                        {
                            MessageBox.Show("No Data Clock was detected. Slave download cannot finish.",
                                            "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            // This return leaves only the lambda, so the controls below are still
                            // re-enabled when no clock is detected.
                            return;
                        }
                        try
                        {
                            lvdsInterface.StartPlayback();
                        }
                        catch (TimeoutException timeout)
                        {
                            MessageBox.Show("A timeout error occurred while attempting to enter slave mode!\n\n" + timeout.Message,
                                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                });
                button_play.Enabled = true;

                button_download.Enabled = true;
                vectorSelectionBoxI.Enabled = true;
                vectorSelectionBoxQ.Enabled = true;
                numericUpDown_startOffset.Enabled = true;
                progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
                comboBox_playMode.Enabled = true;

                timer_dcoDetect.Enabled = true;

                // The Popup style is toggled by right-clicking the play button, and it acts as an
                // auto-play flag. Any failure from this automatic play is reported to the user.
                if (button_play.FlatStyle == FlatStyle.Popup)
                {
                    try
                    {
                        // button_play_Click catches only TimeoutException, so any other failure
                        // surfaces in the catch here.
                        button_play_Click(button_play, null);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occured while attempting to start playback!\n\n" + ex.Message,
                                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        button_play.Enabled = true;
                    }
                }
            }
        }
        /// <summary>
        /// Called only from the timer when the polled mode changes; Slave hides all three transport
        /// buttons and any other mode shows them.
        /// </summary>
        private void device_SynchronizationModeChanged(SynchronizationMode newMode)
        {
            if (newMode == SynchronizationMode.Slave)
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
        private void vectorSelectionBoxQ_VectorChangeCommitted(IDataVector newSelectedVector)
        {
            //Check to make sure at least one vector is set to something useful
            if (vectorSelectionBoxI.NoneVectorSelected && vectorSelectionBoxQ.NoneVectorSelected)
            {
                button_download.Enabled = false;
            }
            else
            {
                button_download.Enabled = true;
            }
        }
        #region Start/Stop/Pause Button Control Functions
        /// <summary>
        /// Ticks every 1000 ms and does nothing while the panel itself is disabled. Any exception
        /// from the clock query or the mode poll shows 0 Hz instead of stopping the timer.
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            if(Enabled)
            {
                try
                {
                    numericEdit_DCOfreq.Value = lvdsInterface.DataClockFrequency;
                    device.RunIfType<IDPGControllerDevice>(d =>
                    {
                        SynchronizationMode newSyncMode = d.SynchronizationMode;
                        if (syncMode != newSyncMode)
                        {
                            syncMode = newSyncMode;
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
        /// <summary>
        /// Stops playback and returns the buttons to the stopped state: play on, pause and stop
        /// off.
        /// </summary>
        private void button_stop_Click(object sender, EventArgs e)
        {
            lvdsInterface.StopPlayback();
            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }
        /// <summary>
        /// Pausing needs the extended interface; without it the click changes nothing.
        /// </summary>
        private void button_pause_Click(object sender, EventArgs e)
        {
            lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d =>
            {
                d.PausePlayback();
                button_play.Enabled = true;
                button_stop.Enabled = true;
                button_pause.Enabled = false;
            });
        }
        /// <summary>
        /// Refuses to start without a detected data clock. Download and play are disabled while
        /// StartPlayback runs, and the finally block always re-enables download and the cursor,
        /// even when an exception other than a timeout escapes to the caller.
        /// </summary>
        private void button_play_Click(object sender, EventArgs e)
        {
            if (!lvdsInterface.DataClockDetected)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.",
                                "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                button_play.Enabled = false;
                button_download.Enabled = false;
                Cursor = Cursors.WaitCursor;
                lvdsInterface.StartPlayback();
                button_pause.Enabled = true;
                button_stop.Enabled = true;
            }
            catch (TimeoutException timeout)
            {
                MessageBox.Show("A timeout error occured while attempting to start playback!\n\n" + timeout.Message,
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                button_play.Enabled = true;
            }
            finally
            {
                button_download.Enabled = true;
                Cursor = Cursors.Default;
            }
        }
        #endregion
        /// <summary>
        /// Validates the selection, locks the controls, scales and packs both vectors into a [2, n]
        /// array whose layout depends on the data width and on isCMOS, adds frame-sync bits for
        /// LVDS, then starts the asynchronous download. Missing samples in the shorter vector, and
        /// the padding up to the rounded length, are filled with zeros.
        /// </summary>
        private void button_download_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;

            //First, check that at least one valid data vector is selected:
            if (vectorSelectionBoxI.NoneVectorSelected && vectorSelectionBoxQ.NoneVectorSelected)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // The button is disabled here because neither box holds a usable vector.
                button_download.Enabled = false; //Force an update of the download button
                Cursor = Cursors.Default;
                return;
            }
            // Everything disabled here is re-enabled only by the completion callback or by
            // RestoreControlsAfterFailedDownload.
            timer_dcoDetect.Enabled = false;
            button_pause.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;
            vectorSelectionBoxI.Enabled = false;
            vectorSelectionBoxQ.Enabled = false;
            numericUpDown_startOffset.Enabled = false;
            comboBox_playMode.Enabled = false;

            try
            {
                //Package the data:
                //Get Vector Data:
                double[] iData = vectorSelectionBoxI.SelectedVector.Data;
                double[] qData = vectorSelectionBoxQ.SelectedVector.Data;
                //Length of the vector must be divisible by 128, up to the next highest increment of 128 - all downloads are in groups>>Channel>>Values
                ulong vectorLength = (ulong)(Math.Max(iData.Length, qData.Length));
                // Rounds up to a multiple of 128. For example, 1000 samples give ceil(7.8125) ×
                // 128 = 1024, and 128 stays 128.
                vectorLength = (ulong)(Math.Ceiling(((double)vectorLength) / 128) * 128);

                // Placeholder for a data-width index outside 0 to 2; every branch below replaces
                // it.
                int[,] data = new int[0, 0];

                //Scale for AD9121 / AD9124 DAC
                if ((evalBoardResourceName.Contains("AD9121")) || (evalBoardResourceName.Contains("AD9124")))
                {
                    // Multiplying by 4 moves a 14-bit code up two bit positions, so it fills the
                    // top of a 16-bit word; the 12-bit case below multiplies by 16. This writes
                    // into the Data arrays obtained above. The match here is case-sensitive,
                    // unlike the constructor's.
                    for (int i = 0; i < iData.Length; ++i)
                    {
                        iData[i] = iData[i] * 4;
                    }
                    for (int q = 0; q < qData.Length; ++q)
                    {
                        qData[q] = qData[q] * 4;
                    }
                }
                //Scale for AD9120 / AD9123 DAC
                if ((evalBoardResourceName.Contains("AD9120")) || (evalBoardResourceName.Contains("AD9123")))
                {
                    for (int i = 0; i < iData.Length; ++i)
                    {
                        iData[i] = iData[i] * 16;
                    }
                    for (int q = 0; q < qData.Length; ++q)
                    {
                        qData[q] = qData[q] * 16;
                    }
                }
                // Dual port is the default. The LVDS branches switch to single port unless the
                // device's friendly name equals the checked name.
                lvdsInterface.LVDSPortWidth = LVDSPortWidth.DualPort;

                if (comboBox_dataWidth.SelectedIndex == 0)
                {
                    //16 bit word download
                    if (isCMOS == true)
                    {
                        data = new int[2, vectorLength];
                        for (ulong i = 0; i < vectorLength; i++)
                        {
                            if (i < (ulong)(iData.Length))
                            {
                                data[0, i] = Convert.ToInt32(iData[i]);
                            }
                            else
                            {
                                data[0, i] = 0;
                            }
                            if (i < (ulong)(qData.Length))
                            {
                                data[1, i] = Convert.ToInt32(qData[i]);
                            }
                            else
                            {
                                data[1, i] = 0;
                            }
                        }
                    }
                    else
                    {
                        if (!StringExtensions.EqualsIgnoreCase(device.FriendlyName, "ADS7-V2"))
                        {
                            lvdsInterface.LVDSPortWidth = LVDSPortWidth.SinglePort;
                        }
                        data = new int[2, 2 * vectorLength];
                        int index = 0;
                        for (ulong i = 0; i < vectorLength; i++)
                        {
                            if (i < (ulong)(iData.Length))
                            {
                                data[0, index++] = Convert.ToInt32(iData[i]);
                            }
                            else
                            {
                               data[0, index++] = 0;
                            }
                            if (i < (ulong)(qData.Length))
                            {
                                data[0, index++] = Convert.ToInt32(qData[i]);
                            }
                            else
                            {
                                data[0, index++] = 0;
                            }
                        }
                    }
                }
                else if (comboBox_dataWidth.SelectedIndex == 1)
                {
                    //8 bit byte download
                    if (isCMOS == true)
                    {
                        data = new int[2, 2 * vectorLength];
                        int index = 0;
                        for (ulong i = 0; i < vectorLength; ++i)
                        {
                            if (i < (ulong)(iData.Length))
                            {
                                // The cast to short keeps the 16-bit code, and its sign, for the
                                // bit mapping.
                                uint[] valuesI = ByteBitShiftCMOS((short)iData[i]);
                                int configuredIValueFirst = (int)(valuesI[0]);
                                int configuredIValueSecond = (int)(valuesI[1]);
                                data[0, index] = configuredIValueFirst;
                                data[1, index] = configuredIValueSecond;
                            }
                            else
                            {
                                data[0, index] = 0;
                                data[1, index] = 0;
                            }
                            index += 1;
                            if (i < (ulong)(qData.Length))
                            {
                                uint[] valuesQ = ByteBitShiftCMOS((short)qData[i]);
                                int configuredQValueFirst = (int)(valuesQ[0]);
                                int configuredQValueSecond = (int)(valuesQ[1]);
                                data[0, index] = configuredQValueFirst;
                                data[1, index] = configuredQValueSecond;
                            }
                            else
                            {
                                data[0, index] = 0;
                                data[1, index] = 0;
                            }
                            index += 1; ;
                        }
                    }
                    else
                    {
                        if (!StringExtensions.EqualsIgnoreCase(device.FriendlyName, "ADS7-V2"))
                        {
                            lvdsInterface.LVDSPortWidth = LVDSPortWidth.SinglePort;
                        }
                        data = new int[2, 4 * vectorLength];
                        int index = 0;
                        for (ulong i = 0; i < vectorLength; ++i)
                        {
                            if (i < (ulong)(iData.Length))
                            {
                                // For I = 0x1234 the high byte 0x12 maps to 264 and the low byte
                                // 0x34 maps to 1312.
                                data[0, index++] = ByteBitShift((byte)((Convert.ToInt32(iData[i]) >> 8) & 0xFF));
                                data[0, index++] = ByteBitShift((byte)((Convert.ToInt32(iData[i]) >> 0) & 0xFF));
                            }
                            else
                            {
                                data[0, index++] = 0;
                                data[0, index++] = 0;
                            }
                            if (i < (ulong)(qData.Length))
                            {
                                data[0, index++] = ByteBitShift((byte)((Convert.ToInt32(qData[i]) >> 8) & 0xFF));
                                data[0, index++] = ByteBitShift((byte)((Convert.ToInt32(qData[i]) >> 0) & 0xFF));
                            }
                            else
                            {
                                data[0, index++] = 0;
                                data[0, index++] = 0;
                            }
                        }
                    }
                }
                else if (comboBox_dataWidth.SelectedIndex == 2)
                {
                    //4 bit nibble download
                    if(isCMOS == true)
                    {
                        data = new int[2, 4 * vectorLength];
                        int index = 0;
                        for (ulong i = 0; i < vectorLength; ++i)
                        {
                            if (i < (ulong)(iData.Length))
                            {
                                // The byte cast keeps bits 8 to 15 of the value shifted down by
                                // eight.
                                uint[] iUpperData = NibbleBitShiftCMOS((byte)((int)iData[i] >> 8));
                                data[0, index] = (int)iUpperData[0];
                                data[1, index] = (int)iUpperData[1];
                                uint[] iLowerData = NibbleBitShiftCMOS((byte)((int)iData[i]));
                                data[0, index + 1] = (int)iLowerData[0];
                                data[1, index + 1] = (int)iLowerData[1];
                            }

                            // No else branch is needed here; missing samples keep the zeros the
                            // new array starts with, and the index still advances by two.
                            index += 2;

                            if (i < (ulong)(qData.Length))
                            {
                                uint[] qUpperData = NibbleBitShiftCMOS((byte)((int)qData[i] >> 8));
                                data[0, index] = (int)qUpperData[0];
                                data[1, index] = (int)qUpperData[1];
                                uint[] qLowerData = NibbleBitShiftCMOS((byte)((int)qData[i]));
                                data[0, index + 1] = (int)qLowerData[0];
                                data[1, index + 1] = (int)qLowerData[1];
                            }
                            index += 2;
                        }
                    }
                    else
                    {
                        if (!StringExtensions.EqualsIgnoreCase(device.FriendlyName, "ADS7-V2"))
                        {
                            lvdsInterface.LVDSPortWidth = LVDSPortWidth.SinglePort;
                        }
                        data = new int[2, 8 * vectorLength];
                        int index = 0;
                        for (ulong i = 0; i < vectorLength; ++i)
                        {
                            if (i < (ulong)(iData.Length))
                            {
                                // For I = 0x1234 the nibbles 1, 2, 3 and 4 become 32, 128, 160 and
                                // 256.
                                data[0, index++] = NibbleBitShift((byte)((Convert.ToInt32(iData[i]) >> 12) & 0xF));
                                data[0, index++] = NibbleBitShift((byte)((Convert.ToInt32(iData[i]) >> 8) & 0xF));
                                data[0, index++] = NibbleBitShift((byte)((Convert.ToInt32(iData[i]) >> 4) & 0xF));
                                data[0, index++] = NibbleBitShift((byte)((Convert.ToInt32(iData[i]) >> 0) & 0xF));
                            }
                            else
                            {
                                data[0, index++] = 0;
                                data[0, index++] = 0;
                                data[0, index++] = 0;
                                data[0, index++] = 0;
                            }
                            if (i < (ulong)(qData.Length))
                            {
                                data[0, index++] = NibbleBitShift((byte)((Convert.ToInt32(qData[i]) >> 12) & 0xF));
                                data[0, index++] = NibbleBitShift((byte)((Convert.ToInt32(qData[i]) >> 8) & 0xF));
                                data[0, index++] = NibbleBitShift((byte)((Convert.ToInt32(qData[i]) >> 4) & 0xF));
                                data[0, index++] = NibbleBitShift((byte)((Convert.ToInt32(qData[i]) >> 0) & 0xF));
                            }
                            else
                            {
                                data[0, index++] = 0;
                                data[0, index++] = 0;
                                data[0, index++] = 0;
                                data[0, index++] = 0;
                            }
                        }
                    }
                }

                // Row 1 carries the frame-sync level per column for LVDS only. Column counts are
                // multiples of 256, so every step of up to 32 stays inside the array. "None (Fixed
                // Low)" falls to default and leaves row 1 at zero.
                if (!isCMOS)
                {
                    string selectedFrameSyncModeString = comboBox_frameSyncMode.SelectedItem.ToString();
                    switch (selectedFrameSyncModeString)
                    {
                        case "One-Shot Per Loop":
                            // One-shot holds sync high for the first eight columns of each pass
                            // through the vector.
                            data[1, 0] = 1;
                            data[1, 1] = 1;
                            data[1, 2] = 1;
                            data[1, 3] = 1;
                            data[1, 4] = 1;
                            data[1, 5] = 1;
                            data[1, 6] = 1;
                            data[1, 7] = 1;
                            break;
                        case "DCI":
                            {
                                // High on every even column. DCI / 2 below sets two high in every
                                // four columns, so 8 columns give highs at 0, 1, 4 and 5; each
                                // further step doubles the run and the period.
                                for (int i = 0; i < data.GetLength(1); i += 2)
                                {
                                    data[1, i] = 1;
                                }
                            }
                            break;
                        case "DCI / 2":
                            {
                                for (int i = 0; i < data.GetLength(1); i += 4)
                                {
                                    data[1, i] = 1;
                                    data[1, i + 1] = 1;
                                }
                            }
                            break;
                        case "DCI / 4":
                            {
                                for (int i = 0; i < data.GetLength(1); i += 8)
                                {
                                    data[1, i] = 1;
                                    data[1, i + 1] = 1;
                                    data[1, i + 2] = 1;
                                    data[1, i + 3] = 1;
                                }
                            }
                            break;
                        case "DCI / 8":
                            {
                                for (int i = 0; i < data.GetLength(1); i += 16)
                                {
                                    data[1, i] = 1;
                                    data[1, i + 1] = 1;
                                    data[1, i + 2] = 1;
                                    data[1, i + 3] = 1;
                                    data[1, i + 4] = 1;
                                    data[1, i + 5] = 1;
                                    data[1, i + 6] = 1;
                                    data[1, i + 7] = 1;
                                }
                            }
                            break;
                        case "DCI / 16":
                            {
                                for (int i = 0; i < data.GetLength(1); i += 32)
                                {
                                    data[1, i] = 1;
                                    data[1, i + 1] = 1;
                                    data[1, i + 2] = 1;
                                    data[1, i + 3] = 1;
                                    data[1, i + 4] = 1;
                                    data[1, i + 5] = 1;
                                    data[1, i + 6] = 1;
                                    data[1, i + 7] = 1;
                                    data[1, i + 8] = 1;
                                    data[1, i + 9] = 1;
                                    data[1, i + 10] = 1;
                                    data[1, i + 11] = 1;
                                    data[1, i + 12] = 1;
                                    data[1, i + 13] = 1;
                                    data[1, i + 14] = 1;
                                    data[1, i + 15] = 1;
                                }
                            }
                            break;
                        case "None (Fixed High)":
                            {
                                // Every column high.
                                for (int i = 0; i < data.GetLength(1); ++i)
                                {
                                    data[1, i] = 1;
                                }
                            }
                            break;
                        default:
                            break;

                    }
                }

                // The download runs asynchronously. The controls disabled above stay disabled
                // until DownloadDataVectorAsyncCompleted runs from the interface event, or until
                // an error path restores them.
                lvdsInterface.DownloadDataVectorAsync<int>(data);
                // The start address is set after the asynchronous download has been started, from
                // the hexadecimal up-down value.
                lvdsInterface.PlayStartAddress = (ulong)numericUpDown_startOffset.Value;
                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occured while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message,
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Cursor = Cursors.Default;
                // This re-enables the controls and the clock timer after a failure during packing,
                // without starting playback. Without this call the panel would stay locked.
                RestoreControlsAfterFailedDownload();
            }
            
        }
        /// <summary>
        /// Spreads the eight bits of a byte onto output bits 1, 3, 5, 7, 8, 10, 12 and 14. For
        /// example, 0x03 gives 2 + 8 = 10, and 0xFF sets all eight target bits.
        /// </summary>
        private int ByteBitShift(byte data)
        {
            int bit0 = ((data >> 0) & 0x01);
            int bit1 = ((data >> 1) & 0x01);
            int bit2 = ((data >> 2) & 0x01);
            int bit3 = ((data >> 3) & 0x01);
            int bit4 = ((data >> 4) & 0x01);
            int bit5 = ((data >> 5) & 0x01);
            int bit6 = ((data >> 6) & 0x01);
            int bit7 = ((data >> 7) & 0x01);

            return (0)        | (bit0 << 1) | (bit1 << 3) | (bit2 << 5) |
                   (bit3 << 7) | (bit4 << 8) | (bit5 << 10) | (bit6 << 12) | (bit7 << 14);
        }
        /// <summary>
        /// Splits a 16-bit code into two words: bits 0 to 7 go to element 1 at positions 2, 3, 6,
        /// 7, 10, 11, 14 and 15, and bits 8 to 15 go to element 0 at positions 0, 1, 4, 5, 8, 9, 12
        /// and 13. For example, 0x0301 gives element 0 = 3 and element 1 = 4.
        /// </summary>
        private uint[] ByteBitShiftCMOS(short data)
        {
            uint bit0 = (uint)(data & 0x0001) >> 0;
            uint bit1 = (uint)(data & 0x0002) >> 1;
            uint bit2 = (uint)(data & 0x0004) >> 2;
            uint bit3 = (uint)(data & 0x0008) >> 3;
            uint bit4 = (uint)(data & 0x0010) >> 4;
            uint bit5 = (uint)(data & 0x0020) >> 5;
            uint bit6 = (uint)(data & 0x0040) >> 6;
            uint bit7 = (uint)(data & 0x0080) >> 7;
            uint bit8 = (uint)(data & 0x0100) >> 8;
            uint bit9 = (uint)(data & 0x0200) >> 9;
            uint bit10 = (uint)(data & 0x0400) >> 10;
            uint bit11 = (uint)(data & 0x0800) >> 11;
            uint bit12 = (uint)(data & 0x1000) >> 12;
            uint bit13 = (uint)(data & 0x2000) >> 13;
            uint bit14 = (uint)(data & 0x4000) >> 14;
            uint bit15 = (uint)(data & 0x8000) >> 15;
            uint[] retData = new uint[2];
            retData[1] |= bit0 << 2;
            retData[1] |= bit1 << 3;
            retData[1] |= bit2 << 6;
            retData[1] |= bit3 << 7;
            retData[1] |= bit4 << 10;
            retData[1] |= bit5 << 11;
            retData[1] |= bit6 << 14;
            retData[1] |= bit7 << 15;
            retData[0] |= bit8;
            retData[0] |= bit9 << 1;
            retData[0] |= bit10 << 4;
            retData[0] |= bit11 << 5;
            retData[0] |= bit12 << 8;
            retData[0] |= bit13 << 9;
            retData[0] |= bit14 << 12;
            retData[0] |= bit15 << 13;
            return retData;
        }
        /// <summary>
        /// Spreads a nibble onto output bits 5, 7, 8 and 10, so 0xF gives 32 + 128 + 256 + 1024 =
        /// 1440.
        /// </summary>
        private int NibbleBitShift(byte data)
        {
            int bit0 = ((data >> 0) & 0x01);
            int bit1 = ((data >> 1) & 0x01);
            int bit2 = ((data >> 2) & 0x01);
            int bit3 = ((data >> 3) & 0x01);

            return (0)        | (bit0 << 5) | (bit1 << 7) | (bit2 << 8) | (bit3 << 10);
        }
        /// <summary>
        /// The low nibble goes to element 1 at bits 10, 11, 14 and 15, and the high nibble goes to
        /// element 0 at bits 0, 1, 4 and 5. For example, 0x12 gives element 0 = 1 and element 1 =
        /// 2048.
        /// </summary>
        private uint[] NibbleBitShiftCMOS(byte data)
        {
            uint bit0 = (uint)(data & 0x01) >> 0;
            uint bit1 = (uint)(data & 0x02) >> 1;
            uint bit2 = (uint)(data & 0x04) >> 2;
            uint bit3 = (uint)(data & 0x08) >> 3;
            uint bit4 = (uint)(data & 0x10) >> 4;
            uint bit5 = (uint)(data & 0x20) >> 5;
            uint bit6 = (uint)(data & 0x40) >> 6;
            uint bit7 = (uint)(data & 0x80) >> 7;
            uint[] retData = new uint[2];
            retData[1] |= bit0 << 10;
            retData[1] |= bit1 << 11;
            retData[1] |= bit2 << 14;
            retData[1] |= bit3 << 15;
            retData[0] |= bit4;
            retData[0] |= bit5 << 1;
            retData[0] |= bit6 << 4;
            retData[0] |= bit7 << 5;
            return retData;
        }
        /// <summary>
        /// A right-click toggles the play button between Standard and Popup; Popup makes the
        /// download completion start playback automatically.
        /// </summary>
        private void button_play_MouseUp(object sender, MouseEventArgs e)
        {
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
        /// Toggles the same flag when a right-click reaches the panel inside the play button's
        /// bounds. The strict comparisons leave out the edge pixels.
        /// </summary>
        private void UserInterface_72pin_MouseUp(object sender, MouseEventArgs e)
        {
            if ((e.X > button_play.Left) && (e.X < (button_play.Left + button_play.Width)) &&
                (e.Y > button_play.Top) && (e.Y < (button_play.Top + button_play.Height)) &&
                e.Button == MouseButtons.Right)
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
        /// Index 0 maps to FrameSyncMode.None and indices 1 to 5 map to the matching DCI divisions.
        /// Any exception from the interface is discarded.
        /// </summary>
        private void comboBox_dciFrameSync_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                switch (comboBox_dciFrameSync.SelectedIndex)
                {
                    case 0:
                        lvdsInterface.FrameSyncMode = FrameSyncMode.None;
                        break;
                    case 1:
                        lvdsInterface.FrameSyncMode = FrameSyncMode.DCI_2;
                        break;
                    case 2:
                        lvdsInterface.FrameSyncMode = FrameSyncMode.DCI_4;
                        break;
                    case 3:
                        lvdsInterface.FrameSyncMode = FrameSyncMode.DCI_8;
                        break;
                    case 4:
                        lvdsInterface.FrameSyncMode = FrameSyncMode.DCI_16;
                        break;
                    case 5:
                        lvdsInterface.FrameSyncMode = FrameSyncMode.DCI_32;
                        break;
                }
            }
            catch { }
        }
        /// <summary>
        /// Index 0 selects Loop and disables the count box; any other index selects Count and
        /// enables it.
        /// </summary>
        private void comboBox_playMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d =>
            {
                if (comboBox_playMode.SelectedIndex == 0)
                {
                    //Looping
                    numericUpDown_playModeCount.Enabled = false;
                    d.PlayMode = PlayMode.Loop;
                }
                else
                {
                    numericUpDown_playModeCount.Enabled = true;
                    d.PlayMode = PlayMode.Count;
                }
            });
        }
        /// <summary>
        /// Sends the count on every change; the designer limits it to 1 through 65535, so the
        /// conversion to ulong never sees a negative value.
        /// </summary>
        private void numericUpDown_playModeCount_ValueChanged(object sender, EventArgs e)
        {
            lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d =>
            {
                d.PlayCount = (ulong)numericUpDown_playModeCount.Value;
            });
        }
        /// <summary>
        /// Opens the filter tool modally with both selected vectors and disposes it when the dialog
        /// closes.
        /// </summary>
        private void button_filtertool_Click(object sender, EventArgs e)
        {
            using (Form_filtertoolcontrol ftool = new Form_filtertoolcontrol(vectorSelectionBoxI.SelectedVector, vectorSelectionBoxQ.SelectedVector))
                ftool.ShowDialog(this);
        }
        /// <summary>
        /// The idle-pattern dialog opens only when the device is passed on as IDPGControllerDevice,
        /// the same condition that made the button visible in the constructor.
        /// </summary>
        private void button_idlePattern_Click(object sender, EventArgs e)
        {
            device.RunIfType<IDPGControllerDevice>(d =>
            {
                using (Form_idlePattern idlePattern = new Form_idlePattern(d))
                {
                    idlePattern.ShowDialog(this);
                }
            });
        }
    }
}
