// Written for this build: the download button's handler, which the designer wires and no file held. It hands
// one chunker per converter (the chosen vector plus its DC offset, or the offset alone) to the background
// download (bgw_LargeVectors and its progress and completion handlers).
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DortaTor.Vector.Common.VectorChunker;

namespace DortaTor.IXNEBEX.EvalBoard.AD9144
{
    internal partial class UserInterfaceDirect
    {
        private void button_download_Click(object sender, EventArgs e)
        {
            if (!vectorSelectionArray1.AtLeastOneVectorSelected)
            {
                MessageBox.Show("Please select at least one valid data vector to download", "Warning",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_download.Enabled = false;
                return;
            }
            timer_dcoDetect.Enabled = false;
            button_play.Enabled = false;
            button_stop.Enabled = false;
            button_download.Enabled = false;
            panel1.Enabled = false;
            Cursor = Cursors.WaitCursor;

            int[] offsets = vectorSelectionArray1.DCOffsets;
            int length = vectorSelectionArray1.MaxVectorLength;
            IVectorChunker[] chunks = vectorSelectionArray1.VectorSelectionBoxes.Select((box, i) => box.NoneVectorSelected
                ? (IVectorChunker)new DataChunker(offsets[i], length)
                : new DataChunker(box.SelectedVector.Data.Select(d => d + offsets[i]).ToArray())).ToArray();

            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.DoWork += bgw_LargeVectors;
            worker.ProgressChanged += bgw_LargeVectors_ProgressChanged;
            worker.RunWorkerCompleted += bgw_LargeVectors_RunWorkerCompleted;
            worker.RunWorkerAsync(new object[] { chunks });
        }
    }
}
