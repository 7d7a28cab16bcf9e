/*
 * Runs a multi-step setup wizard for a DAC evaluation board. Each time a parameter is edited, it
 * recomputes the derived values: lane line rate, data rate, SYSREF clock, the JESD M/F/S display
 * and the DDS modulus and delta. It also enables or disables dependent fields and adds or clears
 * an out-of-range error on the NCO frequency. Initialize must run first, because it builds the
 * flat parameter list and caches the Interp, Lanes and FreqShift view models that the helpers rely
 * on. While editing, values are read from view-model ParameterValue, whereas ExecuteWizardAction
 * reads each parameter's underlying Data. ExecuteWizardAction copies that data into the "Setup"
 * sequence, computes NCO tuning words and runs the sequence under a wait cursor.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.UI.Services;
using DortaTor.Csa.Validation;
using Board.AD9162.Sequences;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Board.AD9162
{
    /// <summary>
    /// Wizard hooks for the board; only Initialize, ParameterDataChanged and ExecuteWizardAction do
    /// real work, the other interface members are pass-throughs.
    /// </summary>
    public class InitializationWizardController : IWizardController
    {
        #region Definitions

        private const long MAX_LANE_RATE = 12500000000L;
        /// <summary>
        /// The message text also serves as the key for removing the error: checkNCOFrequency and
        /// setupNCO remove only validation messages whose text equals this string, so other errors
        /// on the NCO parameter are left in place.
        /// </summary>
        private const string OUT_OF_RANGE = "NCO frequency is out of range. When DDR is enabled, 0<Fnco<Fdac, otherwise -Fdac/2<Fnco<Fdac/2.";
        private string[] LnLnRtDependentVars = { "FDAC", "Interp", "Lanes" };
        private string[] RefFreqDependentVars = { "ClkSource" };

        /// <summary>
        /// Every parameter from every wizard step in one list, built in Initialize; all id lookups
        /// in this class go through it, so no helper can run before Initialize.
        /// </summary>
        private List<WizardStepParameterViewModel> wizardParameters;

        /// <summary>
        /// Interpolation values offered to the user; they match the keys of jesdMode, so each
        /// selectable factor has a lane list.
        /// </summary>
        readonly int[] INTERPOLATION_FACTOR_FILTER = { 1, 2, 3, 4, 6, 8, 12, 16, 24 };
        /// <summary>
        /// Keyed by lane count, each entry gives the JESD M, F and S shown by updateJESDParameters;
        /// a lane count missing here, such as 5 or 7, makes that method throw.
        /// </summary>
        readonly Dictionary<byte, byte[]> jesdParameter = new Dictionary<byte, byte[]>()
            {
                { 1, new byte[] { 2, 4, 1 } }, // M, F, S
                { 2, new byte[] { 2, 2, 1 } },
                { 3, new byte[] { 2, 4, 3 } },
                { 4, new byte[] { 2, 1, 1 } },
                { 6, new byte[] { 2, 2, 3 } },
                { 8, new byte[] { 2, 1, 2 } }
            };
        /// <summary>
        /// Keyed by interpolation factor, each entry lists the lane counts allowed for it in
        /// ascending order; calculateJESDMode falls back to the first entry, so with interpolation
        /// 2 a current value of 4 lanes becomes 6.
        /// </summary>
        readonly Dictionary<int, int[]> jesdMode = new Dictionary<int, int[]>()
            {
                { 1, new int[] {8} },
                { 2, new int[] { 6, 8 } },
                { 3, new int[] { 6, 8 } },
                { 4, new int[] { 3, 4, 6, 8 } },
                { 6, new int[] { 3, 4, 6, 8 } },
                { 8, new int[] { 2, 3, 4, 6, 8 } },
                { 12, new int[] { 2, 3, 4, 6, 8 } },
                { 16, new int[] { 1, 2, 3, 4, 6, 8 } },
                { 24, new int[] { 1, 2, 3, 4, 6, 8 } }
            };

        /// <summary>
        /// These three view models are cached by Initialize and reused by calculateJESDMode,
        /// checkNCOFrequency and setupNCO.
        /// </summary>
        DeviceParameterViewModel<int> interpolationFactor = null;
        DeviceParameterViewModel<byte> lanes = null;
        DeviceParameterViewModel<decimal> ncoFrequency = null;
        #endregion

        public void Initialize(WizardViewModel wizard)
        {
            // Flattens the steps so a parameter can be found by id regardless of which page shows
            // it.
            wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();

            //disable DCValue parameter and DDS parameters. These are read-only fields
            wizardParameters.GetDeviceParameterViewModel<decimal>("DcValue").ParameterIsEnabled = false;
            wizardParameters.GetDeviceParameterViewModel<bool>("DdsEn").ParameterIsEnabled = false;
            wizardParameters.GetDeviceParameterViewModel<decimal>("FreqShift").ParameterIsEnabled = false;
            wizardParameters.GetDeviceParameterViewModel<decimal>("PhaseOffset").ParameterIsEnabled = false;
            wizardParameters.GetDeviceParameterViewModel<ulong>("DdsAccuDelt").ParameterIsEnabled = false;
            wizardParameters.GetDeviceParameterViewModel<ulong>("DdsAccuMod").ParameterIsEnabled = false;

            // filter interpolation values
            interpolationFactor = wizardParameters.GetDeviceParameterViewModel<int>("Interp");
            (interpolationFactor.Validator as DortaTor.Csa.Validation.ViewModels.EnumerationValidationViewModel<int>).ValueChoicesFilter = element => INTERPOLATION_FACTOR_FILTER.Contains(element.Value);

            //adjust JESD modes   
            lanes = wizardParameters.GetDeviceParameterViewModel<byte>("Lanes");
            if (interpolationFactor != null)
            {
                // calculateJESDMode reads both interpolationFactor and lanes, so this call must
                // stay after both lookups above.
                calculateJESDMode();
            }
            else
            {
                throw new NullReferenceException("Interpolation factor is not defined or not found in wizard!");
            }

            //keep NCO frequency accessible
            ncoFrequency = wizardParameters.GetDeviceParameterViewModel<decimal>("FreqShift");
            // The cached NCO view model is where checkNCOFrequency and setupNCO add and remove the
            // range error.
            if (ncoFrequency == null)
            {
                throw new NullReferenceException("NCO frequency parameter is not defined or not found in wizard!");
            }


        }

        public void Dispose(WizardViewModel wizard)
        {
        }

        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            string id = parameter.Id;
            // Every branch below dispatches on the id, so a change with no id is rejected before
            // any recalculation.
            if(string.IsNullOrEmpty(id))
            {
                throw new NullReferenceException("Parameter ID is null!");
            }

            // calculateJESDMode runs first because it may replace an invalid lane count; the Lanes
            // value read below is therefore the corrected one that updateRates uses.
            if (id == "FDAC" || id == "Lanes" || id == "Interp")
            {
                //Recalculate the serial line rate when the DAC frequency or lanes change
                calculateJESDMode();
                checkNCOFrequency();
                decimal fdac = wizardParameters.GetDeviceParameterViewModel<decimal>("FDAC").ParameterValue;
                int interpolation = wizardParameters.GetDeviceParameterViewModel<int>("Interp").ParameterValue;
                byte lanes = wizardParameters.GetDeviceParameterViewModel<byte>("Lanes").ParameterValue;
                // The warning covers only the open interval 6 GHz to 7 GHz; exactly 6 GHz, or 7
                // GHz and above, shows nothing here.
                if(fdac > new decimal(6000000000L) && fdac < new decimal(7000000000L))
                {
                    MessageBox.Show("WARNING: the DAC clock frequency chosen is above the guaranteed limit of the part and may not function properly.",
                        "WARNING",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
                }
                // The returned rate is discarded; the call matters for its side effects on
                // LaneLineRate, DataRate and SysrefClk.
                updateRates(fdac, interpolation, lanes);
            }

            if (id == "OpMode")
            {
                //Adjust parameter fields based on selected operation mode
                setupOperationMode();
            }

            if (id == "NcoEn")
            {
                //Allow DDS or DC settings to be uneditable when NCO enable.
                setupNCO();
                checkNCOFrequency();
            }

            // An FDAC change also passes through the first branch, so checkNCOFrequency runs
            // twice; the result does not change because each run first removes the previous
            // OUT_OF_RANGE message. updateModulus then refreshes the DDS modulus and delta for the
            // new frequencies.
            if (id == "FreqShift" || id == "DdrFilterEn"||id=="FDAC")
            {
                //Verify NCO frequency settings
                checkNCOFrequency();
                updateModulus();
            }

            //If the SysrefDiv changes
            if (id == "Sysref1Div")
            {
                // The SYSREF clock depends on FDAC and the divider, so it is also refreshed from
                // updateRates when FDAC changes.
                calcSysrefClk();
            }

            // Runs after every change, whatever the id, so an unsupported lane count raises
            // ArgumentException on any edit.
            updateJESDParameters();
        }

        /// <summary>
        /// Every step is accepted; range problems are reported through parameter validation
        /// messages instead.
        /// </summary>
        public bool ValidateStep(WizardStepViewModel step)
        {
            return true;
        }

        /// <summary>
        /// No custom control is supplied for any step.
        /// </summary>
        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            // If the sequence is missing or is not the expected setup type, nothing is written or
            // run and the method reports false.
            if (wizard.Device.Sequences.TryGetSequence("Setup", out DortaTor.Csa.Evaluation.Devices.Sequences.DeviceSequenceTransaction result))
            {
                if (result is AD916xBoardSetupSequence setupSequence)
                {
                    //set up the device
                    setupSequence.Context = wizard.Device;
                    //Gather the parameters for the device setup
                    setupSequence.operationMode = wizardParameters.GetDeviceParameter<byte>("OpMode").Data;
                    // Operation mode 1 pins 8 lanes and interpolation 1 in both the data and the
                    // view model, matching what setupOperationMode enforces in the UI.
                    if (setupSequence.operationMode == 1)
                    {
                        wizardParameters.GetDeviceParameter<byte>("Lanes").Data = 0x8;
                        wizardParameters.GetDeviceParameterViewModel<byte>("Lanes").ParameterValue = 0x8;
                        wizardParameters.GetDeviceParameter<int>("Interp").Data = 1;
                        wizardParameters.GetDeviceParameterViewModel<int>("Interp").ParameterValue = 1;
                    }

                    var clocksource = wizardParameters.GetDeviceParameter<bool>("ClkSource");
                    var refFreq = wizardParameters.GetDeviceParameter<decimal>("RefFreq");
                    // If either parameter is absent, the sequence's clockSource and referenceClock
                    // are left as they were.
                    if(clocksource!=null && refFreq != null)
                    {
                        setupSequence.clockSource = clocksource.Data;
                        setupSequence.referenceClock = refFreq.Data;
                    }

                    // The step size is fixed at 10,000 rather than read from a wizard parameter.
                    setupSequence.adfStepSize = new decimal(1e4);
                    double fdac = (double)wizardParameters.GetDeviceParameter<decimal>("FDAC").Data;
                    setupSequence.Fdac = fdac;
                    setupSequence.Interp = (byte)wizardParameters.GetDeviceParameter<int>("Interp").Data;
                    setupSequence.Lanes = wizardParameters.GetDeviceParameter<byte>("Lanes").Data;
                    setupSequence.Sysref1div = wizardParameters.GetDeviceParameter<int>("Sysref1Div").Data;
                    setupSequence.SubClass = wizardParameters.GetDeviceParameter<bool>("SubClass1").Data;
                    setupSequence.dcTestData = wizardParameters.GetDeviceParameter<decimal>("DcValue").Data;
                    //Get the lane rate from the device
                    setupSequence.LaneLineRate = (double)updateRates((decimal)setupSequence.Fdac, setupSequence.Interp, setupSequence.Lanes);

                    // The lane rate above is recomputed from the values copied into the sequence;
                    // that call also rewrites LaneLineRate, DataRate and SysrefClk in the view
                    // models.
                    bool NcoEnable = wizardParameters.GetDeviceParameter<bool>("NcoEn").Data;
                    bool ddsEnable = wizardParameters.GetDeviceParameter<bool>("DdsEn").Data;
                    setupSequence.ncoEN = NcoEnable;
                    setupSequence.ncoDDSEN = ddsEnable;

                    if (NcoEnable)
                    {
                        decimal fdaciq = wizardParameters.GetDeviceParameter<decimal>("FreqShift").Data;
                        // With DDS on, the modulus and delta carry the fractional remainder that
                        // the 48-bit FTW alone cannot represent; see ncoParameterCal for a worked
                        // example.
                        if (ddsEnable)
                        {
                            ulong ddsMod = 0;
                            ulong ddsDelt = 0;
                            setupSequence.ncoFTW = ncoParameterCal(fdaciq, (decimal)fdac, ref ddsMod, ref ddsDelt);
                            setupSequence.ncoMOD = ddsMod;
                            setupSequence.ncoDEL = ddsDelt;

                            //NCO frequency should be (ncoFTW + ncoDEL/ncoMOD)*Fdac/2^48
                        }
                        else
                        {
                            //NCO frequency should be ncoFTW*Fdac/2^48
                            setupSequence.ncoFTW = ncoParameterCal(fdaciq, (decimal)fdac);
                        }
                    }

                    setupSequence.ncoPhaseOffset = wizardParameters.GetDeviceParameter<decimal>("PhaseOffset").Data;

                    setupSequence.inverseSincEnable = wizardParameters.GetDeviceParameter<bool>("InvSincEn").Data;
                    setupSequence.ddrFilterEnable = wizardParameters.GetDeviceParameter<bool>("DdrFilterEn").Data;
                    setupSequence.FilterBandWidth = wizardParameters.GetDeviceParameter<bool>("FilterBandWidth").Data;

                    setupSequence.decodeMode = wizardParameters.GetDeviceParameter<int>("DecMode").Data;
                    setupSequence.ClkCrsCtrl = wizardParameters.GetDeviceParameter<byte>("clk_crs_adj").Data;
                    // The explicit BigInteger-to-byte conversion throws OverflowException if the
                    // stored value is outside 0 to 255.
                    setupSequence.ClkDutyCycle = (byte)wizardParameters.GetDeviceParameter<System.Numerics.BigInteger>("clk_duty_prg").Data;
                    setupSequence.ClkPhase = wizardParameters.GetDeviceParameter<byte>("clk_phase_tune").Data;

                    // The using block restores the cursor even if Execute or TryThrow throws.
                    using (new WaitCursor())
                    {
                        setupSequence.Command.Execute(null);
                        setupSequence.TryThrow();
                    }

                    return true;
                }
            }
            return false;
        }

        #region utility
        /// <summary>
        /// Computes the serial lane rate as Fdac / interpolation / lanes * 40 and publishes it
        /// together with the data rate and SYSREF clock.
        /// </summary>
        private decimal updateRates(decimal fdac, int interpolation, byte lanes)
        {
            decimal laneLineRate;
            //Special exception when interpolation = 1.
            int iv = interpolation;
            // Interpolation 1 is computed as if it were 2; interpolation 0 returns zero without
            // updating any display.
            if (interpolation == 0x1)
            {
                iv = 2;
            }
            else if (interpolation == 0x0)
            {
                return decimal.Zero;
            }

            // Example: Fdac 5 GHz, interpolation 2, 8 lanes gives 5e9 / 2 / 8 * 320 / 8 = 12.5
            // Gbps; interpolation 1 with the same inputs gives the same value because iv is 2. A
            // lane count of 0 makes this decimal division throw DivideByZeroException.
            laneLineRate = fdac / iv / lanes * 320 / 8;

            wizardParameters.GetDeviceParameterViewModel<decimal>("LaneLineRate").ParameterValue = laneLineRate;
            // The data rate uses the real interpolation, so with interpolation 1 it equals Fdac.
            wizardParameters.GetDeviceParameterViewModel<decimal>("DataRate").ParameterValue = fdac / interpolation;

            calcSysrefClk();

            return laneLineRate;
        }

        private void setupOperationMode()
        {
            byte opMode = wizardParameters.GetDeviceParameterViewModel<byte>("OpMode").ParameterValue;
            // Mode 1 fixes interpolation 1 and 8 lanes, locks them and SubClass1, unlocks the DC
            // value and hides the lane rate; any other mode unlocks and shows them again and locks
            // the DC value.
            if (opMode == 1)
            {
                //DCD mode
                wizardParameters.GetDeviceParameter<int>("Interp").Data = 1;
                wizardParameters.GetDeviceParameterViewModel<int>("Interp").ParameterIsEnabled = false;
                wizardParameters.GetDeviceParameter<byte>("Lanes").Data = 0x8;
                wizardParameters.GetDeviceParameterViewModel<byte>("Lanes").ParameterIsEnabled = false;
                wizardParameters.GetDeviceParameterViewModel<bool>("SubClass1").ParameterIsEnabled = false;
                wizardParameters.GetDeviceParameterViewModel<decimal>("DcValue").ParameterIsEnabled = true;
                wizardParameters.GetWizardParameter("LaneLineRate").IsHidden = true;
            }
            else
            {
                wizardParameters.GetDeviceParameterViewModel<int>("Interp").ParameterIsEnabled = true;
                wizardParameters.GetDeviceParameterViewModel<byte>("Lanes").ParameterIsEnabled = true;
                wizardParameters.GetDeviceParameterViewModel<bool>("SubClass1").ParameterIsEnabled = true;
                wizardParameters.GetDeviceParameterViewModel<decimal>("DcValue").ParameterIsEnabled = false;
                wizardParameters.GetDeviceParameterViewModel<decimal>("LaneLineRate").ParameterIsEnabled = true;
                wizardParameters.GetWizardParameter("LaneLineRate").IsHidden = false;
            }
        }

        private void setupNCO()
        {
            bool NcoEnable = wizardParameters.GetDeviceParameterViewModel<bool>("NcoEn").ParameterValue;
            // Enabling the NCO unlocks DDS, frequency and phase; disabling also forces DdsEn off,
            // so a DDS setting cannot stay active without the NCO.
            if (NcoEnable)
            {
                wizardParameters.GetDeviceParameterViewModel<bool>("DdsEn").ParameterIsEnabled = true;
                wizardParameters.GetDeviceParameterViewModel<decimal>("FreqShift").ParameterIsEnabled = true;
                wizardParameters.GetDeviceParameterViewModel<decimal>("PhaseOffset").ParameterIsEnabled = true;
            }
            else
            {
                wizardParameters.GetDeviceParameterViewModel<bool>("DdsEn").ParameterValue = false;
                wizardParameters.GetDeviceParameterViewModel<bool>("DdsEn").ParameterIsEnabled = false;
                wizardParameters.GetDeviceParameterViewModel<decimal>("FreqShift").ParameterIsEnabled = false;
                wizardParameters.GetDeviceParameterViewModel<decimal>("PhaseOffset").ParameterIsEnabled = false;
                //clear the error. any number is allowed
                ncoFrequency.Validation.ValidationMessages.Where((ValidationMessage m) => m.Message == OUT_OF_RANGE).ToList().ForEach((ValidationMessage m) =>
                { ncoFrequency.Validation.RemoveMessage(m); });
            }
        }

        /// <summary>
        /// Keeps at most one OUT_OF_RANGE error on the NCO frequency: it removes any existing copy,
        /// then adds one back only if the current value fails the range check. It runs whether or
        /// not the NCO is enabled.
        /// </summary>
        private void checkNCOFrequency()
        {
            //Assume NCO is enabled
            decimal Fdac = wizardParameters.GetDeviceParameterViewModel<decimal>("FDAC").ParameterValue;
            decimal NcoFreq = wizardParameters.GetDeviceParameterViewModel<decimal>("FreqShift").ParameterValue;
            try
            {
                //clear the errors
                ncoFrequency.Validation.ValidationMessages.Where((ValidationMessage m) => m.Message == OUT_OF_RANGE).ToList().ForEach((ValidationMessage m) =>
                { ncoFrequency.Validation.RemoveMessage(m); });
            }
            catch(NullReferenceException)
            {
                // The cached view model is fetched again so that AddError below has a target.
                ncoFrequency = wizardParameters.GetDeviceParameterViewModel<decimal>("FreqShift");
            }


            if (wizardParameters.GetDeviceParameterViewModel<bool>("DdrFilterEn").ParameterValue)
            {
                // With the DDR filter on, the valid range is 0 <= Fnco < Fdac; for Fdac 6 GHz, 6
                // GHz itself fails and 5.9 GHz passes.
                if (NcoFreq < decimal.Zero || NcoFreq >= Fdac)
                {
                    //out of range, add the error to the NCO Freq parameter and do not attempt to write.
                    ncoFrequency.Validation.AddError(ncoFrequency, "ParameterValue", DortaTor.Csa.Validation.ValidationMessageCode.ValueOutOfRange, OUT_OF_RANGE);
                }
            }
            else
            {
                // Without the DDR filter the range is -Fdac/2 <= Fnco < Fdac/2; for Fdac 6 GHz, -3
                // GHz passes and +3 GHz fails.
                if (NcoFreq < -Fdac / 2 || NcoFreq >= Fdac / 2)
                {
                    //out of range, add the error to the NCO Freq parameter and do not attempt to write.
                    ncoFrequency.Validation.AddError(ncoFrequency, "ParameterValue", DortaTor.Csa.Validation.ValidationMessageCode.ValueOutOfRange, OUT_OF_RANGE);
                }
            }

        }

        private void setupDDS()
        {
            //get DDS (Enabled or not)
            if (wizardParameters.GetDeviceParameterViewModel<bool>("DdsEn").ParameterValue)
            {
                wizardParameters.GetDeviceParameterViewModel<ulong>("DdsAccuDelt").ParameterIsEnabled = true;
                wizardParameters.GetDeviceParameterViewModel<ulong>("DdsAccuMod").ParameterIsEnabled = true;
            }
            else
            {
                wizardParameters.GetDeviceParameterViewModel<ulong>("DdsAccuDelt").ParameterIsEnabled = false;
                wizardParameters.GetDeviceParameterViewModel<ulong>("DdsAccuMod").ParameterIsEnabled = false;
            }
        }

        private void calcSysrefClk()
        {
            decimal fdac = wizardParameters.GetDeviceParameterViewModel<decimal>("FDAC").ParameterValue;
            int sysref1Div = wizardParameters.GetDeviceParameterViewModel<int>("Sysref1Div").ParameterValue;
            // Example: Fdac 6 GHz with divider 2 gives 6e9 / 4 / 2 = 750 MHz; a divider of 0 makes
            // the decimal division throw DivideByZeroException.
            wizardParameters.GetDeviceParameterViewModel<decimal>("SysrefClk").ParameterValue = fdac / 4 / sysref1Div;
        }

        private void calculateJESDMode()
        {
            //Valid interplation filters {1, 2, 3, 4, 6, 8, 12, 16, 24}
            //Determine the available JESD modes based on the selected interpolation
            int iv = interpolationFactor.ParameterValue;

            // Restricting the lane enumeration through its validator limits the choices the user
            // sees to those allowed for the current interpolation.
            DortaTor.Csa.Validation.ViewModels.EnumerationValidationViewModel<byte> obj = (lanes.Validator as DortaTor.Csa.Validation.ViewModels.EnumerationValidationViewModel<byte>);
            if(jesdMode.TryGetValue(iv,out int[] lanesFilter))
            {
                obj.ValueChoicesFilter = element => lanesFilter.Contains(element.Value);
            }
            // A lane count not allowed for the new interpolation is replaced by the smallest
            // allowed one.
            if (!lanesFilter.Contains(lanes.ParameterValue))
            {
                lanes.ParameterValue = (byte)lanesFilter[0];
            }

        }

        /// <summary>
        /// Computes the 48-bit frequency tuning word floor(Fnco / Fdac * 2^48). With DDS on, it
        /// also produces a modulus and delta such that Fnco / Fdac = (FTW + delta / modulus) /
        /// 2^48, and reports the resulting frequency in outFreq.
        /// </summary>
        private ulong ncoParameterCal(decimal ncoFreqInHz, decimal fDacInHz, bool ddsEnable, ref ulong modvalue, ref ulong deltvalue, ref decimal outFreq)
        {
            //Cal NCO res
            decimal ncoRes = (decimal)Math.Pow(2, 48);

            //cal FTW
            ulong ftw = 0;
            // The DDS path requires Fnco >= 0, because the gcd reduction below works on
            // non-negative whole numbers.
            if (ddsEnable)
            {
                //if NCO frequency is negative
                if (ncoFreqInHz < decimal.Zero)
                {
                    throw new ArgumentOutOfRangeException("Bad NCO frequency! Make sure Fnco > 0!");
                }
                //find the FTW
                ftw = Convert.ToUInt64(Math.Floor(ncoFreqInHz / fDacInHz * ncoRes));

                //reduce the fraction ncoFreqInHz/fDacInHz
                System.Numerics.BigInteger gcd = System.Numerics.BigInteger.GreatestCommonDivisor(new System.Numerics.BigInteger(ncoFreqInHz), new System.Numerics.BigInteger(fDacInHz));
                try
                {
                    // Dividing by the gcd reduces Fnco/Fdac to lowest terms. For Fnco = 0 the gcd
                    // is Fdac itself, so the fraction becomes 0/1, which gives FTW 0, modulus 1
                    // and delta 0.
                    ulong numBuffer = (ulong)(ncoFreqInHz / (ulong)gcd);
                    ulong denomBuffer = (ulong)(fDacInHz / (ulong)gcd);

                    //now do G[ncoFreqInHz/(2^48*Fcnc)-FTW]
                    System.Numerics.BigInteger sub1 = new System.Numerics.BigInteger(numBuffer * Math.Pow(2, 48));
                    System.Numerics.BigInteger sub2 = new System.Numerics.BigInteger(denomBuffer) * new System.Numerics.BigInteger(ftw);
                    // sub = num * 2^48 - den * FTW is the remainder lost when FTW was floored.
                    // Example: Fnco 1 GHz and Fdac 3 GHz reduce to 1/3, FTW = 93824992236885, and
                    // sub = 281474976710656 - 281474976710655 = 1.
                    System.Numerics.BigInteger sub = sub1 - sub2;

                    // Reducing sub/den gives the smallest modulus; in the 1/3 example, gcd(1, 3) =
                    // 1, so modulus is 3 and delta is 1.
                    gcd = System.Numerics.BigInteger.GreatestCommonDivisor(sub, (System.Numerics.BigInteger)denomBuffer);
                    modvalue = Convert.ToUInt64((decimal)denomBuffer / (ulong)gcd);
                    deltvalue = (ulong)(sub / gcd);
                    //ddsMOD/48-bit*fDac
                    outFreq = (ftw + deltvalue / (decimal)modvalue) * fDacInHz / ncoRes;
                    //(ftw+ddsDelt/ddsMod)*fdac/2^48, NCOfreq closer to target freq
                }
                catch (System.OverflowException e)
                {
                    // Overflow in the ulong conversions is reported to the caller as
                    // InvalidOperationException carrying the same message.
                    throw new InvalidOperationException(e.Message);
                }
            }
            else
            {
                // Without DDS a negative Fnco is wrapped by adding Fdac; for example, Fnco =
                // -Fdac/4 gives floor(0.75 * 2^48).
                ftw = ncoFreqInHz >= decimal.Zero ? Convert.ToUInt64(Math.Floor(ncoFreqInHz / fDacInHz * ncoRes)) : Convert.ToUInt64(Math.Floor((ncoFreqInHz + fDacInHz) / fDacInHz * ncoRes));
            }
            return ftw;
        }
        //overloading for optional inputs/unused outputs
        private ulong ncoParameterCal(decimal ncoFreqInHz, decimal fDacInHz, bool ddsEnable, ref ulong modvalue, ref ulong deltvalue)
        {
            // Calls the full version and discards the achieved frequency.
            decimal dummyFreq = 0;
            return ncoParameterCal(ncoFreqInHz, fDacInHz, ddsEnable, ref modvalue, ref deltvalue, ref dummyFreq);
        }
        private ulong ncoParameterCal(decimal ncoFreqInHz, decimal fDacInHz, ref ulong modvalue, ref ulong deltvalue)
        {
            // Forces the DDS path, so a negative Fnco throws ArgumentOutOfRangeException here.
            decimal dummyFreq = 0;
            return ncoParameterCal(ncoFreqInHz, fDacInHz, true, ref modvalue, ref deltvalue, ref dummyFreq);
        }
        private ulong ncoParameterCal(decimal ncoFreqInHz, decimal fDacInHz)
        {
            // Forces the non-DDS path; only the tuning word is returned, and the mod and delta
            // stay zero.
            decimal dummyFreq = 0;
            ulong dummyValue1 = 0;
            ulong dummyValue2 = 0;
            return ncoParameterCal(ncoFreqInHz, fDacInHz, false, ref dummyValue1, ref dummyValue2, ref dummyFreq);
        }
        /// <summary>Update Modulus to optimize NCO performance
        /// </summary>
        private void updateModulus()
        {
            // With DDS on, the modulus and delta shown come from ncoParameterCal, and the tuning
            // word is discarded; with DDS off, both are shown as 0.
            bool ddsEnable = wizardParameters.GetDeviceParameterViewModel<bool>("DdsEn").ParameterValue;
            if (ddsEnable)
            {
                //do update
                decimal fDac = wizardParameters.GetDeviceParameterViewModel<decimal>("FDAC").ParameterValue;
                decimal NcoFreq = wizardParameters.GetDeviceParameterViewModel<decimal>("FreqShift").ParameterValue;
                ulong ddsMod = 0;
                ulong ddsDelt = 0;
                // A negative FreqShift with DDS on throws here, out through ParameterDataChanged.
                ulong dummyFtw = ncoParameterCal(NcoFreq, fDac, ref ddsMod, ref ddsDelt);
                wizardParameters.GetDeviceParameterViewModel<ulong>("DdsAccuMod").ParameterValue = ddsMod;
                wizardParameters.GetDeviceParameterViewModel<ulong>("DdsAccuDelt").ParameterValue = ddsDelt;
            }
            else
            {
                wizardParameters.GetDeviceParameterViewModel<ulong>("DdsAccuMod").ParameterValue = 0;
                wizardParameters.GetDeviceParameterViewModel<ulong>("DdsAccuDelt").ParameterValue = 0;
            }
        }

        private void updateJESDParameters()
        {
            //Set the JESD Parameters box to display current lane settings
            byte interp = (byte)wizardParameters.GetDeviceParameterViewModel<int>("Interp").ParameterValue;
            // The lane count selects the JESD M/F/S template, except when interpolation is 1 with
            // 8 lanes, which gets its own values.
            byte lnes = wizardParameters.GetDeviceParameterViewModel<byte>("Lanes").ParameterValue;
            byte[] jesdParams = new byte[3];

            //Special exception for interp = 1 && lanes = 8
            if (interp == 1 && lnes == 8)
            {
                //Alternate JESD settings can be used, so set the JESD params display appropriately
                wizardParameters.GetDeviceParameterViewModel<byte>("JESDParLane").ParameterValue = lnes;
                wizardParameters.GetDeviceParameterViewModel<byte>("JESDParM").ParameterValue = 1;
                wizardParameters.GetDeviceParameterViewModel<byte>("JESDParF").ParameterValue = 1;
                wizardParameters.GetDeviceParameterViewModel<byte>("JESDParS").ParameterValue = 4; //sample rate options for L=8, 4=1-4. Options for non-interp modes are fewer so this makes sense to leave it as the default for the value
            }
            else if (jesdParameter.TryGetValue(lnes, out jesdParams))
            {
                //JESD options are the same for all greater modes, use that template and add appropriate lanes to map
                wizardParameters.GetDeviceParameterViewModel<byte>("JESDParLane").ParameterValue = lnes;
                wizardParameters.GetDeviceParameterViewModel<byte>("JESDParM").ParameterValue = jesdParams[0];
                wizardParameters.GetDeviceParameterViewModel<byte>("JESDParF").ParameterValue = jesdParams[1];
                // The preallocated jesdParams array is replaced by the dictionary's entry through
                // the out parameter.
                wizardParameters.GetDeviceParameterViewModel<byte>("JESDParS").ParameterValue = jesdParams[2];
            }
            else
            {
                //Bad lanes value somehow
                throw new ArgumentException("Invalid JESD parameters! ");
            }
        }
        #endregion
    }
}
