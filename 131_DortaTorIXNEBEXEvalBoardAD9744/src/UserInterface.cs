using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Vector.Common;
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.IXNEBEX.UI;
using DortaTor.IXNEBEX.Hardware.SDPH1;

namespace DortaTor.IXNEBEX.EvalBoard.AD9744
{
    public partial class UserInterface : EvalBoardDeviceUserControl
    {
        /// <summary>
        /// Null when the controller passed in is not an SDPH1Device;
        /// InitializePanelAfterFpgaImageIsLoaded rejects that case.
        /// </summary>
        private SDPH1Device device;

        List<IDataVector> availableFilesI = new List<IDataVector>();
        List<IDataVector> availableFilesQ = new List<IDataVector>();

        IDataVector noneFile = new NullVector();

        /// <summary>
        /// Stays null until InitializePanelAfterFpgaImageIsLoaded succeeds. The download, play and
        /// stop handlers dereference it without a null check.
        /// </summary>
        ILvds lvdsInterface;

        /// <summary>
        /// The resolution comes from the plug-in's chip table, for example 12 for AD9742. It
        /// replaces the designer's 16 on both selection boxes.
        /// </summary>
        public UserInterface(IControllerDevice ixnebexDevice, int resolution)
        {
            InitializeComponent();
            device = ixnebexDevice as SDPH1Device;
            vectorSelectionBoxI.Resolution = resolution;
            vectorSelectionBoxQ.Resolution = resolution;
        }

        /// <summary>
        /// Offers exactly one port configuration, LVCMOS-3.3V.
        /// </summary>
        public override PortConfiguration[] ValidPortConfigurations
        {
            get
            {
                return new PortConfiguration[]{
                    new PortConfiguration {
                        FileName = "LVCMOS-3.3V",
                        DisplayName = "LVCMOS-3.3V"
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
        /// Each failure shows a message box and then throws NotSupportedException, so the user is
        /// told and the caller stops setting up the panel. The events are added once per call, so
        /// calling this twice would run each handler twice per event.
        /// </summary>
        public override void InitializePanelAfterFpgaImageIsLoaded()
        {

            if (device == null)
            {
                MessageBox.Show("The AD974x FMC eval boards are only supported on the SDP-H1.");
                throw new NotSupportedException("The AD974x FMC eval boards are only supported on the SDP-H1.");
            }
            device.RegisterDataWidth = 16;

            lvdsInterface = device.ConverterInterface as ILvds;
            if (lvdsInterface == null)
            {
                MessageBox.Show("LVDS Converter Interface is not supported by the controller board");
                throw new NotSupportedException("LVDS Converter Interface is not supported by the controller board");
            }

            lvdsInterface.DownloadDataVectorAsyncCompleted += new DownloadDataVectorCompletedEventHandler(device_DownloadDataVectorAsyncCompleted);
            lvdsInterface.DownloadDataVectorStatusUpdate += new DownloadDataVectorStatusUpdateEventHandler(device_DownloadDataVectorStatusUpdate);
            lvdsInterface.DownloadDataVectorError += new DownloadDataVectorErrorEventHandler(device_DownloadDataVectorError);

            lvdsInterface.FrameSyncMode = FrameSyncMode.Frame_Sync;

            // Polling starts only here because the tick handler reads from lvdsInterface.
            timer_dcoDetect.Enabled = true;
        }


        /// <summary>
        /// Detaches the handlers whether or not disposing is true, so the LVDS interface no longer
        /// calls into this control after it is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            
            if(this.lvdsInterface != null)
            {
                this.lvdsInterface.DownloadDataVectorAsyncCompleted -= device_DownloadDataVectorAsyncCompleted;
                this.lvdsInterface.DownloadDataVectorStatusUpdate -= device_DownloadDataVectorStatusUpdate;
                this.lvdsInterface.DownloadDataVectorError -= device_DownloadDataVectorError;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Status events may arrive off the UI thread, so the update is marshalled with Invoke.
        /// percentComplete must lie between the bar's Minimum and Maximum, or the Value setter
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private void device_DownloadDataVectorStatusUpdate(int percentComplete)
        {
            if (this.progressBar_downloadProgress.InvokeRequired)
            {
                this.progressBar_downloadProgress.Invoke(new Action(() =>
                {
                    this.progressBar_downloadProgress.Value = percentComplete;
                }));
            }
            else
            {
                this.progressBar_downloadProgress.Value = percentComplete;
            }
        }

        /// <summary>
        /// Re-enters itself on the UI thread when needed. It restores Play, Download, both
        /// selection boxes, the timer and the cursor, and it resets the progress bar. Stop is left
        /// disabled. The error handler and the synchronous failure path in the download handler
        /// also call it.
        /// </summary>
        private void device_DownloadDataVectorAsyncCompleted()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    device_DownloadDataVectorAsyncCompleted();
                }));
            }
            else
            {
                this.button_play.Enabled = true;
                this.button_download.Enabled = true;
                this.vectorSelectionBoxI.Enabled = true;
                this.vectorSelectionBoxQ.Enabled = true;
                this.progressBar_downloadProgress.Value = this.progressBar_downloadProgress.Minimum;
                this.timer_dcoDetect.Enabled = true;

                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Reports the error and then reuses the completion handler, so the panel recovers as if
        /// the download had finished.
        /// </summary>
        private void device_DownloadDataVectorError(Exception ex)
        {
            MessageBox.Show("An error occured while attempting to download the data vector:\n\n" + ex.Message +
                "\n\nMany errors can be resolved by re-selecting the Port Configuration of the IXNEBEX, or by power-cycling the IXNEBEX.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            device_DownloadDataVectorAsyncCompleted();
        }

        private void timer_dcoDetect_Tick(object sender, EventArgs e)
        {
            // The panel starts with Enabled false, so polling does nothing until the host enables
            // it. Any failure to read the frequency is shown as 0.
            if (this.Enabled)
            {
                try
                {
                    //try to read DCO
                    this.numericEdit_DCOfreq.Value = lvdsInterface.DataClockFrequency;

                }
                catch (Exception)
                {
                    this.numericEdit_DCOfreq.Value = 0;
                }
            }
        }

        private void button_download_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            //I and Q files selected?
            if (vectorSelectionBoxI.SelectedVector.Count() == 0 && vectorSelectionBoxQ.SelectedVector.Count() == 0)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.button_download.Enabled = false;
                this.Cursor = Cursors.Default;
                return;
            }
            // Stops polling and locks the controls so the selection cannot change during the
            // transfer. The completion handler undoes all of this.
            timer_dcoDetect.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;
            vectorSelectionBoxI.Enabled = false;
            vectorSelectionBoxQ.Enabled = false;

            try
            {
                lvdsInterface.LVDSPortWidth = LVDSPortWidth.Bit16;
                lvdsInterface.DownloadDataVectorAsync(vectorSelectionBoxI.SelectedVector, vectorSelectionBoxQ.SelectedVector);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occured while attempting to download vectors into the IXNEBEX:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A synchronous failure never raises the completion event, so the completion
                // handler is called here to unlock the panel.
                device_DownloadDataVectorAsyncCompleted();
            }
        }

        /// <summary>
        /// Playback is attempted only when the LVDS interface reports a data clock. On success Play
        /// stays disabled and Stop is enabled. A timeout re-enables Play, and the finally block
        /// always re-enables Download. Exceptions other than TimeoutException propagate after the
        /// finally block runs.
        /// </summary>
        private void button_play_Click(object sender, EventArgs e)
        {
            if (lvdsInterface.DataClockDetected)
            {
                try
                {

                    button_play.Enabled = false;
                    button_download.Enabled = false;
                    this.Cursor = Cursors.WaitCursor;
                    lvdsInterface.StartPlayback();
                    button_stop.Enabled = true;
                }
                catch (TimeoutException ex)
                {
                    MessageBox.Show("A timeout error occurred while attempting to start playback!\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    button_play.Enabled = true;
                }
                finally
                {
                    button_download.Enabled = true;
                    this.Cursor = Cursors.Default;
                }
            }
            else
            {
                MessageBox.Show("No Data Clock was detected. Playback cannot start.", "Data Clock Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Re-enables Play and disables Stop, so Play and Stop alternate. If StopPlayback throws,
        /// the buttons are left unchanged.
        /// </summary>
        private void button_stop_Click(object sender, EventArgs e)
        {
            lvdsInterface.StopPlayback();
            this.button_play.Enabled = true;
            this.button_stop.Enabled = false;
        }

        private void vectorSelectionBox_VectorChangeCommitted(IDataVector newSelectedVector)
        {
            if (!vectorSelectionBoxI.NoneVectorSelected || !vectorSelectionBoxQ.NoneVectorSelected)
            {
                this.button_download.Enabled = true;
            }
            else
            {
                this.button_download.Enabled = false;
            }
        }
    }
}
