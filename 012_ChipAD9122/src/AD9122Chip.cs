/*
 * Adds user-facing parameters in physical units (frequencies, degrees, volts and currents) on top
 * of a register-mapped chip whose SPI controller goes to the base class. InitializeParameters
 * registers them in three steps: clock-wizard values, NCO controls and DAC I/Q controls. Each
 * value is tied by a binding to other parameters or raw register fields, with a converter lambda
 * for each direction. Wizard parameters must be registered first, because the NCO bindings read
 * fDataParam. Registration throws InvalidOperationException when the memory map lacks
 * Data_Bus_Width or Bypass_HB1.
 */
using System;
using System.Linq;
using System.Numerics;

using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace Chip.AD9122
{
    /// <summary>
    /// The register map and access come from StandardMemoryChip; this class only layers converted
    /// virtual parameters over register fields it finds by UniqueId.
    /// </summary>
    public sealed class AD9122Chip : StandardMemoryChip
    {
        #region Constants

        /// <summary>
        /// After InternalParameters.Add, the wizard code looks these IDs up with a
        /// "virtual-parameter-" prefix.
        /// </summary>
        private const string FDAC_PARAMETER_ID = "FDac";
        private const string FVCO_PARAMETER_ID = "FVco";
        private const string INTERP_PARAMETER_ID = "Interp";
        private const string DATA_RATE_PARAMETER_ID = "DataRate";
        private const string DCI_FREQ_PARAMETER_ID = "DCIFreq";
        private const string PLL_MOD_PARAMETER_ID = "PLLMod";
        private const string REF_CLK_PARAMETER_ID = "RefClk";
        private const string I_FS_CUR_PARAMETER_ID = "IFSCurrent";
        private const string Q_FS_CUR_PARAMETER_ID = "QFSCurrent";
        private const string I_AUX_CUR_PARAMETER_ID = "IAuxCurrent";
        private const string Q_AUX_CUR_PARAMETER_ID = "QAuxCurrent";
        private const string I_DC_OFFSET_PARAMETER_ID = "IDcOffset";
        private const string Q_DC_OFFSET_PARAMETER_ID = "QDcOffset";
        private const string I_PHA_ADJ_PARAMETER_ID = "IPhaseAdj";
        private const string Q_PHA_ADJ_PARAMETER_ID = "QPhaseAdj";
        private const string NCO_FTW_PARAMETER_ID = "NcoFTW";
        private const string NCO_PHA_ADJ_PARAMETER_ID = "NcoPhaseAdj";
        private const string FNCO_PARAMETER_ID = "FNco";
        private const string FREQ_SHIFT_ERROR = "Frequency shift must be within +/- Fnco/2";

        #endregion

        #region Constructor

        public AD9122Chip() :
            base(new RaldarenSpiExtendedRegisterController(8, 8, false, false, 0x40))
        {
            // Nothing to do, handled in the base class constructor.
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Interp accepts only these factors; 3 or 16 fail interpValidator.
        /// </summary>
        private static int[] interpArray = { 1, 2, 4, 8 };
        private static readonly IValidator<int> interpValidator = new VirtualEnumerationValidator<int>(interpArray);

        /// <summary>
        /// Default 500000000 with Interp 4 gives 125000000, matching the DataRate, DCIFreq and
        /// RefClk defaults.
        /// </summary>
        private readonly VirtualParameter<decimal> fDacParam = new VirtualParameter<decimal>(FDAC_PARAMETER_ID, "FDac", 500000000, new VirtualRangeValidator<decimal>(0, 1250000000));
        /// <summary>
        /// The default sits at the lower bound of the 1000000000 to 2100000000 range.
        /// </summary>
        private readonly VirtualParameter<decimal> fVcoParam = new VirtualParameter<decimal>(FVCO_PARAMETER_ID, "FVco", 1000000000, new VirtualRangeValidator<decimal>(1000000000, 2100000000));
        private readonly VirtualParameter<int> interpParam = new VirtualParameter<int>(INTERP_PARAMETER_ID, "Interp", 4, interpValidator);
        /// <summary>
        /// DataRate and DCIFreq have no validator; their values come from the bindings set up in
        /// createWizardParameter.
        /// </summary>
        private readonly VirtualParameter<decimal> fDataParam = new VirtualParameter<decimal>(DATA_RATE_PARAMETER_ID, "DataRate", 125000000);
        private readonly VirtualParameter<decimal> fDciParam = new VirtualParameter<decimal>(DCI_FREQ_PARAMETER_ID, "DCIFreq", 125000000);
        /// <summary>
        /// The default true selects the "Manual Mode" entry of pllModeValidator.
        /// </summary>
        private readonly VirtualParameter<bool> pllModeParam = new VirtualParameter<bool>(PLL_MOD_PARAMETER_ID, "PLLMod", true, pllModeValidator);
        private readonly VirtualParameter<decimal> fRefClkParam = new VirtualParameter<decimal>(REF_CLK_PARAMETER_ID, "RefClk", 125000000);
        #endregion

        #region Parameter Creation

        /// <summary>
        /// Each element pairs a display label with the bool stored in PLLMod: false for Auto Mode,
        /// true for Manual Mode.
        /// </summary>
        private static readonly IValidator<bool> pllModeValidator = new VirtualEnumerationValidator<bool>(new EnumerationElement<bool>("Auto Mode", false), new EnumerationElement<bool>("Manual Mode", true));
                
        /// <summary>
        /// The order matters: createNCOParameters binds to fDataParam, which createWizardParameter
        /// registers and binds first.
        /// </summary>
        protected override void InitializeParameters()
        {
            createWizardParameter();
            createNCOParameters();
            createDACParameter();
        }

        private void createWizardParameter()
        {
            InternalParameters.Add(fDacParam);
            InternalParameters.Add(fDataParam);
            InternalParameters.Add(fDciParam);
            InternalParameters.Add(interpParam);

            // These lookups work only because the Add calls above have already registered the
            // virtual parameters.
            IDeviceParameter FDac = Parameters["virtual-parameter-" + FDAC_PARAMETER_ID];
            IDeviceParameter InterpFOut = Parameters["virtual-parameter-" + INTERP_PARAMETER_ID];
            InternalParameterBindings.CreateBinding(fDataParam, new[] { FDac, InterpFOut },
                 new ActionConverter(
                     (provider, consumer) =>
                     {
                         decimal fDacF = provider.GetFirst<decimal>();
                         // Interp is read as int but held as decimal, so the division keeps
                         // fractions; 500000000 / 4 gives 125000000, and 1000000000 / 8 gives
                         // 125000000.
                         decimal interpF = provider.GetFirst<int>();
                         decimal fData = fDacF / interpF;
                         consumer.SetFirst(fData);
                     }
                 )
            );

            IDeviceParameter FDataRate;
            IDeviceParameter FData = Parameters["virtual-parameter-" + DATA_RATE_PARAMETER_ID];
            // TryGetParameter makes a missing Data_Bus_Width field fatal here, unlike the
            // FirstOrDefault lookups used later.
            if (MemoryMap.Parameters.TryGetParameter("Data_Bus_Width", out FDataRate))
            {
                InternalParameterBindings.CreateBinding(fDciParam, new[] { FData, FDataRate },
                 new ActionConverter(
                     (provider, consumer) =>
                     {
                         // The Data_Bus_Width value acts as a power-of-two exponent: 0 keeps
                         // DCIFreq equal to DataRate, and 1 doubles it, so 125000000 becomes
                         // 250000000.
                         int mode = provider.GetFirst<int>();
                         decimal multi = (decimal)Math.Pow(2, mode);
                         decimal fDCI = provider.GetFirst<decimal>() * multi;
                         consumer.SetFirst(fDCI);
                     }
                 )
                );
            }
            else
            {
                throw new InvalidOperationException("Parameter Data_Bus_Width is missing.");
            }

            // VCO frequency, PLL mode and reference clock get no binding here, so they keep
            // whatever value is set on them.
            InternalParameters.Add(fVcoParam);
            InternalParameters.Add(pllModeParam);
            InternalParameters.Add(fRefClkParam);
        }

        private void createNCOParameters()
        {
            // fNcoParam must be registered before the FTW binding below uses it as an input.
            InternalParameters.Add(fNcoParam);
            IDeviceParameter HB1;
            if (MemoryMap.Parameters.TryGetParameter("Bypass_HB1", out HB1))
            {
                InternalParameterBindings.CreateBinding(fNcoParam, new[] { fDataParam, HB1 },
                    new ActionConverter(
                            (provider, consumer) =>
                            {
                                // The rate comes straight from fDataParam.Data; the converter
                                // takes only the mode from its inputs.
                                int mode = provider.GetFirst<int>();
                                // The exponent is 1 - mode: mode 0 gives twice DataRate (125000000
                                // becomes 250000000), and mode 1 gives DataRate itself.
                                decimal fNco = fDataParam.Data * (decimal)Math.Pow(2, (0 - mode + 1));
                                consumer.SetFirst(fNco);
                            }
                        )
                    );
            }
            else
            {
                throw new InvalidOperationException("Parameter Bypass_HB1 is missing.");
            }

            InternalParameters.Add(fNcoFTWParam);
            // FirstOrDefault returns null when no parameter has this UniqueId, and nothing here
            // throws in that case.
            IDeviceParameter FTW = Parameters.FirstOrDefault(new Func<IDeviceParameter, bool>(x => x.UniqueId == "FTW"));
            InternalParameterBindings.CreateBinding(fNcoFTWParam, new[] { fNcoParam, FTW }, new ActionConverter(
                 (provider, consumer) =>
                 {
                     decimal fNco = provider.GetFirst<decimal>();
                     // The tuning word is a fraction of 2^32 of Fnco: with Fnco 100000000 and FTW
                     // 1073741824, the shift is 25000000.
                     decimal fShift = (decimal)provider.GetFirst<BigInteger>() * fNco / 4294967296;
                     consumer.SetFirst(fShift);
                 },
                (provider, consumer) =>
                {
                    // The reverse direction converts a frequency shift into the tuning word
                    // written to FTW.
                    decimal fShift = provider.GetFirst<decimal>();
                    decimal fNco = fNcoParam.Data;
                    // The shift is bounded by half the current Fnco; with Fnco 100000000, anything
                    // outside -50000000 to 50000000 throws before a word is written.
                    if (fShift < fNco * -0.5m || fShift > fNco * 0.5m)
                    {
                        throw new ArgumentOutOfRangeException("Frequency-shift must be within the range of -Fnco/2 to Fnco/2.");
                    }
                    // Rounding goes away from zero, and negative shifts give negative words:
                    // 25000000 at Fnco 100000000 gives 1073741824, and -25000000 gives
                    // -1073741824.
                    BigInteger tw = (BigInteger)Math.Round(fShift / fNcoParam.Data * (decimal)Math.Pow(2, 32), 0, MidpointRounding.AwayFromZero);
                    consumer.SetFirst(tw);
                })
            );

            InternalParameters.Add(degNcoPhaseParam);
            // NCO_Phase_Offset, like FTW, may come back null, and no check follows.
            IDeviceParameter nco_phase = Parameters.FirstOrDefault(new Func<IDeviceParameter, bool>(x => x.UniqueId == "NCO_Phase_Offset"));
            InternalParameterBindings.CreateBinding(degNcoPhaseParam, nco_phase, new ActionConverter(
                 (provider, consumer) =>
                 {
                     // 0x8000 (32768) codes span 180 degrees, so code 16384 reads as 90.00 and
                     // code 32767 as 179.99.
                     decimal deg = (decimal)provider.GetFirst<BigInteger>() / 0x8000 * 180;
                     deg = decimal.Round(deg, 2, MidpointRounding.AwayFromZero);
                     consumer.SetFirst(deg);
                 },
                (provider, consumer) =>
                {
                    // Degrees go back to a code with rounding away from zero: 179.99 gives
                    // 32766.18, stored as 32766.
                    BigInteger value = (BigInteger)decimal.Round(provider.GetFirst<decimal>() / 180 * 0x8000, 0, MidpointRounding.AwayFromZero);
                    consumer.SetFirst(value);
                })
            );
        }

        private void createDACParameter()
        {
            // All eight DAC parameters are registered before the lookups below; each is then bound
            // to one register field.
            InternalParameters.Add(degIPhaseOffsetParam);
            InternalParameters.Add(degQPhaseOffsetParam);
            InternalParameters.Add(iDacDcOffsetParam);
            InternalParameters.Add(qDacDcOffsetParam);
            InternalParameters.Add(iFSCurParam);
            InternalParameters.Add(qFSCurParam);
            InternalParameters.Add(iAuxDacCurParam);
            InternalParameters.Add(qAuxDacCurParam);
            
            // Each field is found by exact UniqueId match, and a missing one yields null with no
            // exception.
            IDeviceParameter I_PHASE = Parameters.FirstOrDefault(new Func<IDeviceParameter, bool>(x => x.UniqueId == "I_Phase_Adj"));
            IDeviceParameter Q_PHASE = Parameters.FirstOrDefault(new Func<IDeviceParameter, bool>(x => x.UniqueId == "Q_Phase_Adj"));
            IDeviceParameter I_DC = Parameters.FirstOrDefault(new Func<IDeviceParameter, bool>(x => x.UniqueId == "I_DAC_Offset"));
            IDeviceParameter Q_DC = Parameters.FirstOrDefault(new Func<IDeviceParameter, bool>(x => x.UniqueId == "Q_DAC_Offset"));
            IDeviceParameter I_FSR = Parameters.FirstOrDefault(new Func<IDeviceParameter, bool>(x => x.UniqueId == "I_DAC_FS_Adj"));
            IDeviceParameter Q_FSR = Parameters.FirstOrDefault(new Func<IDeviceParameter, bool>(x => x.UniqueId == "Q_DAC_FS_Adj"));
            IDeviceParameter I_AUX_CUR = Parameters.FirstOrDefault(new Func<IDeviceParameter, bool>(x => x.UniqueId == "I_Aux_DAC"));
            IDeviceParameter Q_AUX_CUR = Parameters.FirstOrDefault(new Func<IDeviceParameter, bool>(x => x.UniqueId == "Q_Aux_DAC"));

            InternalParameterBindings.CreateBinding(degIPhaseOffsetParam, I_PHASE, new ActionConverter(
                 (provider, consumer) =>
                 {
                     // 512 codes correspond to 1.75 degrees; code 292 gives 0.998046875, shown as
                     // 0.998.
                     decimal deg = (decimal)provider.GetFirst<BigInteger>() / 512 * (1.75m);
                     deg = decimal.Round(deg, 3, MidpointRounding.AwayFromZero);
                     consumer.SetFirst(deg);
                 },
                (provider, consumer) =>
                {
                    // The reverse step truncates instead of rounding: 1.0 degree gives 292.57,
                    // stored as 292, which reads back as 0.998.
                    BigInteger value = (BigInteger)(provider.GetFirst<decimal>() / 1.75m * 512);
                    consumer.SetFirst(value);
                })
            );

            InternalParameterBindings.CreateBinding(degQPhaseOffsetParam, Q_PHASE, new ActionConverter(
                 (provider, consumer) =>
                 {
                     decimal deg = (decimal)provider.GetFirst<BigInteger>() / 512 * (1.75m);
                     deg = decimal.Round(deg, 3, MidpointRounding.AwayFromZero);
                     consumer.SetFirst(deg);
                 },
                (provider, consumer) =>
                {
                    // The cast truncates toward zero, so readback can differ from the entered
                    // value by up to one code.
                    BigInteger value = (BigInteger)(provider.GetFirst<decimal>() / 1.75m * 512);
                    consumer.SetFirst(value);
                })
            );

            InternalParameterBindings.CreateBinding(iDacDcOffsetParam, I_DC, new ActionConverter(
                 (provider, consumer) =>
                 {
                     // 32768 codes span 10 volts; code 16384 reads as 5.000, and the result is
                     // rounded to three decimals.
                     decimal volt = (decimal)provider.GetFirst<BigInteger>() / 32768 * 10;
                     volt = decimal.Round(volt, 3, MidpointRounding.AwayFromZero);
                     consumer.SetFirst(volt);
                 },
                (provider, consumer) =>
                {
                    // Truncation toward zero means 9.999 gives 32764.7, stored as 32764.
                    BigInteger value = (BigInteger)(provider.GetFirst<decimal>() / 10 * 32768);
                    consumer.SetFirst(value);
                })
            );

            InternalParameterBindings.CreateBinding(qDacDcOffsetParam, Q_DC, new ActionConverter(
                 (provider, consumer) =>
                 {
                     decimal volt = (decimal)provider.GetFirst<BigInteger>() / 32768 * 10;
                     volt = decimal.Round(volt, 3, MidpointRounding.AwayFromZero);
                     consumer.SetFirst(volt);
                 },
                (provider, consumer) =>
                {
                    BigInteger value = (BigInteger)(provider.GetFirst<decimal>() / 10 * 32768);
                    consumer.SetFirst(value);
                })
            );

            InternalParameterBindings.CreateBinding(iFSCurParam, I_FSR, new ActionConverter(
                 (provider, consumer) =>
                 {
                     // The mapping is linear with offset 8.64: code 0 gives 8.64, code 1024 would
                     // give 31.68, and code 512 gives 20.16; no rounding is applied.
                     decimal I_FS = (decimal)provider.GetFirst<BigInteger>() / 1024 * (23.04m) + (8.64m);
                     consumer.SetFirst(I_FS);
                 },
                (provider, consumer) =>
                {
                    // The default 20.01 maps to (20.01 - 8.64) / 23.04 * 1024 = 505.33, which the
                    // cast truncates to 505.
                    decimal value = (provider.GetFirst<decimal>() - 8.64m) / 23.04m * 1024;
                    consumer.SetFirst((BigInteger)value);
                })
            );

            InternalParameterBindings.CreateBinding(qFSCurParam, Q_FSR, new ActionConverter(
                 (provider, consumer) =>
                 {
                     // Q full-scale uses the same 23.04-per-1024-codes slope and 8.64 offset as I.
                     decimal Q_FS = (decimal)provider.GetFirst<BigInteger>() / 1024 * (23.04m) + (8.64m);
                     consumer.SetFirst(Q_FS);
                 },
                (provider, consumer) =>
                {
                    // Values below 8.64 would give a negative code, but the 8.64 lower bound of
                    // qFSCurParam's validator covers that.
                    decimal value = (provider.GetFirst<decimal>() - 8.64m) / 23.04m * 1024;
                    consumer.SetFirst((BigInteger)value);
                })
            );

            InternalParameterBindings.CreateBinding(iAuxDacCurParam, I_AUX_CUR, new ActionConverter(
                 (provider, consumer) =>
                 {
                     // Each code step is 0.002, so the 2.046 upper bound corresponds to code 1023.
                     decimal I_AC = (decimal)provider.GetFirst<BigInteger>() * 0.002m;
                     consumer.SetFirst(I_AC);
                 },
                (provider, consumer) =>
                {
                    // The division is exact for multiples of 0.002; other values are truncated, so
                    // 0.0035 becomes code 1.
                    decimal value = provider.GetFirst<decimal>() / 0.002m;
                    consumer.SetFirst((BigInteger)value);
                })
            );

            InternalParameterBindings.CreateBinding(qAuxDacCurParam, Q_AUX_CUR, new ActionConverter(
                 (provider, consumer) =>
                 {
                     // The Q auxiliary current uses the same 0.002-per-code scale as I.
                     decimal I_AC = (decimal)provider.GetFirst<BigInteger>() * 0.002m;
                     consumer.SetFirst(I_AC);
                 },
                (provider, consumer) =>
                {
                    // As with I, the cast truncates toward zero.
                    decimal value = provider.GetFirst<decimal>() / 0.002m;
                    consumer.SetFirst((BigInteger)value);
                })
            );
        }

        #endregion

        #region NCO Control Parameters
        /// <summary>
        /// FNco has no validator; its value comes from the Bypass_HB1 and DataRate binding, and the
        /// flags choose the widgets shown for it.
        /// </summary>
        private readonly VirtualParameter<decimal> fNcoParam = new VirtualParameter<decimal>("FNco", "FNco", 100000000, Widgets.TextBox | Widgets.Slider);
        /// <summary>
        /// This fixed range applies on top of the Fnco/2 check in the reverse converter, so a shift
        /// must pass both.
        /// </summary>
        private readonly VirtualParameter<decimal> fNcoFTWParam = new VirtualParameter<decimal>("NcoFTW", "NcoFTW", 0, new VirtualRangeValidator<decimal>(-612500000, 612500000));
        /// <summary>
        /// The upper bound of 179.99 stays just below 180, which would map to code 32768.
        /// </summary>
        private readonly VirtualParameter<decimal> degNcoPhaseParam = new VirtualParameter<decimal>("NcoPhaseAdj", "NcoPhaseAdj", 0, new VirtualRangeValidator<decimal>(-180.00m, (decimal)179.99));
        #endregion


        #region DAC Control Parameters

        /// <summary>
        /// The upper bound of 1.749 stays just below 1.75, which would map to code 512.
        /// </summary>
        private readonly VirtualParameter<decimal> degIPhaseOffsetParam = new VirtualParameter<decimal>("IPhaseAdj", "IPhaseAdj", 0, new VirtualRangeValidator<decimal>((decimal)-1.75, (decimal)1.749));
        private readonly VirtualParameter<decimal> degQPhaseOffsetParam = new VirtualParameter<decimal>("QPhaseAdj", "QPhaseAdj", 0, new VirtualRangeValidator<decimal>((decimal)-1.75, (decimal)1.749));
        /// <summary>
        /// The upper bound of 9.999 stays below 10, so the largest code written is 32764.
        /// </summary>
        private readonly VirtualParameter<decimal> iDacDcOffsetParam = new VirtualParameter<decimal>("IDcOffset", "IDcOffset", 0, new VirtualRangeValidator<decimal>(-10.00m, (decimal)9.999));
        private readonly VirtualParameter<decimal> qDacDcOffsetParam = new VirtualParameter<decimal>("QDcOffset", "QDcOffset", 0, new VirtualRangeValidator<decimal>(-10.00m, (decimal)9.999));
        /// <summary>
        /// These bounds are the converter's values at codes 0 and 1024; the default 20.01 is stored
        /// as code 505.
        /// </summary>
        private readonly VirtualParameter<decimal> iFSCurParam = new VirtualParameter<decimal>("IFSCurrent", "IFSCurrent", 20.01m, new VirtualRangeValidator<decimal>((decimal)8.64, (decimal)31.68));
        private readonly VirtualParameter<decimal> qFSCurParam = new VirtualParameter<decimal>("QFSCurrent", "QFSCurrent", 20.01m, new VirtualRangeValidator<decimal>((decimal)8.64, (decimal)31.68));
        /// <summary>
        /// A range of 0 to 2.046 limits writes to codes 0 through 1023.
        /// </summary>
        private readonly VirtualParameter<decimal> iAuxDacCurParam = new VirtualParameter<decimal>("IAuxCurrent", "IAuxCurrent", 0, new VirtualRangeValidator<decimal>(0, (decimal)2.046));
        private readonly VirtualParameter<decimal> qAuxDacCurParam = new VirtualParameter<decimal>("QAuxCurrent", "QAuxCurrent", 0, new VirtualRangeValidator<decimal>(0, (decimal)2.046));
        #endregion
    }
}
