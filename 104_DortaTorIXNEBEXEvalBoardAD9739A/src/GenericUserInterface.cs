/*
 * Drives the data-playback panel for the AD9739A and AD9737A evaluation boards over the
 * controller's LVDS converter interface. The constructor wires the device, and
 * InitializePanelAfterFpgaImageIsLoaded must run before any button or value handler, because it
 * fetches the LVDS interface, subscribes to its download events and shows the extra play-mode
 * controls only when the extended interface is present. A download disables the panel and hands
 * the selected vector to the interface asynchronously; the completed or error callback re-enables
 * the controls on the UI thread. A one-second timer shows the data clock frequency and watches the
 * controller's synchronization mode, hiding the playback buttons while the board is a slave.
 */
using DortaTor.Csa;
using DortaTor.IXNEBEX.EvalBoard.AD9739A.Properties;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using Enumerations = DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.Vector.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.EvalBoard.AD9739A
{
    internal partial class GenericUserInterface : EvalBoardDeviceUserControl
    {
        private IControllerDevice device;
        /// <summary>
        /// Stays null until InitializePanelAfterFpgaImageIsLoaded succeeds; the handlers below
        /// dereference it without checking.
        /// </summary>
        private ILvds lvdsInterface;
        private List<IDataVector> availableFilesI = new List<IDataVector>();
        private IDataVector noneFile = new NullVector();
        /// <summary>
        /// Read by the timer tick, which skips polling while this control's StopCommunicating is
        /// set.
        /// </summary>
        private IndividualUnitControl parentControl;
        private string evalBoardName = string.Empty;

        public delegate void dDataChanged();

        public GenericUserInterface(IControllerDevice device, IndividualUnitControl parent, String evalBoardName)
        {
            this.evalBoardName = evalBoardName;
            this.InitializeComponent();
            this.device = device;
            this.parentControl = parent;
            this.vectorSelectionBox1.Initialize(device.FriendlyName);
            // Doubles the designer's minimum of 128, so vectors shorter than 256 samples are
            // rejected by the selection box.
            vectorSelectionBox1.VectorLengthMinimum *= 2;
        }

        public override PortConfiguration[] ValidPortConfigurations
        {
            // Exposes a single LVDS configuration, built as a new array on every read.
            get { return new PortConfiguration[] { new PortConfiguration() { FileName = "LVDS", DisplayName = "LVDS" } }; }
        }

        /// <summary>
        /// Setting the list re-evaluates the download button: it is enabled only if a real vector
        /// holding at least one sample is selected.
        /// </summary>
        public override IDataVector[] DataFilesI { get { return vectorSelectionBox1.DataVectors; } set { vectorSelectionBox1.DataVectors = value; button_download.Enabled = !vectorSelectionBox1.NoneVectorSelected && vectorSelectionBox1.SelectedVector.Count() > 0; } }

        public override void InitializePanelAfterFpgaImageIsLoaded()
        {
            // Throws after showing a message if the controller has no LVDS interface, so the event
            // subscriptions and timer below are never set up.
            lvdsInterface = this.device.ConverterInterface as ILvds;
            if (lvdsInterface == null)
            {
                MessageBox.Show("LVDS Converter Interface is not supported by the controller board");
                throw new NotSupportedException("LVDS Converter Interface is not supported by the controller board");
            }
            this.lvdsInterface.DownloadDataVectorAsyncCompleted += new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            this.lvdsInterface.DownloadDataVectorStatusUpdate += new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
            this.lvdsInterface.DownloadDataVectorError += new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);

            // Runs only when the interface also supports the extended play-mode API; it shows the
            // mode and count controls and mirrors the device's current mode, enabling the count
            // field just in Count mode.
            lvdsInterface.RunIfType((IConverterInterfaceIxnebexExtended e) =>
            {
                lPlayMode.Visible = true;
                comboBox_playMode.Visible = true;
                label_playModeCount.Visible = true;
                numericUpDown_playModeCount.Visible = true;
                button_pause.Visible = true;

                if (e.PlayMode == Enumerations.PlayMode.Loop)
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

                // Assigning Value raises ValueChanged, which writes the same count back to the
                // device; the designer caps the field at 2^32.
                numericUpDown_playModeCount.Value = e.PlayCount;
            });

            // Runs after the extended block so that slave mode hides the pause button even though
            // that block made it visible.
            device.RunIfType((IDPGControllerDevice d) =>
            {
                bool enable = !(d.SynchronizationMode == Enumerations.SynchronizationMode.Slave);
                button_pause.Visible = enable && lvdsInterface is IConverterInterfaceIxnebexExtended;
                button_play.Visible = enable;
                button_stop.Visible = enable;
            });

            // As with the count, this assignment fires numericUpDown_startOffset_ValueChanged,
            // echoing the address back to the interface.
            numericUpDown_startOffset.Value = this.lvdsInterface.PlayStartAddress;

            timer_dcoDetect.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            // New delegate instances still unsubscribe, since delegate removal matches on target
            // and method; the null check covers a panel disposed before initialization.
            if (this.lvdsInterface != null)
            {
                this.lvdsInterface.DownloadDataVectorAsyncCompleted -= new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
                this.lvdsInterface.DownloadDataVectorStatusUpdate -= new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
                this.lvdsInterface.DownloadDataVectorError -= new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void device_SynchronizationModeChanged(Enumerations.SynchronizationMode newMode)
        {
            // Invoke marshals to the UI thread; called from the timer tick, which already runs
            // there, so the body executes synchronously.
            this.Invoke(new Action(() =>
                {
                    bool enable = !(newMode == Enumerations.SynchronizationMode.Slave);
                    button_pause.Visible = enable && lvdsInterface is IConverterInterfaceIxnebexExtended;
                    button_play.Visible = enable;
                    button_stop.Visible = enable;
                }));
        }

        private void GenericUserInterface_Load(object sender, EventArgs e)
        {
            // Overrides the designer's two's-complement, 16-bit settings once the control loads,
            // leaving the number format unknown and the resolution at 14 bits.
            vectorSelectionBox1.NumberFormat = DataVectorNumberFormat.Unknown;
            vectorSelectionBox1.Resolution = 14;
        }

        /// <summary>
        /// The status callback may arrive on a worker thread, so the progress value is set through
        /// Invoke when required.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            if (progressBar_downloadProgress.InvokeRequired)
                progressBar_downloadProgress.Invoke(new Action(() =>
                {
                    progressBar_downloadProgress.Value = percentComplete;
                }
                ));
            else
                progressBar_downloadProgress.Value = percentComplete;
        }

        private void device_DownloadDataVectorAsyncCompleted()
        {
            if (this.InvokeRequired)
                this.Invoke(new Action(() => { device_DownloadDataVectorAsyncCompleted(); }));
            else
            {
                this.device.RunIfType((IDPGControllerDevice d) =>
                {
                    // In slave mode playback is started automatically once the download finishes,
                    // but only if the data clock is present; a timeout is reported rather than
                    // thrown.
                    if (d.SynchronizationMode == Enumerations.SynchronizationMode.Slave)
                    {
                        if (lvdsInterface.DataClockDetected == false)
                        {
                            MessageBox.Show("No Data Clock was detected. Slave download cannot finish.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else
                            try { this.lvdsInterface.StartPlayback(); }
                            catch (TimeoutException ex) { MessageBox.Show("A timeout error occured while attempting to enter slave mode!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                    }
                });
                // Restores what button_download_Click disabled; pause and stop stay disabled until
                // playback is started from the play button.
                button_play.Enabled = true;
                button_download.Enabled = true;
                vectorSelectionBox1.Enabled = true;
                numericUpDown_startOffset.Enabled = true;
                progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
                comboBox_playMode.Enabled = true;
                timer_dcoDetect.Enabled = true;

                panel1.Enabled = true;
            }
        }

        private void device_DownloadDataVectorError(Exception ex)
        {
            MessageBox.Show("An error occured while attempting to download the data vector:\n\n" + ex.Message + "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // A failed download re-enables the same controls a successful one does, but starts no
            // playback.
            this.RestoreControlsAfterFailedDownload();
        }

        /// <summary>
        /// Shared by the download error event and the synchronous catch in button_download_Click;
        /// it marshals itself to the UI thread before touching controls.
        /// </summary>
        private void RestoreControlsAfterFailedDownload()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(RestoreControlsAfterFailedDownload));
                return;
            }
            button_play.Enabled = true;
            button_download.Enabled = true;
            vectorSelectionBox1.Enabled = true;
            numericUpDown_startOffset.Enabled = true;
            progressBar_downloadProgress.Value = progressBar_downloadProgress.Minimum;
            comboBox_playMode.Enabled = true;
            timer_dcoDetect.Enabled = true;

            panel1.Enabled = true;
        }

        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            // Polling stops while the control is disabled or the parent has stopped communicating;
            // any exception during a poll shows "Error" instead of a frequency.
            if (this.Enabled && !this.parentControl.StopCommunicating)
            {
                try
                {
                    // The frequency is in hertz: 122880000 / 1e6 formats as "122.88 MHz", and
                    // 250000000 as "250 MHz" because "0.##" drops trailing zeros.
                    textBox_dcoFreq.Text = (lvdsInterface.DataClockFrequency / 1e6).ToString("0.##") + " MHz";

                    this.device.RunIfType((IDPGControllerDevice d) =>
                    {
                        Enumerations.SynchronizationMode newState = d.SynchronizationMode;
                        // Only a change since the previous tick updates button visibility; the
                        // field starts at the enum's default value.
                        if (syncMode != newState)
                        {
                            syncMode = newState;
                            device_SynchronizationModeChanged(syncMode);
                        }
                    });
                }
                catch
                {
                    textBox_dcoFreq.Text = "Error";
                }
            }
        }

        /// <summary>
        /// Last synchronization mode seen by the timer, compared on each tick to detect a change.
        /// </summary>
        private Enumerations.SynchronizationMode syncMode;

        private void comboBox_playMode_SelectionChangeCommitted(object sender, EventArgs e)
        {
            this.lvdsInterface.RunIfType((IConverterInterfaceIxnebexExtended d) =>
           {
               // Compares against the item text added in the designer, so renaming "Loop" there
               // would make every choice select Count.
               if (comboBox_playMode.SelectedItem.ToString() == "Loop")
               {
                   label_playModeCount.Enabled = false;
                   numericUpDown_playModeCount.Enabled = false;
                   d.PlayMode = Enumerations.PlayMode.Loop;
               }
               else
               {
                   label_playModeCount.Enabled = true;
                   numericUpDown_playModeCount.Enabled = true;
                   d.PlayMode = Enumerations.PlayMode.Count;
               }
           });
        }

        private void numericUpDown_playModeCount_ValueChanged(object sender, EventArgs e)
        {
            this.lvdsInterface.RunIfType((IConverterInterfaceIxnebexExtended d) =>
            {
                // The decimal from the field is cast to ulong; its range of 0 to 2^32 fits.
                d.PlayCount = (ulong)numericUpDown_playModeCount.Value;
            });
        }

        private void numericUpDown_startOffset_ValueChanged(object sender, EventArgs e)
        {
            lvdsInterface.PlayStartAddress = (ulong)numericUpDown_startOffset.Value;
        }

        private void button_download_Click(object sender, EventArgs e)
        {
            base.Cursor = Cursors.WaitCursor;
            // An empty selection disables the download button and returns before any control is
            // locked.
            if (vectorSelectionBox1.SelectedVector.Count() == 0)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;
                base.Cursor = Cursors.Default;
                return;
            }
            // Everything is disabled here and re-enabled only by the completed or error callback,
            // or by the catch below.
            timer_dcoDetect.Enabled = false;
            button_pause.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;
            vectorSelectionBox1.Enabled = false;
            numericUpDown_startOffset.Enabled = false;
            comboBox_playMode.Enabled = false;
            panel1.Enabled = false;

            textBox_dcoFreq.Select(0, 0);
            base.Refresh();
            textBox_dcoFreq.Select(0, 0);
            base.Cursor = Cursors.Default;

            try
            {
                // The port width is set before each download, so it is sent even if another
                // configuration changed it since the last one.
                lvdsInterface.LVDSPortWidth = Enumerations.LVDSPortWidth.Bit16;

                // The board is chosen by matching the name passed to the constructor; the AD9739A
                // path sends samples unchanged.
                if (evalBoardName.Contains("AD9739A", true))
                {
                    double[] dataI = vectorSelectionBox1.SelectedVector.Data;
                    lvdsInterface.DownloadInterleavedVectorAsync(dataI);
                }
                else if (evalBoardName.Contains("AD9737A", true))
                {
                    double[] dataI = vectorSelectionBox1.SelectedVector.Data;
                    for (int i = 0; i < dataI.Length; i++)
                    {
                        // Each sample is scaled before download, so a value of 100 is sent as 800.
                        dataI[i] = dataI[i] * 8;
                    }
                    lvdsInterface.DownloadInterleavedVectorAsync(dataI);
                }

                // Written after the asynchronous download is started, so the device receives the
                // offset currently shown in the field.
                lvdsInterface.PlayStartAddress = (ulong)numericUpDown_startOffset.Value;
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.RestoreControlsAfterFailedDownload();
            }
        }

        private void button_play_Click(object sender, EventArgs e)
        {
            // Playback is refused outright when no data clock is detected, leaving all buttons as
            // they were.
            if (lvdsInterface.DataClockDetected == false)
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                button_play.Enabled = false;
                button_download.Enabled = false;
                base.Cursor = Cursors.WaitCursor;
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
            // Without the extended interface nothing happens, which matches the pause button being
            // hidden in that case.
            this.lvdsInterface.RunIfType((IConverterInterfaceIxnebexExtended d) =>
            {
                d.PausePlayback();
                button_play.Enabled = true;
                button_stop.Enabled = true;
                button_pause.Enabled = false;
            });
        }

        private void button_stop_Click(object sender, EventArgs e)
        {
            // Stopping leaves only play enabled; pause needs a fresh play to become active again.
            this.lvdsInterface.StopPlayback();
            button_pause.Enabled = false;
            button_play.Enabled = true;
            button_stop.Enabled = false;
        }

        private void vectorSelectionBox1_VectorChangeCommitted(IDataVector newSelectedVector)
        {
            // Uses the same rule as the DataFilesI setter, ignoring the vector passed in and
            // reading the box's current selection.
            button_download.Enabled = !vectorSelectionBox1.NoneVectorSelected && vectorSelectionBox1.SelectedVector.Count() > 0;
        }
    }
}
