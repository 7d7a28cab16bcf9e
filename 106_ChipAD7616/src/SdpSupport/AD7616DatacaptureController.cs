using System.Linq;
using System.Numerics;
using System.Threading;
using System;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace Chip.AD7616.SdpSupport
{
    /// <summary>
    /// Provides the data capture ability for the AD7616 chip.
    /// </summary>
    public class AD7616DataCaptureController : DataCaptureControllerBase
    {
        /// <summary>
        /// The user parameter read command.
        /// </summary>
        private const uint RaldarenSdpCmdUserParRead = 0xF8070005;

        /// <summary>
        /// The maximum frequency allowed for the convert pulses.
        /// </summary>
        private const int MaxConvertFrequency = 2000000;

        /// <summary>
        /// The maximum number of bytes to read from the AD7616.
        /// </summary>
        private const int MaxReadByteCount = 2097152;

        /// <summary>
        /// The parameters to provide as inputs to the capture command.
        /// </summary>
        private UInt32[] parameters;

        /// <summary>
        /// The total number of bytes to read from the AD7616.
        /// </summary>
        private int totalReadByteCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCaptureControllerBase" /> class.
        /// </summary>
        /// <param name="parent">The parent. Must be of type <see cref="StandardCaptureChip" />.</param>
        /// <param name="rawStreamProcessor">The raw stream processor.</param>
        public AD7616DataCaptureController(StandardCaptureChip parent, IByteProcessor rawStreamProcessor)
            : base(parent, rawStreamProcessor)
        {
            // Streaming is not allowed.
            CanStream = false;
        }

        /// <summary>
        /// This method is invoked whenever default capture settings should be applied.
        /// </summary>
        protected override void DoApplyCaptureSettings()
        {
            // Takes care of retrieving relevant settings.
            var chipParent = (StandardCaptureChip)Parent;

            // Configure the logical channels.
            DoConfigureChannels();

            // So far so good. Determine number of physical channels.
            var numPhysChannels = chipParent.ChannelConfiguration.ChannelSequence.Count();

            // Grab the desired sampling frequency in Hz.
            var sampleFreqHz = (uint)Math.Round(chipParent.GlobalCaptureSettings.SampleFrequencyHz);

            // Width setting of the CNVST pulse.
            uint cnvStPulseWidth = 0;

            // Maximum time for generating the end-of-conversion signal.
            var tConv = (uint)450;

            // Number of bytes to capture.
            totalReadByteCount = (int)chipParent.GlobalCaptureSettings.SampleCount * numPhysChannels * chipParent.GlobalCaptureSettings.BytesPerSample;

            // Grab the device parameters of interest.
            var burstEnable = (IDeviceParameter<bool>)Parent.Parameters["BURSTEN"];
            // SEQEN decides both the sequence length used in the timing below and whether the
            // periodicity check runs.
            var seqEnable = (IDeviceParameter<bool>)Parent.Parameters["SEQEN"];

            // Count the number of enabled addresses.
            var seqLength = seqEnable.Data
                                ? chipParent.MemoryMap.RegisterMaps.SelectMany(m => m.Registers)
                                                                  .Where(reg => reg.Address >= 0x20)
                                                                  .OrderBy(reg => reg.Address)
                                                                  .TakeWhile(reg => (reg.Data & 0x100) == 0)
                                                                  .Count() + 1
                                : 1;

            // Grab the OSR.
            var osrSelection = (IDeviceParameter<int>)((IDevice)chipParent).Parameters["OS"];

            // The periodicity check runs before any timing is derived, so a sequencer chain it
            // rejects throws before the parameters are rebuilt.
            if (seqEnable.Data)
            {
                // Check "periodicity" and make sure root register addresses of enabled addresses are contiguous.
                DoPeriodicityCheck();
            }

            // Burst mode disabled.
            if (!burstEnable.Data)
            {
                // More than one channel pair is enabled.
                if (numPhysChannels > 2)
                {
                    // Both branches rotate the sequence the same way, so the byte count only
                    // affects which branch runs, not the result.
                    if (totalReadByteCount < MaxReadByteCount)
                    {
                        // Rotate the channel sequence so that the last pair comes first.
                        var groupedChannels = chipParent.ChannelConfiguration.ChannelSequence;
                        // With six channels, Skip(4) gives the last pair and Take(4) the first two
                        // pairs, so a sequence of 0..5 becomes 4,5,0,1,2,3.
                        groupedChannels = groupedChannels.Skip(numPhysChannels - 2).Concat(groupedChannels.Take(numPhysChannels - 2)).ToArray();
                        // This writes the rotated order back to the channel configuration, so
                        // every later apply rotates the order stored by the one before.
                        chipParent.ChannelConfiguration.ChannelSequence = groupedChannels;
                    }
                    else
                    {
                        // Rotate the channel sequence so that the last pair comes first.
                        var groupedChannels = chipParent.ChannelConfiguration.ChannelSequence;
                        groupedChannels = groupedChannels.Skip(numPhysChannels - 2).Concat(groupedChannels.Take(numPhysChannels - 2)).ToArray();
                        chipParent.ChannelConfiguration.ChannelSequence = groupedChannels;
                    }
                }

                // Effectively configure channels to show actions on /A only.
                numPhysChannels = numPhysChannels > 1 ? 2 : 1;

                // Correct for the value that will be trimmed.
                sampleFreqHz *= (uint)seqLength;

                // Outside burst mode the convert pulse width is always 1, whatever the sequence
                // length.
                cnvStPulseWidth = 1;

                // Maximum time for generating the end-of-conversion signal.
                tConv = 450 + ((uint)Math.Pow(2, osrSelection.Data) - 1) * 900;
            }
            else
            {
                // The maximum sample frequency is as follows.
                var maxSampleFreqHz = new decimal(1e6) / seqLength / (decimal)Math.Pow(2, osrSelection.Data);

                // Abort if the sampling frequency is too high.
                if (sampleFreqHz > maxSampleFreqHz)
                {
                    // The frequency is checked against the burst limit here and not multiplied by
                    // the sequence length. For example, with two addresses and OS of 1 the limit
                    // is 1e6 / 2 / 2 = 250000 Hz.
                    throw new ArgumentOutOfRangeException("sampleFreq", sampleFreqHz, "The sampling frequency must be {0}Hz or lower!".FormatCurrent(maxSampleFreqHz));
                }

                // Maximum time for generating the end-of-conversion signal. This is based on "c" from Table 7. on page 12 of the datasheet but with the first addresses.
                tConv = (uint)(450 + (seqLength * (int)Math.Pow(2, osrSelection.Data) - 1) * 900);

                // Short cnvst high time.
                cnvStPulseWidth = (uint)(seqLength > 2 ? 0 : 1);
            }

            // The byte count must be within a valid range.
            if (totalReadByteCount > MaxReadByteCount)
            {
                // This check runs after the rotation above, so a capture that is too large has
                // already changed the channel order before it throws.
                throw new ArgumentOutOfRangeException("totalReadByteCount", totalReadByteCount, "The total number of bytes to read cannot exceed 2MB!");
            }

            // The frequency cannot be higher than the maximum convert frequency.
            if (sampleFreqHz > MaxConvertFrequency)
            {
                // The limit checked here is MaxConvertFrequency, which is 2000000, while the
                // message text says 1MHz. Outside burst mode this value has already been
                // multiplied by the sequence length.
                throw new ArgumentOutOfRangeException("sampleFreq", sampleFreqHz, "The final convert pulse frequency must be 1MHz or lower!");
            }

            // Set the parameters
            parameters = new uint[] { GetConnector(chipParent), 0, sampleFreqHz, 50, 40, 1, 50, cnvStPulseWidth, (uint)numPhysChannels, 0, tConv, 1 };
        }

        /// <summary>
        /// This method is invoked whenever a capture should be acquired.
        /// </summary>
        /// <param name="token">The cancellation token.</param>
        /// <returns>
        /// The captured stream of bytes to further process.
        /// </returns>
        protected override byte[] DoRunCapture(CancellationToken token)
        {
            // Resolve the custom command protocol handler.
            var handler = Parent.LookupHandler("CsaCustomCommand", null);

            // Configure the handler.
            handler.Configure("CommandId", RaldarenSdpCmdUserParRead);
            // These parameters are only set by DoApplyCaptureSettings, so it must run before a
            // capture or the handler gets a null or stale array.
            handler.Configure("Parameters", parameters);

            // Configure the handler.
            handler.TryConfigure<IGenericWriteReadHandler>(
                h => h.ReadCount = totalReadByteCount,
                h => h.WriteCount = 0,
                h => h.WriteBytes = new byte[0]);

            // Run silent.
            handler.IsSilent = true;

            // Attempt to abort.
            token.ThrowIfCancellationRequested();

            // Execute the handler.
            TransactionManager.ExecuteTransaction(handler);

            // Assert the command was successful.
            handler.TryThrow();

            // Attempt to abort.
            token.ThrowIfCancellationRequested();

            // Fetch the results.
            var tempResult = (byte[])handler.GetResult();

            // Attempt to abort.
            token.ThrowIfCancellationRequested();

            // Send the results down the line.
            return tempResult;
        }

        /// <summary>
        /// This method is invoked whenever a configure channels sequence should be issued.
        /// </summary>
        private void DoConfigureChannels()
        {
            // Resolve the command sequence.
            DeviceSequenceTransaction configureChannelsSequence;
            // The channel configuration sequence must resolve and succeed before the channel count
            // is read, because the count comes from the sequence it sets up.
            if (!Parent.Sequences.TryGetSequence(DeviceSequenceId.ConfigureChannels, out configureChannelsSequence))
            {
                // Failing to resolve the sequence throws, so no capture parameters are built
                // without it.
                throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve the configure channels sequence!");
            }

            // Run silent.
            configureChannelsSequence.IsSilent = true;

            // Execute the transaction.
            TransactionManager.ExecuteTransaction(configureChannelsSequence);

            // Assert success.
            configureChannelsSequence.TryThrow();
        }

        /// <summary>
        /// This method is invoked whenever a sequencer chain should be tested for periodicity.
        /// </summary>
        private void DoPeriodicityCheck()
        {
            // Resolve the command sequence.
            DeviceSequenceTransaction periodicityCheckSeq;
            // The periodicity check sequence is looked up by name, so the device definition must
            // define a sequence called "PeriodicityCheck".
            if (!Parent.Sequences.TryGetSequence("PeriodicityCheck", out periodicityCheckSeq))
            {
                throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve the periodicity check sequence!");
            }

            // Run silent.
            periodicityCheckSeq.IsSilent = true;

            // Execute the transaction.
            TransactionManager.ExecuteTransaction(periodicityCheckSeq);

            // Assert success.
            periodicityCheckSeq.TryThrow();
        }

        /// <summary>
        /// This method chooses which evaluation connector to use with the AD7616.
        /// </summary>
        /// <returns>
        /// The AD7616 connector ID.
        /// </returns>
        private uint GetConnector(StandardCaptureChip captureDevice)
        {
            // The connector comes from ResolveController, and only its instance name is used here.
            IEvalConnector connector;

            // Resolve the connector.
            captureDevice.ResolveController(null, out connector);

            // Any instance name containing an uppercase "B" picks connector 1; every other name
            // picks 0.
            if (!(connector.InstanceName.Contains("B")))
            {
                return 0;
            }

            return 1;
        }
    }
}
