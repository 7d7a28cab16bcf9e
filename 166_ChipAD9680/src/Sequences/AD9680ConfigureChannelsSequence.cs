/*
 * Applies a capture device's JESD204B and channel settings to the chip and to the other chip on
 * the same controller board, then runs the apply-settings sequence on each. DoInvoke copies the
 * trigger, reference-clock and memory choices and the L, M and F values onto the other chip's
 * parameters. It decides which capture channels are enabled and complex from the app mode and the
 * DDC flags. It then checks the JESD204B combination and the lane rate, and invalid settings add a
 * validation message and cancel before anything is applied.
 */
using System;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Transactions;
using Chip.AD9680.Helper;

namespace Chip.AD9680.Sequences
{
    [ContextName("ConfigureChannels")]
    public class AD9680ConfigureChannelsSequence : DeviceSequenceTransaction
    {
        public AD9680ConfigureChannelsSequence() : base(true)
        {
        }

        ChipBase chip = null;

        protected override void DoInvoke()
        {
            // Messages are cleared per category so that only the current run's errors and warnings
            // remain.
            this.Validation.ClearMessages(this, "Setting Error");
            this.Validation.ClearMessages(this, "Lane Rate Error");
            this.Validation.ClearMessages(this, "JESD204B FPGA Support");

            IDataCaptureDevice dev = Context as IDataCaptureDevice;
            chip = Context as ChipBase;
            var subsystem = chip.FirstParentOfType<EvalSubsystem>();
            ChipBase chipBase = null;
            // Finds the other chip the same way RunFpgaSequence does. The parameter copies below
            // dereference it directly, so they depend on it being found.
            if (subsystem != null)
            {
                var controllerBoard = subsystem.Children.OfType<ControllerBoardBase>().FirstOrDefault();
                if (controllerBoard != null)
                {
                    chipBase = controllerBoard.Children.OfType<ChipBase>().FirstOrDefault(f => f != chip);
                }
            }

            /// Ext Trigger
            var extTrigVal = (bool)chip.Parameters["virtual-parameter-ExternalTrigger"].Data;
            // The trigger flag becomes 1 or 0 because the target parameter holds an int.
            var extTrigParam = (chipBase.Parameters.First(p => p.UniqueId == "ext_trig_en") as IDeviceParameter<int>);
            extTrigParam.Data = extTrigVal ? 1 : 0;

            /// Refclk Select
            var refclkSourceValue = (int)chip.Parameters["virtual-parameter-REFCLKSource"].Data;
            var refclkParam = (chipBase.Parameters.First(p => p.UniqueId == "mgt_refclk_sel") as IDeviceParameter<int>);
            refclkParam.Data = refclkSourceValue;

            /// Memory Select
            var memorySelectValue = (int)chip.Parameters["virtual-parameter-MemorySelect"].Data;
            var memorySelectParam = (chipBase.Parameters.First(p => p.UniqueId == "memory_sel") as IDeviceParameter<int>);
            memorySelectParam.Data = memorySelectValue;

            if (this.chip != null && dev != null)
            {
                (chip as IBindableChip).RefreshBindings();
                var appMode = dev.Parameters["chip_app_mode"] as IDeviceParameter<int>;
                var iOnlyMode = dev.Parameters["chip_i_only"];
                dev.AssertNotNull("Context", "The context must be an IDataCaptureDevice");
                
                var jesd_params = dev.ChildDevices.OfType<IJesd204BDevice>().First().JESD204BSettings;

                /// Set Common JESD Params

                var jesd_l_param = (chipBase.Parameters.First(p => p.UniqueId == "jesd204_l_param") as IDeviceParameter<byte>);
                var jesd_m_param = (chipBase.Parameters.First(p => p.UniqueId == "jesd204_m_param") as IDeviceParameter<byte>);
                var jesd_f_param = (chipBase.Parameters.First(p => p.UniqueId == "jesd204_f_param") as IDeviceParameter<byte>);
                jesd_l_param.Data = jesd_params.L;
                jesd_m_param.Data = jesd_params.M;
                jesd_f_param.Data = jesd_params.F;

                var jesdDev = dev.ChildDevices.OfType<IJesd204BDevice>().First();

                // Four DDC c2r flags are read for the AD9680 and AD6674 names and two for any
                // other chip. The query is lazy, so each use reads the parameters again.
                var ndec = Context.Name.Equals("AD9680") || Context.Name.Equals("AD6674") ? 4 : 2;
                var ddcQty = Enumerable.Range(0, ndec).Select(n => ((IDeviceParameter<int>)dev.Parameters[string.Format("ddc_{0}_c2r_en", n)]).Data);
                var ddcRealEnabled = ddcQty.Any(x => x == 0);

                // Disable All Channels
                int JESD_M = jesdDev.JESD204BSettings.M;
                dev.Channels.ForEach(c => c.CaptureSettings.IsEnabled = false);
                foreach (var chanInCaptureSettings in dev.Channels)
                {
                    chanInCaptureSettings.CaptureSettings.IsComplex = false;
                    if (chanInCaptureSettings.ChannelId <= JESD_M)
                    {
                        chanInCaptureSettings.CaptureSettings.IsEnabled = true;

                        // A channel is complex only in a nonzero app mode below 7 when the DDC at
                        // the same index has c2r_en equal to 0. The app-mode test comes first, so
                        // in mode 0 the DDC list is not read.
                        if (appMode.Data != 0 && ddcQty.ElementAt(chanInCaptureSettings.ChannelId) == 0 && appMode.Data < 7)
                        {
                            chanInCaptureSettings.CaptureSettings.IsComplex = true;
                            JESD_M--;
                        }
                        else
                        {
                            chanInCaptureSettings.CaptureSettings.IsComplex = false;
                        }
                    }
                    else
                    {
                        chanInCaptureSettings.CaptureSettings.IsEnabled = false;
                    }
                }
                // This flag is true only in a nonzero app mode with at least one enabled complex
                // channel, and it becomes the IsComplex key for the table lookup below.
                dev.GlobalCaptureSettings.IsComplex = appMode.Data != 0 && dev.Channels.Any(x => x.CaptureSettings.IsEnabled && x.CaptureSettings.IsComplex);
                var hd = (byte)(jesd_params.HD ? 1 : 0);

                // FPGA support is always requested here. So a combination the chip supports but
                // the capture board does not yields a warning instead of an error, and the
                // sequence continues.
                var jesdValid = JESD204Validation.IsValid(jesd_params.L, jesd_params.M, jesd_params.F, jesd_params.S, hd, jesd_params.NP, dev.GlobalCaptureSettings.IsComplex, true);

                if (jesdValid == JesdValidation.UnsupportedChip)
                {
                    this.Validation.AddError(new ValidationMessage(Context.ToString(), this,
                        "Setting Error", ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                        "Invalid JESD204B parameter combination"));
                    throw new OperationCanceledException();
                }
                else if (jesdValid == JesdValidation.UnsupportedCapture)
                {
                    this.Validation.AddError(new ValidationMessage(Context.ToString(), this,
                        "JESD204B FPGA Support", ValidationMessageType.Warning, ValidationMessageCode.ValueInvalid,
                        "JESD204B parameters are not supported by your FPGA board"));
                }

                // The lane rate is given in hertz and must lie between 3.125 and 12.5 GHz, which
                // the message shows as 3125 to 12500 MHz.
                if (jesd_params.LaneLineRate < 3125000000M || jesd_params.LaneLineRate > 12500000000M)
                {
                    this.Validation.AddError(new ValidationMessage(Context.ToString(), this,
                        "Lane Rate Error", ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                        "Lane line rate must be between {0}MHz and {1}MHz".FormatCurrent(3125M, 12500M)));
                    throw new OperationCanceledException();
                }
                // Enabled channels, in ascending id order, become the capture sequence. An empty
                // sequence throws because nothing would be captured.
                var channelSequenceList = dev.Channels.Where(ch => ch.CaptureSettings.IsEnabled).OrderBy(ch => ch.ChannelId).ToArray();
                dev.ChannelConfiguration.ChannelSequence = channelSequenceList;
                if (!(dev.ChannelConfiguration.ChannelSequence.Any()))
                {
                    throw new InvalidOperationException("No channels were set in the sequence to capture!");
                }
                DeviceSequenceTransaction deviceChecksTransaction;
                if(!dev.Sequences.TryGetSequence(
                        DeviceSequenceId.AD_DataCaptureDevice_ApplySettings,
                        out deviceChecksTransaction))
                {
                    throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve the ApplySettings Sequence!");
                }
                // TryThrow raises any failure from the device's own ApplySettings sequence. So the
                // other chip's sequence with the same id runs only after the device settings
                // succeed.
                TransactionManager.ExecuteTransaction(deviceChecksTransaction);
                deviceChecksTransaction.TryThrow();

                chip?.RunIfNotNull((c) => c.RunFpgaSequence(DeviceSequenceId.AD_DataCaptureDevice_ApplySettings));
            }
        }
    }
}
