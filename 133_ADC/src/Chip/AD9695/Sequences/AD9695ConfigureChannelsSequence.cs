/*
 * Decides which capture channels of an ADC are enabled and complex, validates the JESD204B
 * settings and lane rate, and then applies the settings. DoInvoke works only when Context is both
 * a ChipBase and an IDataCaptureDevice. It refreshes bindings and runs the FPGA BlockSetup
 * sequence. It then derives channel flags from the JESD M value, the app mode and the per-DDC
 * c2r_en parameters, and checks the resulting combination. A failed check adds a validation error
 * and cancels the operation. On success the ordered channel list is stored and ApplySettings runs
 * on the capture device and then on the FPGA.
 */
using System;
using DortaTor.Csa;
using System.Linq;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.UI.Transactions;
using DortaTor.Csa.Transactions;
using ADC.Helpers;

namespace Chip.AD9695.Sequences
{
    [ContextName("ConfigureChannels")]
    public class AD9695ConfigureChannelsSequence : DeviceSequenceTransaction
    {
        public AD9695ConfigureChannelsSequence() : base(true)
        {
        }

        protected override void DoInvoke()
        {
            // Clears messages under both keys so errors from an earlier run do not remain once the
            // settings become valid.
            this.Validation.ClearMessages(this, "Setting Error");
            this.Validation.ClearMessages(this, "Refclk Error");

            var captureDevice = Context as IDataCaptureDevice;
            var chip = Context as ChipBase;
            if (chip != null && captureDevice != null)
            {
                chip.RunIfType<IBindableChip>(c =>
                {
                    c.RefreshBindings();
                });

                FpgaMethods.RunFpgaSequence(chip, DeviceSequenceId.BlockSetup);

                var appMode = captureDevice.Parameters["chip_app_mode"] as DortaTor.Csa.Evaluation.Devices.Parameters.IDeviceParameter<int>;

                captureDevice.AssertNotNull("Context", "The context must be an IDataCaptureDevice");
                var jesdSettings = captureDevice.ChildDevices.OfType<IJesd204BDevice>().First().JESD204BSettings;
                var hdlJesdDevice = captureDevice.ChildDevices.OfType<IJesd204BDevice>().First();
                // Select is deferred, so each ElementAt below reads ddc_n_c2r_en afresh, for n
                // from 0 to 3, indexed by channel id.
                var ddcComplexModes = Enumerable.Range(0, 4).Select(n => ((DortaTor.Csa.Evaluation.Devices.Parameters.IDeviceParameter<int>)captureDevice.Parameters[$"ddc_{n}_c2r_en"]).Data);

                // remainingM drops by one for each complex channel, and a channel is enabled only
                // while its id is no greater than the current value. Example with M = 3, a nonzero
                // app mode and every c2r_en at 0: channel 0 is complex and leaves 2, channel 1 is
                // complex and leaves 1, and channels 2 and 3 are disabled. With app mode 0,
                // channels 0 to 3 are all enabled as real.
                var remainingM = hdlJesdDevice.JESD204BSettings.M;

                captureDevice.Channels.ForEach(c => c.CaptureSettings.IsEnabled = false);

                foreach (var channel in captureDevice.Channels)
                {
                    channel.CaptureSettings.IsComplex = false;

                    if (channel.ChannelId <= remainingM)
                    {
                        channel.CaptureSettings.IsEnabled = true;
                        // A channel is complex only in a nonzero app mode with its DDC c2r_en at
                        // 0.
                        if (appMode.Data != 0 && ddcComplexModes.ElementAt(channel.ChannelId) == 0)
                        {
                            channel.CaptureSettings.IsComplex = true;
                            remainingM--;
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

                // The global flag is complex only when at least one enabled channel is complex.
                captureDevice.GlobalCaptureSettings.IsComplex = appMode.Data != 0 && captureDevice.Channels.Any(x => x.CaptureSettings.IsEnabled && x.CaptureSettings.IsComplex);

                byte s = 0, t = 0;
                // The check takes the global complex flag, so the same L, M, F and NP can pass or
                // fail depending on the channel setup above.
                if (!JESD204Validation.IsValid(jesdSettings.L, jesdSettings.M, jesdSettings.F, jesdSettings.NP, captureDevice.GlobalCaptureSettings.IsComplex, ref s, ref t))
                {
                    this.Validation.AddError(new DortaTor.Csa.Validation.ValidationMessage(this.Context.ToString(), this, "Setting Error", DortaTor.Csa.Validation.ValidationMessageType.Error, DortaTor.Csa.Validation.ValidationMessageCode.ValueInvalid, "Invalid JESD204B parameter combination"));
                    // Cancelling right after adding the error stops the sequence before any
                    // setting is applied.
                    throw new OperationCanceledException();
                }

                // Adds one to each of M, L and NP before passing them, together with the chip's
                // virtual Fout value.
                jesdSettings.LaneLineRate = ParameterCalculations.CalculateLineRate(jesdSettings.M + 1, jesdSettings.L + 1, jesdSettings.NP + 1, ((DortaTor.Csa.Evaluation.Devices.Parameters.IDeviceParameter<decimal>)chip.Parameters["virtual-parameter-Fout"]).Data);

                // The ChipProperties limits are compared directly with the computed rate; the
                // message divides them by 1e6 only for display.
                if (jesdSettings.LaneLineRate < ChipProperties.MinLaneRate || jesdSettings.LaneLineRate > ChipProperties.MaxLaneRate)
                {
                    this.Validation.AddError(new DortaTor.Csa.Validation.ValidationMessage(this.Context.ToString(), this, "Refclk Error", DortaTor.Csa.Validation.ValidationMessageType.Error, DortaTor.Csa.Validation.ValidationMessageCode.ValueInvalid, "Refclk must be between {0}MHz and {1}MHz".FormatCurrent(ChipProperties.MinLaneRate / 1e6M, ChipProperties.MaxLaneRate / 1e6M)));
                    throw new OperationCanceledException();
                }

                // Enabled channels sorted by id become the capture order; an empty list throws
                // below.
                var channelSequence = (captureDevice.Channels).Where(ch => ch.CaptureSettings.IsEnabled).OrderBy(ch => ch.ChannelId).ToArray();
                captureDevice.ChannelConfiguration.ChannelSequence = channelSequence;

                if (!captureDevice.ChannelConfiguration.ChannelSequence.Any())
                {
                    throw new InvalidOperationException("No channels were set in the sequence to capture!");
                }

                DeviceSequenceTransaction sequenceTransaction;
                // The capture device's ApplySettings runs first, then the chip's FPGA
                // ApplySettings. TryThrow rethrows a failure, so the FPGA step is skipped after an
                // error.
                if (!captureDevice.Sequences.TryGetSequence(DeviceSequenceId.ApplySettings, out sequenceTransaction))
                {
                    throw new DortaTor.Csa.Exceptions.Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve the ApplySettings Sequence!");
                }
                TransactionManager.ExecuteTransaction(sequenceTransaction);
                sequenceTransaction.TryThrow();

                chip.RunIfNotNull(c =>
                {
                    FpgaMethods.RunFpgaSequence(c, DeviceSequenceId.ApplySettings);
                });
            }
        }
    }
}
