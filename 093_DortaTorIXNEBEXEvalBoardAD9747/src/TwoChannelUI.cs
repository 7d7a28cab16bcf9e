using System;
using System.Windows.Forms;
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;
using System.Collections.Generic;
using DortaTor.Vector.Common;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.EvalBoard.AD9747
{
    public partial class TwoChannelUI : EvalBoardDeviceUserControl
    {
        /// <summary>
        /// Controller passed to the constructor; may be null, in which case initialization only
        /// resets the data width.
        /// </summary>
        IControllerDevice device;
        /// <summary>
        /// Set only in InitializePanelAfterFpgaImageIsLoaded; stays null until then or when the
        /// device is null.
        /// </summary>
        ILvds lvdsInterface;
        /// <summary>
        /// Searched for converter part names when a download builds its sample array, to pick the
        /// left shift.
        /// </summary>
        string resourceName;

        /// <summary>
        /// Mirror the combo box contents, with noneFile always appended as the last entry.
        /// </summary>
        List<IDataVector> availableFilesI = new List<IDataVector>();
        List<IDataVector> availableFilesQ = new List<IDataVector>();
        /// <summary>
        /// One shared instance appended to both lists; selections are compared against it by
        /// reference, both when restoring a selection and when deciding whether download is
        /// allowed.
        /// </summary>
        IDataVector noneFile = new NullVector();


        #region Constructor/Destructor
        /// <summary>
        /// Does not touch the LVDS interface; that waits for InitializePanelAfterFpgaImageIsLoaded.
        /// </summary>
        public TwoChannelUI(IControllerDevice device, IndividualUnitControl parent, string resourceName)
        {
            InitializeComponent();
            this.device = device;
            this.resourceName = resourceName;
        }
        #endregion

        /// <summary>
        /// Only the controllers named "IXNEBEX3" and "SDPH1" (case-insensitive) have a port
        /// configuration. Any other name gets an empty array.
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                if (device.FriendlyName.EqualsIgnoreCase("IXNEBEX3"))
                {
                    return new PortConfiguration[] {
                        new PortConfiguration {
                            FileName = "LVCMOS-3.3V (DCO)",
                            DisplayName = "3.3V CMOS"
                        },
                    };
                }
                else if (device.FriendlyName.EqualsIgnoreCase("SDPH1"))
                {
                    return new PortConfiguration[] {
                        new PortConfiguration {
                            FileName = "LVCMOS-3.3V DDR",
                            DisplayName = "3.3V CMOS"
                        }
                    };
                }
                else
                    return new PortConfiguration[0];
            }
        }

        public override IDataVector[] DataFilesI
        {
            get
            {
                // Returns a copy that includes noneFile as its last element.
                return availableFilesI.ToArray();
            }
            // Rebuilds the list and keeps the old selection by reference identity. Example: with A
            // selected, a new list [A, B] gives items [A, B, None] with A reselected; a new list
            // [B] gives [B, None] with None selected.
            set
            {
                //Store currently selected data vector
                IDataVector selectedDataVector = null;
                // Items are filled only from availableFilesI, so the cast holds for any non-null
                // selection.
                if (comboBox_dataVectorI.SelectedItem != null)
                    selectedDataVector = (IDataVector)comboBox_dataVectorI.SelectedItem;

                availableFilesI.Clear();
                // List.AddRange throws ArgumentNullException on a null value, before the combo box
                // is touched.
                availableFilesI.AddRange(value);
                availableFilesI.Add(noneFile);
                comboBox_dataVectorI.Items.Clear();
                // Setting SelectedItem from code below does not raise SelectionChangeCommitted, so
                // button_download.Enabled is not recalculated by this setter.
                comboBox_dataVectorI.Items.AddRange(availableFilesI.ToArray());

                //Set to previously selected data vector if it is still available
                if (selectedDataVector != null)
                {
                    bool found = false;
                    foreach (IDataVector m in comboBox_dataVectorI.Items)
                    {
                        // == on interface types compares references, so an equal but distinct
                        // vector object does not count as a match.
                        if (m == selectedDataVector)
                        {
                            found = true;
                            comboBox_dataVectorI.SelectedItem = m;
                            break;
                        }
                    }

                    //If previously selected file isnt available, use "None" file
                    if (!found)
                        comboBox_dataVectorI.SelectedItem = noneFile;
                }
                else
                {
                    //Set to "None" file
                    comboBox_dataVectorI.SelectedItem = noneFile;
                }
            }
        }

        public override IDataVector[] DataFilesQ
        {
            get
            {
                return availableFilesQ.ToArray();
            }
            // Same steps as DataFilesI, applied to the Q list and combo box; it copies element by
            // element instead of using AddRange.
            set
            {
                //Store currently selected data vector
                IDataVector selectedDataVector = null;
                if (comboBox_dataVectorQ.SelectedItem != null)
                    selectedDataVector = (IDataVector)comboBox_dataVectorQ.SelectedItem;

                availableFilesQ.Clear();
                // A null value makes foreach throw after the old selection was read but before the
                // list is cleared.
                foreach (IDataVector file in value)
                {
                    availableFilesQ.Add(file);
                }
                availableFilesQ.Add(noneFile);
                comboBox_dataVectorQ.Items.Clear();
                comboBox_dataVectorQ.Items.AddRange(availableFilesQ.ToArray());

                //Set to previously selected data vector if it is still available
                if (selectedDataVector != null)
                {
                    bool found = false;
                    foreach (IDataVector m in comboBox_dataVectorQ.Items)
                    {
                        if (m == selectedDataVector)
                        {
                            found = true;
                            comboBox_dataVectorQ.SelectedItem = m;
                            break;
                        }
                    }

                    //If previously selected file isnt available, use "None" file
                    if (!found)
                        comboBox_dataVectorQ.SelectedItem = noneFile;
                }
                else
                {
                    //Set to "None" file
                    comboBox_dataVectorQ.SelectedItem = noneFile;
                }
            }
        }

        /// <summary>
        /// Must run before any download, play or selection handler is used, since those read
        /// lvdsInterface directly.
        /// </summary>
        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            if (device != null)
            {
                // The as cast yields null when the converter interface is not ILvds; the user sees
                // a message and the call then throws.
                lvdsInterface = device.ConverterInterface as ILvds;

                if (lvdsInterface == null)
                {
                    MessageBox.Show("LVDS Converter Interface is not supported by the controller board");
                    throw new NotSupportedException("LVDS Converter Interface is not supported by the controller board");
                }

                // Subscriptions made here are removed in Dispose.
                lvdsInterface.DownloadDataVectorAsyncCompleted += new DownloadDataVectorCompletedEventHandler(this.device_DownloadDataVectorAsyncCompleted);
                lvdsInterface.DownloadDataVectorStatusUpdate += new DownloadDataVectorStatusUpdateEventHandler(this.device_DownloadDataVectorStatusUpdate);
                lvdsInterface.DownloadDataVectorError += new DownloadDataVectorErrorEventHandler(this.device_DownloadDataVectorError);

                // Raises ValueChanged, which writes the width back through
                // numericUpDown_dataWidth_ValueChanged; a width above the designer maximum of 16
                // makes the Value setter throw.
                numericUpDown_dataWidth.Value = lvdsInterface.DataWidth;

                // Play mode, count and pause stay hidden unless the interface supports the
                // extended IXNEBEX features. Index 1 is "Count" and index 0 is "Loop" in the designer
                // list.
                lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(e =>
                {
                    lPlayMode.Visible = true;
                    comboBox_playMode.Visible = true;
                    label_playModeCount.Visible = true;
                    numericUpDown_playModeCount.Visible = true;
                    button_pause.Visible = true;
                    // Any other PlayMode value leaves the combo box without a selection.
                    if (e.PlayMode == DortaTor.IXNEBEX.Interfaces.Enumerations.PlayMode.Count)
                        comboBox_playMode.SelectedIndex = 1;
                    else if (e.PlayMode == DortaTor.IXNEBEX.Interfaces.Enumerations.PlayMode.Loop)
                        comboBox_playMode.SelectedIndex = 0;
                });
            }
            else
            {
                // 16 is the designer maximum for the width box.
                numericUpDown_dataWidth.Value = 16;
            }
        }

        /// <summary>
        /// Unsubscribes from the interface whether or not disposing is true, so the interface stops
        /// calling into this control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (lvdsInterface != null)
            {
                // Removal with a new delegate works because delegates compare equal by target and
                // method.
                lvdsInterface.DownloadDataVectorAsyncCompleted -= new DownloadDataVectorCompletedEventHandler(this.device_DownloadDataVectorAsyncCompleted);
                lvdsInterface.DownloadDataVectorStatusUpdate -= new DownloadDataVectorStatusUpdateEventHandler(this.device_DownloadDataVectorStatusUpdate);
                lvdsInterface.DownloadDataVectorError -= new DownloadDataVectorErrorEventHandler(this.device_DownloadDataVectorError);
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Download progress may arrive on a worker thread, so the assignment is marshalled with
        /// Invoke; the bar keeps its default 0 to 100 range, and values outside it make the setter
        /// throw.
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
            {
                progressBar_downloadProgress.Value = percentComplete;
            }
        }

        private void device_DownloadDataVectorAsyncCompleted()
        {
            // Re-enters itself on the UI thread so the code below runs only there.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    this.device_DownloadDataVectorAsyncCompleted();
                }));
            }
            else
            {
                // In slave synchronization mode, a finished download also starts playback, but
                // only when a data clock is detected.
                device.RunIfType<IDPGControllerDevice>(d =>
                {
                    if (d.SynchronizationMode == Interfaces.Enumerations.SynchronizationMode.Slave)
                    {
                        if (lvdsInterface.DataClockDetected == false)
                        {
                            MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        else
                        { 
                            try
                            { 
                                lvdsInterface.StartPlayback();
                            }
                            catch (TimeoutException ex)
                            {
                                MessageBox.Show("A timeout error occured while attempting to enter slave mode!" + "\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                });
                // Restores the inputs disabled by button_download_Click; pause and stop stay
                // disabled.
                button_play.Enabled = true;
                button_download.Enabled = true;
                comboBox_dataVectorI.Enabled = true;
                comboBox_dataVectorQ.Enabled = true;
                numericUpDown_startOffset.Enabled = true;
                // Resets the bar for the next download.
                progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
                comboBox_playMode.Enabled = true;
                numericUpDown_dataWidth.Enabled = true;
                timer_dcoDetect.Enabled = true;

                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Errors restore the controls and cursor as on success, but start no playback. The
        /// restore marshals itself to the UI thread, but this message box does not.
        /// </summary>
        private void device_DownloadDataVectorError(Exception ex)
        {
            MessageBox.Show("An error occured while attempting to download the data vector:\n\n" + ex.Message +
                "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

            RestoreControlsAfterFailedDownload();
        }

        private void RestoreControlsAfterFailedDownload()
        {
            // Invoke blocks until the UI thread has run the restore; the return keeps the body
            // from also running on the calling thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(RestoreControlsAfterFailedDownload));
                return;
            }
            // Same restore as the success path, without starting slave playback.
            button_play.Enabled = true;
            button_download.Enabled = true;
            comboBox_dataVectorI.Enabled = true;
            comboBox_dataVectorQ.Enabled = true;
            numericUpDown_startOffset.Enabled = true;
            progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
            comboBox_playMode.Enabled = true;
            numericUpDown_dataWidth.Enabled = true;
            timer_dcoDetect.Enabled = true;

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Runs every 1000 ms while the timer is enabled; the download click stops it until the
        /// download ends.
        /// </summary>
        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            // The control starts disabled per the designer, so nothing is polled until the host
            // enables it.
            if (this.Enabled)
            {
                try
                {
                    //Update DCO freq
                    numericEdit_DCOfreq.Value = lvdsInterface.DataClockFrequency;
                }
                catch
                {
                    // Any failure, including lvdsInterface still being null, shows 0 Hz; the
                    // edit's range of zero to infinity also coerces negative readings to 0.
                    numericEdit_DCOfreq.Value = 0;
                }
            }
        }
        private void comboBox_playMode_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d =>
            {
                // Decides by the item text; "Count" enables the count box, "Loop" disables it.
                if (comboBox_playMode.SelectedItem.ToString() == "Loop")
                {
                    label_playModeCount.Enabled = false;
                    numericUpDown_playModeCount.Enabled = false;
                    d.PlayMode = DortaTor.IXNEBEX.Interfaces.Enumerations.PlayMode.Loop;
                }
                else
                {
                    label_playModeCount.Enabled = true;
                    numericUpDown_playModeCount.Enabled = true;
                    d.PlayMode = DortaTor.IXNEBEX.Interfaces.Enumerations.PlayMode.Count;
                }
            });
        }
        /// <summary>
        /// Validates the selection, disables the inputs, builds the sample array and queues an
        /// asynchronous download.
        /// </summary>
        private void button_download_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            // Rejected only when both selected vectors report zero samples.
            if ((comboBox_dataVectorI.SelectedItem as IDataVector).Count() == 0 && (comboBox_dataVectorQ.SelectedItem as IDataVector).Count() == 0)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // Stays disabled until a selection change calls
                // comboBox_dataVector_SelectionChangeCommitted again.
                button_download.Enabled = false;
                this.Cursor = Cursors.Default;
                return;
            }

            timer_dcoDetect.Enabled = false;
            button_pause.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;
            comboBox_dataVectorI.Enabled = false;
            comboBox_dataVectorQ.Enabled = false;
            numericUpDown_startOffset.Enabled = false;
            comboBox_playMode.Enabled = false;
            numericUpDown_dataWidth.Enabled = false;

            try
            {
                lvdsInterface.LVDSPortWidth = DortaTor.IXNEBEX.Interfaces.Enumerations.LVDSPortWidth.DualPort;

                var dataI = (comboBox_dataVectorI.SelectedItem as IDataVector).Data;
                var countI = dataI.Length;
                var dataQ = (comboBox_dataVectorQ.SelectedItem as IDataVector).Data;
                var countQ = dataQ.Length;
                // The shorter vector is zero-padded. Example: countI 4 and countQ 2 give count 4,
                // with data[1, 2] and data[1, 3] set to 0.
                int count = Math.Max(countI, countQ);
                int[,] data = new int[2, count];

                // Checked in this order and the first match wins; any other resource name leaves
                // the samples unshifted. Example: with shift 6, a sample 0x3FF becomes 0xFFC0.
                var shift = 0;
                if (resourceName.Contains("AD9741", true)) // is the port config, but this is the only place where we have easy access.
                    shift = 8;
                else if (resourceName.Contains("AD9743", true))
                    shift = 6;
                else if (resourceName.Contains("AD9745", true))
                    shift = 4;
                else if (resourceName.Contains("AD9746", true))
                    shift = 2;
                for (int i = 0; i < count; i++)
                {
                    data[0, i] = (i < countI ? Convert.ToInt32(dataI[i]) : 0) << shift;
                    data[1, i] = (i < countQ ? Convert.ToInt32(dataQ[i]) : 0) << shift;
                }
                // The download runs asynchronously. The controls disabled above come back only
                // through device_DownloadDataVectorAsyncCompleted on success, or through
                // device_DownloadDataVectorError on failure.
                lvdsInterface.DownloadDataVectorAsync(data);

                // Written again here, after the download is queued, as well as on every change of
                // the offset box.
                lvdsInterface.PlayStartAddress = (UInt64)numericUpDown_startOffset.Value;
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occured while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // Unlike the completion path, this restore also re-enables pause and stop.
                timer_dcoDetect.Enabled = true;
                button_pause.Enabled = true;
                button_play.Enabled = true;
                button_stop.Enabled = true;
                button_download.Enabled = true;
                comboBox_dataVectorI.Enabled = true;
                comboBox_dataVectorQ.Enabled = true;
                numericUpDown_startOffset.Enabled = true;
                comboBox_playMode.Enabled = true;
                numericUpDown_dataWidth.Enabled = true;

                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Playback needs a detected data clock; without one nothing changes.
        /// </summary>
        private void button_play_Click(object sender, System.EventArgs e)
        {
            if (lvdsInterface.DataClockDetected == false)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            try
            {
                button_play.Enabled = false;
                button_download.Enabled = false;
                this.Cursor = Cursors.WaitCursor;

                //(Doesnt need to be in separate thread)
                lvdsInterface.StartPlayback();

                // Pause and stop become available only after a successful start.
                button_pause.Enabled = true;
                button_stop.Enabled = true;
            }
            catch (TimeoutException ex)
            {
                MessageBox.Show("A timeout error occured while attempting to start playback!" + "\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // Only a TimeoutException is caught; other exceptions propagate, but the finally
                // block still restores download and the cursor.
                button_play.Enabled = true;
            }
            finally
            {
                button_download.Enabled = true;
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Pause only has an effect on interfaces that support the extended IXNEBEX features. The
        /// button is hidden otherwise.
        /// </summary>
        private void button_pause_Click(object sender, System.EventArgs e)
        {
            lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d =>
            {
                d.PausePlayback();
                // After a pause, play and stop are available and pause is not.
                button_play.Enabled = true;
                button_stop.Enabled = true;
                button_pause.Enabled = false;
            });
        }
        private void button_stop_Click(object sender, EventArgs e)
        {
            // StopPlayback is on ILvds itself, so stop works without the extended interface.
            lvdsInterface.StopPlayback();
            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }
        private void numericUpDown_playModeCount_ValueChanged(object sender, System.EventArgs e)
        {
            lvdsInterface.RunIfType<IConverterInterfaceIxnebexExtended>(d =>
            {
                // The count is written only when the extended interface is present; the designer
                // limits the box to 0 through 0x100000000.
                d.PlayCount = (UInt64)numericUpDown_playModeCount.Value;
            });
        }
        private void numericUpDown_startOffset_ValueChanged(object sender, System.EventArgs e)
        {
            // Hexadecimal box limited to 0 through 0x100000000; each change is written to the
            // interface at once.
            lvdsInterface.PlayStartAddress = (UInt64)numericUpDown_startOffset.Value;
        }

        private void numericUpDown_dataWidth_ValueChanged(object sender, EventArgs e)
        {
            // Also reached from InitializePanelAfterFpgaImageIsLoaded through the Value assignment
            // there.
            lvdsInterface.RunIfNotNull(d =>
            {
                d.DataWidth = (int)numericUpDown_dataWidth.Value;
            });
        }

        private void comboBox_dataVector_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Fires only on user commits; download is allowed when either box holds a vector other
            // than noneFile, by reference.
            button_download.Enabled = (comboBox_dataVectorI.SelectedItem != noneFile) || (comboBox_dataVectorQ.SelectedItem != noneFile);
        }
    }
}
