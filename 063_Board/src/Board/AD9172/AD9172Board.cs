/*
 * Defines the settings of an evaluation board that carries a DAC and a clock chip as virtual
 * parameters. Each parameter has a default and a validator that limits it to an enumeration or a
 * numeric range, and properties expose the current values (clockSource can also write). The
 * constructor registers every parameter with the base board's InternalParameters and hooks the two
 * TX enables and the FMC direct-clock source to one handler. Whenever one of those three changes,
 * the handler runs the board's named GPIO write sequence through the transaction manager. Two
 * static functions build the option lists for the FMC reference-clock enumerations, and they are
 * ready before the instance fields that call them are initialized.
 */
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using System;
using System.Linq;

namespace Board.AD9172
{
    /// <summary>
    /// Board.AD9172
    /// </summary>
    public class AD9172Board : ControllerBoardBase
    {
        #region Parameters
        /// <summary>
        /// Enumeration values run from 0 to 3, going from the highest frequency down; the default 2
        /// selects the 122.88MHz entry.
        /// </summary>
        private VirtualParameter<int> setupBrdRefClkParameter = new VirtualParameter<int>
            (
            "SetupBrdRefClk",
            "SetupBrdRefClk",
            2,
            new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>("368.64MHz",0),
                new EnumerationElement<int>("245.76MHz",1),
                new EnumerationElement<int>("122.88MHz",2),
                new EnumerationElement<int>("61.44MHz",3)
            }),
            widget: Widgets.RadioButtonOption
            );

        /// <summary>
        /// Index 0 picks the AD9528 as the DAC clock source and 1 picks a direct clock;
        /// setupdacclksrc exposes the chosen index.
        /// </summary>
        private VirtualParameter<int> setupDacClkSrcParameter = new VirtualParameter<int>
            (
            "SetupDacClkSource",
            "SetupDacClkSource",
            0,
            new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>("AD9528",0),
                new EnumerationElement<int>("Direct Clock ",1),
            }),
            widget: Widgets.RadioButtonOption
            );

        /// <summary>
        /// Index 0 sources SYSREF from the AD9528, whose label limits it to below 3.84MHz; index 1
        /// takes it from the external J5 input.
        /// </summary>
        private VirtualParameter<int>   setupSysrefSrcParameter = new VirtualParameter<int>
            (
            "SetupSysrefSource",
            "SetupSysrefSource",
            0,
            new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>("AD9528 (SYSREFCLK<3.84MHz)",0),
                new EnumerationElement<int>("External Clock (J5)",1),
            }),
            widget: Widgets.RadioButtonOption
            );

        /// <summary>
        /// Accepts 30000000 to 2000000000 in steps of 1; the default 122880000 matches the
        /// 122.88MHz option used elsewhere.
        /// </summary>
        private VirtualParameter<decimal> setupDesirecClkParameter = new VirtualParameter<decimal>
            (
            "SetupDesiredClk",
            "SetupDesiredClk",
            122880000M,
            new VirtualRangeValidator<decimal>(30000000M,2000000000M,1M),
            widget: Widgets.Numeric
            );

        /// <summary>
        /// Accepts 1 up to 122880000 in steps of 1, and the default 11840000 lies inside that
        /// range.
        /// </summary>
        private VirtualParameter<decimal> setupSysrefClkParameter = new VirtualParameter<decimal>
            (
            "SetupSysrefClk",
            "SetupSysrefClk",
            11840000M,
            new VirtualRangeValidator<decimal>(1,   122880000M,1M),
            widget: Widgets.Numeric
            );

        /// <summary>
        /// Splits calHmcRefClk between its two label formulas and also serves as the default index
        /// of setupRefInClkHmcFMCParameter, which selects entry 6.
        /// </summary>
        private const int     HMC7044_REFCLK_MAGCI_NUMBER = 6;

        /// <summary>
        /// Has a single option, so the only valid value is 0 (HMC7044).
        /// </summary>
        private VirtualParameter<int> setupSysrefSrcParameterFMC = new VirtualParameter<int>
            (
            "SetupSysrefSourceFMC",
            "SetupSysrefSourceFMC",
            0,
            new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>("HMC7044",0),
            }),
            widget: Widgets.RadioButtonOption
            );

        /// <summary>
        /// Index 0 uses the on-board 122.88MHz crystal and 1 uses the user input on J41; the value
        /// is read through setupRefClkSourceFMC.
        /// </summary>
        private VirtualParameter<int> setupRefClkSourceFMCParameter = new VirtualParameter<int>
            (
            "SetupRefClkSourceFMC",
            "SetupRefClkSourceFMC",
            0,
            new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>("On Board Crystal (122.88MHz)",0),
                new EnumerationElement<int>("User Input(J41)",1),
            }),
            widget: Widgets.RadioButtonOption
            );

        /// <summary>
        /// The default 1 selects the external J34 clock. This parameter is also read and written
        /// through clockSource, and GpioParameterDataChanged is subscribed to it.
        /// </summary>
        private VirtualParameter<int> setupDirClkSourceFMCParameter = new VirtualParameter<int>
            (
            "SetupDirClkSourceFMC",
            "SetupDirClkSourceFMC",
            1,
            new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>("HMC7044",0),
                new EnumerationElement<int>("External Clock(J34)",1),
            }),
            widget: Widgets.RadioButtonOption
            );

        /// <summary>
        /// Options come from calHmcRefClk(16, 3.84), filtered to values 1 to 9 plus 17 ("Other
        /// frequency..."). Entries 1 to 6 double from 3.84 MHz (3.84, 7.68, 15.36, 30.72, 61.44,
        /// 122.88), and entries 7 to 9 are 2, 3 and 4 times 122.88 MHz, so the default 6 is the
        /// 122.88 MHz entry.
        /// </summary>
        private VirtualParameter<int> setupRefInClkHmcFMCParameter = new VirtualParameter<int>
            (
            "SetupRefInClkHmcFMC",
            "SetupRefInClkHmcFMC",
            HMC7044_REFCLK_MAGCI_NUMBER,
            new VirtualEnumerationValidator<int>(calHmcRefClk(16, 384M/100).Where(p => ((p.Value < 10) || p.Value == 17))),
            widget: Widgets.RadioButtonOption
            );

        /// <summary>
        /// Numeric entry that pairs with the "Other frequency..." option above; it accepts 150 to
        /// 800000000 in steps of 1.
        /// </summary>
        private VirtualParameter<int> setupRefInClkOtherHmcFMCParameter = new VirtualParameter<int>
            (
            "SetupRefInClkOtherHmcFMC",
            "SetupRefInClkOtherHmcFMC",
            122880000,
            new VirtualRangeValidator<int>(150, 800000000, 1),
            widget: Widgets.Numeric
            );

        /// <summary>
        /// Options come from calBrdRefClk(16, 122.88), keeping values 1 to 4, 6, 8 and 17. That
        /// gives 122.88, 245.76, 368.64, 491.52, 737.28 and 983.04 MHz plus "Other frequency...",
        /// and the default 1 selects 122.88 MHz.
        /// </summary>
        private VirtualParameter<int> setupBrdRefClkFMCParameter = new VirtualParameter<int>
            (
            "SetupBrdRefClkFMC",
            "SetupBrdRefClkFMC",
            1,
            new VirtualEnumerationValidator<int>(calBrdRefClk(16, 12288M/100).Where(p => ((p.Value < 5) || p.Value == 6 || p.Value == 8 || p.Value == 17))),
            widget: Widgets.RadioButtonOption
            );

        /// <summary>
        /// Typed long because the upper bound 3080000000 exceeds int.MaxValue; it accepts 1920000
        /// and up in steps of 1.
        /// </summary>
        private VirtualParameter<long> setupBrdRefClkOtherFMCParameter = new VirtualParameter<long>
            (
            "SetupBrdRefClkOtherFMC",
            "SetupBrdRefClkOtherFMC",
            122880000,
            new VirtualRangeValidator<long>(1920000, 3080000000, 1),
            widget: Widgets.Numeric
            );

        /// <summary>
        /// Index 0 drives the DAC from the reference clock with the PLL on, and 1 feeds a direct
        /// clock with the PLL off.
        /// </summary>
        private VirtualParameter<int> setupDacClkSrcFMCParameter = new VirtualParameter<int>
            (
            "SetupDacClkSourceFMC",
            "SetupDacClkSourceFMC",
            0,
            new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>("Reference Clock(PLL ON)",0),
                new EnumerationElement<int>("Direct Clock(PLL OFF)",1),
            }),
            widget: Widgets.RadioButtonOption
            );

        /// <summary>
        /// The unique id names this enable after the DACTX0EN pin, and the default is on.
        /// </summary>
        private VirtualParameter<int> dacTx0EnableParameter = new VirtualParameter<int>
            (
            name: "DAC TX0 Enable",
            uniqueId: "DACTX0EN",
            defaultData: 1,
            validator: new VirtualEnumerationValidator<int>(
                new[]
                {
                    new EnumerationElement<int>("Tx Off", 0), 
                    new EnumerationElement<int>("Tx On", 1)
                }),
            widget: Widgets.Indicator);

        /// <summary>
        /// Mirrors the TX0 enable for the second channel under the unique id DACTX1EN, and a change
        /// to it also runs the GPIO write sequence.
        /// </summary>
        private VirtualParameter<int> dacTx1EnableParameter = new VirtualParameter<int>
            (
            name: "DAC TX1 Enable",
            uniqueId: "DACTX1EN",
            defaultData: 1,
            validator: new VirtualEnumerationValidator<int>(
                new[]
                {
                    new EnumerationElement<int>("Tx Off", 0), 
                    new EnumerationElement<int>("Tx On", 1)
                }),
            widget: Widgets.Indicator);

        /// <summary>
        /// Selects AD917x only (0), HMC7044 only (1) or both (2, the default); no property of this
        /// class exposes it.
        /// </summary>
        private VirtualParameter<int> clockOrDacConfigParameter = new VirtualParameter<int>
            (
            "ClockOrDacConfig",
            "ClockOrDacConfig",
            2,
            new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>("AD917x Only",0),
                new EnumerationElement<int>("HMC7044 Only",1),
                new EnumerationElement<int>("AD917x and HMC7044",2),
            }),
            widget: Widgets.RadioButtonOption
            );
        #endregion

        #region Properties
        public int setupRefClkSourceFMC
        {
            get { return setupRefClkSourceFMCParameter.Data; }
        }
        public int setupDirClkSourceFMC
        {
            get { return setupDirClkSourceFMCParameter.Data; }
        }
        /// <summary>
        /// Returns the selected option index (1 to 9 or 17) widened to decimal, not the frequency
        /// shown in its label; 17 means the value lives in setupRefInClkOtherHmcFMC.
        /// </summary>
        public decimal setupRefInClkHmcFMC
        {
            get
            {
                return setupRefInClkHmcFMCParameter.Data;
            }
        }
        public decimal setupRefInClkOtherHmcFMC
        {
            get
            {
                return setupRefInClkOtherHmcFMCParameter.Data;
            }
        }
        /// <summary>
        /// Also returns an option index as decimal, where 17 points to setupBrdRefClkOtherFMC for
        /// the actual value.
        /// </summary>
        public decimal setupBrdRefClkFMC
        {
            get
            {
                return setupBrdRefClkFMCParameter.Data;
            }
        }
        public decimal setupBrdRefClkOtherFMC
        {
            get
            {
                return setupBrdRefClkOtherFMCParameter.Data;
            }
        }
        public int setupDacClkSrcFMC
        {
            get { return setupDacClkSrcFMCParameter.Data; }
        }

        /// <summary>
        /// Shares its backing parameter with setupDirClkSourceFMC, so assigning here changes the
        /// parameter that GpioParameterDataChanged is subscribed to and can run the GPIO write
        /// sequence.
        /// </summary>
        public int clockSource
        {
            get { return setupDirClkSourceFMCParameter.Data; }
            set { setupDirClkSourceFMCParameter.Data = value; }
        }

        /// <summary>
        /// Returns 1 when the matching TX enable is on and 0 when it is off.
        /// </summary>
        public int txEnable0
        {
            get { return dacTx0EnableParameter.Data; }
        }
        public int txEnable1
        {
            get { return dacTx1EnableParameter.Data; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor of AD9172Board class
        /// </summary>
        /// <param name="chipFactory">Chip Type</param>
        public AD9172Board(IChipFactory chipFactory)
            : base(chipFactory)
        {
            // All sixteen parameters are registered with the base board's InternalParameters
            // before any event hook is attached.
            InternalParameters.Add(setupBrdRefClkParameter);
            InternalParameters.Add(setupDacClkSrcParameter);
            InternalParameters.Add(setupSysrefSrcParameter);
            InternalParameters.Add(setupDesirecClkParameter);
            InternalParameters.Add(setupSysrefClkParameter);
            InternalParameters.Add(dacTx0EnableParameter);
            InternalParameters.Add(dacTx1EnableParameter);
            InternalParameters.Add(setupDacClkSrcFMCParameter);
            InternalParameters.Add(setupBrdRefClkFMCParameter);
            InternalParameters.Add(setupBrdRefClkOtherFMCParameter);
            InternalParameters.Add(setupRefClkSourceFMCParameter);
            InternalParameters.Add(setupDirClkSourceFMCParameter);
            InternalParameters.Add(setupRefInClkHmcFMCParameter);
            InternalParameters.Add(setupRefInClkOtherHmcFMCParameter);
            InternalParameters.Add(setupSysrefSrcParameterFMC);
            InternalParameters.Add(clockOrDacConfigParameter);
            // One handler serves all three subscriptions and ignores the sender, so a change to
            // any of them runs the same GPIO write sequence.
            this.dacTx0EnableParameter.DataChanged += GpioParameterDataChanged;
            this.dacTx1EnableParameter.DataChanged += GpioParameterDataChanged;
            this.setupDirClkSourceFMCParameter.DataChanged += GpioParameterDataChanged;
        }
        #endregion

        #region General Events
        /// <summary>
        /// public int setupdacclksrc
        /// </summary>
        public int setupdacclksrc
        {
            get { return setupDacClkSrcParameter.Data; }
        }
        /// <summary>
        /// public int setupbrdrefclk
        /// </summary>
        public int setupbrdrefclk
        {
            get { return setupBrdRefClkParameter.Data; }
        }

        /// <summary>
        /// public int setupsysrefsrc
        /// </summary>
        public int setupsysrefsrc
        {
            get { return setupSysrefSrcParameter.Data; }
        }
        /// <summary>
        /// public decimal setupdesiredclk
        /// </summary>
        public decimal setupdesiredclk
        {
            get { return setupDesirecClkParameter.Data; }
        }

        /// <summary>
        /// public decimal setupsysrefclk
        /// </summary>
        public decimal setupsysrefclk
        {
            get { return setupSysrefClkParameter.Data; }
        }
        #endregion

        /// <summary>
        /// Looks up the sequence named AD9172-GPIO-Write among the board's Sequences and executes
        /// it as one transaction; if no sequence has that name, the change is ignored.
        /// </summary>
        private void GpioParameterDataChanged(object sender, DeviceDataChangedEventArgs e)
        {
            DortaTor.Csa.Evaluation.Devices.Sequences.DeviceSequenceTransaction targetSequence;
            if (Sequences.TryGetSequence("AD9172-GPIO-Write", out targetSequence))
            {
                DortaTor.Csa.Transactions.TransactionManager.ExecuteTransaction(targetSequence);
            }
        }

        /// <summary>
        /// Function for calculate board reference clock
        /// </summary>
        /// <param name="multiplier">Multiplier</param>
        /// <param name="clkBase">board reference clock base values</param>
        private static Func<int, decimal, EnumerationElement<int>[]> calBrdRefClk = (multiplier, clkBase) =>
        {
            // Builds multiplier + 1 entries. For i from 1 to multiplier, entry i-1 is labelled i *
            // clkBase MHz with value i, and the last slot holds "Other frequency..." with value
            // multiplier + 1; with 16 and 122.88, entry 0 reads 122.88 MHz and entry 16 has value
            // 17.
            EnumerationElement<int>[] enumerationElement = new EnumerationElement<int>[multiplier + 1];
            for (int i = 1; i <= multiplier; i++)
            {
                // Decimal arithmetic keeps the labels exact; for example, 3 * 122.88 gives 368.64.
                enumerationElement[i - 1] = new EnumerationElement<int>((i * clkBase).ToString() + " MHz", i);
            }
            enumerationElement[multiplier] = new EnumerationElement<int>("Other frequency...", multiplier + 1);
            return enumerationElement;
        };
        private static Func<int, decimal, EnumerationElement<int>[]> calHmcRefClk = (multiplier, clkBase) =>
        {
            // Uses the same layout as calBrdRefClk, but labels up to index
            // HMC7044_REFCLK_MAGCI_NUMBER grow by powers of two and labels after it grow by
            // multiples of 122.88.
            EnumerationElement<int>[] enumerationElement = new EnumerationElement<int>[multiplier + 1];
            for (int i = 1; i <= multiplier; i++)
            {
                if (i <= HMC7044_REFCLK_MAGCI_NUMBER)
                {
                    // For i up to 6 the label is clkBase * 2^(i-1); with clkBase 3.84, i = 6 gives
                    // 3.84 * 32 = 122.88. The arithmetic is done in double, so the label text
                    // comes from double formatting.
                    enumerationElement[i - 1] = new EnumerationElement<int>(( Math.Pow(2, (i - 1)) * (double)clkBase).ToString() + " MHz", i);
                }
                else
                {
                    // Past index 6 the label ignores clkBase and steps in units of 122.88,
                    // starting at twice that: i = 7 gives 245.76 and i = 9 gives 491.52.
                    enumerationElement[i - 1] = new EnumerationElement<int>(((i - HMC7044_REFCLK_MAGCI_NUMBER + 1) * 122.88).ToString() + " MHz", i);
                }
            }
            // Value multiplier + 1 (17 for 16) is the "Other frequency..." option that both
            // filters above keep.
            enumerationElement[multiplier] = new EnumerationElement<int>("Other frequency...", multiplier + 1);
            return enumerationElement;
        };
    }
}
