/*
 * Chooses which ADC channels are captured and whether each one is complex, then checks the
 * JESD204B settings and the lane rate before it applies the capture settings. It reads the app
 * mode and the four DDC complex-to-real flags and enables channels against the JESD M count. It
 * validates the L/M/F/NP combination for the connected FPGA board and computes the lane line rate.
 * It stores the enabled channels in ChannelId order as the capture sequence. Finally it runs the
 * capture device's ApplySettings sequence and then the FPGA's.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Validation;
using ADC.Helpers;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Capture.Standard;

namespace Chip.AD9208.Sequences
{
    [ContextName("ConfigureChannels")]
    public class AD9208ConfigureChannelsSequence : DeviceSequenceTransaction
    {
        public AD9208ConfigureChannelsSequence() : base(true)
        {
        }

        public ChipBase chip;
        protected override void DoInvoke()
        {
            // Old messages in the three categories this method can report are cleared first, so a
            // run that passes its checks shows no error left from an earlier run.
            Validation.ClearMessages(this, "Setting Error");
            Validation.ClearMessages(this, "Refclk Error");
            Validation.ClearMessages(this, "JESD204B FPGA Support");

            var captureDevice = Context as IDataCaptureDevice;
            chip = Context as ChipBase;

            // Context must be both a capture device and a chip; otherwise the method does nothing.
            if (chip is not null && captureDevice is not null)
            {
                chip.RunIfType<IBindableChip>(c => c.RefreshBindings());
                FpgaMethods.RunFpgaSequence(chip, DeviceSequenceId.ApplyPreCaptureSettings);

                var complexParameter = captureDevice.Parameters["chip_app_mode"]
                    as DortaTor.Csa.Evaluation.Devices.Parameters.IDeviceParameter<int>;

                var jesdParameters = captureDevice.ChildDevices.OfType<IJesd204BDevice>().First().JESD204BSettings;

                var jesd204bDevice = captureDevice.ChildDevices
                  .OfType<IJesd204BDevice>()
                  .First();

                // The query is lazy, so each ElementAt below reads the four ddc_n_c2r_en
                // parameters again. Index n is matched against a channel's ChannelId.
                var ddc_c2r_en = Enumerable.Range(0, 4).Select(n => ((DortaTor.Csa.Evaluation.Devices.Parameters.IDeviceParameter<int>)captureDevice.Parameters[$"ddc_{n}_c2r_en"]).Data);

                var anyReal = ddc_c2r_en.Any(x => x == 0);

                // M is a local copy that the loop lowers, so the JESD settings keep their own M.
                int M = (jesd204bDevice).JESD204BSettings.M;

                captureDevice.Channels.ForEach(c => c.CaptureSettings.IsEnabled = false);
                foreach (var channel in captureDevice.Channels)
                {
                    channel.CaptureSettings.IsComplex = false;
                    
                    // A channel is enabled while its ChannelId does not exceed M, and each complex
                    // channel lowers M by one. For example, take M = 3, channels 0, 1 and 2, a
                    // nonzero app mode and all c2r flags 0: channel 0 becomes complex and M drops
                    // to 2, channel 1 becomes complex and M drops to 1, and channel 2 fails 2 <= 1
                    // and is disabled.
                    if (channel.ChannelId <= M)
                    {
                        channel.CaptureSettings.IsEnabled = true;
                        if (complexParameter.Data != 0)
                        {
                            // A nonzero c2r flag leaves the channel enabled but real, and M is not
                            // lowered. Channel ids that reach this point must be 0 to 3, the range
                            // the four flags cover.
                            if(ddc_c2r_en.ElementAt(channel.ChannelId) != 0)
                            {
                                continue;
                            }

                            channel.CaptureSettings.IsComplex = true;
                            M -= 1;
                        }
                        else
                        {
                            channel.CaptureSettings.IsComplex = false;
                        }
                    }
                    else
                    {
                        channel.CaptureSettings.IsEnabled = false;
                    }
                }
                

                // Global complex capture needs both the complex app mode and at least one enabled
                // complex channel, so a complex mode in which every DDC converts to real still
                // captures real data.
                captureDevice.GlobalCaptureSettings.IsComplex = complexParameter.Data != 0 && captureDevice.Channels.Any(x => x.CaptureSettings.IsEnabled && x.CaptureSettings.IsComplex);

                byte laneMin = 0;
                byte laneMax = 0;

                // The validator is also told whether an ADS7 or ADS8 board is connected, and it
                // sets laneMin and laneMax by reference.
                var validationJesd = JESD204Validation.IsValid(
                    jesdParameters.L,
                    jesdParameters.M,
                    jesdParameters.F,
                    jesdParameters.NP,
                    captureDevice.GlobalCaptureSettings.IsComplex,
                    ref laneMin,
                    ref laneMax,
                    StandardCaptureChipEx.ADS7Connected,
                    StandardCaptureChipEx.ADS8Connected);

                // UnsupportedChip is an error and cancels the sequence; UnsupportedCapture only
                // adds a warning and configuration continues; Supported passes without a message.
                if (validationJesd == JesdValidation.UnsupportedChip)
                {
                    // Unsupport JESD204 parameter combination
                    Validation.AddError(new ValidationMessage(
                      Context.ToString(),
                      this,
                      "Setting Error",
                      ValidationMessageType.Error,
                      ValidationMessageCode.NotSupported,
                      $"Invalid JESD204B parameter combination"));

                    throw new OperationCanceledException();
                }
                else if (validationJesd == JesdValidation.UnsupportedCapture)
                {
                    // Unsupport JESD204 parameter combination
                    Validation.AddError(new ValidationMessage(
                      Context.ToString(),
                      this,
                      "JESD204B FPGA Support",
                      ValidationMessageType.Warning,
                      ValidationMessageCode.NotSupported,
                      $"JESD204B parameters are not supported by your FPGA board"));
                }

                // The line rate is derived from the JESD settings and the chip's Fout and fsx4mode
                // virtual parameters, and it is stored on the JESD settings before the range
                // check.
                jesdParameters.LaneLineRate = ParameterCalculations.CalculateLineRate(
                    jesdParameters.M + 1,
                    jesdParameters.L + 1,
                    jesdParameters.NP + 1,
                    (chip.Parameters["virtual-parameter-Fout"] as DortaTor.Csa.Evaluation.Devices.Parameters.IDeviceParameter<decimal>).Data,
                    (chip.Parameters["virtual-parameter-fsx4mode"] as DortaTor.Csa.Evaluation.Devices.Parameters.IDeviceParameter<decimal>).Data
                );
                // Both limits are inclusive. The message shows them divided by 1,000,000, so a
                // limit of 3,125,000,000 reads as 3125MHz.
                if (jesdParameters.LaneLineRate < ChipProperties.MinLaneRate ||
                    jesdParameters.LaneLineRate > ChipProperties.MaxLaneRate)
                {
                    // Unsupported JESD204 LaneLineRate
                    Validation.AddError(new ValidationMessage(
                      Context.ToString(),
                      this,
                      "Refclk Error",
                      ValidationMessageType.Error,
                      ValidationMessageCode.NotSupported,
                      $"Refclk must be between {ChipProperties.MinLaneRate / 1000000}MHz and {ChipProperties.MaxLaneRate / 1000000}MHz"));

                    throw new OperationCanceledException();
                }

                // Enabled channels are sorted by ChannelId, so the capture sequence follows
                // channel numbering whatever the order of the channel list.
                var channelNames = captureDevice.Channels.Where(ch => ch.CaptureSettings.IsEnabled)
                  .OrderBy(ch => ch.ChannelId)
                  .ToArray();

                captureDevice.ChannelConfiguration.ChannelSequence = channelNames;

                // If every channel is disabled there is nothing to capture, and this is treated as
                // a failure rather than an empty capture.
                if (captureDevice.ChannelConfiguration.ChannelSequence.Any() == false)
                {
                    throw new InvalidOperationException("No channels were set in the sequence to capture!");
                }

                // The capture device must have its own ApplySettings sequence. TryThrow rethrows a
                // failure from it, so the FPGA's ApplySettings below runs only after this one
                // succeeds.
                if (!captureDevice.Sequences.TryGetSequence(DeviceSequenceId.ApplySettings, out var seq))
                {
                    throw new DortaTor.Csa.Exceptions.Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve the ApplySettings Sequence!");
                }

                TransactionManager.ExecuteTransaction(seq);
                seq.TryThrow();

                // then run fpga sequence
                chip.RunIfNotNull(c => FpgaMethods.RunFpgaSequence(c, DeviceSequenceId.ApplySettings));
            }
        }
    }
}
