/*
 * Configures the AD7616 capture channel sequence and writes the resulting register state to the
 * chip. Under a write-read lock on the memory map, one of four branches builds the sequence: a
 * single channel paired with a null slot for non-parallel capture, a generated auto sequence, a
 * sequence read back from the sequencer registers, or one read from the channel register. The
 * sequence is then stored in the channel configuration, CRCEN and STATUSEN are switched off, and
 * the register map is written, after a Reset sequence when SEQEN is on and the sequence has more
 * than two slots.
 */
using System;
using System.Linq;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Control;
using System.Numerics;

namespace Chip.AD7616.Sequences
{
    [ContextName("ConfigureChannels")]
    public class AD7616ConfigureChannelsSequence : DortaTor.Csa.Evaluation.Devices.Sequences.DeviceSequenceTransaction
    {

        public AD7616ConfigureChannelsSequence()
            : base(true)
        {
        }

        /// <summary>
        /// Context must be both an AD7616Chip and an IMemoryMapDevice; if either cast yields null,
        /// the asserts below throw before any register or parameter is touched.
        /// </summary>
        protected override void DoInvoke()
        {
            var captureDevice = Context as AD7616Chip;
            var memoryMapDevice = Context as IMemoryMapDevice;
            
            DortaTor.Csa.Exceptions.ExceptionHelpers.AssertParameterNotNull(captureDevice, "captureDevice");
            DortaTor.Csa.Exceptions.ExceptionHelpers.AssertParameterNotNull(memoryMapDevice, "memoryMapDevice");

            // Every register change and transaction below runs while this write-read access is
            // held, requested with a timeout value of 1000.
            using (memoryMapDevice.MemoryMap.AccessControl.GetAccess(DortaTor.Csa.ThreadSafe.AccessLevel.WriteRead, 1000))
            {
                IDeviceParameter<bool> burstEnParameter = (IDeviceParameter<bool>)captureDevice.Parameters["BURSTEN"];
                IDeviceParameter<bool> seqEnParameter = (IDeviceParameter<bool>)captureDevice.Parameters["SEQEN"];

                // One SetBoolParameterTransaction is reused for every boolean write below: SEQEN
                // in the first two branches, then CRCEN and STATUSEN selected by ParameterId.
                SetBoolParameterTransaction disableBurstSeqTransaction = TransactionManager.TransactionBroker.Create<SetBoolParameterTransaction>();
                disableBurstSeqTransaction.Context = Context;           

                DeviceDataSource[] oldSequence;

                if (!captureDevice.ChannelConfiguration.UseParallelCapture)
                {
                    // The first register at address 3 across all register maps gets the channel
                    // number: in the low four bits when the id is below 8, otherwise in bits 4 to
                    // 7.
                    var channelConfigRegister = (from m in memoryMapDevice.MemoryMap.RegisterMaps
                                                 from r in m.Registers
                                                 where r.Address == 3
                                                 select r).First();

                    // Only the first channel of the current sequence is used, so an empty sequence
                    // makes the index below throw.
                    oldSequence = captureDevice.ChannelConfiguration.ChannelSequence.ToArray();

                    // The null channel fills the other slot; disabling its capture leaves one
                    // enabled channel, so the burst check further down drops it from the stored
                    // sequence when BURSTEN is off.
                    var nullChannel = captureDevice.Channels.OfType<NullDeviceDataSource>().First();
                    nullChannel.CaptureSettings.IsEnabled = false;

                    // Program rising channel first, and then a null channel.  Will always have a rising edge.
                    // Program null channel first, and then falling channel.  Will always have a falling edge. 

                    if (oldSequence[0].ChannelId < 8)
                    {

                        // rising

                        channelConfigRegister.Data = oldSequence[0].ChannelId;

                        oldSequence = new DeviceDataSource[] { oldSequence[0], nullChannel };
                    }
                    else
                    {
                       // falling
 
                        channelConfigRegister.Data = (oldSequence[0].ChannelId % 8) << 4;

                        // Example: channel id 11 gives (11 % 8) << 4 = 3 << 4 = 48 in the
                        // register, and the null channel goes first.
                        oldSequence = new DeviceDataSource[] { nullChannel, oldSequence[0] };
                    }

                    // Single-channel capture runs with the sequencer off.
                    disableBurstSeqTransaction.Data = false;
                    disableBurstSeqTransaction.Parameter = seqEnParameter;
                    disableBurstSeqTransaction.PageIndex = -1;
                    TransactionManager.ExecuteTransaction(disableBurstSeqTransaction);
                    disableBurstSeqTransaction.TryThrow();
                }

                else if (captureDevice.ChannelConfiguration.AutoSequence)
                {
                    // Parallel capture with AutoSequence: the generated sequence is written to the
                    // sequencer registers and SEQEN is set true.
                    oldSequence = captureDevice.Sequencer.GenerateAutoSequence();
                    captureDevice.Sequencer.ToRegisters(oldSequence);

                    disableBurstSeqTransaction.Data = true;
                    disableBurstSeqTransaction.Parameter = seqEnParameter;
                    disableBurstSeqTransaction.PageIndex = -1;
                    TransactionManager.ExecuteTransaction(disableBurstSeqTransaction);
                    disableBurstSeqTransaction.TryThrow();
                }
                else if (seqEnParameter.Data)
                {
                    // With the sequencer already on, each channel in the register sequence must
                    // occur a power-of-two number of times, tested as log2(count) having no
                    // fraction: 4 occurrences give 2.0 and pass, 3 give about 1.58 and throw. The
                    // throw comes at the channel's first occurrence, since oldSequenceRedux does
                    // not yet hold it.
                    DeviceDataSource[] oldSequenceRedux = new DeviceDataSource[0];
                    int idx = 0;

                    oldSequence = captureDevice.Sequencer.FromRegisters();

                    foreach (DeviceDataSource channel in oldSequence)
                    {
                        if ((Math.Log(Array.FindAll(oldSequence, x => x == channel).Length) / Math.Log(2)) % 1 != 0)
                        {
                            if (Array.IndexOf(oldSequenceRedux, channel) == -1)
                            {
                                throw new NotImplementedException("SampleCount must be a power of 2 for FFT");
                            }                           
                        }
  
                        Array.Resize(ref oldSequenceRedux, idx + 1);
                        oldSequenceRedux[idx] = channel;
                        idx++;
                    }                    
                }
                else
                {
                    // With the sequencer off in parallel mode, the sequence comes from the channel
                    // register alone.
                    oldSequence = captureDevice.Sequencer.FromChannelRegister();
                }

                // With burst off and exactly one enabled channel, null channels are left out of
                // the stored sequence; otherwise it is stored as built. oldSequence itself keeps
                // them for the length checks below.
                if (burstEnParameter.Data == false && oldSequence.Count(ch => ch.CaptureSettings.IsEnabled) == 1)
                {                    
                    captureDevice.ChannelConfiguration.ChannelSequence = oldSequence.Where(ch => !(ch is NullDeviceDataSource));
                }
                else
                {
                    captureDevice.ChannelConfiguration.ChannelSequence = oldSequence;
                }

                if (!captureDevice.ChannelConfiguration.UseParallelCapture)
                {
                    // This runs after the sequence is stored and after any SEQEN write, so a throw
                    // here leaves both in place but skips the CRCEN, STATUSEN and register map
                    // writes.
                    if (oldSequence.Count(ch => ch.CaptureSettings.IsEnabled) > 1)
                    {
                        throw new NotImplementedException("Parallel (Simultaneous) Capture must be used for a multichannel sequence!");
                    }
                }

                // Switching to ParameterId targets CRCEN, then STATUSEN; TryThrow stops the
                // sequence if either write fails.
                disableBurstSeqTransaction.ParameterId = "CRCEN";
                disableBurstSeqTransaction.Data = false;
                TransactionManager.ExecuteTransaction(disableBurstSeqTransaction);
                disableBurstSeqTransaction.TryThrow();

                disableBurstSeqTransaction.ParameterId = "STATUSEN";
                disableBurstSeqTransaction.Data = false;
                TransactionManager.ExecuteTransaction(disableBurstSeqTransaction);
                disableBurstSeqTransaction.TryThrow();




                WriteRegisterMapTransaction writeMemoryMapTransaction =
                TransactionManager.TransactionBroker.Create<WriteRegisterMapTransaction>();
                writeMemoryMapTransaction.Context = this.Context;
                writeMemoryMapTransaction.ForceWrite = false;
                writeMemoryMapTransaction.MapName = "All";

                // writing the sequencer registers requires a reset first (because of bug in chip)
                if (seqEnParameter.Data && oldSequence.Length > 2)
                {
                    // Bindings stay disabled across the reset and the register map write, and the
                    // finally block re-enables them even when either step throws.
                    captureDevice.DisableBindings();

                    try
                    {
                        DeviceSequenceTransaction resetSequence = null;
                        if (!captureDevice.Sequences.TryGetSequence(
                            DortaTor.Csa.Evaluation.Devices.Sequences.DeviceSequenceId.Reset,
                            out resetSequence))
                        {
                            // A device with no Reset sequence fails here, before the register map
                            // is written.
                            throw new DortaTor.Csa.Exceptions.Exception<ResolveExceptionArgs>(
                                new ResolveExceptionArgs(),
                                "Could not resolve reset sequence for AD7616");
                        }

                        TransactionManager.ExecuteTransaction(resetSequence);
                        resetSequence.TryThrow();

                        TransactionManager.ExecuteTransaction(writeMemoryMapTransaction);
                        writeMemoryMapTransaction.TryThrow();
                    }
                    finally
                    {
                        captureDevice.EnableBindings();
                    }
                }
                else
                {
                    TransactionManager.ExecuteTransaction(writeMemoryMapTransaction);
                    writeMemoryMapTransaction.TryThrow();
                }
            }
        }
    }
}
