using System;
using System.Linq;
using System.ComponentModel;

///<summary>
///
///One word may contain two or more samples depending on data width. For example
///in the case of 8-bits, one word contains two samples: sample 0 is in LSB and 
///sample 1 is in MSB. And two words contain four samples: sample 0, 1, 2 and 3.
///
///If signed data, as represented in floating point range of [-1,1], needs to be 
///converted to signed integer value over full bit-width space
///If unsigned data, as represented in floating point range of [0,1], needs to be 
///converted to unsigned integer value over full bit-width space
///
///Accepts either single dimension double[] for a single-channel DAC, single dim int[] for a single-channel DAC,
///double[,] for a dual-channel DAC, or int[,] for a dual-channel DAC.
///
///</summary>
///
namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Lvds
{
    /// <summary>
    /// Packs DAC samples into little-endian 16-bit words, two channels per pair, and writes them to
    /// board memory in 16384-byte chunks. Only widths of 9 to 16 bits are accepted.
    /// </summary>
    public class Ads7SeriesLvdsVectorDownloader
    {
        private enum eIndexOrdering { ColumnFirst = 0, RowFirst = 1 };

        private ILvdsTxController lvdsTxController;
        private int dataWidth;             // Width of 1 word in bits

        public Ads7SeriesLvdsVectorDownloader(ILvdsTxController lvdsTxController, int dataWidth)
        {
            this.lvdsTxController = lvdsTxController;
            this.dataWidth = dataWidth;
        }

        /// <summary>
        /// A flat array is treated as two interleaved channels: even indexes go to channel 0, odd
        /// indexes to channel 1.
        /// </summary>
        public bool DownloadDataVector(double[] data, bool showProgress, BackgroundWorker bgw = null)
        {
            // Default ordering of values implied is the implicit functional equivalent of InterleavedDataVector.
            return DownloadInterleavedDataVector(data, 2, showProgress, bgw);
        }
        public bool DownloadDataVector(int[] data, bool showProgress, BackgroundWorker bgw = null)
        {
            // Default ordering of values implied is the implicit functional equivalent of InterleavedDataVector.
            return DownloadInterleavedDataVector(data, 2, showProgress, bgw);
        }
        public bool DownloadDataVector(double[,] data, bool showProgress, BackgroundWorker bgw = null)
        {
            // The sample count is twice the longer dimension, so the array is expected to hold two
            // channels along its shorter dimension.
            return DownloadAnyVectorType(data, 2 * (uint)Math.Max(data.GetLength(0), data.GetLength(1)), showProgress, bgw);
        }
        public bool DownloadDataVector(int[,] data, bool showProgress, BackgroundWorker bgw = null)
        {
            return DownloadAnyVectorType(data, 2 * (uint)Math.Max(data.GetLength(0), data.GetLength(1)), showProgress, bgw);
        }



        // Eases supporting interleaving of more than 2 channels with minimal code 
        // duplication should the need arise in the future.
        public bool DownloadInterleavedDataVector(double[] data, int channels = 2, bool showProgress = false, BackgroundWorker bgw = null)
        {
            // In order to avoid redundant if statements deep in multiple function
            // calls, we convert the 1-d data into a multi-dimensional array and 
            // pass that to DownloadAnyVectorType.

            int len = data.Length;
            // Column count rounds up, so an odd length leaves the last slot of the final column at
            // zero. Example: 5 samples over 2 channels gives a 2x3 array.
            double[,] dataInterleaved = new double[channels, (int)Math.Ceiling(len / (double)channels)];

            int idx = 0;
            for (int i = 0; i < dataInterleaved.GetLength(1); i++)
                for (int j = 0; j < channels && idx < len; j++)
                    dataInterleaved[j, i] = data[idx++];

            // The original length is passed, not the padded size, so with an odd length the padded
            // zero is not counted in the play length.
            return DownloadAnyVectorType(dataInterleaved, (uint)data.Length, showProgress, bgw);
        }
        public bool DownloadInterleavedDataVector(int[] data, int channels = 2, bool showProgress = false, BackgroundWorker bgw = null)
        {
            int len = data.Length;
            int[,] dataInterleaved = new int[channels, (int)Math.Ceiling(len / (double)channels)];

            int idx = 0;
            for (int i = 0; i < dataInterleaved.GetLength(1); i++)
                for (int j = 0; j < channels && idx < len; j++)
                    dataInterleaved[j, i] = data[idx++];
                    
            return DownloadAnyVectorType(dataInterleaved, (uint)data.Length, showProgress, bgw);
        }

        public bool DownloadInterleavedDataVector(double[,] data, int channels, bool showProgress, BackgroundWorker bgw = null)
        {
            double[,] dataInterleaved;
            eIndexOrdering ordering = eIndexOrdering.ColumnFirst;
            // Orientation is inferred from shape: a taller-than-wide array is read down its first
            // column, otherwise along its first row.
            if (data.GetLength(0) > data.GetLength(1))
            {
                ordering = eIndexOrdering.RowFirst;
                // Integer division drops any trailing samples that do not fill a whole column for
                // every channel.
                dataInterleaved = new double[channels, data.GetLength(0) / channels];
            }
            else
                dataInterleaved = new double[channels, data.GetLength(1) / channels];

            int idx = 0;
            for (int i = 0; i < dataInterleaved.GetLength(1); i++)
                for (int j = 0; j < channels; j++)
                    if (ordering == eIndexOrdering.ColumnFirst)
                        dataInterleaved[j, i] = data[0, idx++];
                    else
                        dataInterleaved[j, i] = data[idx++, 0];

            // The count covers only the samples kept after truncation.
            return DownloadAnyVectorType(dataInterleaved, (uint)channels * (uint)dataInterleaved.GetLength(1), showProgress, bgw);
        }
        public bool DownloadInterleavedDataVector(int[,] data, int channels, bool showProgress, BackgroundWorker bgw = null)
        {
            int[,] dataInterleaved;
            eIndexOrdering ordering = eIndexOrdering.ColumnFirst;
            if (data.GetLength(0) > data.GetLength(1))
            {
                ordering = eIndexOrdering.RowFirst;
                dataInterleaved = new int[channels, data.GetLength(0) / channels];
            }
            else
                dataInterleaved = new int[channels, data.GetLength(1) / channels];

            int idx = 0;
            for (int i = 0; i < dataInterleaved.GetLength(1); i++)
                for (int j = 0; j < channels; j++)
                    if (ordering == eIndexOrdering.ColumnFirst)
                        dataInterleaved[j, i] = data[0, idx++];
                    else
                        dataInterleaved[j, i] = data[idx++, 0];

            return DownloadAnyVectorType(dataInterleaved, (uint)channels * (uint)dataInterleaved.GetLength(1), showProgress, bgw);
        }

        /// <summary>
        /// Accepts only double[,] or int[,]; other types throw ArgumentException. The index
        /// ordering is inferred again here with the same shape rule, so callers must supply
        /// channels along the shorter dimension.
        /// </summary>
        private bool DownloadAnyVectorType(object data, uint sampleCount, bool showProgressPopup, BackgroundWorker bgw, ulong startingAddress = 0, int startPct = 0, double overallProcessPct = 1.0d)
        {
            // Both flags start false and are never changed here, so double samples always take the
            // plain rounding branch and are not scaled.
            bool isSigned = false;
            bool isFractional = false;
            eIndexOrdering ordering = eIndexOrdering.ColumnFirst;

            uint numToPack = 1;
            // repeats is the number of channel-0/channel-1 sample pairs. An odd sampleCount drops
            // its last half pair.
            uint repeats = sampleCount / 2;
            // Each chunk is 16384 bytes, which is 4096 pairs of 16-bit words.
            uint bytesToSend = 16384;

            if (data is double[,])
            {
                if (((double[,])data).GetLength(0) > ((double[,])data).GetLength(1) && ((double[,])data).GetLength(1) >= 2)
                    ordering = eIndexOrdering.RowFirst;
            }
            else if (data is int[,])
            {
                if (((int[,])data).GetLength(0) > ((int[,])data).GetLength(1) && ((int[,])data).GetLength(1) >= 2)
                    ordering = eIndexOrdering.RowFirst;
            }
            else
                throw new ArgumentException("Not a valid type for 'data' parameter.");

            if (showProgressPopup)
                throw new NotSupportedException("Showing progress not available.");

            // Transmit is turned off and the play length set before memory is rewritten.
            this.lvdsTxController.EnableTx = false;
            this.lvdsTxController.PlayLength = sampleCount;

            uint addr = (uint)startingAddress;
            int oldPct = startPct;

            //===============================================================
            // Sample count may be likely to be large where breaking the download
            // into smaller chunks is necessary. Optimal size determined using 
            // experimentation to maximize speed without crashing.
            //===============================================================
            
            for (uint i = 0; i < repeats; )
            {
                // A fresh, zero-filled buffer is made for each chunk and always sent at full size,
                // so the final chunk is padded with zeros.
                byte[] packed = new byte[bytesToSend];
                UInt32 len = 0; 

                // A pair takes 4 bytes and 16384 is a multiple of 4, so a chunk never overruns
                // mid-pair.
                while (i < repeats && len < bytesToSend)
                {
                    if (dataWidth <= 8) 
                        throw new NotSupportedException("Data widths of 8 bits or less are not supported.");
                    else if (dataWidth <= 16)
                    {
                        for (long k = 0; k < numToPack; k++)
                        {
                            if (i + k >= repeats)
                                break;

                            ushort value = 0;
                            if (data is double[,])
                            {
                                double thisData = 0;

                                if (ordering == eIndexOrdering.ColumnFirst)
                                    thisData = ((double[,])data)[0, i + k];
                                else
                                    thisData = ((double[,])data)[i + k, 0];

                                if (isSigned && isFractional) // Assume IMOD for DAC -> is Bipolar
                                {
                                    // Maps [-1,1] to offset binary. With 16 bits, -1 gives 1, 0
                                    // gives 32768, and 1 gives 65535.
                                    thisData *= (Math.Pow(2, dataWidth - 1) - 1);
                                    thisData += Math.Pow(2, dataWidth - 1);
                                    value = Convert.ToUInt16(thisData);
                                }
                                else if (isSigned && !isFractional) // Assume ADC -> is Bipolar
                                {
                                    thisData *= Math.Pow(2, dataWidth) - 1;
                                    value = Convert.ToUInt16(thisData);
                                }
                                else  // Assume Unipolar Else conditional - no accounting for unsigned fractional values. Will inadvertently convert to ADC default style of processing
                                {
                                    // The cast to ushort keeps only the low 16 bits, so
                                    // out-of-range values wrap instead of throwing.
                                    value = (ushort)Convert.ToInt32(thisData);
                                }
                            }
                            else if (data is int[,])
                            {
                                if (ordering == eIndexOrdering.ColumnFirst)
                                    value = (ushort)Convert.ToInt32(((int[,])data)[0, i + k]);
                                else
                                    value = (ushort)Convert.ToInt32(((int[,])data)[i + k, 0]);
                            }
                            else
                                throw new ArgumentException("Unrecognized data format");
                            // Sample is stored low byte first, then high byte.
                            packed[len++] = (byte)(value & 0xFF);
                            packed[len++] = (byte)(value >> 8);
                        }
                        // Channel 1's word follows channel 0's word, so each pair is stored as ch0
                        // then ch1.
                        for (long k = 0; k < numToPack; k++)
                        {
                            if (i + k >= repeats)
                                break;

                            ushort value = 0;
                            if (data is double[,])
                            {
                                double thisData = 0;

                                if (ordering == eIndexOrdering.ColumnFirst)
                                    thisData = ((double[,])data)[1, i + k];
                                else
                                    thisData = ((double[,])data)[i + k, 1];

                                if (isSigned && isFractional) // Assume IMOD for DAC -> is Bipolar
                                {
                                    thisData *= (Math.Pow(2, dataWidth - 1) - 1);
                                    thisData += Math.Pow(2, dataWidth - 1);
                                    value = Convert.ToUInt16(thisData);
                                }
                                else if (isSigned && !isFractional) // Assume ADC -> is Bipolar
                                {
                                    thisData *= Math.Pow(2, dataWidth) - 1;
                                    value = Convert.ToUInt16(thisData);
                                }
                                else  // Assume Unipolar Else conditional - no accounting for unsigned fractional values. Will inadvertently convert to ADC default style of processing
                                {
                                    value = (ushort)Convert.ToInt32(thisData);
                                }
                            }
                            else if (data is int[,])
                            {
                                if (ordering == eIndexOrdering.ColumnFirst)
                                    value = (ushort)Convert.ToInt32(((int[,])data)[1, i + k]);
                                else
                                    value = (ushort)Convert.ToInt32(((int[,])data)[i + k, 1]);
                            }
                            else
                                throw new ArgumentException("Unrecognized data format");
                            packed[len++] = (byte)(value & 0xFF);
                            packed[len++] = (byte)(value >> 8);
                        }
                        // With numToPack at 1, each pass through the loop adds one pair.
                        i += numToPack;
                        
                    }
                    else if (dataWidth <= 32)
                        throw new NotSupportedException("Data widths above 16 bits are not supported.");
                }

                if (bgw != null)
                {
                    this.lvdsTxController.DownloadData(addr, packed, null, oldPct, overallProcessPct);
                    // Progress is i*2 samples out of sampleCount, scaled into this call's share
                    // starting at startPct. Example: 2048 of 8192 pairs gives 50%.
                    double pct = (double)(i * 2) / sampleCount * 100;
                    pct = startPct + pct * overallProcessPct;
                    // Progress is reported only when the whole-percent value rises, and it is
                    // capped at 100.
                    if ((int)pct > oldPct)
                    {
                        oldPct = (int)Math.Min(pct, 100); ;
                        bgw.ReportProgress(oldPct, "Downloading vector... " + oldPct + "%");
                    }
                }
                else
                    this.lvdsTxController.DownloadData(addr, packed);

                // The address advances by the full buffer size, including any zero padding.
                addr += (UInt32)packed.Length;
                packed = null;
                GC.Collect();

            }

            data = null;
            GC.Collect();
            return true;
        }

    }
}
