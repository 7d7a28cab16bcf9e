/*
 * Builds a chip's set of extra virtual parameters on top of its register map. InitializeParameters
 * adds groups of frequency, NCO, datapath, gain, clock and link settings to InternalParameters.
 * Two of them are tied to device registers by two-way converters: one turns an NCO frequency in
 * hertz into a 48-bit tuning word plus an exact delta/modulus remainder, and one maps a 0 to 1023
 * current code onto an 8 to 40 gain value. The NCO converters read the FDAC and DDR_FILT_EN
 * parameters at the moment they run, and bindings are refreshed only after every group exists.
 */
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.MemoryMap;
using System;
using System.Linq;
using System.Numerics;

namespace Chip.AD9163
{
    /// <summary>
    /// Sealed subclass whose only overrides are the controller passed to the base and the parameter
    /// setup below.
    /// </summary>
    public sealed class AD9163Chip : StandardMemoryChip
    {
        #region Constants
        private const string FDacParameterId = "FDAC";
        private const string InterpParameterId = "Interp";
        private const string LanesParameterId = "Lanes";
        private const string LaneLineRateParameterId = "LaneLineRate";
        private const string RefFreqParameterId = "RefFreq";
        private const string ClkSourceParameterId = "ClkSource";
        private const string ADFStepSizeParameterId = "ADF4355StepSize";
        private const string opModeParameterId = "OpMode";
        private const string subClass1ParameterId = "SubClass1";
        private const string dcValueParameterId = "DcValue";
        private const string ncoEnParameterId = "NcoEn";
        private const string freqShiftParameterId = "FreqShift";
        private const string phaseOffsetParameterId = "PhaseOffset";
        private const string ddsEnParameterId = "DdsEn";
        private const string ddsAccuDeltParameterId = "DdsAccuDelt";
        private const string ddsAccuModParameterId = "DdsAccuMod";
        private const string invSincEnParameterId = "InvSincEn";
        private const string ddrFilterEnParameterId = "DdrFilterEn";
        private const string filterBWParameterId = "FilterBandWidth";
        private const string decModeParameterId = "DecMode";
        #endregion
        #region Constructor
        /// <summary>
        /// The body stays empty because every virtual parameter and binding is created later, in
        /// InitializeParameters.
        /// </summary>
        public AD9163Chip() : base(new DortaTor.Csa.Evaluation.Chips.Standard.RaldarenSpiExtendedRegisterController(16, 8, false, false, 64))
        {
        }
        #endregion
        #region InitializeParameters
        protected override void InitializeParameters()
        {
            CreateChipFrequencyParameters();
            createNcoParameters();
            createDIGDatapathParameters();
            createDACGainParameter();
            createClockParameters();
            createJESDParameters();

            // Runs last so that the bindings made in createNcoParameters and
            // createDACGainParameter both exist when the refresh happens.
            InternalParameterBindings.RefreshBindings();
        }
        #endregion
        #region JESD Parameter Initialization
        /// <summary>
        /// The enumeration has a single element, so 0 is the only OpMode value it accepts.
        /// </summary>
        private static readonly IValidator<byte> oPModeValidator = new VirtualEnumerationValidator<byte>(new[] { new EnumerationElement<byte>("SERDES Mode", 0) });
        /// <summary>
        /// OpMode and SubClass1 are declared in this region but registered by
        /// CreateChipFrequencyParameters, not by createJESDParameters.
        /// </summary>
        private readonly VirtualParameter<byte> opModeParameter = new VirtualParameter<byte>(opModeParameterId, "OpMode", 0,oPModeValidator, Widgets.ComboBox);

        private readonly VirtualParameter<bool> subClass1Parameter = new VirtualParameter<bool>(subClass1ParameterId, "SubClass1", false, Widgets.CheckBox);

        /// <summary>
        /// These link fields have neither validator nor widget; each just carries the fixed default
        /// given here.
        /// </summary>
        private readonly VirtualParameter<byte> jesdParLaneParameter = new VirtualParameter<byte>("JESDParLane", "JESDParLane", 8);
        private readonly VirtualParameter<byte> jesdParNpParameter = new VirtualParameter<byte>("JESDParNp", "JESDParNp", 16);
        private readonly VirtualParameter<byte> jesdParNParameter = new VirtualParameter<byte>("JESDParN", "JESDParN", 16);
        private readonly VirtualParameter<byte> jesdParKParameter = new VirtualParameter<byte>("JESDParK", "JESDParK", 32);
        private readonly VirtualParameter<byte> jesdParSParameter = new VirtualParameter<byte>("JESDParS", "JESDParS", 4);
        private readonly VirtualParameter<byte> jesdParFParameter = new VirtualParameter<byte>("JESDParF", "JESDParF", 1);
        private readonly VirtualParameter<byte> jesdParMParameter = new VirtualParameter<byte>("JESDParM", "JESDParM", 1);

        private void createJESDParameters()
        {
            InternalParameters.Add(jesdParFParameter);
            InternalParameters.Add(jesdParKParameter);
            InternalParameters.Add(jesdParLaneParameter);
            InternalParameters.Add(jesdParMParameter);
            InternalParameters.Add(jesdParNParameter);
            InternalParameters.Add(jesdParNpParameter);
            InternalParameters.Add(jesdParSParameter);
        }
        #endregion
        #region NCO Parameters Initialization
        /// <summary>
        /// DcValue is limited to zero or below, down to -1000.
        /// </summary>
        private static readonly IValidator<decimal> dcValueValidator = new VirtualRangeValidator<decimal>(-1000, 0);
        private readonly VirtualParameter<bool> ncoEnParameter = new VirtualParameter<bool>(ncoEnParameterId, "NcoEn", false, Widgets.CheckBox);
        private static readonly IValidator<decimal> phaseOffsetValidator = new VirtualRangeValidator<decimal>(-180, 180);
        /// <summary>
        /// Allows shifts down to -7.2e9 and up to 14.4e9, an asymmetric range shared with
        /// mainFTWParameter.
        /// </summary>
        private static readonly IValidator<decimal> freqShiftValidator = new VirtualRangeValidator<decimal>(-7200000000, 14400000000 );
        private readonly VirtualParameter<bool> ddsEnParameter = new VirtualParameter<bool>(ddsEnParameterId, "DdsEn", false, Widgets.CheckBox);
        private readonly VirtualParameter<decimal> freqShiftParameter = new VirtualParameter<decimal>(freqShiftParameterId, "FreqShift", 0, freqShiftValidator, Widgets.TextBox);
        private readonly VirtualParameter<decimal> phaseOffsetParameter = new VirtualParameter<decimal>(phaseOffsetParameterId, "PhaseOffset", 0, phaseOffsetValidator, Widgets.NumericUpDown);
        /// <summary>
        /// The upper bound equals 2^48, the same factor the NCO converters use to scale the tuning
        /// word.
        /// </summary>
        private static readonly IValidator<ulong> ddsAccuDeltValidator = new VirtualRangeValidator<ulong>(0, 281474976710656);
        private readonly VirtualParameter<ulong> ddsAccuDeltParameter = new VirtualParameter<ulong>(ddsAccuDeltParameterId, "DdsAccuDelt", 0, ddsAccuDeltValidator, Widgets.Number);
        private static readonly IValidator<ulong> ddsAccuModValidator = new VirtualRangeValidator<ulong>(0, 281474976710656);
        private readonly VirtualParameter<ulong> ddsAccuModParameter = new VirtualParameter<ulong>(ddsAccuModParameterId, "DdsAccuMod", 0, ddsAccuModValidator, Widgets.Number);
        private readonly VirtualParameter<decimal> dcValueParameter = new VirtualParameter<decimal>(dcValueParameterId, "DcValue", 0, dcValueValidator, Widgets.NumericUpDown);
        /// <summary>
        /// Holds the NCO frequency in hertz, has no widget, and is kept in step with the FTW,
        /// ACC_MODULUS and ACC_DELTA registers by the binding below.
        /// </summary>
        private readonly VirtualParameter<decimal> mainFTWParameter = new VirtualParameter<decimal>("MainFTW", "MainFTW", 0, new VirtualRangeValidator<decimal>(-7200000000, 14400000000));

        private void createNcoParameters()
        {
            InternalParameters.Add(ncoEnParameter);
            InternalParameters.Add(ddsEnParameter);
            InternalParameters.Add(freqShiftParameter);
            InternalParameters.Add(phaseOffsetParameter);
            InternalParameters.Add(ddsAccuDeltParameter);
            InternalParameters.Add(ddsAccuModParameter);
            InternalParameters.Add(dcValueParameter);
            InternalParameters.Add(mainFTWParameter);

            // FirstOrDefault returns null when no parameter has this UniqueId.
            var FTW_Main = Parameters.FirstOrDefault(x => x.UniqueId == "FTW");
            var ACC_MODULUS = Parameters.FirstOrDefault(x => x.UniqueId == "ACC_MODULUS");
            var ACC_DELTA = Parameters.FirstOrDefault(x => x.UniqueId == "ACC_DELTA");

            // The first converter turns the three registers into hertz; the second takes hertz
            // from the user and writes all three registers.
            InternalParameterBindings.CreateBinding(mainFTWParameter, new[] { FTW_Main, ACC_MODULUS, ACC_DELTA }, new ActionConverter(
                   (provider, consumer) =>
                   {
                       //FTW*FDAC/(2^48) or FTW+FDAC
                       decimal FDAC = (Decimal)Parameters["virtual-parameter-FDAC"].GetData(DortaTor.Csa.Evaluation.Devices.Parameters.DeviceDataLevel.Gui);
                       // Only the integer word is read. For example, with FDAC = 5e9 and FTW =
                       // 2^47, the result is 2^47 * 5e9 / 2^48 = 2.5e9.
                       Decimal mainFTW_Value = ((decimal)provider.GetFirst<BigInteger>() * FDAC) / (Decimal)(BigInteger.Pow(2, 48));
                       // With the filter enabled, negative results are folded into 0 to FDAC. For
                       // example, -1.25e9 becomes 5e9 - 1.25e9 = 3.75e9.
                       if ((Boolean)Parameters["DDR_FILT_EN"].GetData(DortaTor.Csa.Evaluation.Devices.Parameters.DeviceDataLevel.Gui) && mainFTW_Value < 0)
                       {
                           mainFTW_Value = FDAC + mainFTW_Value;
                       }
                       consumer.SetFirst(mainFTW_Value); //(FTW * FDAC) / (2^48)
                   },
                   (provider, consumer) =>
                   {
                       //Convert FTW_Main = (FTW_Temp*(2^48))/FDAC or FTW_Main = FTW_Temp-FDAC
                       decimal FDAC = (Decimal)Parameters["virtual-parameter-FDAC"].GetData(DortaTor.Csa.Evaluation.Devices.Parameters.DeviceDataLevel.Gui);
                       Decimal mainFTW_Value_User = provider.GetFirst<decimal>();
                       // With DDR_FILT_EN set, input must lie in [0, FDAC). The upper half is then
                       // moved down by FDAC, so 3.75e9 at FDAC 5e9 becomes -1.25e9 before
                       // conversion.
                       if ((Boolean)Parameters["DDR_FILT_EN"].GetData(DortaTor.Csa.Evaluation.Devices.Parameters.DeviceDataLevel.Gui))
                       {
                           if (mainFTW_Value_User < 0 || mainFTW_Value_User >= FDAC)
                           {
                               throw new ArgumentOutOfRangeException("NCO frequency out of range, check FIR85 setting!");
                           }
                           else
                           {
                               if (mainFTW_Value_User >= FDAC / 2)
                               {
                                   mainFTW_Value_User = mainFTW_Value_User - FDAC;
                               }
                           }
                       }
                       else
                       {
                           // Without the filter, input must lie in [-FDAC/2, FDAC/2). For FDAC
                           // 5e9, that is -2.5e9 up to but excluding 2.5e9.
                           if (mainFTW_Value_User < -(FDAC / 2) || mainFTW_Value_User >= (FDAC / 2))
                           {
                               throw new ArgumentOutOfRangeException("NCO frequency out of range, check FIR85 setting!");
                           }
                           else
                           {
                               if (mainFTW_Value_User > FDAC / 2)
                               {
                                   mainFTW_Value_User = mainFTW_Value_User - FDAC;
                               }
                           }
                       }
                       // Floor rounds toward negative infinity, so the dropped fraction is never
                       // negative. For example, 1e9 / 5e9 * 2^48 = 56294995342131.2 gives FTW =
                       // 56294995342131.
                       Decimal mainFTW_Convert = Math.Floor((mainFTW_Value_User / FDAC) * (decimal)Math.Pow(2, 48));
                       // The next steps find the fraction that the integer word drops and write it
                       // as delta/modulus in lowest terms. Both values are scaled by the same power
                       // of ten so that fractional hertz are kept exactly.
                       int decimalScale = Math.Max(DecimalScale(mainFTW_Value_User), DecimalScale(FDAC));
                       BigInteger userScaled = ScaledInteger(mainFTW_Value_User, decimalScale);
                       BigInteger fdacScaled = ScaledInteger(FDAC, decimalScale);
                       // Dividing by the GCD leaves user/FDAC as an exact reduced fraction. For
                       // 1e9 and 5e9, the GCD is 1e9, giving 1/5; a zero input gives 0/1.
                       BigInteger gcd_Convert = BigInteger.GreatestCommonDivisor(userScaled, fdacScaled);
                       BigInteger mainFTW_ConvertNumerator = userScaled / gcd_Convert;
                       BigInteger FDAC_Denominator = fdacScaled / gcd_Convert;
                       BigInteger num4 = mainFTW_ConvertNumerator * new BigInteger((Math.Pow(2, 48)));
                       BigInteger num3 = FDAC_Denominator * new BigInteger(mainFTW_Convert);
                       // This is the remainder of numerator * 2^48 over the denominator. In the
                       // example it is 281474976710656 - 5 * 56294995342131 = 1.
                       BigInteger num2 = BigInteger.Abs(num4 - num3);
                       gcd_Convert = BigInteger.GreatestCommonDivisor(num2, FDAC_Denominator);
                       // After a second reduction, modulus = 5 and delta = 1 in the example, so
                       // FTW + delta/modulus reproduces .2 exactly. A zero input yields modulus 1
                       // and delta 0.
                       ulong value5 = (ulong)(FDAC_Denominator / gcd_Convert);
                       ulong value6 = (ulong)(num2 / gcd_Convert);
                       // All three registers are written from one conversion, so the word and its
                       // remainder always come from the same input.
                       consumer.SetData("FTW", (BigInteger)mainFTW_Convert);
                       consumer.SetData("ACC_MODULUS", (BigInteger)value5);
                       consumer.SetData("ACC_DELTA", (BigInteger)value6);
                   }));
        }

        /// <summary>
        /// Bits 16 to 23 of the flags word hold the decimal's power-of-ten exponent, 0 to 28. For
        /// example, 2.50m has scale 2.
        /// </summary>
        private static int DecimalScale(decimal value)
        {
            return (decimal.GetBits(value)[3] >> 16) & 0xFF;
        }

        /// <summary>
        /// Returns value * 10^scale as an exact integer. The scale must be at least the value's own
        /// scale, otherwise BigInteger.Pow is given a negative exponent; callers pass the larger of
        /// two scales for this reason.
        /// </summary>
        private static BigInteger ScaledInteger(decimal value, int scale)
        {
            int[] bits = decimal.GetBits(value);
            // The three low words hold the unsigned 96-bit mantissa. For example, 2.5m has
            // mantissa 25 and scale 1.
            BigInteger mantissa = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (BigInteger)(uint)bits[0];
            // Pads the mantissa up to the shared scale. For example, ScaledInteger(2.5m, 3) = 25 *
            // 10^2 = 2500.
            BigInteger result = mantissa * BigInteger.Pow(10, scale - DecimalScale(value));
            // The top bit of the flags word is the sign, so a negative int there means a negative
            // decimal.
            return bits[3] < 0 ? -result : result;
        }
        #endregion
        #region DIG_DATAPATH Parameters Initialization
        /// <summary>
        /// false stands for the 80% bandwidth choice and true for 90%; this parameter has no
        /// widget.
        /// </summary>
        private static readonly IValidator<bool> filterBWValidator = new VirtualEnumerationValidator<bool>(new[] { new EnumerationElement<bool>("80% BW", false), new EnumerationElement<bool>("90% BW", true)});
        /// <summary>
        /// Accepts only 0, 1 and 2, matching the three labelled modes.
        /// </summary>
        private static readonly IValidator<int> decModeValidator = new VirtualEnumerationValidator<int>(new[] {new EnumerationElement<int>("NRZ (Non-Return-to-Zero)", 0), new EnumerationElement<int>("Mix mode", 1), new EnumerationElement<int>("RZ (Return-to-Zero)", 2)});
        private readonly VirtualParameter<bool> invSincEnParameter = new VirtualParameter<bool>(invSincEnParameterId, "InvSincEn", false, Widgets.CheckBox);
        private readonly VirtualParameter<bool> ddrFilterEnParameter = new VirtualParameter<bool>(ddrFilterEnParameterId, "DdrFilterEn", false, Widgets.CheckBox);
        private readonly VirtualParameter<bool> filterBWParameter = new VirtualParameter<bool>("FilterBandWidth", "FilterBandWidth", false, filterBWValidator);
        private readonly VirtualParameter<int> decModeParameter = new VirtualParameter<int>(decModeParameterId, "DecMode", 0, decModeValidator, Widgets.ComboBox);
        private void createDIGDatapathParameters()
        {
            InternalParameters.Add(invSincEnParameter);
            InternalParameters.Add(ddrFilterEnParameter);
            InternalParameters.Add(filterBWParameter);
            InternalParameters.Add(decModeParameter);
        }
        #endregion
        #region DAC Gain Input Parameter Initialization
        /// <summary>
        /// The default of 40 sits at the top of the 8 to 40 range, which matches a register code of
        /// 1023 in the converter below.
        /// </summary>
        private readonly VirtualParameter<decimal> analogGainParamter = new VirtualParameter<decimal>("AnalogGain", "AnalogGain", 40, new VirtualRangeValidator<decimal>(8, 40));
        private void createDACGainParameter()
        {
            IDeviceParameter ana_full_scale_current = Parameters.FirstOrDefault(x => x.UniqueId == "ana_full_scale_current");
            InternalParameters.Add(analogGainParamter);
            // If ana_full_scale_current is not found, FirstOrDefault hands null to CreateBinding
            // here.
            InternalParameterBindings.CreateBinding(analogGainParamter, ana_full_scale_current, new ActionConverter(
                   (provider, consumer) =>
                   {
                       double data_1 = provider.GetFirst<double>();
                       // Maps a code from 0 to 1023 linearly onto 8 to 40, then rounds to two
                       // places. For example, 512 gives 32 * 512 / 1023 + 8 ≈ 24.02.
                       double data_2 = (32 * (data_1 / 1023)) + 8;
                       consumer.SetFirst(Math.Round(data_2, 2)); //ana-full-scale-current to analog_gain
                   },
                   (provider, consumer) =>
                   {
                       // This is the inverse map, rounded to a whole code. For example, 24.02
                       // gives 16.02 / 32 * 1023 ≈ 512.1, so it returns 512, which round-trips the
                       // example above.
                       double data_1 = Math.Round((provider.GetFirst<double>() - 8) / 32 * 1023,0,MidpointRounding.AwayFromZero);
                       consumer.SetFirst(data_1); //analog_gain to ana-full-scale-current
                   }));
        }
        #endregion
        #region Clock Control Parameters Initialization
        /// <summary>
        /// The 0 to 255 range spans every byte value, so these validators reject nothing a byte can
        /// hold.
        /// </summary>
        private readonly VirtualParameter<byte> clkCrsCtrlParameter = new VirtualParameter<byte>("ClkCrossCtrl", "ClkCrossCtrl", 0, new VirtualRangeValidator<byte>(0, 255));
        private readonly VirtualParameter<byte> clkDutyCycleParameter = new VirtualParameter<byte>("ClkDutyCycle", "ClkDutyCycle", 0, new VirtualRangeValidator<byte>(0, 255));
        private readonly VirtualParameter<byte> clkPhaseParameter = new VirtualParameter<byte>("ClkPhase", "ClkPhase", 0, new VirtualRangeValidator<byte>(0, 255));
        private void createClockParameters()
        {
            InternalParameters.Add(clkCrsCtrlParameter);
            InternalParameters.Add(clkDutyCycleParameter);
            InternalParameters.Add(clkPhaseParameter);
        }
        #endregion
        #region Chip Frequency Parameters Initialization
        private readonly VirtualParameter<decimal> fDacParameter = new VirtualParameter<decimal>(FDacParameterId, "FDAC", 5000000000, FDacValidator, Widgets.TextBox);
        /// <summary>
        /// Static fields are initialized before any instance field initializer runs, so declaring
        /// the validator after the field that uses it is fine.
        /// </summary>
        private static readonly IValidator<decimal> FDacValidator = new VirtualRangeValidator<decimal>(1000000000, 7000000000);

        private readonly VirtualParameter<int> InterpParameter = new VirtualParameter<int>(InterpParameterId, "Interp", 6, InterpValidator, Widgets.ComboBox);
        /// <summary>
        /// Enumerable.Range(6, 24) yields the 24 values 6 through 29.
        /// </summary>
        private static readonly IValidator<int> InterpValidator = new VirtualEnumerationValidator<int>(Enumerable.Range(6, 24).ToArray());

        private readonly VirtualParameter<byte> LanesParameter = new VirtualParameter<byte>(LanesParameterId, "Lanes", 8, LanesValidator, Widgets.ComboBox);
        private static readonly IValidator<byte> LanesValidator = new VirtualEnumerationValidator<byte>(new byte[] { 1, 2, 3, 4, 6, 8 });

        /// <summary>
        /// The default sits at the validator's upper limit of 12.5e9.
        /// </summary>
        private readonly VirtualParameter<decimal> LaneLineRateParameter = new VirtualParameter<decimal>(LaneLineRateParameterId, "LaneLineRate", 12500000000, LnLnRtValidator);
        private static readonly IValidator<decimal> LnLnRtValidator = new VirtualRangeValidator<decimal>(750000000, 12500000000);

        /// <summary>
        /// DataRate has no validator or widget and keeps its default unless something else sets it.
        /// </summary>
        private readonly VirtualParameter<decimal> DataRateParameter = new VirtualParameter<decimal>("DataRate", "DataRate", 5000000000);

        private readonly VirtualParameter<decimal> RefFreqParameter = new VirtualParameter<decimal>(RefFreqParameterId, "RefFreq", 120000000, new VirtualRangeValidator<decimal>(10000000, 250000000));

        private readonly VirtualParameter<decimal> ADFStepSizeParameter = new VirtualParameter<decimal>(ADFStepSizeParameterId, "ADF4355StepSize", 10000, new VirtualRangeValidator<decimal>(100, 1000000));

        /// <summary>
        /// false and true select the two labelled clock sources; the RadioButton widget shows them
        /// as a pair.
        /// </summary>
        private readonly VirtualParameter<bool> ClkSourceParameter = new VirtualParameter<bool>(ClkSourceParameterId, "ClkSource", false, ClkSrcValidator, Widgets.RadioButton);
        private static readonly IValidator<bool> ClkSrcValidator = new VirtualEnumerationValidator<bool>(new[] {new EnumerationElement<bool>("ADF4355+ADCLK914", false), new EnumerationElement<bool>("External Direct Clock (J31)", true)});
        /// <summary>
        /// Besides the frequency and clock-source fields, this also registers opModeParameter and
        /// subClass1Parameter, and it runs first in InitializeParameters.
        /// </summary>
        private void CreateChipFrequencyParameters()
        {
            InternalParameters.Add(fDacParameter);
            InternalParameters.Add(InterpParameter);
            InternalParameters.Add(LanesParameter);
            InternalParameters.Add(LaneLineRateParameter);
            InternalParameters.Add(DataRateParameter);
            InternalParameters.Add(RefFreqParameter);
            InternalParameters.Add(ADFStepSizeParameter);
            InternalParameters.Add(ClkSourceParameter);
            InternalParameters.Add(opModeParameter);
            InternalParameters.Add(subClass1Parameter);
        }
        #endregion
    }
}
