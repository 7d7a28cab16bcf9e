/*
 * Brings the AD7616P's channel order into line with its capture mode and then pushes the register
 * map to the device. Under one write lock on the memory map, DoInvoke takes the order from one of
 * four sources: a single channel paired with the null channel when capture is not parallel, a
 * generated auto sequence, the sequencer registers, or the channel register. It stores that order
 * as the chip's ChannelSequence and turns CRC and status output off through one reused
 * boolean-parameter transaction. It then writes the whole register map, running the reset sequence
 * first when the sequencer is on and the order has more than two entries.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;

namespace Chip.AD7616P.Sequences
{
    /// <summary>
    /// Calculates all the configurations needed for each channel and then writes them to the registers.
    /// </summary>
    [ContextName("ConfigureChannels")]
    public class AD7616PConfigureChannelsSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Creates the sequence, set 'CaptureAllChannelsInvalid' property to true, change property to false to remove default capture behavior
        /// </summary>
        public AD7616PConfigureChannelsSequence() : base(true)
        {
        }

        /// <summary>
        /// Does the work of configuring the channels
        /// </summary>
        /// <exception cref="NotImplementedException">If SampleCount is not a power of 2</exception>
        [SuppressMessage("Build", "CA1303", Justification = "EVAL-CommonCheckinTest does not check string literals in this method")]
        protected override void DoInvoke()
        {
            // Both casts use the same Context, and the asserts below stop the run unless it is an
            // AD7616PChip that also exposes a memory map.
            var capture = Context as AD7616PChip;
            var memoryMapDevice = Context as IMemoryMapDevice;

            ExceptionHelpers.AssertParameterNotNull(capture, "captureDevice");
            ExceptionHelpers.AssertParameterNotNull(memoryMapDevice, "memoryMapDevice");
            // The write lock covers every register change and transaction below, so the final map
            // write sees the values set in this method.
            using (memoryMapDevice.MemoryMap.AccessControl.GetAccess(AccessLevel.Write))
            {
                IDeviceParameter<bool> burstEnable = (IDeviceParameter<bool>)capture.Parameters["BURSTEN"];
                IDeviceParameter<bool> seqEnable = (IDeviceParameter<bool>)capture.Parameters["SEQEN"];

                // One transaction object is reused for the SEQEN, CRCEN and STATUSEN writes; each
                // use sets its target and value, then executes it.
                var parallelCapture = TransactionManager.TransactionBroker.Create<SetBoolParameterTransaction>();
                parallelCapture.Context = Context;

                DeviceDataSource[] sequenceOrder;

                if (!capture.ChannelConfiguration.UseParallelCapture)
                {
                    // The first register with address 3 across all register maps receives the
                    // single-channel selection computed below.
                    IRegister sti = memoryMapDevice.MemoryMap.RegisterMaps.SelectMany(m => m.Registers.Where(r => r.Address == 3)).First();

                    sequenceOrder = capture.ChannelConfiguration.ChannelSequence.ToArray();
                    var nullChannel = capture.Channels.OfType<NullDeviceDataSource>().First();
                    // The null channel is disabled so it only pads the two-slot order and never
                    // counts as an enabled channel.
                    nullChannel.CaptureSettings.IsEnabled = false;
                    // Only the first entry of the configured sequence is kept. Channels below 8 go
                    // into the low bits with the null channel second. Higher channels go into the
                    // upper nibble as their index modulo 8 with the null channel first, e.g.
                    // channel 10 gives (10 % 8) << 4 = 0x20.
                    if (sequenceOrder[0].ChannelId < 8)
                    {
                        sti.Data = sequenceOrder[0].ChannelId;
                        sequenceOrder = new[] { sequenceOrder[0], nullChannel };
                    }
                    else
                    {
                        sti.Data = (sequenceOrder[0].ChannelId % 8) << 4;
                        sequenceOrder = new[] { nullChannel, sequenceOrder[0] };
                    }

                    // force sequencer off
                    parallelCapture.Data = false;
                    parallelCapture.Parameter = seqEnable;
                    parallelCapture.PageIndex = -1;

                    TransactionManager.ExecuteTransaction(parallelCapture);
                    parallelCapture.TryThrow();
                }
                else
                {
                    if (capture.ChannelConfiguration.AutoSequence)
                    {
                        // update registers on change
                        sequenceOrder = capture.Sequencer.GenerateAutoSequence();
                        // The generated order is written into the sequencer registers before SEQEN
                        // is turned on.
                        capture.Sequencer.ToRegisters(sequenceOrder);

                        // force sequencer on
                        parallelCapture.Data = true;
                        parallelCapture.Parameter = seqEnable;
                        parallelCapture.PageIndex = -1;

                        TransactionManager.ExecuteTransaction(parallelCapture);
                        parallelCapture.TryThrow();
                    }
                    else if (seqEnable.Data)
                    {
                        DeviceDataSource[] tempChannelArray = new DeviceDataSource[0];
                        int tempChannelIndex = 0;
                        // The sequencer is already on and there is no auto sequence, so the order
                        // is read back from the registers and each channel's occurrence count must
                        // be a power of two.
                        sequenceOrder = capture.Sequencer.FromRegisters();

                        foreach (DeviceDataSource channel in sequenceOrder)
                        {
                            // log2 of the occurrence count must be whole: 4 occurrences give 2 and
                            // pass, 3 give about 1.585 and throw. tempChannelArray receives every
                            // visited entry, so the throw can only come at a channel's first
                            // occurrence.
                            double sampleCount2PowSearch = Math.Log(Array.FindAll(sequenceOrder, x => x == channel).Length) / Math.Log(2);
                            if (Math.Abs(sampleCount2PowSearch - Math.Floor(sampleCount2PowSearch)) != 0 && Array.IndexOf(tempChannelArray, channel) == -1)
                            {
                                throw new NotImplementedException("SampleCount must be a power of 2 for FFT");
                            }

                            Array.Resize(ref tempChannelArray, tempChannelIndex + 1);
                            tempChannelArray[tempChannelIndex] = channel;
                            tempChannelIndex++;
                        }
                    }
                    else
                    {
                        // With the sequencer off and no auto sequence, the order comes from the
                        // channel register.
                        sequenceOrder = capture.Sequencer.FromChannelRegister();
                    }
                }

                // the CN0576 is a special case where this device must be capable of a single channel sequence
                // create a null channel so that we have a 2 channel sequence for the CN0575
                // trim this off when setting the capture channel list
                if (!burstEnable.Data)
                {
                    // Without burst mode, an order with exactly one enabled channel is stored
                    // without its null entries, giving a one-channel capture list. sequenceOrder
                    // itself keeps the null entry for the length test further down.
                    if (sequenceOrder.Count(ch => ch.CaptureSettings.IsEnabled) == 1)
                    {
                        capture.ChannelConfiguration.ChannelSequence = sequenceOrder.Where(ch => !(ch is NullDeviceDataSource));
                    }
                    else
                    {
                        capture.ChannelConfiguration.ChannelSequence = sequenceOrder;
                    }
                }
                else
                {
                    capture.ChannelConfiguration.ChannelSequence = sequenceOrder;
                }

                // Without parallel capture, only one enabled channel is accepted.
                if (!capture.ChannelConfiguration.UseParallelCapture && sequenceOrder.Count(ch => ch.CaptureSettings.IsEnabled) > 1)
                {
                    throw new NotImplementedException("Parallel (Simultaneous) Capture must be used for a multichannel sequence!");
                }

                // CRC must be configured before collecting DeviceDataSources
                parallelCapture.ParameterId = "CRCEN";
                parallelCapture.Data = false;

                TransactionManager.ExecuteTransaction(parallelCapture);
                parallelCapture.TryThrow();

                // Status output is also cleared before the map write; the reused transaction is
                // retargeted by parameter id.
                parallelCapture.ParameterId = "STATUSEN";
                parallelCapture.Data = false;
                TransactionManager.ExecuteTransaction(parallelCapture);
                parallelCapture.TryThrow();
                var writePageRegisterMap = TransactionManager.TransactionBroker.Create<WriteRegisterMapTransaction>();
                writePageRegisterMap.Context = Context;
                writePageRegisterMap.ForceWrite = false;
                writePageRegisterMap.MapName = "All";
                // With the sequencer on and more than two entries, the chip is reset before the
                // map is written, with bindings disabled throughout. The finally block re-enables
                // them even when the reset sequence cannot be found or either transaction fails.
                if (seqEnable.Data && sequenceOrder.Length > 2)
                {
                    capture.DisableBindings();
                    try
                    {
                        DeviceSequenceTransaction resetSequence = null;
                        if (!capture.Sequences.TryGetSequence(AD7616PSequenceIdEnumeration.Reset, out resetSequence))
                        {
                            // A missing reset sequence ends the run before any map write.
                            throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve reset sequence for AD7616P");
                        }
                        TransactionManager.ExecuteTransaction(resetSequence);
                        resetSequence.TryThrow();
                        TransactionManager.ExecuteTransaction(writePageRegisterMap);
                        writePageRegisterMap.TryThrow();
                    }
                    finally
                    {
                        capture.EnableBindings();
                    }
                }
                else
                {
                    // Otherwise the map is written directly, with no reset.
                    TransactionManager.ExecuteTransaction(writePageRegisterMap);
                    writePageRegisterMap.TryThrow();
                }
            }
        }
    }
}
