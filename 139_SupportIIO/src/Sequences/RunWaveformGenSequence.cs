using DortaTor.Csa;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using Hardware.IIOSupport;
using Hardware.IIOSupport.Protocol;
using Support.IIO.Boards;
using Support.IIO.Chips;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Support.IIO.Sequences
{
    /// <summary>
    /// Builds one interleaved sample buffer from every series parameter of the chip and sends it to
    /// the waveform generator as a circular buffer.
    /// </summary>
    [ContextName("RunWaveformGenSequence")]
    public class RunWaveformGenSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            var device = Context as IIOCaptureChip;

            if (device == null)
            {
                throw new Exception("Couldn't resolve the device as IIO Capture Chip");
            }

            try
            {
                // The target store is the first data store child whose name contains "Waveform
                // Generator"; without one nothing is sent.
                var target_ds = Context.GetSubNodesOfType<IDataStore>().FirstOrDefault(s => (s as IObjectNode).Name?.Contains("Waveform Generator", true) == true);

                if (target_ds == null)
                    throw new InvalidOperationException("No Target Data Store was found!");

                var target_DataSet = new DataSet
                {
                    Name = "Tx Data"
                };

                // Series are sorted by name so the channel order in the interleaved buffer is
                // stable between runs.
                var parameters = (from s in device.Parameters.OfType<SeriesItemSelectorParameter>() orderby s.Name select s).ToList();

                // Only channels whose "isenabled" parameter is true count; this count sizes the
                // per-channel arrays, one slot per enabled channel.
                var channelCount = device.Parameters.ToArray().Where(p => p.UniqueId.Contains("isenabled")).Where(ch => (bool)ch.Data).Count();

                if (channelCount == 0)
                {
                    throw new InvalidOperationException("No channels enabled for Waveform Generation");
                }

                var byteArray = new byte[1];

                // Widest channel bit width decides both clamping range and sample size; with no
                // channel info it falls back to 16 bits.
                int converterResolution = (int)(device.DeviceInfo?.Channels?.Select(c => c?.DataFormat.Bits)?.Max() ?? 16); // DAC resolution i.e. 14,16,24...

                //assuming the same resolution used for Tx and Rx, so reading the first output availabe channel
                var output_data_format = device.DeviceInfo.Channels.FirstOrDefault()?.DataFormat.IsSigned ?? true ? 2 : 0;

                //as per hdl values lie between -2^14-1 to 2^14-1 or 0 to 2 ^ N 
                if (device.Parameters.TryGetParameter("virtual-parameter-coding_select", out IDeviceParameter obj_select))
                    output_data_format = (string)obj_select.Data == "offset_binary" ? 6 : output_data_format;//offset_binary or unsigned

                // A range containing "neg" on any channel with data selects offset binary for all channels.
                foreach (var series in parameters)
                    if (series.TryGetSeriesData(out ISampleData _) && device.Parameters.TryGetParameter("virtual-parameter-" + series.UniqueId.Remove(0, 18) + "_range", out IDeviceParameter neg_param) && neg_param.Data.ToString().Contains("neg"))
                        output_data_format = 6;

                // Not all the channels needed to be filled some channel data be empty
                int[][] iarray = new int[channelCount][];
                // Only one of the four arrays is filled per run, chosen by resolution and coding,
                // and the matching one is interleaved later.
                uint[][] uarray = new uint[channelCount][];
                short[][] sarray = new short[channelCount][];
                ushort[][] usarray = new ushort[channelCount][];

                int l = 0;
                foreach (var series in parameters)
                {
                    ISampleData ds = null;

                    // Each enabled channel takes one slot, zeros when it has no data loaded; the
                    // series of a disabled channel takes none.
                    if (device.VectorSelectorLookup.Any(c => c.Value == series && c.Key.CaptureSettings.IsEnabled))
                    {
                        series.TryGetSeriesData(out ds);
                        // Drops the fixed 18-character prefix of the series id so the rest can
                        // name the per-channel range and scale parameters.
                        var uniqueId_Trim = series.UniqueId.Remove(0, 18);
                        var data = ds?.YData.ToArray() ?? new double[1];
                        var data_double = new double[data.Length];

                        if (device.Parameters.TryGetParameter("virtual-parameter-" + uniqueId_Trim + "_range", out IDeviceParameter range_param))
                        {
                            // A range containing "neg" keeps the coding at offset binary; it was
                            // already applied to all channels before this loop.
                            if (range_param.Data.ToString().Contains("neg")) output_data_format = 6; // the coding is applied to all channels
                        }

                        device.Parameters.TryGetParameter("virtual-parameter-" + uniqueId_Trim + "_scale", out IDeviceParameter scale_param);

                        // Scale is stored in thousandths, so 1000 becomes 1.0; with no scale
                        // parameter values pass through unscaled.
                        double scale = scale_param is null ? 1.0 : Convert.ToDouble(scale_param.Data) / 1000.0;

                        for (int i = 0; i < data.Length; i++)
                        {
                            switch (output_data_format)
                            {
                                // Example at 16 bits and scale 1: values are clamped to 0..65535.
                                case 0: // unsigned format range 0 - 2^N-1 ; offset = 0
                                    double max_val_us = (Math.Pow(2, converterResolution) - 1) * scale; double min_val_us = 0.0;
                                    data[i] = Math.Max(min_val_us, Math.Min(max_val_us, data[i])); //limiting the values to max possible
                                    data_double[i] = data[i] / scale;
                                    break;

                                // Example at 16 bits: clamp to -32767..32767; negatives get 2^16
                                // added, so -1 becomes 65535 before the cast.
                                case 2: //signed format range -2^N-1 to 2^N-1 ; offset = 2^N
                                    double max_val_s = (Math.Pow(2, converterResolution - 1) - 1) * scale; double min_val_s = -max_val_s;
                                    data[i] = Math.Max(min_val_s, Math.Min(max_val_s, data[i]));
                                    data_double[i] = (data[i] / scale) + ((data[i] < 0) ? Math.Pow(2, converterResolution) : 0);
                                    break;

                                // Example at 16 bits: clamp to -32767..32767, then add 32768, so
                                // -32767 becomes 1 and 32767 becomes 65535.
                                case 6: //"offset_binary": Unsigned output in the form of -2^15 to 2^15.
                                        // unsigned format range 0 - 2^N-1 ; offset = -2^N-1
                                    double max_val_u = (Math.Pow(2, converterResolution) - 1 - Math.Pow(2, converterResolution - 1)) * scale; double min_val_u = -max_val_u;
                                    data[i] = Math.Max(min_val_u, Math.Min(max_val_u, data[i])); //limiting the values to max possible
                                    data_double[i] = (data[i] / scale) + Math.Pow(2, converterResolution - 1);
                                    break;
                            }

                        }

                        // Above 16 bits samples are stored as 32-bit values, otherwise as 16-bit
                        // values; the casts truncate toward zero.
                        if (converterResolution > 16) //14 bits resolution is part of 16 bits (14 LSB+2 MSB) for sampling; rounding off to serialize
                        {
                            if (output_data_format == 0)
                            {
                                uint[] temp = Array.ConvertAll(data_double, item => (uint)item);
                                uarray[l++] = temp;
                            }
                            else
                            {
                                int[] temp = Array.ConvertAll(data_double, item => (int)item);
                                iarray[l++] = temp;
                            }
                        }
                        else
                        {
                            if (output_data_format == 0)
                            {
                                ushort[] temp = Array.ConvertAll(data_double, item => (ushort)item);
                                usarray[l++] = temp;
                            }
                            else
                            {
                                short[] temp = Array.ConvertAll(data_double, item => (short)item);
                                sarray[l++] = temp;
                            }
                        }

                    }
                }

                var bytespersample = 0;

                if (converterResolution > 16)
                {
                    // 32 bit array, used for serialization to byte array
                    // int and uint are 32 bit resolution so not using both
                    bytespersample = 4;

                    // Unsigned coding uses uint so values up to 2^N-1 keep their bits; signed and
                    // offset binary use int.
                    if (output_data_format == 0)
                    {
                        uint[] interleaveArray32 = InterleaveArraysWithStride(uarray, channelCount - 1);

                        // convert int Array into byte array, for further serialization
                        byteArray = new byte[interleaveArray32.Length * bytespersample];
                        // BlockCopy writes the values in machine byte order, each taking
                        // bytespersample bytes.
                        Buffer.BlockCopy(interleaveArray32, 0, byteArray, 0, byteArray.Length);
                    }
                    else
                    {
                        int[] interleaveArray32 = InterleaveArraysWithStride(iarray, channelCount - 1);

                        // convert int Array into byte array, for further serialization
                        byteArray = new byte[interleaveArray32.Length * bytespersample];
                        Buffer.BlockCopy(interleaveArray32, 0, byteArray, 0, byteArray.Length);
                    }
                }
                else
                {
                    // 16 bit array , used for serialization to byte array
                    // short and ushort are 16 bit resolution so not using both
                    bytespersample = 2;

                    if (output_data_format == 0)
                    {
                        ushort[] interleaveArray16 = InterleaveArraysWithStride(usarray, channelCount - 1);

                        // convert int Array into byte array, for further serialization
                        byteArray = new byte[interleaveArray16.Length * bytespersample];
                        Buffer.BlockCopy(interleaveArray16, 0, byteArray, 0, byteArray.Length);
                    }
                    else
                    {
                        short[] interleaveArray16 = InterleaveArraysWithStride(sarray, channelCount - 1);

                        // convert int Array into byte array, for further serialization
                        byteArray = new byte[interleaveArray16.Length * bytespersample];
                        Buffer.BlockCopy(interleaveArray16, 0, byteArray, 0, byteArray.Length);
                    }
                }

                // The length stays 1 only when no buffer was built, and in that case nothing is
                // sent.
                if (byteArray.Length > 1)
                {
                    // Buffers larger than 32768 bytes are rejected; the warning is only shown when
                    // the parent is a TinyiiodBoard, otherwise an error is raised; the send is
                    // skipped in every case.
                    if (byteArray.Length > 32768)
                    {
                        if ((device?.Parent as TinyiiodBoard) is TinyiiodBoard board)
                        {
                            MessageBoxParameters msgParam = new MessageBoxParameters($"The waveform data size ({byteArray.Length} bytes) exceeds the maximum allowed buffer size ({32768} bytes). Please reduce the Record Size or number of channels.", "Waveform Generation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                            board.MessageBox.ShowMessageBox(msgParam);
                        }
                        else
                        {
                            throw new InvalidOperationException($"The waveform data size ({byteArray.Length} bytes) exceeds the maximum allowed buffer size ({32768} bytes).");
                        }
                        return;
                    }

                    var transaction = Context.LookupHandler(SupportedIIOHandlers.RunWaveformGen);

                    // Circular mode makes the generator repeat the buffer continuously.
                    transaction.TryConfigure<RunWaveformGenHandler>(h => h.Device = device.DeviceInfo, h => h.BytesPerSample = bytespersample, h => h.CircularBuffer = true, h => h.BufferData = byteArray);
                    TransactionManager.ExecuteTransaction(transaction);

                    transaction.TryThrow();
                }

            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine($"Exception encountered running Waveform generation {ex}");
                throw new Exception($"Exception encountered running Waveform generation {ex}");
            }
        }

        /// <summary>
        /// Interleaves samples frame by frame, taking one from each array in turn; a shorter array
        /// restarts from its first element as often as needed.
        /// </summary>
        private static T[] InterleaveArraysWithStride<T>(T[][] arrays, int stride) where T : struct
        {
            List<T> interleavedArray = new List<T>();

            // Every array must be non-null; a channel slot that got no series data makes Max
            // throw.
            int maxLength = arrays.Max(a => a.Length); // Get the maximum length of the arrays
            int j = 0;

            // Stride is clamped to at least 1 and never read after that; it has no effect on the
            // result.
            stride = Math.Max(1, stride);

            for (; j < maxLength; j++)
            {
                foreach (T[] array in arrays)
                {
                    // iterate based on the maximum length, repeating values if a row is shorter

                    if (j < array.Length)
                    {
                        interleavedArray.Add(array[j]);
                    }
                    else
                    {
                        interleavedArray.Add(array[j % array.Length]);
                    }
                }
            }

            return interleavedArray.ToArray();
        }
    }
}
