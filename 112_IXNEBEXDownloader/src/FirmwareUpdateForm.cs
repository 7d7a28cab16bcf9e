/*
 * Runs a firmware update while showing a marquee bar and a warning, keeping the window's close box
 * hidden until the outcome is known. On load the updater locates the firmware file, and the update
 * call runs on a thread-pool task. The awaited result decides whether the form closes or stays
 * open with an error. A background-worker completion handler maps a returned code or an exception
 * to the same labels.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.ComponentModel;
using DortaTor.IXNEBEX.Interfaces;

namespace IXNEBEXDownloader
{
    public partial class FirmwareUpdateForm : Form
    {
        private readonly IFirmwareUpdater fwUpdater;

        public FirmwareUpdateForm(IFirmwareUpdater fwUpdater)
        {
            InitializeComponent();
            label2.Text = string.Empty;

            this.fwUpdater = fwUpdater;
        }

        /// <summary>
        /// Success and ResetDevice results close the form, and any other code leaves a message. For
        /// file or directory not-found errors the exception message goes to the red second label;
        /// other errors get a generic hint.
        /// </summary>
        private void Bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ControlBox = true;

            if (e.Error == null)
            {
                // Update firmware routine completed succesfully
                if (e.Result != null)
                {
                    if ((int)e.Result == (int)FirmwareUpdateResult.Success)
                    {
                        label1.Text = "Firmware update was successful.";
                        label2.Text = string.Empty;
                        Close();
                    }
                    else if ((int)e.Result == (int)FirmwareUpdateResult.ResetDevice)
                    {
                        label1.Text = "Resetting device....";
                        Close();
                    }
                    else
                    {
                        label1.Text = "Firmware update returned an unexpected result.";
                    }
                }
            }
            else
            {
                // Error occurred while running the background worker
                if (e.Error is FileNotFoundException || e.Error is DirectoryNotFoundException)
                {
                    label1.Text = "Error occurred while updating firmware.";
                    label2.Text = e.Error.Message;
                }
                else
                {
                    label1.Text = "Error occurred while updating firmware. Try resetting device.";
                }
            }
        }

        private async void FirmwareUpdateForm_Load(object sender, EventArgs e)
        {
            ControlBox = false;
            label2.Text = "*** Do not disconnect IXNEBEX device while firmware is updating ***";

            bool success = false;
            try
            {
                string firmwarePath = fwUpdater.FindFirmwarePath();
                // ConfigureAwait(true) resumes on the UI thread, which the label, progress bar and
                // ControlBox changes below require.
                int result = await Task.Run(() => fwUpdater.UpdateFirmware(firmwarePath, true, true)).ConfigureAwait(true);
                // Only a return of 0 counts as success. Any other code, or an exception from
                // finding the path or updating, leaves the form open with the error text and the
                // close box restored.
                success = (result == 0);
            }
            catch (Exception ex)
            {
                // The exception message goes only to the trace output; the user sees the generic
                // label.
                System.Diagnostics.Trace.WriteLine("Something went wrong during firmware update:" + Environment.NewLine + ex.Message);
            }

            if (success)
            {
                Close();
            }
            else
            {
                progressBar1.Visible = false;
                label1.Text = "Error occurred while updating firmware. Try resetting device.";
                ControlBox = true;
            }
        }
    }
}
