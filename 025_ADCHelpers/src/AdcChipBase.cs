using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Windows;

using DortaTor.Csa;
using DortaTor.Csa.Classes;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.MemoryMap;

namespace ADC.Helpers
{
    /// <summary>
    /// Base class for chip classes containing device parameters and chip functions
    /// that are common to all chips.
    /// </summary>
    public class AdcChipBase : StandardCaptureChipEx
    {
        private readonly Jesd204BSubDevice jesd204BInterface;
        private IDeviceParameter<int> chipDecimationRatio;
        private IDeviceParameter<decimal> fsParameter;
        protected IDeviceParameter<int> chipAppMode;
        private IDeviceParameter<int> chipIOnly;
        private IDeviceParameter<string> ddcValidationResult;
        private IDeviceParameter<string> jesdValidationResult;
        protected VirtualParameter<int> speedGrade;
        protected VirtualParameter<string> fpgaName;

        public IDeviceParameterCollection JesdParameters => Jesd204BInterface.Parameters;
        public string DdcValidationResult {
            get { return this.ddcValidationResult.Data; }
            set { this.ddcValidationResult.Data = value; }
        }
        public string JesdValidationResult {
            get { return this.jesdValidationResult.Data; }
            set { this.jesdValidationResult.Data = value; }
        }

        /// <summary>
        /// Initializes a new instance of the AdcChipBase class
        /// </summary>
        public AdcChipBase(IAnalyzerFactory factory)
            : base(factory, new RaldarenSpiRegisterController()) // constructing the chip with standard SPI protocol
        {
            this.jesd204BInterface = new Jesd204BSubDevice();
            this.jesd204BInterface.SubDeviceName = "Jesd204BInterface";
            this.AddChild(this.jesd204BInterface);
        }

        protected Jesd204BSubDevice Jesd204BInterface => jesd204BInterface;

        /// <summary>
        /// Adds capture parameters common to all ADC's
        /// </summary>
        protected override void InitializeCaptureParameters()
        {
            // ----------------------
            // Control parameters
            // ----------------------

            InitializeControlParameters();

            // ----------------------
            // Capture parameters
            // ----------------------
            GlobalCaptureSettings.SetDefaultValue("samplefreq", ((IDeviceParameter<decimal>)Parameters[VirtualParameterPrefix + "Fout"]).Data);
            GlobalCaptureSettings.SetDefaultValue("samplecount", ChipProperties.Cap_SampleCount);
            GlobalCaptureSettings.SetDefaultValue("bytespersample", ChipProperties.Cap_BytesPerSample);
            GlobalCaptureSettings.SetDefaultValue("resolution", ChipProperties.Cap_Resolution);
            GlobalCaptureSettings.SetDefaultValue("updatemode", ChipProperties.Cap_UpdateMode);
            GlobalCaptureSettings.SetDefaultValue("displayunits", ChipProperties.Cap_Units);
            GlobalCaptureSettings.SetDefaultValue("displayscale", ChipProperties.Cap_DisplayScale);
            GlobalCaptureSettings.SetDefaultValue("encoding", ChipProperties.Cap_Encoding);
            // This repeats the resolution default set above with the same value.
            GlobalCaptureSettings.SetDefaultValue("resolution", ChipProperties.Cap_Resolution);
            GlobalCaptureSettings.SetDefaultValue("bitoffset", 0);

            // Determine the capture process techniques required of this chip.
            ChannelConfiguration.UseGlobalCaptureParameters = ChipProperties.Cap_UseGlobalCaptureParameters;
            ChannelConfiguration.AutoSequence = ChipProperties.Cap_AutoSequence;
            ChannelConfiguration.Interleaved = ChipProperties.Cap_Interleaved;
            ChannelConfiguration.UseParallelCapture = ChipProperties.Cap_UseParallelCapture;
        }

        private void InitializeControlParameters()
        {
            // ----------------------
            // Create Virtual params to capture information about the fpga and its speed grade.
            // ----------------------

            fpgaName = CreateVirtualParameter<string>("fpgaName", "fpgaName", "");
            speedGrade = CreateVirtualParameter<int>("speedGrade", "speedGrade", ChipProperties.DefaultSpeedGrade);

            // ----------------------
            // Chip parameters used by the bindings below
            // ----------------------
            chipAppMode = Parameters["chip_app_mode"] as IDeviceParameter<int>;
            chipIOnly = Parameters["chip_i_only"] as IDeviceParameter<int>;
            chipDecimationRatio = Parameters["chip_dec_ratio"] as IDeviceParameter<int>;

            // ----------------------
            // Create Virtual Parameters or Parameter Wrappers
            // ----------------------
            CreateDDCParameters();
            // The order matters: the global parameters create Fs, which the NCO and JESD bindings
            // read, and they read speedGrade and chipAppMode, which are assigned above.
            CreateGlobalParameters();
            CreateNcoFrequencyParameters();
            CreatePowerdowns();
            CreateJesdParameters();
            CreateWizardParameters();
            createJESDLinkStatusParameter();

            CreateVirtualParameter("min", "min", 100m);
            CreateVirtualParameter("max", "max", 900m);
            CreateVirtualParameter("minWarn", "minWarn", 800m);
            CreateVirtualParameter("maxWarn", "maxWarn", 900m);
            CreateVirtualParameterRange("selector", "selector", 500m, 0m, 1000m, 100m);

            // Refreshes every binding once so that the values derived from the initial register
            // and virtual parameter values exist before use.
            InternalParameterBindings.RefreshBindings();
        }

        /// <summary>
        /// Setting up the decimation select parameter for each DDC in the system.
        /// 
        /// Each selection is looked up in the decimation table of its DDC, which maps it to the
        /// DDC select registers and the complex to real setting.
        /// </summary>
        private void CreateDDCParameters()
        {
            //Loop through the number of DDC's in the chip
            for (int ddcNum = 0; ddcNum < ChipProperties.TotalDDCs; ddcNum++)
            {

                // ----------------------
                // Select the validator, match string
                // ----------------------

                IEnumerable<DecimationFilterSettings> enabled_lut = DecimationTableValidatorProvider.GetTable(ddcNum);
                VirtualEnumerationValidator<int> decimationValidator = DecimationTableValidatorProvider.GetValidator(ddcNum);

                // ----------------------
                // Setup the VirtualParameter
                // ----------------------

                string decimationId = string.Format("decimation_select_ddc{0}", ddcNum);
                VirtualParameter < int > decimationSelect = CreateVirtualParameter(decimationId, decimationId, 0, 
                    decimationValidator, Widgets.Numeric);

                // ----------------------
                // Register bindings
                // ----------------------

                var dec_sel1 = Parameters[string.Format("ddc_{0}_dec_sel", ddcNum)] as IDeviceParameter<int>;
                var dec_sel2 = Parameters[string.Format("ddc_{0}_dec_sel2", ddcNum)] as IDeviceParameter<int>;
                var c2r = Parameters[string.Format("ddc_{0}_c2r_en", ddcNum)] as IDeviceParameter<int>;

                //bind the decimation setting to the register /////////////////////////////////////////////
                InternalParameterBindings.CreateBinding(
                    new[] { dec_sel1, dec_sel2, c2r }, decimationSelect, new ActionConverter(
                        (source, target) => {
                            // FirstOrDefault on a table with no matching Index yields the default
                            // entry, whose Name is null; the registers are then left as they were.
                            var data = enabled_lut.FirstOrDefault(r => r.Index == decimationSelect.Data);
                            if (data.Name != null)
                            {
                                dec_sel1.Data = data.DecimationSelection1;
                                dec_sel2.Data = data.DecimationSelection2;
                                c2r.Data = data.ComplexToReal ? 1 : 0;
                            }
                        }, (source, target) => {
                            // Entries with a first select below 7 are fully identified by that
                            // select plus the complex to real flag; the second select is ignored
                            // for them.
                            var data = enabled_lut.Where(x => { return ((x.DecimationSelection1 < 7) && x.DecimationSelection1 == dec_sel1.Data) ? true : false; }).FirstOrDefault(x => { return x.ComplexToReal == (c2r.Data == 1); });
                            // A first select of 7 means the second select also takes part in the
                            // match, so those entries are tried only when the first search finds
                            // nothing.
                            if (data.Name == null) //If no match was found, check the entries that also use the second select
                            {
                                data = enabled_lut.Where(x => { return (x.DecimationSelection1 == 7 && x.DecimationSelection1 == dec_sel1.Data && x.DecimationSelection2 == dec_sel2.Data) ? true : false; }).FirstOrDefault(x => { return x.ComplexToReal == (c2r.Data == 1); });
                            }
                            // When the register combination matches no table entry the decimation
                            // selection keeps its previous value, so reading back never sets an
                            // index the table lacks.
                            if (data.Name != null)
                            {
                                decimationSelect.Data = data.Index;
                            }
                        }
                    )
                );
            }
        }

        /// <summary>
        /// Creating the global parameters common to all ADC's: the sample rate, the PLL status,
        /// the clock input and the DDC usage.
        /// </summary>
        private void CreateGlobalParameters()
        {
            decimal max_rate = 2700000000;
            // The minimum rate depends on the speed grade only at the moment this method runs; it
            // is not rebound if the speed grade changes later. Speed grade 625 gives 1.2 GHz and
            // any other grade gives 1.9 GHz.
            decimal min_rate = null != this.speedGrade && 625 == this.speedGrade.Data ? 1200000000 : 1900000000;

            CreateVirtualParameter("MinRate", "MinRate", min_rate);
            CreateVirtualParameter("MaxRate", "MaxRate", max_rate);

            //Control the ADC sample clock.  This should be the only way to set the sample rate of the ADC.  All other
            //frequencies should be derived from it.
            this.fsParameter = CreateVirtualParameter("Fs", "Fs", this.speedGrade.Data * 1000000m);

            VirtualParameter<bool> pllStatusParameter = CreateVirtualParameter("PLL Locked", "PLL Locked", false);
            VirtualParameter<bool> pllLossOfLockParameter = CreateVirtualParameter("PLL Lock Lost", "PLL Lock Lost", false);

            //PLL Status Register
            IRegister pllLockedRegister = MemoryMap.RegisterMaps.SelectMany(rm => rm.Registers)
                .First(r => r.Address == 0x056F);
            RegisterDeviceParameter pllStatusRegisterParameter = new RegisterDeviceParameter(pllLockedRegister);

            CreateForwardBinding(pllStatusParameter, pllStatusRegisterParameter, (source, target) => {
                // Bit 7 of the PLL status register is read as the locked flag.
                pllStatusParameter.Data = (pllStatusRegisterParameter.Data & 0x80) != 0;
            });

            CreateForwardBinding(pllLossOfLockParameter, pllStatusRegisterParameter, (source, target) => {
                // Bit 3 of the same register is read as the loss of lock flag.
                pllLossOfLockParameter.Data = (pllStatusRegisterParameter.Data & 0x08) != 0;
            });


            this.CreateTargetVirtualParameter("Fs/2", "Fs/2", 0m, this.fsParameter, (source, target) =>
                                                                                        target.SetFirst(source.GetFirst<decimal>() / 2.0m));

            this.CreateTargetVirtualParameter("Fs/4", "Fs/4", 0m, this.fsParameter, (source, target) =>
                                                                                        target.SetFirst(source.GetFirst<decimal>() / 4.0m));

            this.CreateTargetVirtualParameter("Fs/8", "Fs/8", 0m, this.fsParameter, (source, target) =>
                                                                                        target.SetFirst(source.GetFirst<decimal>() / 8.0m));

            //-------------Configure the Clock Input---------
            IDeviceParameter<int> clkdiv = Parameters.First(p => p.UniqueId == "clkdiv_ratio") as IDeviceParameter<int>;
            // The initial clock input is Fs divided by the ratio decoded from the clkdiv_ratio
            // register field.
            decimal initialClkRate = this.fsParameter.Data / ParameterCalculations.ClockDivRatio(clkdiv.Data);
            var clk = CreateVirtualParameter("Clock Input", "ClockInput", initialClkRate);

            //Virtual param that causes the front panel wizard to reload
            CreateVirtualParameter("Reload Wizard", "reload_wizard", false);

            // Once bound, the clock input follows the speed grade in MHz rather than the divided
            // rate computed above.
            CreateForwardBinding(clk, speedGrade, 
                (provider, consumer) => {
                    decimal newRate = this.speedGrade.Data * 1000000m;
                    clk.Data = newRate;
                });
            //------------------------------------------------

            var enableList = new VirtualEnumerationValidator<bool>(new[] { new EnumerationElement<bool>("On", true), new EnumerationElement<bool>("Off", false) });
            VirtualParameter<bool> fullBandwidthMode = CreateVirtualParameter("FullBandwidthMode (readonly)", "FullBandwidthMode", false, enableList, Widgets.Numeric);
            // Application mode 0 is shown as full bandwidth mode, and any other mode is shown as
            // DDC operation.
            CreateForwardBinding(fullBandwidthMode,  this.chipAppMode, (source, target) => {
                target.SetFirst(source.GetFirst<int>() == 0);                
            });

            // The C2R selectors are sorted by id so that Take(n) selects DDC 0 to n-1. With ten or
            // more DDCs the string order would put ddc_10 before ddc_2.
            IEnumerable<string> c2EnableIds = Enumerable.Range(0, ChipProperties.TotalDDCs).Select(n => string.Format("ddc_{0}_c2r_en", n));
            var c2Selectors = Parameters.Where(p => c2EnableIds.Contains(p.UniqueId, StringComparer.OrdinalIgnoreCase))
                .OfType<IDeviceParameter<int>>().OrderBy(p => p.UniqueId.ToLower()).ToArray();
            InternalParameterBindings.CreateBinding(chipIOnly, c2Selectors.Concat(new[] { chipAppMode }),
                new ActionConverter((source, target) => {
                    // this is the number of DDC's that are configured to be in use
                    int numDDCsInUse = ParameterCalculations.NumberOfDdcs(chipAppMode.Data);

                    var c2IsConfiguredApppropriately = c2Selectors.Take(numDDCsInUse);
                    // I-only is set only when at least one DDC is in use and every DDC in use has
                    // C2R enabled. With zero DDCs in use it is cleared.
                    bool iOnlyEnabled = (numDDCsInUse > 0) && c2IsConfiguredApppropriately.Take(numDDCsInUse).All(s => s.Data == 1);
                    
                    chipIOnly.Data = iOnlyEnabled ? 1 : 0;

                }, null));

            // Bandwidth parameter for each DDC
            for (int i = 0; i< ChipProperties.TotalDDCs; i++)
            {
                string bandwidthPerDDC = string.Format("ddc_{0}_bandwidth", i);
                CreateVirtualParameter(bandwidthPerDDC, bandwidthPerDDC, 0m);
            }
        }

        /// <summary>
        /// Adding the JESD params to the chip.
        /// </summary>
        private void CreateJesdParameters()
        {
            // ---------------------
            // Data Rate Parameters
            // ---------------------
            var fout = CreateVirtualParameter("Fout", "Fout", 0m);

            //The Fout is the throughput after decimation, derived from the Fs
            InternalParameterBindings.CreateBinding(fout, new IDeviceParameter[] { fsParameter, chipDecimationRatio }, new ActionConverter((source, target) =>
            {
                // The register value is decoded into an actual decimation ratio before dividing.
                // For example, Fs = 3 GHz with a ratio of 4 gives Fout = 750 MHz.
                decimal r_dec = ParameterCalculations.ConvertParameterToChipDecRatio(chipDecimationRatio.Data);
                target.SetFirst(fsParameter.Data/r_dec);
            }, null));

            // --- Link Speed ---
            VirtualParameter<decimal> laneLineRate = CreateVirtualParameterRange("LaneLineRate", "LaneLineRate", ChipProperties.InitLaneRate, ChipProperties.MinLaneRate, ChipProperties.MaxLaneRate, ChipProperties.IncrementLaneRate);

            CreateVirtualParameter("RefClock", "RefClock", 0m);

            CreateVirtualParameterEnum("Jesd_params_valid", "Jesd_params_valid", "Valid",
                new[] { new EnumerationElement<string>("Valid", "Valid"), new EnumerationElement<string>("No FPGA Support", "No FPGA Support"), new EnumerationElement<string>("Unsupported", "Unsupported") });

            CreateVirtualParameterEnum("DDC_params_valid", "DDC_params_valid", "Valid",
                new[] { new EnumerationElement<string>("Valid", "Valid"), new EnumerationElement<string>("DDC 0 decimation is an invalid match combination", "DDC 0 decimation is an invalid match combination"), new EnumerationElement<string>("DDC 1 decimation is an invalid match combination", "DDC 1 decimation is an invalid match combination"), new EnumerationElement<string>("DDC 2 decimation is an invalid match combination", "DDC 2 decimation is an invalid match combination"), new EnumerationElement<string>("DDC 3 decimation is an invalid match combination", "DDC 3 decimation is an invalid match combination") });

            ddcValidationResult = CreateVirtualParameter("DDC Validation", "DDC_Validation_Result", "Valid");
            jesdValidationResult = CreateVirtualParameter("JESD Validation", "Jesd_Validation_Result", "Valid");

            var jesdMConverterCount = new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>("1 Converter (Channel A)", 0),
                new EnumerationElement<int>("2 Converters (Channel A + B)", 1)
            });

            /* metadata for M */
            var jesdMVirtConvertersCount = new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>("1 Virtual Converter", 0),
                new EnumerationElement<int>("2 Virtual Converters", 1),
                new EnumerationElement<int>("4 Virtual Converters", 3),
                new EnumerationElement<int>("8 Virtual Converters", 7)
            });
            // The stored value is an encoded index in which 0 means one converter and 1 means two,
            // and the default of 1 selects two converters.
            VirtualParameter<int> jesd_m_adc = CreateVirtualParameter("(M) Converters", "jtx_m_cfg_adc", 1, jesdMConverterCount, Widgets.Numeric);
            CreateVirtualParameter("(M) Virtual Converters", "jtx_m_cfg_ddc", 1, jesdMVirtConvertersCount, Widgets.Dropdown);

            VirtualParameter<string> boardName = CreateVirtualParameter<string>("FPGA_Board_Name", "FPGA_Board_Name", "");

            var jesdLValidator = new EnumerationElement<int>[] {
                new EnumerationElement<int>("L = 1", 0),
                new EnumerationElement<int>("L = 2", 1),
                new EnumerationElement<int>("L = 3", 2),
                new EnumerationElement<int>("L = 4", 3),
                new EnumerationElement<int>("L = 8", 7),
            };

            // The L value is stored as lanes minus one, so the default of 7 means eight lanes.
            // This value is bound directly to jtx_l_cfg.
            VirtualParameter<int> jesd_l_adc = CreateVirtualParameterEnum("(L) Lanes", "jtx_l_adc", 7, jesdLValidator, Widgets.Numeric);
            var hardware_l = Parameters["jtx_l_cfg"];
            CreateBinding<int>(hardware_l, jesd_l_adc);
            var jesdS_Validator = new EnumerationElement<byte>[] {
                new EnumerationElement<byte>("S = 1", 1),
                new EnumerationElement<byte>("S = 2", 2),
                new EnumerationElement<byte>("S = 4", 4),
                new EnumerationElement<byte>("S = 8", 8)};

            CreateVirtualParameterEnum("(S) Samp/Conv/Frame", "jtx_s_adc", (byte)1, jesdS_Validator, Widgets.LockedTextbox);

            var jesdHD_Validator = new EnumerationElement<byte>[] {
                new EnumerationElement<byte>("HD = 0 (disabled)", 0),
                new EnumerationElement<byte>("HD = 1 (enabled)", 1)
            };

            CreateVirtualParameterEnum("(HD) High Density Mode", "jtx_hd_adc", (byte)0, jesdHD_Validator, Widgets.LockedTextbox);

            /* the lane rate limit depends on the connected FPGA board */
            CreateForwardBinding(laneLineRate, fpgaName, (provider, consumer) => {
                string fpga_name = provider.GetFirst<string>();
                boardName.SetData(DeviceDataLevel.Value, fpga_name);
                // An ADS7 board limits lanes to 12.5 Gbps and forces one converter. The flags make
                // the converter count happen once; the limit follows each change of name.
                if (fpga_name.StartsWith("ADS7"))
                {
                    ChipProperties.MaxLaneRate = 12500000000m;
                    laneLineRate.SetValidatorRange(ChipProperties.MinLaneRate, ChipProperties.MaxLaneRate);
                    if (!ADS7Connected)
                    {
                        ADS7Connected = true;
                        // jesd_m_adc is created just above in this method, so this check guards
                        // only against a null returned by the creator.
                        if (jesd_m_adc != null)
                        {
                            jesd_m_adc.Data = 0;
                        }
                    }
                }
                else if (fpga_name.StartsWith("ADS8"))
                {
                    ChipProperties.MaxLaneRate = 15000000000m;
                    laneLineRate.SetValidatorRange(ChipProperties.MinLaneRate, ChipProperties.MaxLaneRate);
                    if (!ADS8Connected)
                    {
                        ADS8Connected = true;
                    }
                }
            });
        }

        /// <summary>
        /// Setting up the different NCO accumulator parameters for each DDC in the system.  This
        /// includes how to convert from the NCO freq virtual parameter into FTW's.
        /// </summary>
        private void CreateNcoFrequencyParameters()
        {
            decimal ftwScale = ChipProperties.FtwScale;

            for (int i = 0; i < ChipProperties.TotalDDCs; i++)
            {
                var ncoFrequencyParam = CreateVirtualParameter(
                    string.Format("DDC {0} NCO Frequency", i),
                    string.Format("ddc_{0}_nco_freq", i), 
                    0m,
                    Widgets.Textbox);

                IDeviceParameter phaseIncParameter;
                // A chip without a phase increment register for this DDC still gets the frequency
                // parameter, but the parameter has no binding.
                MemoryMap.Parameters.TryGetParameter(string.Format("ddc_{0}_phase_inc", i), out phaseIncParameter);

                if (null != phaseIncParameter)
                {
                    InternalParameterBindings.CreateBinding(ncoFrequencyParam, new[] { phaseIncParameter, this.fsParameter }, new ActionConverter((provider, consumer) =>
                    {
                        decimal fs = this.fsParameter.Data;
                        // Phase increment to frequency: f = FTW * Fs / FtwScale. For example, FTW
                        // = FtwScale / 4 at Fs = 2.5 GHz gives 625 MHz.
                        decimal frequency = (decimal)provider.GetFirst<BigInteger>() * fs / ftwScale;
                        consumer.SetFirst(frequency);
                    }, (provider, consumer) =>
                    {
                        //Check bounds on the requested frequency
                        decimal fs = this.fsParameter.Data;
                        decimal frequency = provider.GetFirst<decimal>();

                        // The accepted range is half open, so -Fs/2 is accepted while +Fs/2 is
                        // rejected; with Fs = 3 GHz a request of exactly 1.5 GHz throws.
                        if (frequency < -fs / 2 || frequency >= fs / 2)
                        {
                            throw new ArgumentOutOfRangeException("NCO frequency out of range. Must be -fs/2 <= Fnco < fs/2.");
                        }

                        //convert the frequency to an FTW and set the phase increment register with it
                        BigInteger ftw = (BigInteger)Math.Round(frequency * ftwScale / fs, MidpointRounding.AwayFromZero);

                        consumer.SetFirst(ftw);
                    }));
                }
            }
        }

        /// <summary>
        /// DDC's can be powered down if they are not used.
        /// These parameters are virtual parameters, they don't actually refer to a register on the device;
        /// they follow the number of DDC's in use and enable the C2R parameter of their DDC.
        /// </summary>
        private void CreatePowerdowns()
        {
            // ----------------------
            //  DDC Powerdowns
            // ----------------------
            for (int i = 0; i < ChipProperties.TotalDDCs; i++)
            {
                // The powerdown parameter name comes from the chip properties mask, so each chip
                // can use its own naming.
                string ctrl = ChipProperties.DdcPowerdownNameMask(i);

                VirtualParameter<bool> ddcPowerDown = CreateVirtualParameter(ctrl, ctrl, false);

                // capture the ddc index in a local variable that we capture with an anonymous method
                int ddcIndex = i;
                CreateForwardBinding(ddcPowerDown, chipAppMode, (source, target) =>
                {
                    // the associated DeviceParameterEnable should be enabled if the number of DDCs in use is
                    // greater than the index of the associated ddc powerdown
                    var enable = ParameterCalculations.NumberOfDdcs(source.GetFirst<int>()) > ddcIndex;
                    target.SetFirst<bool>(enable);
                });
                var pd_en = EnableHierarchy.AddEnable(null, ddcPowerDown);
                // now for each DDC add an enable for the C2R params
                IDeviceParameter enableParameter;
                if (MemoryMap.Parameters.TryGetParameter(string.Format("ddc_{0}_c2r_en", i), out enableParameter))
                {
                    // Each C2R enable is nested under its DDC's powerdown enable, so the C2R
                    // setting is active only while that DDC is in use.
                    EnableHierarchy.AddEnable(pd_en, enableParameter);
                }


            }
        }

        /// <summary>
        /// Some DDC Params that the DDC Wizard will use when configuring the DDC's
        /// </summary>
        private void CreateWizardParameters()
        {
            CreateVirtualParameter("BandwidthPerDDC", "BandwidthPerDDC", 0m);

            //This parameter is a proxy for the capture encoding parameter
            var adcEncoding = new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>("Two's Complement", 2),
                new EnumerationElement<int>("Offset Binary",    6)
            });
            VirtualParameter<int> encoding = CreateVirtualParameter("Encoding", "captureEncoding", 2, adcEncoding, Widgets.Numeric);
            // The wizard's Encoding follows the capture encoding parameter, where 2 means two's
            // complement and 6 means offset binary.
            CreateBinding<int>(Parameters["virtual-parameter-encoding"], encoding);
        }

        private void createJESDLinkStatusParameter()
        {
            CreateVirtualParameter("JESD CLK ERR", "jesdClkErr", false);
            CreateVirtualParameter("JESD REC CLK ERR", "jesdRecClkErr", false);
            CreateVirtualParameter("JESD RESET ERR", "jesdResetErr", false);
            CreateVirtualParameter("JESD CGS ERR", "jesdCgsErr", false);
            CreateVirtualParameter("JESD ILAS ERR", "jesdIlasErr", false);
            CreateVirtualParameter("FIFO Read READY", "fifoReadReady", false);
        }

    }
}
