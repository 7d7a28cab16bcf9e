/*
 * Sets up capture for the chip in a fixed order. It clears earlier top-level validation messages,
 * copies the REFCLK source choice to the board's mgt_refclk_sel parameter, refreshes bindings and
 * runs the FPGA's Configure sequence. It then takes JESD and DDC settings either from the master
 * control, which both halves share, or from the AB and CD controls, and decides which of four
 * channels to enable and which capture complex samples. Finally it reports JESD problems, stores
 * the enabled channels as the capture sequence and executes the chip's ApplySettings sequence. An
 * UnsupportedChip JESD state cancels the run, while an FPGA-unsupported state only warns.
 */
using System;
using System.Linq;
using Support.PluginExtensions;
using DortaTor.Csa;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Boards;

namespace Chip.AD9694.Sequences
{
	[ContextName("ConfigureChannels")]
    public class AD9694ConfigureChannelsSequence : DeviceSequenceTransaction
    {
        public AD9694ConfigureChannelsSequence() : base(true)
        {
        }

        protected override void DoInvoke()
        {
            // ensure the validation messages related to top level configuration issues are removed before continuing
            Validation.ClearMessages(this, "Setting Error");
            Validation.ClearMessages(this, "Refclk Error");
            // These keys match the warnings added further down, so a rerun does not keep the
            // previous run's FPGA support warnings.
            Validation.ClearMessages(this, "AB JESD204B FPGA Support");
            Validation.ClearMessages(this, "CD JESD204B FPGA Support");

            AD9694CaptureChip chip = Context as AD9694CaptureChip;
            
            // Takes the first chip child of the first controller board under the enclosing
            // EvalSubsystem. FirstOrDefault gives null when any of these is absent.
            var board = chip.FirstParentOfType<EvalSubsystem>()
                .Children
                .OfType<ControllerBoardBase>()
                .FirstOrDefault().Children
                .OfType<ChipBase>()
                .FirstOrDefault();
            
            // The REFCLK choice is held on the chip as a virtual parameter and copied to the
            // board's mgt_refclk_sel. Unboxing requires Data to hold an int.
            var refclkSource = (int)chip.Parameters["virtual-parameter-REFCLKSource"].Data;
            ((IDeviceParameter<int>)board.Parameters.First(p => p.UniqueId == "mgt_refclk_sel")).Data = refclkSource;

            if (chip != null)
            {
                // if the chip is a bindable chip, then update all the bindings
                chip.RunIfType<IBindableChip>(c => c.RefreshBindings());

                // Run the 'None' or basic FPGA setup
                SequenceEx seq = new SequenceEx(chip.FpgaChip, DeviceSequenceId.Configure);
                // Basic FPGA configuration runs before any channel decisions are made.
                seq.Run();

                JesdControl j0, j1;
                DdcControl chan0, chan1, chan2, chan3;
                ChipAppMode chan0Mode, chan1Mode;
                // In Master mode both JESD links and all four channel slots map onto the single
                // master control, so channels 2 and 3 repeat the DDC0 and DDC1 settings.
                if ((SystemSetting)chip.SystemSetup == SystemSetting.Master)
                {
                    j0 = chip.masterControl.Jesd;
                    j1 = chip.masterControl.Jesd;
                    chan0 = chip.masterControl.Ddc0;
                    chan1 = chip.masterControl.Ddc1;
                    chan2 = chip.masterControl.Ddc0;
                    chan3 = chip.masterControl.Ddc1;
                    chan0Mode = chip.masterControl.AppMode;
                    chan1Mode = chip.masterControl.AppMode;
                }
                else
                {
                    j0 = chip.abControl.Jesd;
                    j1 = chip.cdControl.Jesd;
                    chan0 = chip.abControl.Ddc0;
                    chan1 = chip.abControl.Ddc1;
                    chan2 = chip.cdControl.Ddc0;
                    chan3 = chip.cdControl.Ddc1;
                    chan0Mode = chip.abControl.AppMode;
                    chan1Mode = chip.cdControl.AppMode;
                }
                
                // disable all channels
                chip.Channels.ForEach(c => c.CaptureSettings.IsEnabled = false);
                
                // bypass and Hi/Low mode requires the ddc clock to be the same as the JESD clock
                bool[] enable = {
                    !chan0.Powerdown || chan0Mode == ChipAppMode.FullBandwidth || chan0Mode == ChipAppMode.NSR || chan0Mode == ChipAppMode.VDR, 
                    !chan1.Powerdown || ((chan0Mode == ChipAppMode.FullBandwidth || chan0Mode == ChipAppMode.NSR || chan0Mode == ChipAppMode.VDR) && j0.M > 1), 
                    !chan2.Powerdown || chan1Mode == ChipAppMode.FullBandwidth || chan1Mode == ChipAppMode.NSR || chan1Mode == ChipAppMode.VDR, 
                    !chan3.Powerdown || ((chan1Mode == ChipAppMode.FullBandwidth || chan1Mode == ChipAppMode.NSR || chan1Mode == ChipAppMode.VDR) && j1.M > 1) 
                };

                // A channel bypasses complex output when its DDC's C2R flag is off.
                bool[] bypass = { !chan0.C2R, !chan1.C2R, !chan2.C2R, !chan3.C2R };
                // Maps each channel to its half: channels 0 and 1 use the first half's mode, and
                // channels 2 and 3 use the second half's.
                ChipAppMode[] mode = { chan0Mode, chan0Mode, chan1Mode, chan1Mode };

                // A channel is enabled if its DDC is powered, or if its half runs FullBandwidth,
                // NSR or VDR. The second channel of a half also needs that half's JESD M > 1, so
                // FullBandwidth with M = 1 and both DDCs powered down enables only the first.
                // Enabled channels get SourceIds 0, 1, 2 and so on in LinkId order, and disabled
                // ones are skipped.
                int enableId = 0;
                bool sequenceCapture = false;
                foreach (var ch in chip.Channels.Select(c => c as MultiJesd204XDataSource).OrderBy(c => c.LinkId))
                {
                    ch.CaptureSettings.IsComplex = false;
                    
                    // ChannelId indexes the four-entry arrays, so it must be 0 to 3.
                    if (enable[ch.ChannelId])
                    {
                        ch.CaptureSettings.IsEnabled = true;
                        ch.SourceId = enableId++;

                        // A channel captures complex samples only when its half runs a DDC mode
                        // (not FullBandwidth, NSR or VDR) and C2R is off. With C2R on, the same
                        // mode gives real samples.
                        if ((mode[ch.ChannelId] != ChipAppMode.FullBandwidth) && (mode[ch.ChannelId] != ChipAppMode.NSR) && (mode[ch.ChannelId] != ChipAppMode.VDR) && bypass[ch.ChannelId])
                        {
                            ch.CaptureSettings.IsComplex = true;
                            sequenceCapture = true;
                        }
                        else
                        {
                            ch.CaptureSettings.IsComplex = false;
                        }
                    }
                    else
                    {
                        ch.CaptureSettings.IsEnabled = false;
                    }
                }
                // ensure we capture complex samples if at least one of the channels is set in Hi/Low mode
                chip.GlobalCaptureSettings.IsComplex = sequenceCapture;

                // report any errors arising from enabling the virtual jesd channels
                var ab_state = chip.abControl.Jesd.ErrorJesd;
                // An UnsupportedChip state records an error and throws, so ApplySettings never
                // runs. UnsupportedCapture only adds a warning and the run continues.
                if (ab_state == JesdState.UnsupportedChip)
                {
                    Validation.AddError(new ValidationMessage(chip.ToString(), this, "AB JESD204B Configuration", ValidationMessageType.Error, ValidationMessageCode.DeviceOperation, "AB Invalid JESD204B parameter combination"));
                    throw new OperationCanceledException();
                }
                if (ab_state == JesdState.UnsupportedCapture)
                {
                    Validation.AddError(new ValidationMessage(chip.ToString(), this, "AB JESD204B FPGA Support", ValidationMessageType.Warning, ValidationMessageCode.DeviceOperation, "AB JESD204B parameters are not supported by your FPGA board"));
                }
                
                var cd_state = chip.cdControl.Jesd.ErrorJesd;
                if (cd_state == JesdState.UnsupportedChip)
                {
                    Validation.AddError(new ValidationMessage(chip.ToString(), this, "CD JESD204B Configuration", ValidationMessageType.Error, ValidationMessageCode.DeviceOperation, "CD Invalid JESD204B parameter combination"));
                    throw new OperationCanceledException();
                }
                if (cd_state == JesdState.UnsupportedCapture)
                {
                    Validation.AddError(new ValidationMessage(chip.ToString(), this, "CD JESD204B FPGA Support", ValidationMessageType.Warning, ValidationMessageCode.DeviceOperation, "CD JESD204B parameters are not supported by your FPGA board"));
                }

                // The capture sequence is ordered by ChannelId, whereas SourceIds were given out
                // in LinkId order.
                var channelsEnabled = chip.Channels.Where(ch => ch.CaptureSettings.IsEnabled).OrderBy(ch => ch.ChannelId).ToArray();

                // update sequence
                chip.ChannelConfiguration.ChannelSequence = channelsEnabled;

                // At least one enabled channel is required, otherwise the run stops here.
                if (!chip.ChannelConfiguration.ChannelSequence.Any())
                {
                    throw new InvalidOperationException("No channels were set in the sequence to capture!");
                }

                // here we will apply the applySettings sequence
                if (!chip.Sequences.TryGetSequence(DeviceSequenceId.ApplySettings, out var settingsSequence))
                {
                    // ApplySettings is looked up among the chip's own sequences, and the run fails
                    // if it cannot be found.
                    throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve the ApplySettings Sequence!");
                }

                TransactionManager.ExecuteTransaction(settingsSequence);
                // TryThrow is called after the transaction so that the ApplySettings outcome
                // surfaces in this sequence.
                settingsSequence.TryThrow();
            }
        }
    }
}
