/*
 * Builds the parameter model for an ADC capture chip. When capture is initialized it creates
 * virtual parameters for decimation, sample rate, NCO frequency, DDC powerdowns, JESD204B link
 * settings, wizard options and link status. Most of them are tied to chip register parameters
 * through converters, so a change on either side updates the other. InitializeControlParameters
 * fixes the creation order: speedGrade exists before Fs, and Fs and chipAppMode exist before the
 * NCO, powerdown and Fout bindings that read them. The capture defaults are set only after that,
 * because they read the resulting Fout value. A JESD204B sub-device is attached in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using ADC.Helpers;

namespace ADC.Helpers
{
    public class AdcChipBase : StandardCaptureChipEx

    {

        #region Private fields

        /// <summary>
        /// Created in the constructor and added as a child device, so it exists before any capture
        /// initialization runs.
        /// </summary>
        protected readonly Jesd204BSubDevice jesd204BInterface;

        /// <summary>
        /// These three fields hold existing chip parameters looked up by id in
        /// InitializeControlParameters; they stay null until that method runs.
        /// </summary>
        private IDeviceParameter<int> chipDecimationRatio;
        /// <summary>
        /// Assigned in CreateGlobalParameters. Fs must exist before CreateNcoFrequencyParameters
        /// and CreateJesdParameters, which bind against it.
        /// </summary>
        private VirtualParameter<decimal> maxRate;
        private IDeviceParameter<decimal> fsParameter;
        protected IDeviceParameter<int> chipAppMode;
        private IDeviceParameter<int> chipIOnly;   

        /// <summary>
        /// Backing parameters for the two validation-result properties. They are created in
        /// CreateJesdParameters, so reading the properties before capture initialization
        /// dereferences null.
        /// </summary>
        private IDeviceParameter<string> ddcValidationResult;
        private IDeviceParameter<string> jesdValidationResult;

   
        #endregion

        #region Protected Fields

        protected VirtualParameter<int> speedGrade;
        protected VirtualParameter<string> fpgaName;
        /// <summary>
        /// Created in CreateGlobalParameters from Fs and the clock divider. LinkClockParams ties it
        /// to an external clock parameter.
        /// </summary>
        public VirtualParameter<decimal> ClockInput;
        /// <summary>
        /// This is the chip's own "clkdiv_ratio" parameter, looked up rather than created, so
        /// writes to it reach the chip register model.
        /// </summary>
        public IDeviceParameter<int> ClockDiv;
        #endregion

        #region Public Properties

        /// <summary>
        /// Exposes the sub-device's parameter collection directly, so callers edit the same objects
        /// the sub-device holds.
        /// </summary>
        public IDeviceParameterCollection JesdParameters => Jesd204BInterface.Parameters;

        public string DdcValidationResult
        {
            get { return ddcValidationResult.Data; }
            set { ddcValidationResult.Data = value; }
        }
        public string JesdValidationResult
        {
            get { return jesdValidationResult.Data; }
            set { jesdValidationResult.Data = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The base class receives a new register controller, through which register reads and
        /// writes for this chip go.
        /// </summary>
        public AdcChipBase(IAnalyzerFactory factory)
            : base(factory, new RaldarenSpiRegisterController())
        {
            //add JESD204B subdevice
            jesd204BInterface = new Jesd204BSubDevice();
            jesd204BInterface.SubDeviceName = "Jesd204BInterface";
            // Registering the sub-device as a child makes it part of this chip's device tree.
            this.AddChild(Jesd204BInterface);
        }
        #endregion

        #region Protected Properties

        protected Jesd204BSubDevice Jesd204BInterface
        {
            get { return jesd204BInterface; }
        }

        #endregion  


        /// <summary>
        /// Control parameters are built first because the sample-frequency default below reads the
        /// "Fout" virtual parameter that CreateJesdParameters creates.
        /// </summary>
        protected override void InitializeCaptureParameters()
        {

            InitializeControlParameters();
            // The cast expects Fout to be a decimal parameter, and the value taken is whatever
            // Fout holds once the bindings have been refreshed at the end of
            // InitializeControlParameters.
            this.GlobalCaptureSettings.SetDefaultValue("samplefreq",
                ((IDeviceParameter<decimal>)Parameters[VirtualParameterPrefix + "Fout"]).Data);
            this.GlobalCaptureSettings.SetDefaultValue("samplecount", ChipProperties.Cap_SampleCount);
            this.GlobalCaptureSettings.SetDefaultValue("bytespersample", ChipProperties.Cap_BytesPerSample);
            this.GlobalCaptureSettings.SetDefaultValue("resolution", ChipProperties.Cap_Resolution);
            this.GlobalCaptureSettings.SetDefaultValue("updatemode", ChipProperties.Cap_UpdateMode);
            this.GlobalCaptureSettings.SetDefaultValue("displayunits", ChipProperties.Cap_Units);
            this.GlobalCaptureSettings.SetDefaultValue("displayscale", ChipProperties.Cap_DisplayScale);
            this.GlobalCaptureSettings.SetDefaultValue("encoding", ChipProperties.Cap_Encoding);
            // Bit offset is always 0; every other capture default comes from ChipProperties.
            this.GlobalCaptureSettings.SetDefaultValue("bitoffset", 0);

            // Channel layout flags are copied once from ChipProperties; later changes to
            // ChipProperties do not reach them here.
            this.ChannelConfiguration.UseGlobalCaptureParameters = ChipProperties.Cap_UseGlobalCaptureParameters;
            this.ChannelConfiguration.AutoSequence = ChipProperties.Cap_AutoSequence;
            this.ChannelConfiguration.Interleaved = ChipProperties.Cap_Interleaved;
            this.ChannelConfiguration.UseParallelCapture = ChipProperties.Cap_UseParallelCapture;
        }

        /// <summary>
        /// Virtual Parameters that are only available to the FW.   
        /// They do not directly correspond to a chip parameter.
        /// </summary>
        private void InitializeControlParameters()
        {
            
            // Starts empty; the forward binding in CreateJesdParameters reacts when a board name
            // is written here.
            fpgaName = this.CreateVirtualParameter<string>("fpgaName", "fpgaName", string.Empty);
            //this is the speed grade of the adc
            speedGrade = this.CreateVirtualParameter<int>("speedGrade", "speedGrade", ChipProperties.DefaultSpeedGrade);

            
            // Direct casts throw InvalidCastException if these register parameters are not
            // int-typed.
            chipAppMode     = (IDeviceParameter<int>)Parameters["chip_app_mode"];
            chipIOnly       = (IDeviceParameter<int>)Parameters["chip_i_only"];
            chipDecimationRatio = (IDeviceParameter<int>)Parameters["chip_dec_ratio"];
            
            // Order matters: CreateGlobalParameters sets fsParameter, which the NCO and JESD steps
            // bind to. CreatePowerdowns relies on chipAppMode assigned just above.
            CreateDDCParameters();
            CreateGlobalParameters();
            CreateNcoFrequencyParameters();
            CreatePowerdowns();
            CreateJesdParameters();
            CreateWizardParameters();

            createJESDLinkStatusParameter();
            

            this.CreateVirtualParameter<decimal>("min", "min", 100);
            this.CreateVirtualParameter<decimal>("max", "max", 900);
            this.CreateVirtualParameter<decimal>("minWarn", "minWarn", 800);
            this.CreateVirtualParameter<decimal>("maxWarn", "maxWarn", 900);
            this.CreateVirtualParameterRange<decimal>("selector", "selector", 500, 0, 1000, 100);
            
            // Re-evaluates the bindings once every parameter they refer to has been created.
            InternalParameterBindings.RefreshBindings();
        }
        /// <summary>
        /// For each DDC, creates a combo-box selection whose value is the Index of a row in that
        /// DDC's decimation table. It is bound two ways to the DDC's dec_sel, dec_sel2 and c2r_en
        /// registers.
        /// </summary>
        private void CreateDDCParameters()
        {
            for (int i = 0; i < ChipProperties.TotalDDCs; i++)
            {
                var table = DecimationTableValidatorProvider.GetTable(i);
                var validator = DecimationTableValidatorProvider.GetValidator(i);


                // Create virtual parameter to allow users to select a filter 
                string decimationSelectParameterId = string.Format("decimation_select_ddc{0}", i);
                var decimationSelect = this.CreateVirtualParameter<int>(
                    decimationSelectParameterId,
                    decimationSelectParameterId,
                    0,
                    validator,
                    Widgets.ComboBox);

                var bindingC2r = Parameters[string.Format("ddc_{0}_c2r_en", i)] as IDeviceParameter<int>;
                var bindingDec1 = Parameters[string.Format("ddc_{0}_dec_sel", i)] as IDeviceParameter<int>;
                var bindingDec2 = Parameters[string.Format("ddc_{0}_dec_sel2", i)] as IDeviceParameter<int>;

                InternalParameterBindings.CreateBinding(new[] { bindingDec1, bindingDec2, bindingC2r }, decimationSelect, new ActionConverter(
                                                                                   (source, target) =>
                                                                                   {
                                                                                       // Finds the table row chosen by the selection and
                                                                                       // writes its two decimation selects and
                                                                                       // complex-to-real flag. A row with a null Name is
                                                                                       // treated as no match, and the registers are left
                                                                                       // unchanged.
                                                                                       var filter = table.FirstOrDefault(r => r.Index == decimationSelect.Data);
                                                                                       if (filter.Name != null)
                                                                                       {
                                                                                           bindingDec1.Data = filter.DecimationSelection1;
                                                                                           bindingDec2.Data = filter.DecimationSelection2;
                                                                                           bindingC2r.Data = filter.ComplexToReal ? 1 : 0;
                                                                                       }
                                                                                   },
                                                                                   (source, target) =>
                                                                                   {
                                                                                       // Rebuilds the selection from the registers. Rows
                                                                                       // with first select below 7 are matched on dec_sel
                                                                                       // and c2r only, and dec_sel2 is ignored. Any nonzero
                                                                                       // c2r counts as 1. Example: dec_sel=3, c2r_en=2
                                                                                       // matches the row with select 3 and ComplexToReal
                                                                                       // true.
                                                                                       var filter = table.Where(x => x.DecimationSelection1 < 7 && x.DecimationSelection1 == bindingDec1.Data &&
                                                                                                (bindingC2r.Data == 0 ? 0 : 1) == (x.ComplexToReal ? 1 : 0)).FirstOrDefault();

                                                                                       if (filter.Name == null)
                                                                                       {
                                                                                           // The second search handles first select 7, where
                                                                                           // dec_sel2 must also match. Example: dec_sel=7,
                                                                                           // dec_sel2=2, c2r_en=0 needs a row with both selects
                                                                                           // and ComplexToReal false.
                                                                                           filter = table.Where(x => x.DecimationSelection1 == 7 && x.DecimationSelection1 == bindingDec1.Data &&
                                                                                               x.DecimationSelection2 == bindingDec2.Data && (bindingC2r.Data == 0 ? 0 : 1) ==
                                                                                               (x.ComplexToReal ? 1 : 0)).FirstOrDefault();
                                                                                       }

                                                                                       // If neither search finds a row, the selection keeps
                                                                                       // its previous value.
                                                                                       if (filter.Name != null)
                                                                                           decimationSelect.Data = filter.Index;
                                                                                   }
                    ));
            }
        }

        /// <summary>
        /// Ties this chip's ClockInput and ClockDiv to external parameters in both directions. The
        /// first converter copies the external value in, and the second copies this chip's value
        /// out. Call it only after capture initialization, since both fields are null before
        /// CreateGlobalParameters.
        /// </summary>
        public void LinkClockParams(IDeviceParameter<decimal> clkIn, IDeviceParameter<int> clkDiv)
        {

            CreateBinding(this.ClockInput, clkIn, (s, t) =>
            {
                ClockInput.Data = clkIn.Data;
            },
            (t, s) =>
            {
                clkIn.Data = ClockInput.Data;
            });

            CreateBinding(this.ClockDiv, clkDiv, (s, t) =>
            {
                ClockDiv.Data = clkDiv.Data;
            },
            (t, s) =>
            {
                clkDiv.Data = ClockDiv.Data;
            });
        }

        private void CreateGlobalParameters()
        {
            // MaxRate is created with a fixed default and nothing else in this class binds it.
            maxRate = CreateVirtualParameter<decimal>("MaxRate", "MaxRate", 3000000000);
            // The speed grade is scaled by 1E6 to give the default Fs. Example: speed grade 3000
            // gives 3.0E9. Fs is limited to 0..3.1E9 in steps of 100E6.
            fsParameter = CreateVirtualParameterRange<decimal>("Fs", "Fs", speedGrade.Data * 1E6m, 0, (decimal)3.1E9, (decimal)100E6);
           
            // PLL locked register
            VirtualParameter<bool> pllStatusParameter = CreateVirtualParameter<bool>("PLL Locked", "PLL Locked", false);

            // Loss of lock (LOL)
            VirtualParameter<bool> pllLossOfLockParameter = CreateVirtualParameter<bool>("PLL Lock Lost", "PLL Lock Lost", false);

            // Searches every register map for the register at this address. First throws
            // InvalidOperationException if none has it.
            var PLL_STATUS = MemoryMap.RegisterMaps.SelectMany(rm => rm.Registers).First(r => r.Address == 0x56F);
            // One register parameter feeds both flags: bit 7 drives PLL Locked and bit 3 drives
            // PLL Lock Lost. Example: a register value of 0x88 sets both true, and 0x80 sets only
            // PLL Locked.
            var pllStatusRegisterParameter = new RegisterDeviceParameter(PLL_STATUS);

            // Link the virtual Parameters to the register
            this.CreateForwardBinding(pllStatusParameter, pllStatusRegisterParameter, (source, target) => pllStatusParameter.Data = (pllStatusRegisterParameter.Data & (1 << 7)) != 0);
            this.CreateForwardBinding(pllLossOfLockParameter, pllStatusRegisterParameter, (source, target) => pllLossOfLockParameter.Data = (pllStatusRegisterParameter.Data & (1 << 3)) != 0);
            
            // Read-only fractions of Fs recomputed on each Fs change. Example: Fs=3.0E9 gives
            // Fs/2=1.5E9, Fs/4=750E6 and Fs/8=375E6.
            this.CreateTargetVirtualParameter<decimal>("Fs/2", "Fs/2", 0, fsParameter,
                (source, target) => target.SetFirst(source.GetFirst<decimal>() / 2M));

            CreateTargetVirtualParameter<decimal>("Fs/4", "Fs/4", 0, fsParameter,
               (source, target) => target.SetFirst(source.GetFirst<decimal>() / 4M));

            CreateTargetVirtualParameter<decimal>("Fs/8", "Fs/8", 0, fsParameter,
               (source, target) => target.SetFirst(source.GetFirst<decimal>() / 8M));

            // First throws if no parameter has this id. The as-cast yields null if it is not
            // int-typed.
            ClockDiv = Parameters.First(p => p.UniqueId == "clkdiv_ratio") as IDeviceParameter<int>;
            // The clock input is computed once here from Fs and the divider ratio. Nothing in this
            // class recalculates it when Fs or the divider changes later.
            decimal clockInAmountMhz = fsParameter.Data / ParameterCalculations.ClockDivRatio(ClockDiv.Data);
            ClockInput = CreateVirtualParameter<decimal>("Clock Input", "ClockInput", clockInAmountMhz);

            var reloadWizardParameter = CreateVirtualParameter<bool>("Reload Wizard", "reload_wizard", false);

            // Full Bandwidth Mode            
            var widgetFBWMode = new VirtualEnumerationValidator<bool>(new[]
            {
                new EnumerationElement<bool>("On", true),
                new EnumerationElement<bool>("Off", false),
            });
            // Display-only flag, set true exactly when chipAppMode is 0.
            var fullBandwidthModeParameter = this.CreateVirtualParameter<bool>("FullBandwidthMode (readonly)", "FullBandwidthMode", false, widgetFBWMode, Widgets.ComboBox);
            this.CreateForwardBinding(fullBandwidthModeParameter, chipAppMode, (source, target) => target.SetFirst(source.GetFirst<int>() == 0));
            

            IEnumerable<string> c2EnableIds = Enumerable.Range(0, ChipProperties.TotalDDCs).Select(n => string.Format("ddc_{0}_c2r_en", n)); //match using ids used by widget sender
            // The ids are matched case-insensitively and sorted by lowercased id. For single-digit
            // DDC numbers this puts the array in DDC order, which the Take below relies on.
            IDeviceParameter<int>[] c2Selectors = Parameters.Where(p => c2EnableIds.Contains(p.UniqueId, StringComparer.OrdinalIgnoreCase)).OfType<IDeviceParameter<int>>().OrderBy(p => p.UniqueId.ToLower()).ToArray();

            // chipIOnly becomes 1 only if the app mode enables at least one DDC and every enabled
            // DDC has c2r_en equal to 1. Example: two DDCs with c2r [1,1,0,0] give 1, [1,0,...]
            // gives 0, and an app mode with zero DDCs gives 0.
            InternalParameterBindings.CreateBinding(chipIOnly, c2Selectors.Concat(new[] { chipAppMode }), new ActionConverter(
                (source, target) =>
                {
                    int numOfDdcs = ParameterCalculations.NumberOfDdcs(chipAppMode.Data);
                    var activeDdcs = c2Selectors.Take(numOfDdcs);
                    bool isIOnlyMode = numOfDdcs > 0 && activeDdcs.Take(numOfDdcs).All(s => s.Data == 1);
                    chipIOnly.Data = isIOnlyMode ? 1 : 0;
                }));

            //create virtual bandwidth parameter     
            
            for (int i = 0; i < ChipProperties.TotalDDCs; i++)
            {
                // One bandwidth placeholder per DDC, starting at 0; no binding in this class
                // updates it.
                string id = string.Format("ddc_{0}_bandwidth",i);
                CreateVirtualParameter<decimal>(id, id, 0);
            }
        }

        private void CreateJesdParameters()
        {
            
            // Fout starts at 0 until the binding below computes it.
            decimal foutScale = 0;

            var outputClk = CreateVirtualParameter<decimal>("Fout", "Fout", foutScale);
            // Fout is Fs divided by the decimation ratio decoded from chip_dec_ratio, recomputed
            // when either changes. Example: Fs=3.0E9 with a decoded ratio of 4 gives 750E6.
            InternalParameterBindings.CreateBinding(outputClk, new IDeviceParameter[] { fsParameter, chipDecimationRatio },
                new ActionConverter(
                    (source, target) =>
                    {

                        decimal decRatio = ParameterCalculations.ConvertParameterToChipDecRatio(chipDecimationRatio.Data);
                        target.SetFirst(fsParameter.Data / decRatio);
                    }));

            // The lane-rate range starts from ChipProperties. The FPGA binding below can later
            // raise the maximum and re-apply the range.
            var laneLineRate = CreateVirtualParameterRange<decimal>("LaneLineRate", "LaneLineRate", ChipProperties.InitLaneRate, ChipProperties.MinLaneRate, ChipProperties.MaxLaneRate, ChipProperties.IncrementLaneRate);
            var refclock = CreateVirtualParameter<decimal>("RefClock", "RefClock", 0);

            // Both validation enums default to "Valid". The DDC one has one message per DDC from 0
            // to 3.
            var prmJesdValidation = CreateVirtualParameterEnum<string>("Jesd_params_valid", "Jesd_params_valid", "Valid",
                new[]
                {
                    new EnumerationElement<string>("Valid", "Valid"),
                    new EnumerationElement<string>("Unsupported", "Unsupported")
                });

            
            var prmDdcValidation = CreateVirtualParameterEnum<string>("DDC_params_valid", "DDC_params_valid", "Valid",
                new[]
                {
                    new EnumerationElement<string>("Valid", "Valid"),
                    new EnumerationElement<string>("DDC 0 decimation is an invalid match combination", "DDC 0 decimation is an invalid match combination"),
                    new EnumerationElement<string>("DDC 1 decimation is an invalid match combination", "DDC 1 decimation is an invalid match combination"),
                    new EnumerationElement<string>("DDC 2 decimation is an invalid match combination", "DDC 2 decimation is an invalid match combination"),
                    new EnumerationElement<string>("DDC 3 decimation is an invalid match combination", "DDC 3 decimation is an invalid match combination"),
                });
        
            // These string parameters back the public DdcValidationResult and JesdValidationResult
            // properties.
            ddcValidationResult = this.CreateVirtualParameter<string>("DDC Validation", "DDC_Validation_Result", "Valid");
            jesdValidationResult = this.CreateVirtualParameter<string>("JESD Validation", "Jesd_Validation_Result", "Valid");

            VirtualEnumerationValidator<int> validatorM;
            var widget = Widgets.ComboBox;
            // For one specific chip name, M is limited to a single channel and shown read-only as
            // a text block. Every other chip gets a combo box offering one or two channels.
            if (Name != "AD9097")
            {
                validatorM  = new VirtualEnumerationValidator<int>(new[]
                                                                   {
                                                                       new EnumerationElement<int>("M = 1 (Channel A)", 0),
                                                                       new EnumerationElement<int>("M = 2 (Channel A + B)", 1)
                                                                   });
            }
            else
            {
                widget = Widgets.TextBlock;
                validatorM  = new VirtualEnumerationValidator<int>(new[]
                                                                   {
                                                                       new EnumerationElement<int>("M = 1 (Channel A)", 0),
                                                                   });
            }

            // DDC-side M is stored as M minus 1: 1→0, 2→1, 4→3, 8→7.
            var validatorMddc = new VirtualEnumerationValidator<int>(new[]
                                                                       {
                                                                           new EnumerationElement<int>("M = 1", 0),
                                                                           new EnumerationElement<int>("M = 2", 1),
                                                                           new EnumerationElement<int>("M = 4", 3),
                                                                           new EnumerationElement<int>("M = 8", 7),
                                                                       }) ;
            // A stored value of 1 maps to "M = 2 (Channel A + B)" in the two-entry list.
            var m_adc = CreateVirtualParameter<int>("jtx_m_cfg_adc", "jtx_m_cfg_adc", 1, validatorM, widget);           
            
            var m_ddc = CreateVirtualParameter<int>("jtx_m_cfg_ddc", "jtx_m_cfg_ddc", 1, validatorMddc, Widgets.NumericUpDown);         
            var boardType = this.CreateVirtualParameter<string>("FPGA_Board_Name", "FPGA_Board_Name", string.Empty);            

            
            // LMFS Controls
            var l_prm = CreateVirtualParameterEnum<int>("(L) Lanes", "jtx_l_adc", 3,
               new[]
                {
                    new EnumerationElement<int>("L = 1", 0),
                    new EnumerationElement<int>("L = 2", 1),
                    new EnumerationElement<int>("L = 3", 2),
                    new EnumerationElement<int>("L = 4", 3),
                },
               Widgets.ComboBox);
            
            //create a binding for lanes
            IDeviceParameter b3 = this.Parameters["jtx_l_cfg"];
            // Binds the chip's jtx_l_cfg register to the lane selector, whose stored value is L
            // minus 1; the default 3 means L = 4.
            this.CreateBinding<int>(b3, l_prm);
            // S values are stored as the sample count itself. This and HD use text blocks, so they
            // are shown rather than edited.
            var s_prm = CreateVirtualParameterEnum<byte>("(S) Samp/Conv/Frame", "jtx_s_adc", 0,
                new[]
                {
                    new EnumerationElement<byte>("S = 1", 1),
                    new EnumerationElement<byte>("S = 2", 2),
                    new EnumerationElement<byte>("S = 4", 4),
                    new EnumerationElement<byte>("S = 8", 8),
                },
                Widgets.TextBlock);

            
            var hd_prm = CreateVirtualParameterEnum<byte>("(HD) High Density Mode", "jtx_hd_adc", 0,
                new[] 
                {
                    new EnumerationElement<byte>("HD = 0 (disabled)", 0),
                    new EnumerationElement<byte>("HD = 1 (enabled)", 1),
                },
                Widgets.TextBlock);
         
                 
            // Runs when the FPGA name changes. The ADS7/ADS8 flags are static, so the converter
            // count is forced only on the first detection in the process; the lane-rate limit
            // follows each change and applies to every chip instance.
            CreateForwardBinding(laneLineRate, fpgaName, (provider, consumer) =>
            {
                // This local shadows the fpgaName field; inside the lambda it is the board name
                // string just written.
                string fpgaName = provider.GetFirst<string>();
         
                // Copies the board name into FPGA_Board_Name at user data level on every change.
                boardType.SetData(DeviceDataLevel.User, fpgaName);     

                // ADS7
                if (fpgaName.StartsWith("ADS7")) 
                {
                    // ADS7 boards cap the lane rate at 12.5E9, and the validator range is updated
                    // to match.
                    ChipProperties.MaxLaneRate = (decimal)12.5E9;
                    laneLineRate.SetValidatorRange(ChipProperties.MinLaneRate, ChipProperties.MaxLaneRate);
                    if (!StandardCaptureChipEx.ADS7Connected) 
                    {
                        StandardCaptureChipEx.ADS7Connected = true;
                        // 0 selects "M = 1 (Channel A)" in the M validator.
                        if (m_adc != null)
                            m_adc.Data = 0; // MValues_one;
                    }
                } 
                // ADS8
                else if (fpgaName.StartsWith("ADS8")) 
                {
                    // ADS8 boards allow up to 15.0E9. The ADS8 flag is only recorded; M is not
                    // changed. For any other name the lane limit is left as it was.
                    ChipProperties.MaxLaneRate = (decimal)15.0E9;
                    laneLineRate.SetValidatorRange(ChipProperties.MinLaneRate,ChipProperties.MaxLaneRate);
                    if (!StandardCaptureChipEx.ADS8Connected) 
                    {
                        StandardCaptureChipEx.ADS8Connected = true;
                    }
                }
            });
        }

        /// <summary>
        /// Converts between each DDC's phase-increment register and an NCO frequency in the units
        /// of Fs. It binds only when the register exists; otherwise the frequency parameter stays
        /// unbound at 0.
        /// </summary>
        private void CreateNcoFrequencyParameters()
        {
            decimal ftwScale = ChipProperties.FtwScale;

            for (int i = 0; i < ChipProperties.TotalDDCs; i++)
            {
                var ncoFreqParameter = CreateVirtualParameter<decimal>(string.Format("DDC {0} NCO Frequency", i), string.Format("ddc_{0}_nco_freq", i), 0, Widgets.Slider);
                IDeviceParameter phaseInc;
                MemoryMap.Parameters.TryGetParameter(string.Format("ddc_{0}_phase_inc", i), out phaseInc);
                if (phaseInc != null)
                {
                    InternalParameterBindings.CreateBinding(ncoFreqParameter, new[] { phaseInc, fsParameter }, new ActionConverter(
                        (provider, consumer) =>
                        {
                            decimal fs = fsParameter.Data;
                            // Frequency = phase increment × Fs / FtwScale, recomputed when either
                            // the register or Fs changes.
                            decimal ncoFreq = (decimal)provider.GetFirst<BigInteger>() * fs / ftwScale;
                            consumer.SetFirst(ncoFreq);
                        },
                       (provider, consumer) =>
                       {
                           decimal fs = fsParameter.Data;
                           decimal ncoFreq = provider.GetFirst<decimal>();
                           // Accepts -Fs/2 up to, but excluding, +Fs/2. Example: with Fs=3.0E9,
                           // 1.5E9 throws but -1.5E9 is allowed.
                           if (ncoFreq < -fs / 2 | ncoFreq >= fs / 2)
                           {
                               throw new ArgumentOutOfRangeException("NCO frequency out of range. Must be -fs/2 <= Fnco < fs/2.");
                           }
                           // The inverse rounds halves away from zero. Example: Fs=3.0E9 and
                           // Fnco=750E6 give FtwScale/4.
                           BigInteger phaseIncVal = (BigInteger)Math.Round(ncoFreq * ftwScale / fs, MidpointRounding.AwayFromZero);
                           consumer.SetFirst(phaseIncVal);
                       }));
                }
            }
        }

        /// <summary>
        /// For each DDC, creates a powerdown flag that is true when the app mode's DDC count
        /// exceeds that DDC's index. The flag becomes an enable-hierarchy entry, and the DDC's
        /// c2r_en register, if present, is nested under it. Example: an app mode with 2 DDCs sets
        /// DDC 0 and 1 true and DDC 2 and 3 false.
        /// </summary>
        private void CreatePowerdowns()
        {

            for (int ddcIndex = 0; ddcIndex < ChipProperties.TotalDDCs; ddcIndex++)
            {
                var ddcPowerdownName = ChipProperties.DdcPowerdownNameMask(ddcIndex);
                var ddcPowerdown = CreateVirtualParameter(ddcPowerdownName, ddcPowerdownName, false);
                // A for-loop variable is shared across iterations, so this copy gives each closure
                // its own index. Without it, every binding would compare against the final value.
                int currentDdcIndex = ddcIndex;
                CreateForwardBinding(ddcPowerdown, chipAppMode, (source, target) => target.SetFirst(ParameterCalculations.NumberOfDdcs(source.GetFirst<int>()) > currentDdcIndex));

                // Added at the top level (null parent); the returned entry becomes the parent of
                // the hardware register below.
                var enable = this.EnableHierarchy.AddEnable(null, ddcPowerdown, false);

                IDeviceParameter hwDdcPowerdown;
                if (MemoryMap.Parameters.TryGetParameter(string.Format("ddc_{0}_c2r_en", ddcIndex), out hwDdcPowerdown))
                {
                    this.EnableHierarchy.AddEnable(enable, hwDdcPowerdown, false);
                }
            }
        }

        private void CreateWizardParameters()
        {
            CreateVirtualParameter<decimal>("BandwidthPerDDC", "BandwidthPerDDC", 0);
            
            // The stored encoding codes are the numbers listed; the default 2 selects "Twos
            // Compliment".
            var encodingValidator = new VirtualEnumerationValidator<int>(new[]
                                                                              {
                                                                                  new EnumerationElement<int>("Twos Compliment",2),
                                                                                  new EnumerationElement<int>("Offset Binary",6),
                                                                              });
            var encodingVP = this.CreateVirtualParameter<int>("Encoding", "captureEncoding", 2, encodingValidator, Widgets.ComboBox);
            // Binds the wizard's encoding choice to the existing "virtual-parameter-encoding"
            // parameter.
            this.CreateBinding<int>( Parameters["virtual-parameter-encoding"], encodingVP);

            this.CreateVirtualParameter<bool>("External Trigger", "externalTrigger", false);

        }

        /// <summary>
        /// Creates the JESD link status flags, all false; nothing in this class writes them after
        /// creation.
        /// </summary>
        private void createJESDLinkStatusParameter()
        {
            this.CreateVirtualParameter<bool>("JESD CLK ERR", "jesdClkErr", false);
            this.CreateVirtualParameter<bool>("JESD REC CLK ERR", "jesdRecClkErr", false);
            this.CreateVirtualParameter<bool>("JESD RESET ERR", "jesdResetErr", false);
            this.CreateVirtualParameter<bool>("JESD CGS ERR", "jesdCgsErr", false);
            this.CreateVirtualParameter<bool>("JESD ILAS ERR", "jesdIlasErr", false);
            this.CreateVirtualParameter<bool>("FIFO Read READY", "fifoReadReady", false);

        }

    }
}
