/*
 * Exposes a DAC chip's raw memory-map registers as engineering-unit virtual parameters, such as
 * frequencies in Hz, gains in dB or mA, and phases in degrees, and keeps the two sides in step
 * through two-way bindings. InitializeParameters builds each group in a fixed order and then
 * refreshes all bindings. Each group adds its virtual parameters to InternalParameters and binds
 * them to register fields through ActionConverter pairs. In every converter here, the first
 * delegate computes the virtual value from its sources, and the second one, where given, turns a
 * user value back into a register code. The shared fDacParameter feeds the Fs/N, VCO, PFD, clock
 * and NCO frequency conversions.
 */
using System;
using System.Linq;
using System.Numerics;
using DortaTor.Csa;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace Chip.AD9154
{
    public sealed class AD9154Chip : StandardMemoryChip
    {
        /// <summary>
        /// The sample clock that the other frequency bindings derive from. It defaults to 1.5 GHz
        /// and is locked in the UI, so code sets it rather than the user.
        /// </summary>
        private readonly VirtualParameter<decimal> fDacParameter = new VirtualParameter<decimal>(FDacParameterId, "FDAC", 1500000000.0m, Widgets.Locked);
        /// <summary>
        /// These three are computed, not entered. Their bindings are only created when the needed
        /// register fields exist, so otherwise they stay at 0.
        /// </summary>
        private readonly VirtualParameter<decimal> fClkParameter = new VirtualParameter<decimal>(FClkParameterId, "FClk", 0m, Widgets.Locked);
        private readonly VirtualParameter<decimal> fVcoParameter = new VirtualParameter<decimal>(FVcoParameterId, "FVco", 0m, Widgets.Locked);
        private readonly VirtualParameter<decimal> fPfdParameter = new VirtualParameter<decimal>(FPfdParameterId, "FPfd", 0m, Widgets.Locked);

        /// <summary>
        /// The limits match what DecimalToDBConverter yields for codes 0 and 4095: 0 is bumped to
        /// 0.4999, giving 20·log10(0.4999/2048) ≈ -72.249, and 20·log10(4095/2048) ≈ 6.018.
        /// </summary>
        private static readonly IValidator<double> DigitalGainValidator = new VirtualRangeValidator<double>(-72.249, 6.018);
        private readonly VirtualParameter<double> digGain0Parameter = new VirtualParameter<double>(DigGain0ParameterId, "IDigGain0", 0.0, DigitalGainValidator, Widgets.Locked);
        private readonly VirtualParameter<double> digGain1Parameter = new VirtualParameter<double>(DigGain1ParameterId, "IDigGain1", 0.0, DigitalGainValidator, Widgets.Locked);
        private readonly VirtualParameter<double> qDigGain0Parameter = new VirtualParameter<double>(QDigGain0ParameterId, "QDigGain0", 0.0, DigitalGainValidator, Widgets.Locked);
        private readonly VirtualParameter<double> qDigGain1Parameter = new VirtualParameter<double>(QDigGain1ParameterId, "QDigGain1", 0.0, DigitalGainValidator, Widgets.Locked);

        /// <summary>
        /// Phase adjust is bounded in the units produced by DecimalToDegreesConverter, where
        /// code/4096·14 degrees is computed for the register value.
        /// </summary>
        private static readonly IValidator<double> PhaseAdjustValidator = new VirtualRangeValidator<double>(-14, 13.9995);
        private readonly VirtualParameter<double> phaseAdjust0Parameter = new VirtualParameter<double>(PhaseAdj0ParameterId, "PhaseAdj0", 0.0, PhaseAdjustValidator, Widgets.Locked);
        private readonly VirtualParameter<double> phaseAdjust1Parameter = new VirtualParameter<double>(PhaseAdj1ParameterId, "PhaseAdj1", 0.0, PhaseAdjustValidator, Widgets.Locked);

        /// <summary>
        /// Coarse DC offset in LSBs spans a signed 16-bit range. The converter passes values
        /// through and only rounds on write.
        /// </summary>
        private static readonly IValidator<double> DigitalOffsetLsBsValidator = new VirtualRangeValidator<double>(-32768, 32767);
        private readonly VirtualParameter<double> lsbsOffset0Parameter = new VirtualParameter<double>(LsbsOffset0ParameterId, "ILsbsOffset0", 0.0, DigitalOffsetLsBsValidator, Widgets.Locked);
        private readonly VirtualParameter<double> lsbsOffset1Parameter = new VirtualParameter<double>(LsbsOffset1ParameterId, "ILsbsOffset1", 0.0, DigitalOffsetLsBsValidator, Widgets.Locked);
        private readonly VirtualParameter<double> qLsbsOffset0Parameter = new VirtualParameter<double>(QLsbsOffset0ParameterId, "QLsbsOffset0", 0.0, DigitalOffsetLsBsValidator, Widgets.Locked);
        private readonly VirtualParameter<double> qLsbsOffset1Parameter = new VirtualParameter<double>(QLsbsOffset1ParameterId, "QLsbsOffset1", 0.0, DigitalOffsetLsBsValidator, Widgets.Locked);

        /// <summary>
        /// The fine DC offset in sixteenths allows -16 to 15, and whole numbers are written.
        /// </summary>
        private static readonly IValidator<double> DigitalOffsetSixteenthsValidator = new VirtualRangeValidator<double>(-16.0, 15.0);
        private readonly VirtualParameter<double> sixteenthsOffset0Parameter = new VirtualParameter<double>(SixteenthsOffset0ParameterId, "ISixteenthsOffset0", 0.0, DigitalOffsetSixteenthsValidator, Widgets.Locked);
        private readonly VirtualParameter<double> sixteenthsOffset1Parameter = new VirtualParameter<double>(SixteenthsOffset1ParameterId, "ISixteenthsOffset1", 0.0, DigitalOffsetSixteenthsValidator, Widgets.Locked);
        private readonly VirtualParameter<double> qSixteenthsOffset0Parameter = new VirtualParameter<double>(QSixteenthsOffset0ParameterId, "QSixteenthsOffset0", 0.0, DigitalOffsetSixteenthsValidator, Widgets.Locked);
        private readonly VirtualParameter<double> qSixteenthsOffset1Parameter = new VirtualParameter<double>(QSixteenthsOffset1ParameterId, "QSixteenthsOffset1", 0.0, DigitalOffsetSixteenthsValidator, Widgets.Locked);

        /// <summary>
        /// Full-scale current in mA. The default 19.992 maps to register code 1023 through
        /// DecimalToDacFSCurrentConverter: 19.992/0.3 − 13.33 = 53.31, and 53.31·19.19 ≈ 1023.
        /// </summary>
        private static readonly IValidator<double> DacGainValidator = new VirtualRangeValidator<double>(3.998, 19.992);
        private readonly VirtualParameter<double> dacGain0Parameter = new VirtualParameter<double>(DacGain0ParameterId, "DacGain0", 19.992, DacGainValidator, Widgets.Locked);
        private readonly VirtualParameter<double> dacGain1Parameter = new VirtualParameter<double>(DacGain1ParameterId, "DacGain1", 19.992, DacGainValidator, Widgets.Locked);
        private readonly VirtualParameter<double> dacGain2Parameter = new VirtualParameter<double>(DacGain2ParameterId, "DacGain2", 19.992, DacGainValidator, Widgets.Locked);
        private readonly VirtualParameter<double> dacGain3Parameter = new VirtualParameter<double>(DacGain3ParameterId, "DacGain3", 19.992, DacGainValidator, Widgets.Locked);

        public AD9154Chip()
            : base(new RaldarenSpiExtendedRegisterController(16, 8, true, false, 64))
        {
        }

        /// <summary>
        /// Order matters. The frequency group goes first because the NCO bindings read
        /// fDacParameter. RefreshBindings runs last, so every binding made by the Create methods
        /// exists when it runs.
        /// </summary>
        protected override void InitializeParameters()
        {
            this.CreateChipFrequencyParameters();
            this.CreateNcoFrequencyParameters();
            this.CreateSetupWizardParameters();
            this.CreateDigitalGainParameters();
            this.CreatePhaseAdjustParameters();
            this.CreateLsbsOffsetParameters();
            this.CreateSixteenthsOffsetParameters();
            this.CreateDacGainParameters();
            this.CreateLanePowerDownParameters();
            this.CreateTempParameters();
            this.InternalParameterBindings.RefreshBindings();
        }

        /// <summary>
        /// The Fs/2, Fs/4 and Fs/8 bindings are always made. The VCO, PFD and clock bindings need
        /// four memory-map fields and are skipped entirely if any one is missing.
        /// </summary>
        private void CreateChipFrequencyParameters()
        {
            this.InternalParameters.Add(fDacParameter);
            this.InternalParameters.Add(fClkParameter);
            this.InternalParameters.Add(fVcoParameter);
            this.InternalParameters.Add(fPfdParameter);

            // Unlike the fields above, these three have no UI widget and no validator. They are
            // plain readouts derived from FDAC.
            var fsp2 = this.InternalParameters.Add(new VirtualParameter<decimal>("Fs/2", "Fs/2", 0));
            var fsp4 = this.InternalParameters.Add(new VirtualParameter<decimal>("Fs/4", "Fs/4", 0));
            var fsp8 = this.InternalParameters.Add(new VirtualParameter<decimal>("Fs/8", "Fs/8", 0));

            // One-way binding that divides FDAC: with the default 1.5 GHz, Fs/2 = 750 MHz, Fs/4 =
            // 375 MHz and Fs/8 = 187.5 MHz.
            this.InternalParameterBindings.CreateBinding(
                fsp2,
                fDacParameter,
                new ActionConverter((source, target) =>
                {
                    target.SetFirst(source.GetFirst<decimal>() / 2.0m);
                }));

            this.InternalParameterBindings.CreateBinding(
                fsp4,
                fDacParameter,
                new ActionConverter((source, target) =>
                {
                    target.SetFirst(source.GetFirst<decimal>() / 4.0m);
                }));

            this.InternalParameterBindings.CreateBinding(
                fsp8,
                fDacParameter,
                new ActionConverter((source, target) =>
                {
                    target.SetFirst(source.GetFirst<decimal>() / 8.0m);
                }));


            // Declared outside the TryGetParameter calls because it is also used as an out target
            // for the fourth lookup.
            IDeviceParameter enableSynthParameter;
            // Each missing field returns early. Bindings already made (the Fs/N ones) are kept,
            // and the later ones are never created.
            if (!this.MemoryMap.Parameters.TryGetParameter("lo_div_mode", out var loDivModeParameter))
            {
                return;
            }

            if (!this.MemoryMap.Parameters.TryGetParameter("freq_int1", out var freqIntParameter))
            {
                return;
            }

            if (!this.MemoryMap.Parameters.TryGetParameter("ref_divrate", out var refDivRateParameter))
            {
                return;
            }
            
            if (!this.MemoryMap.Parameters.TryGetParameter("enable_synth", out enableSynthParameter))
            {
                return;
            }

            // VCO frequency from FDAC and the LO divider mode: mode 1 multiplies by 4, mode 2 by
            // 8, and any other value by 16. For example, 1.5 GHz in mode 1 gives 6 GHz. The null
            // second delegate makes this one-way.
            this.InternalParameterBindings.CreateBinding(
                fVcoParameter, new[] { fDacParameter, loDivModeParameter },
                new ActionConverter((provider, consumer) =>
                {
                    var fdac = provider.GetFirst<decimal>();
                    // The first int among the sources is the lo_div_mode value, since FDAC is
                    // decimal.
                    var loDvMd = provider.GetFirst<int>();

                    decimal fvco;
                    if (loDvMd == 1)
                    {
                        fvco = fdac * 4;
                    }
                    else if (loDvMd == 2)
                    {
                        fvco = fdac * 8;
                    }
                    else
                    {
                        fvco = fdac * 16;
                    }
                    
                    consumer.SetFirst(fvco);
                }, null));

            // PFD frequency is FDAC/(2·freq_int1). For example, 1.5 GHz with freq_int1 = 5 gives
            // 150 MHz. A zero field would divide by zero, so it falls back to FDAC itself.
            this.InternalParameterBindings.CreateBinding(
                fPfdParameter, new[] { fDacParameter, freqIntParameter },
                new ActionConverter((provider, consumer) =>
                {
                    var fdac = provider.GetFirst<decimal>();
                    var freqInt = provider.GetFirst<byte>();

                    decimal fpfd;
                    if (freqInt > 0)
                    {
                        // 2 * freqInt is computed as int before the decimal division, so a byte of
                        // up to 255 gives a divisor of up to 510.
                        fpfd = fdac / (2 * freqInt);
                    }
                    else
                    {
                        fpfd = fdac;
                    }

                    consumer.SetFirst(fpfd);
                }, null));

            // The input clock depends on enable_synth. With the synthesizer on, it is the PFD
            // frequency times a power of two from ref_divrate. With it off, it equals FDAC.
            this.InternalParameterBindings.CreateBinding(
                fClkParameter, new[] { fDacParameter, fPfdParameter, enableSynthParameter, refDivRateParameter },
                new ActionConverter((provider, consumer) =>
                {
                    decimal fClk;
                    // The only bool source is enable_synth, so this tests whether the synthesizer
                    // is enabled.
                    if (provider.GetFirst<bool>())
                    {
                        // fPfd and fDac are both decimal, so GetFirst cannot tell them apart. They
                        // are read by UniqueId instead.
                        var pfdFrequency = provider.GetData<decimal>(this.fPfdParameter.UniqueId);
                        var refDivRate = provider.GetFirst<int>();
                        // Codes 6 and up are shifted down by 2 before the power of two is taken.
                        // So code 3 gives ×8 and code 6 gives ×16. With a 150 MHz PFD, code 3
                        // yields a 1.2 GHz clock.
                        if (refDivRate >= 6) refDivRate = refDivRate - 2;
                        refDivRate = (int) Math.Pow(2, refDivRate);
                        fClk = pfdFrequency * refDivRate;
                    }
                    else
                    {
                        fClk = provider.GetData<decimal>(this.fDacParameter.UniqueId);
                    }
                    consumer.SetFirst(fClk);
                }, null));
        }


        /// <summary>
        /// Creates the frequency and phase parameters for two NCOs. Each is bound both ways to its
        /// paged FTW and phase-offset wrapper. The FTW and nco_phase_offset fields must exist in
        /// the memory map, or dereferencing Wrappers throws.
        /// </summary>
        private void CreateNcoFrequencyParameters()
        {
            var ducNco = 2;
            // This is 2^48, the full-scale value of a 48-bit tuning word.
            var ftwScale = new decimal(281474976710656L);
            // This is 2^15. A phase code of 32768 corresponds to 180 degrees.
            var phaScale = new decimal(32768);
            var ducNcoFrequency = new VirtualParameter<decimal>[ducNco];
            var ducNcoPhase = new VirtualParameter<decimal>[ducNco];

            var ftw = (IPagedDeviceParameter)this.MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "FTW");
            var modulationType = (IPagedDeviceParameter)this.MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "modulation_type");
            var ncoPhaseOffset = (IPagedDeviceParameter)this.MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "nco_phase_offset");

            for (var i = 0; i < ducNco; i++)
            {
                // NCO Frequency
                ducNcoFrequency[i] = new VirtualParameter<decimal>(
                    "DUC {0} NCO Frequency".FormatInvariant(i),
                    "duc_{0}_nco_freq".FormatInvariant(i),
                    0);

                this.InternalParameters.Add(ducNcoFrequency[i]);

                // The second source is the FDAC parameter and the third is the modulation type
                // wrapper for the same NCO index.
                this.InternalParameterBindings.CreateBinding(
                    ducNcoFrequency[i], new[] { ftw.Wrappers[i], fDacParameter, modulationType.Wrappers[i] },
                    new ActionConverter((provider, consumer) =>
                    {
                        // FDAC is read from the field directly, not from the provider. It converts
                        // the tuning word as frequency = FTW·FDAC/2^48. For example, FTW 2^46 at
                        // 1.5 GHz gives 375 MHz.
                        var fdac = this.fDacParameter.Data;
                        var ftwHex = provider.GetFirst<BigInteger>();
                        var frequency = (decimal) ftwHex * fdac / ftwScale;
                        consumer.SetFirst(frequency);
                    }, (provider, consumer) =>
                    {
                        // Set the NCO Frequency to FTW
                        var ftwHex = new BigInteger(0);
                        var fdac = this.fDacParameter.Data;
                        var frequency = provider.GetFirst<decimal>();
                        // Inverse of the read: FTW = round(f/FDAC·2^48), with halves rounded away
                        // from zero. If FDAC is 0 or negative, FTW stays 0, which avoids a
                        // division by zero.
                        if (fdac > 0) ftwHex = (BigInteger)Math.Round(frequency / fdac * ftwScale, MidpointRounding.AwayFromZero);
                        consumer.SetFirst(ftwHex);
                    }));

                // NCO Phase
                ducNcoPhase[i] = new VirtualParameter<decimal>(
                    "DUC {0} NCO Phase".FormatInvariant(i),
                    "duc_{0}_nco_phase".FormatInvariant(i),
                    0,
                    new VirtualRangeValidator<decimal>(-180.0m, 179.9945m));

                this.InternalParameters.Add(ducNcoPhase[i]);

                // One wrapper per NCO index. Degrees = code·180/32768, so code 16384 reads as 90°.
                this.InternalParameterBindings.CreateBinding(
                    ducNcoPhase[i],
                    ncoPhaseOffset.Wrappers[i],
                    new ActionConverter((provider, consumer) =>
                    {
                        var phaseOffsetHex = provider.GetFirst<BigInteger>();
                        var phase = (decimal) phaseOffsetHex * 180m / phaScale;
                        consumer.SetFirst(phase);
                    }, (provider, consumer) =>
                    {
                        // Set the NCO Phase to the phase offset
                        var phase = provider.GetFirst<decimal>();
                        // Rounded away from zero. For example, -90° gives -16384.
                        var phaseOffsetHex = (BigInteger)Math.Round(phase / 180.0m * phaScale, MidpointRounding.AwayFromZero);
                        consumer.SetFirst(phaseOffsetHex);
                    }));
            }
        }

        private void CreateSetupWizardParameters()
        {
            // Reference clock for the setup wizard. It defaults to 750 MHz and is limited to 35
            // MHz–1 GHz. It has no binding here.
            this.InternalParameters.Add(
                new VirtualParameter<decimal>(
                    "RefClk",
                    "RefClk",
                    750000000.0m,
                    new VirtualRangeValidator<decimal>(35000000.0m, 1000000000.0m),
                    Widgets.Locked));

            this.InternalParameters.Add(
                new VirtualParameter<decimal>(
                    "Fin",
                    "Fin",
                    0,
                    Widgets.Locked));

            // The link count is offered as 1 (single) or 2 (dual).
            var setupLinksValidator = new VirtualEnumerationValidator<int>(
                new[]
                {
                    new EnumerationElement<int>("Single Link", 1),
                    new EnumerationElement<int>("Dual Link", 2)
                });
            this.InternalParameters.Add(new VirtualParameter<int>("SetupLinks", "SetupLinks", 1, setupLinksValidator, Widgets.DropDown));

            // JESD modes 0–7 plus 9 and 10. Range(9, 2) yields 9 and 10, so 8 is not offered.
            var setupJesdModeValidator = new VirtualEnumerationValidator<int>(
                Enumerable.Range(0, 8).Union(Enumerable.Range(9, 2)).ToArray());
            this.InternalParameters.Add(new VirtualParameter<int>(
                "SetupJESDmode",
                "SetupJESDmode",
                0,
                setupJesdModeValidator,
                Widgets.DropDown));

            this.InternalParameters.Add(new VirtualParameter<bool>("SetupClass1", "SetupClass1", false, Widgets.CheckBox));

            // Interpolation factor choices 1, 2, 4 or 8, stored as bytes with a default of 1.
            var setupInterpolationValidator =
                new VirtualEnumerationValidator<byte>(
                    new[] { 1, 2, 4, 8 }.Select(x => (byte)x));
            this.InternalParameters.Add(new VirtualParameter<byte>(
                "SetupInterpolationMode",
                "SetupInterpolationMode",
                1,
                setupInterpolationValidator,
                Widgets.DropDown));
        }

        private void CreateDigitalGainParameters()
        {
            this.InternalParameters.Add(digGain0Parameter);
            this.InternalParameters.Add(digGain1Parameter);
            this.InternalParameters.Add(qDigGain0Parameter);
            this.InternalParameters.Add(qDigGain1Parameter);

            var idacDigitalGain = (IPagedDeviceParameter)this.Parameters.FirstOrDefault(x => x.UniqueId == "IDAC_DIG_GAIN");
            var qdacDigitalGain = (IPagedDeviceParameter)this.Parameters.FirstOrDefault(x => x.UniqueId == "QDAC_DIG_GAIN");
            var idacPath0Wrapper = idacDigitalGain.Wrappers[0];
            var idacPath1Wrapper = idacDigitalGain.Wrappers[1];
            var qdacPath0Wrapper = qdacDigitalGain.Wrappers[0];
            var qdacPath1Wrapper = qdacDigitalGain.Wrappers[1];

            this.InternalParameterBindings.CreateBinding(digGain0Parameter, idacPath0Wrapper, DecimalToDBConverter());
            this.InternalParameterBindings.CreateBinding(digGain1Parameter, idacPath1Wrapper, DecimalToDBConverter());
            this.InternalParameterBindings.CreateBinding(qDigGain0Parameter, qdacPath0Wrapper, DecimalToDBConverter());
            this.InternalParameterBindings.CreateBinding(qDigGain1Parameter, qdacPath1Wrapper, DecimalToDBConverter());
        }

        /// <summary>
        /// The register code is linear gain in units of 1/2048, so 2048 is 0 dB. Reading gives dB
        /// rounded to 3 decimals. Writing gives round(2048·10^(dB/20)), so 6.018 dB gives 4095.
        /// </summary>
        private ActionConverter DecimalToDBConverter()
        {
            return new ActionConverter(
                (provider, consumer) =>
                {
                    var gainUnsigned = provider.GetFirst<double>();
                    // Codes below 1, which include 0, would make Log10 return negative infinity.
                    // They are shown as 0.4999 instead, which reads as about -72.249 dB, the
                    // validator's lower limit.
                    if (gainUnsigned < 1)
                    {
                        gainUnsigned = 0.4999;
                    }

                    var value = 20.0 * Math.Log10(gainUnsigned / 2048.0);
                    value = this.LimitPrecision(value, 3);
                    consumer.SetFirst(value);
                },
                (provider, consumer) =>
                {
                    var degibleValue = provider.GetFirst<double>();
                    var unsignedValue = 2048.0 * Math.Pow(10, degibleValue / 20.0);
                    unsignedValue = Math.Round(unsignedValue, 0, MidpointRounding.AwayFromZero);
                    consumer.SetFirst(unsignedValue);
                });
        }

        /// <summary>
        /// Binds path 0 and path 1 phase adjust to the two wrappers of the paged phase_adj field.
        /// </summary>
        private void CreatePhaseAdjustParameters()
        {
            this.InternalParameters.Add(phaseAdjust0Parameter);
            this.InternalParameters.Add(phaseAdjust1Parameter);

            var phaseAdjustWrappers =
                (IPagedDeviceParameter)this.Parameters.FirstOrDefault(x => x.UniqueId == "phase_adj");
            var phaseAdjustPath0Wrapper = phaseAdjustWrappers.Wrappers[0];
            var phaseAdjustPath1Wrapper = phaseAdjustWrappers.Wrappers[1];

            this.InternalParameterBindings.CreateBinding(
                phaseAdjust0Parameter,
                phaseAdjustPath0Wrapper,
                DecimalToDegreesConverter());

            this.InternalParameterBindings.CreateBinding(
                phaseAdjust1Parameter,
                phaseAdjustPath1Wrapper,
                DecimalToDegreesConverter());
        }

        /// <summary>
        /// A 12-bit code covers 14 degrees, so degrees = code/4096·14. Code 2048 reads as 7°,
        /// rounded to 4 decimals.
        /// </summary>
        private ActionConverter DecimalToDegreesConverter()
        {
            return new ActionConverter(
                (provider, consumer) =>
                {
                    var phaseHex = provider.GetFirst<BigInteger>();
                    var degrees = (double)phaseHex / Math.Pow(2, 12) * 14;
                    degrees = this.LimitPrecision(degrees, 4);
                    consumer.SetFirst(degrees);
                },
                (provider, consumer) =>
                {
                    var degrees = provider.GetFirst<double>();
                    // The written code is capped at 4095. Exactly 14° would round to 4096, so it
                    // is clamped instead. Negative angles are not clamped here.
                    var phaseHex = (BigInteger)Math.Min(Math.Round(degrees / 14 * Math.Pow(2, 12), 0, MidpointRounding.AwayFromZero), Math.Pow(2, 12) - 1);
                    consumer.SetFirst(phaseHex);
                });
        }

        private void CreateLsbsOffsetParameters()
        {
            this.InternalParameters.Add(lsbsOffset0Parameter);
            this.InternalParameters.Add(lsbsOffset1Parameter);
            this.InternalParameters.Add(qLsbsOffset0Parameter);
            this.InternalParameters.Add(qLsbsOffset1Parameter);

            var idacOffsetLsBs = (IPagedDeviceParameter)this.Parameters.FirstOrDefault(x => x.UniqueId == "IPATH_DC_OFFSET_1PART");
            var qdacOffsetLsBs = (IPagedDeviceParameter)this.Parameters.FirstOrDefault(x => x.UniqueId == "QPATH_DC_OFFSET_1PART");
            var idacPath0Wrapper = idacOffsetLsBs.Wrappers[0];
            var idacPath1Wrapper = idacOffsetLsBs.Wrappers[1];
            var qdacPath0Wrapper = qdacOffsetLsBs.Wrappers[0];
            var qdacPath1Wrapper = qdacOffsetLsBs.Wrappers[1];

            this.InternalParameterBindings.CreateBinding(lsbsOffset0Parameter, idacPath0Wrapper, DecimalToDecimalConverter());
            this.InternalParameterBindings.CreateBinding(lsbsOffset1Parameter, idacPath1Wrapper, DecimalToDecimalConverter());
            this.InternalParameterBindings.CreateBinding(qLsbsOffset0Parameter, qdacPath0Wrapper, DecimalToDecimalConverter());
            this.InternalParameterBindings.CreateBinding(qLsbsOffset1Parameter, qdacPath1Wrapper, DecimalToDecimalConverter());
        }

        /// <summary>
        /// Identity on read. On write, it rounds to the nearest whole LSB with halves away from
        /// zero, so 2.5 becomes 3.
        /// </summary>
        private ActionConverter DecimalToDecimalConverter()
        {
            return new ActionConverter(
                (provider, consumer) =>
                {
                    var value = provider.GetFirst<double>();
                    consumer.SetFirst(value);
                },
                (provider, consumer) =>
                {
                    var value = provider.GetFirst<double>();
                    value = Math.Round(value, 0, MidpointRounding.AwayFromZero);
                    consumer.SetFirst(value);
                });
        }

        private void CreateSixteenthsOffsetParameters()
        {
            this.InternalParameters.Add(sixteenthsOffset0Parameter);
            this.InternalParameters.Add(sixteenthsOffset1Parameter);
            this.InternalParameters.Add(qSixteenthsOffset0Parameter);
            this.InternalParameters.Add(qSixteenthsOffset1Parameter);

            var idacOffsetSixTeen = (IPagedDeviceParameter)this.Parameters.FirstOrDefault(x => x.UniqueId == "IPATH_DC_OFFSET_2PART");
            var qdacOffsetSixTeen = (IPagedDeviceParameter)this.Parameters.FirstOrDefault(x => x.UniqueId == "QPATH_DC_OFFSET_2PART");
            var idacPath0Wrapper = idacOffsetSixTeen.Wrappers[0];
            var idacPath1Wrapper = idacOffsetSixTeen.Wrappers[1];
            var qdacPath0Wrapper = qdacOffsetSixTeen.Wrappers[0];
            var qdacPath1Wrapper = qdacOffsetSixTeen.Wrappers[1];

            this.InternalParameterBindings.CreateBinding(sixteenthsOffset0Parameter, idacPath0Wrapper, DecimalToSixteenthsConverter());
            this.InternalParameterBindings.CreateBinding(sixteenthsOffset1Parameter, idacPath1Wrapper, DecimalToSixteenthsConverter());
            this.InternalParameterBindings.CreateBinding(qSixteenthsOffset0Parameter, qdacPath0Wrapper, DecimalToSixteenthsConverter());
            this.InternalParameterBindings.CreateBinding(qSixteenthsOffset1Parameter, qdacPath1Wrapper, DecimalToSixteenthsConverter());
        }

        /// <summary>
        /// Has the same logic as DecimalToDecimalConverter: a pass-through read and a whole-number
        /// write.
        /// </summary>
        private ActionConverter DecimalToSixteenthsConverter()
        {
            return new ActionConverter(
                (provider, consumer) =>
                {
                    var value = provider.GetFirst<double>();
                    consumer.SetFirst(value);
                },
                (provider, consumer) =>
                {
                    var value = provider.GetFirst<double>();
                    value = Math.Round(value, 0, MidpointRounding.AwayFromZero);
                    consumer.SetFirst(value);
                });
        }

        /// <summary>
        /// The four full-scale current parameters come from two paged fields, dacgain_il0 and
        /// dacgain_il1, indexed by wrapper. DacGain0 and DacGain1 use wrapper 0 of each field, and
        /// DacGain2 and DacGain3 use wrapper 1.
        /// </summary>
        private void CreateDacGainParameters()
        {
            this.InternalParameters.Add(dacGain0Parameter);
            this.InternalParameters.Add(dacGain1Parameter);
            this.InternalParameters.Add(dacGain2Parameter);
            this.InternalParameters.Add(dacGain3Parameter);

            var idacGain0 = (IPagedDeviceParameter)this.Parameters.FirstOrDefault(x => x.UniqueId == "dacgain_il0");
            var idacGain1 = (IPagedDeviceParameter)this.Parameters.FirstOrDefault(x => x.UniqueId == "dacgain_il1");
            var idacPath0Wrapper = idacGain0.Wrappers[0];
            var idacPath1Wrapper = idacGain1.Wrappers[0];
            var qdacPath0Wrapper = idacGain0.Wrappers[1];
            var qdacPath1Wrapper = idacGain1.Wrappers[1];

            this.InternalParameterBindings.CreateBinding(dacGain0Parameter, idacPath0Wrapper, DecimalToDacFSCurrentConverter());
            this.InternalParameterBindings.CreateBinding(dacGain1Parameter, idacPath1Wrapper, DecimalToDacFSCurrentConverter());
            this.InternalParameterBindings.CreateBinding(dacGain2Parameter, qdacPath0Wrapper, DecimalToDacFSCurrentConverter());
            this.InternalParameterBindings.CreateBinding(dacGain3Parameter, qdacPath1Wrapper, DecimalToDacFSCurrentConverter());
        }

        /// <summary>
        /// Read: mA = 0.3·(13.33 + code/19.19), so code 0 gives 3.999 mA and code 1023 gives about
        /// 19.992 mA. Write inverts this, because 4/1.2 equals 1/0.3, and then rounds to a whole
        /// code.
        /// </summary>
        private ActionConverter DecimalToDacFSCurrentConverter()
        {
            return new ActionConverter(
                (provider, consumer) =>
                {
                    var gainReg = provider.GetFirst<double>();
                    var value = 0.3 * (13.33 + gainReg / 19.19);
                    value = this.LimitPrecision(value, 3);
                    consumer.SetFirst(value);
                },
                (provider, consumer) =>
                {
                    var mawValue = provider.GetFirst<double>();
                    var value = 19.19 * (mawValue * 4 / 1.2 - 13.33);
                    value = Math.Round(value, 0, MidpointRounding.AwayFromZero);
                    consumer.SetFirst(value);
                });
        }

        /// <summary>
        /// Expands the spi_pd_phy byte into eight per-lane enable checkboxes. A set bit in the
        /// register means the lane is powered down, so each enable is the inverse of its bit.
        /// Throws if spi_pd_phy is absent, because First is used.
        /// </summary>
        private void CreateLanePowerDownParameters()
        {
            var spiPdPhyParameter = this.Parameters.First(p => p.UniqueId == "spi_pd_phy");
            var serdinParameters = new IDeviceParameter[8];

            for (var i = 0; i < 8; i++)
            {
                serdinParameters[i] = new VirtualParameter<bool>("EN_SERDIN" + i, "EN_SERDIN" + i, true, Widgets.CheckBox);
                this.InternalParameters.Add(serdinParameters[i]);
            }

            // One binding ties all eight checkboxes to the single register, so a change to any
            // lane rewrites the whole byte.
            this.InternalParameterBindings.CreateBinding(
                serdinParameters,
                spiPdPhyParameter,
                new ActionConverter(
                    (provider, consumer) =>
                    {
                        // The complement turns power-down bits into enable bits. For register
                        // 0x05, lanes 0 and 2 read as disabled and the other six as enabled.
                        var serdinEn = ~provider.GetFirst<byte>();
                        for (var i = 0; i < 8; i++)
                        {
                            consumer.SetData("virtual-parameter-EN_SERDIN" + i, (serdinEn & (1 << i)) != 0);
                        }
                    },
                    (provider, consumer) =>
                    {
                        // Builds a mask of the enabled lanes and then inverts it. If all eight are
                        // enabled, the mask is 0xFF and 0x00 is written. Casting to byte drops the
                        // upper bits that the int complement sets.
                        var serdinEn = 0;
                        for (var i = 0; i < 8; i++)
                        {
                            if (provider.GetData<bool>("virtual-parameter-EN_SERDIN" + i))
                            {
                                serdinEn |= 1 << i;
                            }
                        }

                        consumer.SetFirst((byte)(~serdinEn));
                    }));
        }

        /// <summary>
        /// Adds a PLL/clock switch and a JESD clock multiplier, which defaults to 40 and is not
        /// bound here. Only the switch is tied to enable_synth, and only if that field exists.
        /// </summary>
        private void CreateTempParameters()
        {
            var pllSwitchParameter = new VirtualParameter<int>("PLL Switch Position", "pll_switch_position", 1,
                new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("Clock", 0), new EnumerationElement<int>("PLL", 1) }), Widgets.ComboBox);

            var jesdClkMultiplier = new VirtualParameter<int>(
                "JESD Clock Multiplier",
                "jesd_clock_multiplier",
                40);

            this.InternalParameters.Add(pllSwitchParameter);
            this.InternalParameters.Add(jesdClkMultiplier);

            if (!this.MemoryMap.Parameters.TryGetParameter("enable_synth", out IDeviceParameter enableSynthParameter))
            {
                return;
            }

            // Two-way mapping: enable_synth true shows as position 1 (PLL) and false as 0 (Clock).
            // On write, only position 1 enables the synthesizer.
            this.InternalParameterBindings.CreateBinding(pllSwitchParameter, enableSynthParameter,
                new ActionConverter(
                    (prov, cons) =>
                    {
                        var enableSynthValue = prov.GetFirst<bool>();
                        cons.SetFirst(enableSynthValue ? 1 : 0);
                    },
                    (prov, cons) =>
                    {
                        var pllSwitchValue = prov.GetFirst<int>();
                        cons.SetFirst(pllSwitchValue == 1);
                    }));
        }
        /// <summary>
        /// Math.Round with a digit count rounds halves to even, unlike the away-from-zero rounding
        /// used when writing register codes.
        /// </summary>
        private double LimitPrecision(double data, int decimals)
        {
            return Math.Round(data, decimals);
        }

        /// <summary>
        /// These IDs are passed both as the UniqueId and as the display name of the locked fields
        /// above.
        /// </summary>
        private const string FDacParameterId = "FDAC";
        private const string FClkParameterId = "FClk";
        private const string FVcoParameterId = "FVco";
        private const string FPfdParameterId = "FPfd";

        private const string DigGain0ParameterId = "IDigGain0";
        private const string DigGain1ParameterId = "IDigGain1";
        private const string QDigGain0ParameterId = "QDigGain0";
        private const string QDigGain1ParameterId = "QDigGain1";
        private const string PhaseAdj0ParameterId = "PhaseAdj0";
        private const string PhaseAdj1ParameterId = "PhaseAdj1";
        private const string LsbsOffset0ParameterId = "ILsbsOffset0";
        private const string LsbsOffset1ParameterId = "ILsbsOffset1";
        private const string QLsbsOffset0ParameterId = "QLsbsOffset0";
        private const string QLsbsOffset1ParameterId = "QLsbsOffset1";
        private const string SixteenthsOffset0ParameterId = "ISixteenthsOffset0";
        private const string SixteenthsOffset1ParameterId = "ISixteenthsOffset1";
        private const string QSixteenthsOffset0ParameterId = "QSixteenthsOffset0";
        private const string QSixteenthsOffset1ParameterId = "QSixteenthsOffset1";
        private const string DacGain0ParameterId = "DacGain0";
        private const string DacGain1ParameterId = "DacGain1";
        private const string DacGain2ParameterId = "DacGain2";
        private const string DacGain3ParameterId = "DacGain3";
    }
}
