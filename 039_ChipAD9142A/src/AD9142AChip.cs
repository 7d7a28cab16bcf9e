/*
 * Exposes user-facing settings for the chip and links each one to its register fields through
 * two-way converters: clock rates, interpolation, modulation mode, NCO frequency and phase, I/Q
 * phase, gain, DC offset and full-scale current. InitializeParameters runs three helpers in a
 * fixed order. The first adds FDac and Interp, which later bindings look up, and the NCO binding
 * reads FDac as well. Each binding has a read converter that turns register codes into display
 * units and, where given, a write converter that turns them back. Three parameters are computed
 * from other parameters and have no write converter.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Validation;
using System.Xml;
using System.Numerics;
using DortaTor.Csa.UI;

namespace Chip.AD9142A
{
    /// <summary>
    /// Device model representing an AD9142A chip.
    /// </summary>
    public sealed class AD9142AChip : StandardMemoryChip
    {
        private const string FDAC_PARAMETER_ID = "FDac";
        private const string FVCO_PARAMETER_ID = "FVco";
        private const string INTERP_PARAMETER_ID = "Interp";
        private const string DATA_RATE_PARAMETER_ID = "DataRate";
        private const string DCI_FREQ_PARAMETER_ID = "DCIFreq";
        private const string PLL_MOD_PARAMETER_ID = "PLLMod";
        private const string REF_CLK_PARAMETER_ID = "RefClk";
        private const string DELAY_TAP_PARAMETER_ID = "DelayTap";
        private const string I_FS_CUR_PARAMETER_ID = "IFSCurrent";
        private const string Q_FS_CUR_PARAMETER_ID = "QFSCurrent";
        private const string Mod_Mode_PARAMETER_ID = "ModulationMode";
        private const string I_GAIN_ADJ_PARAMETER_ID = "IGainAdj";
        private const string Q_GAIN_ADJ_PARAMETER_ID = "QGainAdj";
        private const string I_DC_OFFSET_PARAMETER_ID = "IDcOffset";
        private const string Q_DC_OFFSET_PARAMETER_ID = "QDcOffset";
        private const string IQ_PHA_ADJ_PARAMETER_ID = "IQPhaseAdj";
        private const string NCO_FTW_PARAMETER_ID = "NcoFTW";
        private const string NCO_PHA_ADJ_PARAMETER_ID = "NcoPhaseAdj";
        private const string FREQ_SHIFT_ERROR = "Frequency shift must be within +/- Fnco/2";

        // Validator
        private static int[] interpArray = new int[] { 2, 4, 8 };

        /// <summary>
        /// Accepts only 2, 4 and 8. These are the factors the Interp binding produces from
        /// INTERPOLATION_MODE codes 1 to 3.
        /// </summary>
        private static readonly IValidator<int> interpValidator =
            new VirtualEnumerationValidator<int>(interpArray);

        /// <summary>
        /// Maps the two display labels to the boolean stored in PLLMod. The default of true selects
        /// the "Manual Mode" entry.
        /// </summary>
        private static readonly IValidator<bool> pllModeValidator =
            new VirtualEnumerationValidator<bool>(new[]
            {
                new EnumerationElement<bool>("Auto Mode", false),
                new EnumerationElement<bool>("Manual Mode", true),
            });

        /// <summary>
        /// The three byte values are the ones the ModulationMode binding reads and writes. 0 and 1
        /// are copied straight into the FS/4 enable field, and 2 also sets the NCO enable field.
        /// </summary>
        private static readonly IValidator<byte> modModeValidator =
            new VirtualEnumerationValidator<byte>(new[]
            {
                new EnumerationElement<byte>("Diable NCO", 0),
                new EnumerationElement<byte>("Enable NCO", 1),
                new EnumerationElement<byte>("Fs/4 Coarse Modulation", 2),
            });

        /// <summary>
        /// Offers a combobox with codes 0 to 3, each naming how many delay cells are enabled. The
        /// parameter is added without a binding, so its value stays in this model.
        /// </summary>
        private static readonly IValidator<int> delayTapValidator =
            new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>("Diable all delay cells", 0),
                new EnumerationElement<int>("Enable 4 delay cells", 1),
                new EnumerationElement<int>("Enable 7 delay cells", 2),
                new EnumerationElement<int>("Enable 10 delay cells", 3)
            });

        // Entries that Parameters have
        private readonly VirtualParameter<decimal> fDacParam =
            new VirtualParameter<decimal>(FDAC_PARAMETER_ID, "FDac", 500e6m, new VirtualRangeValidator<decimal>(0m, 1.6e9m, 1m));

        /// <summary>
        /// Range-checked between 1030 MHz and 2070 MHz. Like PLLMod, RefClk and DelayTap, it is
        /// added without a binding.
        /// </summary>
        private readonly VirtualParameter<decimal> fVcoParam =
            new VirtualParameter<decimal>(FVCO_PARAMETER_ID, "FVco", 2000e6m, new VirtualRangeValidator<decimal>(1030e6m, 2070e6m, 1m));

        private readonly VirtualParameter<int> interpParam =
            new VirtualParameter<int>(INTERP_PARAMETER_ID, "Interp", 4, interpValidator);

        /// <summary>
        /// Has no validator because it is only ever computed, as FDac divided by Interp. The 125
        /// MHz default matches the 500 MHz and 4 defaults.
        /// </summary>
        private readonly VirtualParameter<decimal> fDataParam =
            new VirtualParameter<decimal>(DATA_RATE_PARAMETER_ID, "DataRate", 125e6m);

        /// <summary>
        /// Computed only, from the data rate and the DATA_BUS_WIDTH field. The 125 MHz default
        /// equals the data rate for a width code of 0.
        /// </summary>
        private readonly VirtualParameter<decimal> fDciParam =
            new VirtualParameter<decimal>(DCI_FREQ_PARAMETER_ID, "DCIFreq", 125e6m);

        private readonly VirtualParameter<bool> pllModeParam =
            new VirtualParameter<bool>(PLL_MOD_PARAMETER_ID, "PLLMod", true, pllModeValidator);

        private readonly VirtualParameter<decimal> fRefClkParam =
            new VirtualParameter<decimal>(REF_CLK_PARAMETER_ID, "RefClk", 125e6m, new VirtualRangeValidator<decimal>(0m, 450e6m, 1m));

        private readonly VirtualParameter<int> delayTapParam =
            new VirtualParameter<int>(DELAY_TAP_PARAMETER_ID, "DelayTap", 3, delayTapValidator, Widgets.Combobox);

        private readonly VirtualParameter<byte> modModeParam =
            new VirtualParameter<byte>(Mod_Mode_PARAMETER_ID, "ModulationMode", 0, modModeValidator);

        /// <summary>
        /// Holds the NCO frequency shift in Hz. The write converter also rejects magnitudes above
        /// half of the current FDac, which is tighter than this range whenever FDac is below 1225
        /// MHz.
        /// </summary>
        private readonly VirtualParameter<decimal> fNcoFTWParam =
            new VirtualParameter<decimal>(NCO_FTW_PARAMETER_ID, "NcoFTW", 0m, new VirtualRangeValidator<decimal>(-612.5e6m, 612.5e6m, 1m));

        /// <summary>
        /// Degrees with two decimals. 0x8000 codes span 180 degrees, so -180 maps to code -32768.
        /// </summary>
        private readonly VirtualParameter<decimal> degNcoPhaseParam =
            new VirtualParameter<decimal>(NCO_PHA_ADJ_PARAMETER_ID, "NcoPhaseAdj", 0m,
                                          new VirtualRangeValidator<decimal>(-180.00m, 179.99m, 1m));

        /// <summary>
        /// Degrees. The binding maps ±14 degrees to ±0x1000 codes.
        /// </summary>
        private readonly VirtualParameter<decimal> degIQPhaseParam =
            new VirtualParameter<decimal>(IQ_PHA_ADJ_PARAMETER_ID, "IQPhaseAdj", 0m,
                                          new VirtualRangeValidator<decimal>(-14.00m, 14.00m, 1m));

        /// <summary>
        /// Decibels relative to a gain code of 32. The upper limit of 6 dB corresponds to code 64.
        /// </summary>
        private readonly VirtualParameter<decimal> iDigGainParam =
            new VirtualParameter<decimal>(I_GAIN_ADJ_PARAMETER_ID, "IGainAdj", 0m,
                                          new VirtualRangeValidator<decimal>(decimal.MinValue, 6m, 1m));

        private readonly VirtualParameter<decimal> qDigGainParam =
            new VirtualParameter<decimal>(Q_GAIN_ADJ_PARAMETER_ID, "QGainAdj", 0m,
                                          new VirtualRangeValidator<decimal>(decimal.MinValue, 6m, 1m));

        /// <summary>
        /// The binding maps ±10 to ±0x8000 codes. The upper bound is kept just under 10.
        /// </summary>
        private readonly VirtualParameter<decimal> iDacDcOffsetParam =
            new VirtualParameter<decimal>(I_DC_OFFSET_PARAMETER_ID, "IDcOffset", 0m,
                                          new VirtualRangeValidator<decimal>(-10.00m, 9.999m, 1m));

        private readonly VirtualParameter<decimal> qDacDcOffsetParam =
            new VirtualParameter<decimal>(Q_DC_OFFSET_PARAMETER_ID, "QDcOffset", 0m,
                                          new VirtualRangeValidator<decimal>(-10.00m, 9.999m, 1m));

        /// <summary>
        /// Full-scale current in the same units as the binding's 8.64 offset and 23.04 span. Codes
        /// 0 to 1024 cover 8.64 to 31.68.
        /// </summary>
        private readonly VirtualParameter<decimal> iFSCurParam =
            new VirtualParameter<decimal>(I_FS_CUR_PARAMETER_ID, "IFSCurrent", 20.01m,
                                          new VirtualRangeValidator<decimal>(8.64m, 31.68m, 1m));

        private readonly VirtualParameter<decimal> qFSCurParam =
            new VirtualParameter<decimal>(Q_FS_CUR_PARAMETER_ID, "QFSCurrent", 20.01m,
                                          new VirtualRangeValidator<decimal>(8.64m, 31.68m, 1m));

        /// <summary>
        /// Initializes a new AD9142AChip instance.
        /// </summary>
        public AD9142AChip()
            : base(
                registerController: new RaldarenSpiExtendedRegisterController(16, 8, false, false, 0x40))
        {
        }

        #region Overrides of StandardDeviceModel

        /// <inheritdoc />
        protected override void InitializeParameters()
        {
            // Must run first: the NCO binding reads fDacParam, and this helper also fetches the
            // DATA_BUS_WIDTH field and throws if it is missing.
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
            // These lookups work only because the parameters were added on the lines just above.
            IDeviceParameter fDacRegisterParam = Parameters[fDacParam.UniqueId];
            IDeviceParameter interpRegisterParam = Parameters[interpParam.UniqueId];
            IDeviceParameter interpSPIParam = Parameters["INTERPOLATION_MODE"];
            // Read converter: a nonzero register code n becomes 2^n, for example 3 becomes 8. Code
            // 0 becomes 2. Write converter: a factor above 2 is written as its base-2 logarithm,
            // truncated to an integer, so 4 is written as 2. A factor of 2 is written as 0, so a
            // register code of 1 also reads back as 2.
            InternalParameterBindings.CreateBinding(interpParam, interpSPIParam,
                new ActionConverter((provider, consumer) =>
                {
                    int dataFromHW = provider.GetData<int>("INTERPOLATION_MODE");
                    if (dataFromHW > 0)
                    {
                        int tempValue = (int)Math.Pow(2, dataFromHW);
                        consumer.SetData<int>(interpParam.UniqueId, tempValue);
                    }
                    else
                    {
                        consumer.SetData<int>(interpParam.UniqueId, 2);
                    }

                },
                (provider, consumer) =>
                {
                    int dataFromCSA = provider.GetData<int>(interpParam.UniqueId);
                    if (dataFromCSA > 2)
                    {
                        int tempValue = (int)Math.Log(dataFromCSA, 2);
                        consumer.SetData<int>("INTERPOLATION_MODE", tempValue);
                    }
                    else
                    {
                        consumer.SetData<int>("INTERPOLATION_MODE", 0);
                    }

                }));
            // One-way binding that recomputes the data rate whenever FDac or Interp changes. For
            // example, 500 MHz with interpolation 4 gives 125 MHz. Because the write converter is
            // null, edits to DataRate are not pushed back to FDac or Interp.
            InternalParameterBindings.CreateBinding(fDataParam, new[] { fDacRegisterParam, interpRegisterParam },
                new ActionConverter(
                    (provider, consumer) =>
                    {
                        decimal fDac = provider.GetFirst<decimal>();
                        decimal interpData = provider.GetFirst<int>();
                        decimal fData = fDac / interpData;
                        consumer.SetFirst(fData);
                    },
                    null));

            IDeviceParameter dataBusWidthParam;
            IDeviceParameter fDataRegisterParam = Parameters[fDataParam.UniqueId];
            if (MemoryMap.Parameters.TryGetParameter("DATA_BUS_WIDTH", out dataBusWidthParam))
            {
                // One-way binding: the DCI frequency is the data rate multiplied by 2 raised to
                // the DATA_BUS_WIDTH code. For example, 125 MHz with code 1 gives 250 MHz, and
                // with code 0 it gives 125 MHz unchanged.
                InternalParameterBindings.CreateBinding(fDciParam,
                    new[] { fDataRegisterParam, dataBusWidthParam },
                    new ActionConverter(
                        (provider, consumer) =>
                        {
                            double dataBusValue = provider.GetFirst<int>();
                            decimal dciRatio = (decimal)Math.Pow(2, dataBusValue);
                            decimal tempDataRate = provider.GetFirst<decimal>();
                            decimal fDci = tempDataRate * dciRatio;
                            consumer.SetFirst(fDci);
                        },
                        null));
            }
            else
            {
                // Aborts parameter initialization, so the model cannot be built against a memory
                // map that lacks this field.
                throw new InvalidOperationException("Parameter Data_Bus_Width is missing.");
            }
            InternalParameters.Add(fVcoParam);

            InternalParameters.Add(pllModeParam);
            InternalParameters.Add(fRefClkParam);
            InternalParameters.Add(delayTapParam);
        }

        private void createNCOParameters()
        {
            InternalParameters.Add(modModeParam);
            IDeviceParameter ncoEnParam = Parameters.FirstOrDefault(x => x.UniqueId == "NCO_ENABLE");
            IDeviceParameter mod4enParm = Parameters.FirstOrDefault(x => x.UniqueId == "FS4_MODULATION_ENABLE");
            // Read converter: NCO enabled with the FS/4 field at 1 gives mode 2. An FS/4 field of
            // 0 gives mode 0 whatever the NCO bit is. Every other combination gives mode 1. Write
            // converter: modes 0 and 1 copy the mode into the FS/4 field and clear the NCO bit.
            // Mode 2 sets both.
            InternalParameterBindings.CreateBinding(modModeParam, new[] { ncoEnParam, mod4enParm },
                new ActionConverter(
                    (provider, consumer) =>
                    {
                        bool isnconEn = provider.GetFirst<bool>();
                        int mod4Data = provider.GetFirst<int>();
                        if (isnconEn && mod4Data == 1)
                        {
                            consumer.SetFirst<byte>(2);
                        }
                        else if (mod4Data == 0)
                        {
                            consumer.SetFirst<byte>(0);
                        }
                        else
                        {
                            consumer.SetFirst<byte>(1);
                        }
                    },
                    (provider, consumer) =>
                    {
                        byte modData = provider.GetFirst<byte>();
                        if (modData == 0 || modData == 1)
                        {
                            consumer.SetFirst<int>(modData);
                            consumer.SetFirst<bool>(false);
                        }
                        else
                        {
                            consumer.SetFirst<int>(1);
                            consumer.SetFirst<bool>(true);
                        }
                    }));
            InternalParameters.Add(fNcoFTWParam);
            IDeviceParameter ncoFtwParam = Parameters.FirstOrDefault(x => x.UniqueId == "NCO_FTW");
            // Read converter: the shift equals the tuning word times FDac divided by 2^32. With
            // FDac at 500 MHz, a word of 2^30 reads as 125 MHz.
            InternalParameterBindings.CreateBinding(fNcoFTWParam, new[] { fDacParam, ncoFtwParam },
                 new ActionConverter((provider, consumer) =>
                 {
                     decimal fDac = provider.GetFirst<decimal>();
                     BigInteger ncoData = provider.GetData<BigInteger>("NCO_FTW");
                     decimal fOut = (decimal)ncoData * fDac / (decimal)(Math.Pow(2, 32));
                     consumer.SetFirst<decimal>(fOut);
                 },
                (provider, consumer) =>
                {
                    decimal fOut = provider.GetFirst<decimal>();
                    // The limit check uses the current FDac value from the parameter itself rather
                    // than from the converter's providers. With FDac at 0, a shift of 0 passes the
                    // check and then divides by zero.
                    decimal fDac = fDacParam.Data;
                    if (Math.Abs(fOut) > fDac / 2)
                    {
                        // Thrown for any shift whose magnitude exceeds half of FDac. The NCO_FTW
                        // field is left unchanged.
                        throw new ArgumentOutOfRangeException("Frequency-shift must be within the range of -Fdac/2 to Fdac/2.");
                    }
                    else
                    {
                        // Inverse of the read formula, rounded half away from zero. With FDac at
                        // 500 MHz, -125 MHz becomes -1073741824.
                        BigInteger ncoHWData = (BigInteger)Math.Round(fOut / fDac * (decimal)(Math.Pow(2, 32)), 0, MidpointRounding.AwayFromZero);
                        consumer.SetData<BigInteger>("NCO_FTW", ncoHWData);
                    }
                }));
            InternalParameters.Add(degNcoPhaseParam);
            IDeviceParameter degNcoPhTempParam = Parameters.FirstOrDefault(x => x.UniqueId == "NCO_PHASE_OFFSET");
            // 0x8000 codes equal 180 degrees. Code 16384 reads as 90.00, and 90 writes back as
            // 16384. Both directions round half away from zero, so two-decimal values survive a
            // round trip up to one code of error.
            InternalParameterBindings.CreateBinding(degNcoPhaseParam, degNcoPhTempParam,
                new ActionConverter((provider, consumer) =>
                {
                    BigInteger hwData = provider.GetFirst<BigInteger>();
                    decimal ncoPhaseOffset = decimal.Round((decimal)hwData / 0x8000 * 180, 2, MidpointRounding.AwayFromZero);
                    consumer.SetFirst<decimal>(ncoPhaseOffset);
                },
                (provider, consumer) =>
                {
                    decimal csaData = provider.GetFirst<decimal>();
                    BigInteger phaseOffset = (BigInteger)decimal.Round(csaData / 180 * 0x8000, 0, MidpointRounding.AwayFromZero);
                    consumer.SetFirst<BigInteger>(phaseOffset);
                }));
        }

        private void createDACParameter()
        {
            InternalParameters.Add(degIQPhaseParam);
            InternalParameters.Add(iDigGainParam);
            InternalParameters.Add(qDigGainParam);
            InternalParameters.Add(iDacDcOffsetParam);
            InternalParameters.Add(qDacDcOffsetParam);
            InternalParameters.Add(iFSCurParam);
            InternalParameters.Add(qFSCurParam);
            IDeviceParameter degIQPhaseTempParam = Parameters.FirstOrDefault(x => x.UniqueId == "IQ_PHASE_ADJ");
            IDeviceParameter iDigTempGainParam = Parameters.FirstOrDefault(x => x.UniqueId == "IDAC_GAIN_ADJ");
            IDeviceParameter qDigTempGainParam = Parameters.FirstOrDefault(x => x.UniqueId == "QDAC_GAIN_ADJ");
            IDeviceParameter iDacTempOffsetParam = Parameters.FirstOrDefault(x => x.UniqueId == "IDAC_DC_OFFSET");
            IDeviceParameter qDacTempOffsetParam = Parameters.FirstOrDefault(x => x.UniqueId == "QDAC_DC_OFFSET");
            IDeviceParameter iFSCurTempParam = Parameters.FirstOrDefault(x => x.UniqueId == "IDAC_FULLSCALE_ADJUST");
            IDeviceParameter qFSCurTempParam = Parameters.FirstOrDefault(x => x.UniqueId == "QDAC_FULLSCALE_ADJUST");
            // 0x1000 codes equal 14 degrees, and reads are rounded to four decimals. For example,
            // code 2048 reads as 7.
            InternalParameterBindings.CreateBinding(degIQPhaseParam, degIQPhaseTempParam,
                new ActionConverter((provider, consumer) =>
                {
                    BigInteger hwData = provider.GetFirst<BigInteger>();
                    decimal degIQPhaseOffsetParam = (decimal)hwData / 0x1000 * 14;
                    degIQPhaseOffsetParam = decimal.Round(degIQPhaseOffsetParam, 4, MidpointRounding.AwayFromZero);
                    consumer.SetFirst<decimal>(degIQPhaseOffsetParam);
                },
                (provider, consumer) =>
                {
                    decimal csaData = provider.GetFirst<decimal>();
                    // Casting the decimal to BigInteger truncates toward zero instead of rounding.
                    // So 7 degrees writes 2048, but a value just below a code boundary drops to
                    // the lower code.
                    BigInteger ncoOffset = (BigInteger)(csaData / 14 * 0x1000);
                    consumer.SetFirst<BigInteger>(ncoOffset);
                }));
            // The same dB mapping is used for Q below. Reads are rounded to four decimals and
            // writes are rounded to the nearest code.
            InternalParameterBindings.CreateBinding(iDigGainParam, iDigTempGainParam,
                new ActionConverter((provider, consumer) =>
                {
                    double inputData = (double)provider.GetFirst<BigInteger>();
                    // Example: a code of 64 reads as 6.0206 dB after rounding to four places. A
                    // code of 0 has no logarithm, so it is shown as 0.4999, which rounds back to 0
                    // when written.
                    if (inputData < 1.0)
                    {
                        inputData = 0.4999;
                    }
                    double outputData = 20 * Math.Log10((inputData / 32));
                    outputData = Math.Round(outputData, 4, MidpointRounding.AwayFromZero);
                    consumer.SetFirst<double>(outputData);
                },
                (provider, consumer) =>
                {
                    double temData = (double)provider.GetFirst<double>();
                    // Code equals 32 times 10^(dB/20). For example, 6 dB gives 63.85, which rounds
                    // to 64, and 0 dB gives 32. A very negative dB value rounds to code 0.
                    BigInteger hwData = (BigInteger)(Math.Round((32 * Math.Pow(10, temData / 20)), MidpointRounding.AwayFromZero));
                    consumer.SetFirst<BigInteger>(hwData);
                }));
            InternalParameterBindings.CreateBinding(qDigGainParam, qDigTempGainParam,
                new ActionConverter((provider, consumer) =>
                {
                    double inputData = (double)provider.GetFirst<BigInteger>();
                    if (inputData < 1.0)
                    {
                        inputData = 0.4999;
                    }
                    double outputData = 20 * Math.Log10((inputData / 32));
                    outputData = Math.Round(outputData, 4, MidpointRounding.AwayFromZero);
                    consumer.SetFirst<double>(outputData);
                },
                (provider, consumer) =>
                {
                    double inputData = provider.GetFirst<double>();
                    BigInteger hwData = (BigInteger)(Math.Round((32 * Math.Pow(10, inputData / 20)), MidpointRounding.AwayFromZero));
                    consumer.SetFirst<BigInteger>(hwData);
                }));
            // 0x8000 codes equal 10, and reads are rounded to three decimals. For example, code
            // 16384 reads as 5.000. Writes truncate toward zero, so 5 gives 16384 and -10 gives
            // -32768. The Q binding below uses the same mapping.
            InternalParameterBindings.CreateBinding(iDacDcOffsetParam, iDacTempOffsetParam,
                 new ActionConverter((provider, consumer) =>
                 {
                     decimal inputData = (decimal)provider.GetFirst<BigInteger>();
                     decimal outputData = inputData / 0x8000 * 10;
                     outputData = decimal.Round(outputData, 3, MidpointRounding.AwayFromZero);
                     consumer.SetFirst<decimal>(outputData);
                 },
                (provider, consumer) =>
                {
                    decimal inputData = provider.GetFirst<decimal>();
                    BigInteger hwData = (BigInteger)(inputData / 10 * 0x8000);
                    consumer.SetFirst<BigInteger>(hwData);
                }));
            InternalParameterBindings.CreateBinding(qDacDcOffsetParam, qDacTempOffsetParam,
                 new ActionConverter((provider, consumer) =>
                 {
                     decimal inputData = (decimal)provider.GetFirst<BigInteger>();
                     decimal outputData = inputData / 0x8000 * 10;
                     outputData = decimal.Round(outputData, 3, MidpointRounding.AwayFromZero);
                     consumer.SetFirst<decimal>(outputData);
                 },
                (provider, consumer) =>
                {
                    decimal inputData = provider.GetFirst<decimal>();
                    BigInteger hwData = (BigInteger)(inputData / 10 * 0x8000);
                    consumer.SetFirst<BigInteger>(hwData);
                }));
            // The current is 8.64 plus the code's fraction of 1024 times 23.04. Code 0 gives 8.64
            // and code 1024 gives 31.68.
            InternalParameterBindings.CreateBinding(iFSCurParam, iFSCurTempParam,
                 new ActionConverter((provider, consumer) =>
                 {
                     decimal inputData = (decimal)provider.GetFirst<BigInteger>();
                     decimal outputData = inputData / 0x400 * 23.04m + 8.64m;
                     consumer.SetFirst<decimal>(outputData);
                 },
                (provider, consumer) =>
                {
                    decimal inputData = provider.GetFirst<decimal>();
                    // Subtracts the offset, scales by 1024 and truncates toward zero. The default
                    // of 20.01 gives 505.33, so 505 is written, which reads back as 20.0025.
                    BigInteger hwData = (BigInteger)(((inputData - 8.64m) / 23.04m) * 0x400);
                    consumer.SetFirst<BigInteger>(hwData);
                }));
            InternalParameterBindings.CreateBinding(qFSCurParam, qFSCurTempParam,
                 new ActionConverter((provider, consumer) =>
                 {
                     decimal inputData = (decimal)provider.GetFirst<BigInteger>();
                     decimal outputData = inputData / 0x400 * 23.04m + 8.64m;
                     consumer.SetFirst<decimal>(outputData);
                 },
                (provider, consumer) =>
                {
                    decimal inputData = provider.GetFirst<decimal>();
                    BigInteger hwData = (BigInteger)(((inputData - 8.64m) / 23.04m) * 0x400);
                    consumer.SetFirst<BigInteger>(hwData);
                }));
        }
        #endregion
    }
}
