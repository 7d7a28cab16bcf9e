/*
 * Sets up an AD7616 capture chip. It creates a one-pin GPIO port, sixteen data channels (VA0–VA7
 * and VB0–VB7) and a dummy streaming channel, then sets the global capture defaults and a network
 * of parameter bindings. The bindings keep sample count, sample frequency, oversampling, the
 * sequencer step count and the view-toggle parameters consistent with each other.
 * InitializeCaptureParameters runs the steps in a fixed order: the virtual step-count parameter
 * must be registered before the sample-count, sample-frequency and OS bindings look it up by key.
 * The sequencer field, which the step-count converter reads, is assigned only after every binding
 * has been created.
 */
namespace Chip.AD7616
{
    using DortaTor.Csa;
    using DortaTor.Csa.Classes;
    using DortaTor.Csa.Evaluation.Capture;
    using DortaTor.Csa.Evaluation.Capture.Interfaces;
    using DortaTor.Csa.Evaluation.Capture.Standard;
    using DortaTor.Csa.Evaluation.Capture.Enumerations;
    using DortaTor.Csa.Evaluation.Chips;
    using DortaTor.Csa.Evaluation.Chips.Data;
    using DortaTor.Csa.Evaluation.Data;
    using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
    using DortaTor.Csa.Evaluation.Data.Enumerations;
    using DortaTor.Csa.Evaluation.Data.Interfaces;
    using DortaTor.Csa.Evaluation.Device.Interfaces;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
    using DortaTor.Csa.Evaluation.Devices.Sequences;
    using DortaTor.Csa.Evaluation.MemoryMap;
    using DortaTor.Csa.Numerics;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.Validation;
    using Chip.AD7616.SdpSupport;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Numerics;

    /// <summary>
    /// Class for the AD7616 SDP LIB.
    /// </summary>
    public class AD7616Chip : StandardCaptureChip
    {
        /// <summary>
        /// Stays null until InitializeCaptureParameters creates it, so Sequencer returns null
        /// before then; the step-count binding reads StepCount from it.
        /// </summary>
        private AD7616Sequencer sequencer;
        public const uint MaxConvertNanoSecs = 450;
        public const uint MaxAcquisitionNanoSecs = 450;
        /// <summary>
        /// Top conversion rate in Hz; the sample-frequency binding divides it by the step count and
        /// by 2^OS to get the allowed maximum.
        /// </summary>
        public const decimal MaxSamplingFrequency = 1000000;

        /// <summary>
        /// Initializes a new instance of the <see cref="AD7616Chip"/>.
        /// </summary>
        /// <param name="factory">The factory that should be used.</param>
        public AD7616Chip(IAnalyzerFactory factory)
            : base(factory, new AD7616RegisterController())
        {

        }

        /// <summary>
        /// Gives access to the sequencer built with this chip's internal bindings; null until
        /// capture parameters have been initialized.
        /// </summary>
        public AD7616Sequencer Sequencer
        {
            get { return sequencer; }
        }

        /// <summary>
        /// Builds every channel and binding in dependency order; moving a later Initialize call
        /// ahead of InitializeSequenceStepCountBinding breaks its lookup of the virtual step-count
        /// parameter.
        /// </summary>
        protected override void InitializeCaptureParameters()
        {
            // Port index 0 carries a single named pin, "!RESET", with direction and both numeric
            // arguments set to zero.
            GpioPort portC = new GpioPort(this, 0, "Port 5", "AD7616pins", new BigInteger(0), new BigInteger(0), new string[] { "!RESET" })
            {
                Direction = new BigInteger(0)
            };
            // The data value 0b01 sets bit 0, the bit of the port's only named pin.
            portC.Data = new BigInteger(0b01);
            base.AddPort(portC);

            List<DeviceDataSource> channels = new List<DeviceDataSource>();
            DataMetaInformation info = new DataMetaInformation();
            // One converter instance is shared by all sixteen channels, so a change here affects
            // every channel alike.
            SampleConverter sampConv = new SampleConverter((convertFrom, convertFromInfo, convertToInfo) =>
            {
                // baseline for straight binary values
                if (convertFromInfo.Format == BinaryNumberFormat.StraightBinary)
                {
                    // Subtracting 32768 moves straight-binary codes to a signed range, e.g. 40000
                    // becomes 7232 and 32768 becomes 0; two's-complement data passes through
                    // unchanged.
                    return convertFrom.Select(val => val - 2.0 * 16384);
                }

                return convertFrom;
            });

            // Indices 0–15 become the data channels, and their position in the list is the index
            // used by channels[i] below.
            for (int i = 0; i < 16; i++)
            {
                string name;
                // The first eight indices form bank A and the rest bank B, e.g. i = 3 gives VA3
                // and i = 10 gives VB2.
                if (i < 8)
                {
                    name = string.Format("VA{0}", i);
                }
                else
                {
                    name = string.Format("VB{0}", i - 8);
                }
                // Each channel gets its own clone of the metadata so changes to one channel's info
                // do not reach the others.
                channels.Add(new DeviceDataSource(this, (DataMetaInformation)info.Clone(), i, name));
                channels[i].AddConversionStep(sampConv, "Apply an offset of -32768 if StraightBinary is used for Encoding.");
                // Binding these settings to the globals makes every channel follow the shared
                // frequency, width, encoding, units, resolution and update mode, even though
                // global capture parameters are turned off below.
                channels[i].CaptureSettings.BindToGlobal(this, this.InternalParameterBindings, "samplefreq");
                channels[i].CaptureSettings.BindToGlobal(this, this.InternalParameterBindings, "bytespersample");
                channels[i].CaptureSettings.BindToGlobal(this, this.InternalParameterBindings, "encoding");
                channels[i].CaptureSettings.BindToGlobal(this, this.InternalParameterBindings, "displayunits");
                channels[i].CaptureSettings.BindToGlobal(this, this.InternalParameterBindings, "resolution");
                channels[i].CaptureSettings.BindToGlobal(this, this.InternalParameterBindings, "updatemode");

                // Only VA0 is enabled by default, so a fresh capture records one channel.
                if (i != 0)
                {
                    channels[i].CaptureSettings.SetDefaultValue("isenabled", false);
                }
            }

            // Create dummy SR pseudoadlib device which will take care of the streaming part
            NullDeviceDataSource streamChannel = new NullDeviceDataSource(this, (DataMetaInformation)info.Clone(), 255, "Dummy");
            // The dummy channel shares the same global settings as the data channels except
            // updatemode, and it has index 255, outside the 0–15 range.
            streamChannel.CaptureSettings.BindToGlobal(this, this.InternalParameterBindings, "samplefreq");
            streamChannel.CaptureSettings.BindToGlobal(this, this.InternalParameterBindings, "bytespersample");
            streamChannel.CaptureSettings.BindToGlobal(this, this.InternalParameterBindings, "encoding");
            streamChannel.CaptureSettings.BindToGlobal(this, this.InternalParameterBindings, "displayunits");
            streamChannel.CaptureSettings.BindToGlobal(this, this.InternalParameterBindings, "resolution");
            // It starts disabled like every data channel except VA0.
            streamChannel.CaptureSettings.SetDefaultValue("isenabled", false);
            channels.Add(streamChannel);

            // Channels must exist before the bindings below, which query Channels and each
            // channel's isenabled setting.
            this.InitializeChannels(channels.ToArray());
            // Per-channel settings are used instead of one global set; the BindToGlobal calls
            // above keep the shared ones aligned.
            this.ChannelConfiguration.UseGlobalCaptureParameters = false;
            this.ChannelConfiguration.AutoSequence = false;
            // Interleaved, parallel capture is the default, which the sample-count, frequency and
            // OS limits check through the useparallelcapture parameter.
            this.ChannelConfiguration.Interleaved = true;
            this.ChannelConfiguration.UseParallelCapture = true;
            this.GlobalCaptureSettings.SetDefaultValue("samplecount", 65536);
            this.GlobalCaptureSettings.SetDefaultValue("samplefreq", (decimal)1000000);
            this.GlobalCaptureSettings.SetDefaultValue("bytespersample", 2);
            this.GlobalCaptureSettings.SetDefaultValue("encoding", BinaryNumberFormat.TwosComplement);
            this.GlobalCaptureSettings.SetDefaultValue("displayunits", Units.Volts);
            this.GlobalCaptureSettings.SetDefaultValue("resolution", 16);
            this.GlobalCaptureSettings.SetDefaultValue("updatemode", CaptureUpdateMode.Continuous);
            // This global default is replaced per channel by InitializeVoltages according to each
            // channel's range parameter.
            this.GlobalCaptureSettings.SetDefaultValue("displayscale", 20.0);
            // Must come first among these: it registers the virtual step-count parameter that the
            // next three bindings and InitializeOsBinding fetch.
            this.InitializeSequenceStepCountBinding();
            this.InitializeSampleCountBinding();
            this.InitializeSampleFreqBinding();
            this.InitializeSequenceOptionsBinding();
            this.InitializeOsBinding();
            this.InitializeUnits();
            this.InitializeVoltages();

            // Created after all bindings exist, since the step-count converter only reads this
            // field when it runs.
            this.sequencer = new AD7616Sequencer(this, this.InternalParameterBindings);

            AD7616DataCaptureController captureController = new AD7616DataCaptureController(this, new StandardMultiChannelDemuxer(this));
            this.InitializeCaptureController(captureController);

            // Update Bindings.
            this.InternalParameterBindings.RefreshBindings();
        }

        /// <summary>
        /// Registers a validated unit-prefix parameter limited to the listed integer values, seeded
        /// from the current unitsprefix value.
        /// </summary>
        private void InitializeUnits()
        {
            IDeviceParameter<int> unitPrefix = (IDeviceParameter<int>)this.GlobalCaptureSettings["unitsprefix"];

            VirtualEnumerationValidator<int> channelValueValidator = new VirtualEnumerationValidator<int>(new int[] { 0, 6, -6, -3, -9 });
            VirtualParameter<int> validatedUprefixes = new VirtualParameter<int>("Validated Unit Prefixes", "chkd-unit-prefixes", unitPrefix.Data, channelValueValidator, Widgets.TextBox);
            InternalParameters.Add(validatedUprefixes);
        }

        /// <summary>
        /// Sets each data channel's display scale from its range parameter, looked up under the
        /// channel's own name.
        /// </summary>
        private void InitializeVoltages()
        {
            IDeviceParameter[] bsels = new IDeviceParameter[16];

            var validationResult = new ValidationResult(ValidationMessageType.Informational, ValidationMessageCode.None, "");
            DeviceDataSource[] _channels = this.Channels.ToArray();
            // Full-scale code for the resolution, e.g. 16 bits gives 65535.
            double maxValue = Math.Pow(2, this.GlobalCaptureSettings.Resolution) - 1;

            for (int index = 0; index < 16; index++)
            {
                // Channels are taken by position, so the first sixteen entries must be the data
                // channels in index order, which InitializeCaptureParameters guarantees by adding
                // the dummy last.
                bsels[index] = this.Parameters[this.Channels.ElementAt(index).Name];
            }
            for (int i = 0; i < 16; i++)
            {
                // Range value 1 maps to a span of 5, value 2 to 10, and any other value to 20;
                // with 16 bits, value 2 gives 10 / 65535 per code.
                switch ((int)bsels[i].Data)
                {
                    case 1:
                        _channels[i].CaptureSettings.DisplayScale = 5.0 / maxValue;
                        break;
                    case 2:
                        _channels[i].CaptureSettings.DisplayScale = 10.0 / maxValue;
                        break;
                    default:
                        _channels[i].CaptureSettings.DisplayScale = 20.0 / maxValue;
                        break;
                }
            }
        }

        /// <summary>
        ///  Relation between virtual and real seq step counts
        /// </summary>
        private void InitializeSequenceStepCountBinding()
        {
            // add virtual SeqStepCount, binding channel selects to it
            VirtualParameter<int> seqStepCount = new VirtualParameter<int>("Sequencer Step Count", "seq-step-count", 1);
            // Each parameter read below must exist under exactly these keys, with ASEL, BSEL and
            // SSREN numbered 0 to 15.
            var virtChannelEnables = this.Channels.Select(ch => ch.CaptureSettings["isenabled"]);
            IDeviceParameter<bool> useParallel = (IDeviceParameter<bool>)this.ChannelConfiguration["useparallelcapture"];
            IDeviceParameter<bool> seqen = (IDeviceParameter<bool>)this.Parameters["SEQEN"];
            var channelSelects = this.Parameters.
                OfType<IDeviceParameter<bool>>().
                Where(p => p.UniqueId.StartsWithOrdinal("SSREN", true));
            int count = 0;
            IDeviceParameter[] asels = new IDeviceParameter[16];
            IDeviceParameter[] bsels = new IDeviceParameter[16];
            IDeviceParameter[] ssrens = new IDeviceParameter[16];
            for (; count < 16; count++)
            {
                asels[count] = this.Parameters["ASEL{0}".FormatCurrent(count)];
                bsels[count] = this.Parameters["BSEL{0}".FormatCurrent(count)];
                ssrens[count] = this.Parameters["SSREN{0}".FormatCurrent(count)];
            }

            this.InternalParameters.Add(seqStepCount);
            // A change to any SSREN, ASEL or BSEL parameter, to SEQEN or to parallel capture
            // recomputes the virtual step count from the sequencer.
            this.InternalParameterBindings.CreateBinding(seqStepCount, channelSelects.Concat(new IDeviceParameter[] { useParallel, seqen }.Concat(asels.Concat(bsels.Concat(ssrens)))), new ActionConverter(
                (source, target) =>
                {
                    seqStepCount.Data = sequencer.StepCount;
                },
                (target, source) =>
                {
                    // The step count is derived only; writing it directly is rejected.
                    throw new NotSupportedException("Cannot convert back from Sequence Step Count to Channel Enables");
                }));
        }

        /// <summary>
        /// Initialize settings to make SampleCount feel like a 2d slider using overlays/rulers
        /// </summary>
        private void InitializeSampleCountBinding()
        {
            // The sample count limit depends on burst mode, parallel mode, step count and how many
            // channels are enabled.
            IDeviceParameter<bool> burstEn = (IDeviceParameter<bool>)this.Parameters["BURSTEN"];
            IDeviceParameter<BigInteger> sampleCount = (IDeviceParameter<BigInteger>)this.GlobalCaptureSettings["samplecount"];

            // Keep 2 sample counts parameters available for binding purpose
            var sampleValidator = new VirtualEnumerationValidator<int>(new int[] { 1024, 2048, 4096, 8192, 16384, 32768, 65536, 131072, 262144, 524288, 1048576 });
            // Seeded from the current global sample count; the validator restricts it to powers of
            // two from 1024 to 1048576.
            VirtualParameter<int> validatedSampleCount = new VirtualParameter<int>("Sample Count", "chkd-sample-count", (int)sampleCount.Data, sampleValidator, Widgets.TextBox);
            // The lookup key carries a prefix in front of the id "seq-step-count" given to the
            // virtual parameter at registration.
            IDeviceParameter<int> seqSteps = (IDeviceParameter<int>)this.InternalParameters["virtual-parameter-seq-step-count"];

            var channelenables = this.Channels.Select(ch => ch.CaptureSettings["isenabled"]);
            IDeviceParameter<bool> useParallel = (IDeviceParameter<bool>)this.ChannelConfiguration["useparallelcapture"];

            this.InternalParameters.Add(validatedSampleCount);
            InternalParameterBindings.CreateBinding(validatedSampleCount, channelenables.Concat(new IDeviceParameter[] { sampleCount, seqSteps, burstEn, useParallel }), new ActionConverter(
            (source, target) =>
            {
                // Limit shared by both directions: with parallel capture, at least one step, and
                // burst on or a channel count other than one, it is 1048576 / (steps × 2), e.g. 4
                // steps give 131072; otherwise it is 1048576.
                int a = 1024 * 1024;
                int maxSamples = (useParallel.Data && (seqSteps.Data > 0) &&
                    (burstEn.Data || Channels.Count((ch) => { return (ch.CaptureSettings.IsEnabled); }) != 1)) ?
                    a / (seqSteps.Data * 2) : a;

                //calculate max 
                if (sampleCount.Data > maxSamples)
                {
                    // force to nearest value
                    sampleCount.Data = sampleValidator.Elements.Select(item => item.Value).LastOrDefault(value => value <= maxSamples);
                }
                // Mirrors the (possibly reduced) global count into the validated parameter.
                validatedSampleCount.Data = (int)sampleCount.Data;
            },
            (target, source) =>
            {
                // Same limit as the forward direction, recomputed here because enables or steps
                // may have changed since.
                int a = 1024 * 1024;
                int maxSamples = (useParallel.Data && (seqSteps.Data > 0) &&
                    (burstEn.Data || Channels.Count((ch) => { return (ch.CaptureSettings.IsEnabled); }) != 1)) ?
                    a / (seqSteps.Data * 2) : a;

                // The value is stored only after the range check, so an out-of-range request is
                // reported by the exception and not written through.
                if (validatedSampleCount.Data > maxSamples)
                {
                    // Rejects the request with the current limit in the message.
                    throw new ArgumentOutOfRangeException(sampleCount.Name, validatedSampleCount.Data, "As more channels are enabled the max sample count per channel reduces, max is {0}".FormatCurrent(maxSamples));
                }
                // Writes the validated value through to the global sample count once it passes the
                // limit.
                sampleCount.Data = validatedSampleCount.Data;
            }));
        }

        /// <summary>
        /// Initialize settings to make SampleFreq feel like a 2d slider using overlays/rulers
        /// </summary>
        private void InitializeSampleFreqBinding()
        {
            // The frequency limit depends on oversampling, step count and parallel mode.
            IDeviceParameter<int> overSamplingRate = (IDeviceParameter<int>)this.Parameters["OS"];
            IDeviceParameter<decimal> sampleFreq = (IDeviceParameter<decimal>)this.GlobalCaptureSettings["samplefreq"];
            IDeviceParameter<int> seqSteps = (IDeviceParameter<int>)this.InternalParameters["virtual-parameter-seq-step-count"];
            IDeviceParameter<bool> useParallel = (IDeviceParameter<bool>)this.ChannelConfiguration["useparallelcapture"];
            // Forward, the frequency is clamped; backward, an excess value is rejected instead.
            this.InternalParameterBindings.CreateBinding(sampleFreq, new IDeviceParameter[] { overSamplingRate, seqSteps, useParallel }, new ActionConverter(
            (source, target) =>
            {
                //at os 0, its 1mhz
                //at os 1, its .5mhz, upon nxnext osr
                //at os 64 its 15.625khz
                decimal maxFreq = (useParallel.Data && (seqSteps.Data > 0)) ?
                    (MaxSamplingFrequency / seqSteps.Data) / (decimal)Math.Pow(2, overSamplingRate.Data) : MaxSamplingFrequency;

                // Example: 2 steps and OS 3 give 1000000 / 2 / 8 = 62500 Hz, so a 100 kHz setting
                // is lowered to 62500.
                if (sampleFreq.Data > maxFreq)
                {
                    sampleFreq.Data = maxFreq;
                }
            },
            (target, source) =>
            {
                // Without parallel capture or with zero steps the cap is the full 1 MHz.
                decimal maxFreq = (useParallel.Data && (seqSteps.Data > 0)) ?
                    (MaxSamplingFrequency / seqSteps.Data) / (decimal)Math.Pow(2, overSamplingRate.Data) : MaxSamplingFrequency;


                if (sampleFreq.Data > maxFreq)
                {
                    // The limit in the message is the same maxFreq computed above.
                    throw new ArgumentOutOfRangeException(sampleFreq.Name, sampleFreq.Data,
                        "The frequency must be less than {0}Hz".FormatCurrent(maxFreq));
                }
            }));
        }

        /// <summary>
        /// Create Virtual params allowing channel selection view hiding
        /// </summary>
        private void InitializeSequenceOptionsBinding()
        {
            // Three mutually derived visibility flags pick which channel selector is shown.
            IDeviceParameter<bool> autoSequence = (IDeviceParameter<bool>)this.ChannelConfiguration["autosequence"];
            IDeviceParameter<bool> seqEn = (IDeviceParameter<bool>)this.Parameters["SEQEN"];
            IDeviceParameter<bool> useParallel = (IDeviceParameter<bool>)this.ChannelConfiguration["useparallelcapture"];
            IDeviceParameter<bool> burstEn = (IDeviceParameter<bool>)this.Parameters["BURSTEN"];

            //show channel/ASEL selector for configuring 
            VirtualParameter<bool> showChannelSelector = new VirtualParameter<bool>("Use Multiple Channel Selector", "showmultichannels", false, Widgets.CheckBox);
            this.InternalParameters.Add(showChannelSelector);
            this.InternalParameterBindings.CreateBinding(showChannelSelector, new IDeviceParameter[] { seqEn, useParallel, autoSequence }, new ActionConverter(
                (source, target) =>
                {
                    // True in serial mode, or when sequencing runs with automatic sequencing.
                    showChannelSelector.Data = (!useParallel.Data || (seqEn.Data && autoSequence.Data)) ? true : false;
                },
                (target, source) =>
                {
                    throw new NotSupportedException("Cannot convert back from Use Multiple Channel Selector");
                }));

            //show channel view for direct se/diff/pseudo diff setting when parallel without sequencer
            VirtualParameter<bool> showBasicChannels = new VirtualParameter<bool>("Use Basic Channel Selector", "showbasicchannels", true, Widgets.CheckBox);
            this.InternalParameters.Add(showBasicChannels);
            this.InternalParameterBindings.CreateBinding(showBasicChannels, new IDeviceParameter[] { seqEn, useParallel, autoSequence }, new ActionConverter(
                (source, target) =>
                {
                    // True only for parallel capture without the sequencer, where channels are set
                    // directly.
                    showBasicChannels.Data = (useParallel.Data && !seqEn.Data) ? true : false;
                },
                (target, source) =>
                {
                    throw new NotSupportedException("Cannot convert back from Basic Channel Selector");
                }));

            // Read only channel view to 
            VirtualParameter<bool> showSequenceChannels = new VirtualParameter<bool>("Show Readonly Selector", "showSequenceChannels", false, Widgets.CheckBox);
            this.InternalParameters.Add(showSequenceChannels);
            this.InternalParameterBindings.CreateBinding(showSequenceChannels, new IDeviceParameter[] { seqEn, useParallel, autoSequence }, new ActionConverter(
                (source, target) =>
                {
                    // True for parallel, sequenced capture without automatic sequencing, the case
                    // where the channel list is shown read-only.
                    showSequenceChannels.Data = (!autoSequence.Data && useParallel.Data && seqEn.Data) ? true : false;
                },
                (target, source) =>
                {
                    throw new NotSupportedException("Cannot convert back from Readonly Channel Selector");
                }));



            // use parallel mode for burst
            this.InternalParameterBindings.CreateBinding(useParallel, seqEn, new ActionConverter(
                (source, target) =>
                {
                    // Enabling the sequencer forces parallel capture on; turning it off leaves
                    // parallel mode as it was.
                    if (seqEn.Data)
                    {
                        useParallel.Data = true;
                    }
                },
                (target, source) =>
                {
                    // In the other direction the sequencer simply follows parallel mode.
                    seqEn.Data = useParallel.Data;
                }));

            // use burstEn mode for burst
            this.InternalParameterBindings.CreateBinding(burstEn, new IDeviceParameter[] { seqEn }, new ActionConverter(
                (source, target) =>
                {
                    // Burst mode cannot stay on without the sequencer, so it is cleared when SEQEN
                    // goes off.
                    if (!seqEn.Data)
                    {
                        burstEn.Data = false;
                    }
                },
                (target, source) =>
                {
                    // Turning burst on also turns the sequencer on.
                    if (burstEn.Data)
                    {
                        seqEn.Data = true;
                    }
                }));

            // Setup SequenceView Virtual Toggle Button
            VirtualParameter<bool> SequencerView = new VirtualParameter<bool>("SequencerView", "SequencerView", false, Widgets.Button);
            this.InternalParameters.Add(SequencerView);
            this.InternalParameterBindings.CreateBinding(SequencerView, new IDeviceParameter[] { SequencerView }, new ActionConverter(
                (source, target) =>
                {
                    // Pressing the button runs the "GoToSequencerView" device sequence through the
                    // transaction manager.
                    if (SequencerView.Data == true)
                    {
                        DeviceSequenceTransaction transaction = null;
                        this.Sequences.TryGetSequence("GoToSequencerView", out transaction);
                        TransactionManager.ExecuteTransaction(transaction);
                    }
                },
                (target, source) =>
                {
                    // Needed to be recalled after a sequence. Nothing to do since already forced earlier.
                }));
        }

        /// <summary>
        ///  Checks the oversampling rate against the sample count limit
        /// </summary>
        private void InitializeOsBinding()
        {
            // Guards the oversampling rate against the sample-count budget.
            IDeviceParameter<int> overSamplingRate = (IDeviceParameter<int>)this.Parameters["OS"];
            IDeviceParameter<decimal> sampleFreq = (IDeviceParameter<decimal>)this.GlobalCaptureSettings["samplefreq"];
            IDeviceParameter<int> seqSteps = (IDeviceParameter<int>)this.InternalParameters["virtual-parameter-seq-step-count"];
            IDeviceParameter<bool> useParallel = (IDeviceParameter<bool>)this.ChannelConfiguration["useparallelcapture"];
            IDeviceParameter<bool> burstEn = (IDeviceParameter<bool>)this.Parameters["BURSTEN"];
            IDeviceParameter<BigInteger> sampleCount = (IDeviceParameter<BigInteger>)this.GlobalCaptureSettings["samplecount"];

            this.InternalParameterBindings.CreateBinding(overSamplingRate, new IDeviceParameter[] { overSamplingRate, seqSteps, burstEn, useParallel, sampleFreq }, new ActionConverter(
            (source, target) =>
            {
                // noop
            },
            (target, source) =>
            {
                // The same maxSamples rule as the sample-count binding.
                int a = 1024 * 1024;
                int maxSamples = (useParallel.Data && (seqSteps.Data > 0) &&
                    (burstEn.Data || Channels.Count((ch) => { return (ch.CaptureSettings.IsEnabled); }) != 1)) ?
                    a / (seqSteps.Data * 2) : a;

                // Rejects when count × 2^OS exceeds eight times maxSamples, e.g. 65536 samples and
                // a 1048576 limit allow 2^OS up to 128, so OS 8 or more throws.
                if ((decimal)sampleCount.Data * (decimal)Math.Pow(2, overSamplingRate.Data) > (maxSamples * 8))
                {
                    throw new ArgumentOutOfRangeException(overSamplingRate.Name, overSamplingRate.Data, "max is 64");
                }
            }));
        }
    }
}
