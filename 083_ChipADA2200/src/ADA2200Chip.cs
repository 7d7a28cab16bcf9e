/*
 * Defines the ADA2200 as a memory chip on a RaldarenSpiRegisterController(16, 8) and adds virtual
 * parameters around its register fields. The filter parameters hold either a predefined filter
 * choice or a custom file path, and ADA2200LoadFilterSequence looks both up by unique id. The
 * divider parameters show the clkin_div and rclk_div register fields as labelled choices, and each
 * is linked to its field by a pair of copy bindings. The FSO frequency is computed from the clock
 * input and clkin_div_fixed, so the divider parameter must exist before the FSO binding is
 * created.
 */
using System;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace Chip.ADA2200
{
    public sealed class ADA2200Chip : StandardMemoryChip
    {
        #region Public Constructors

        /// <summary> Initializes a new ADA2200 chip. </summary>
        public ADA2200Chip()
            : base(new RaldarenSpiRegisterController(16, 8))
        {

        }

        #endregion

        #region Protected Methods

        /// <summary> Initializes the parameters. </summary>
        protected override void InitializeParameters()
        {
            CreateFilterParameters();
            // Must run before CreateClockFsoParameter, because that method looks up
            // clkin_div_fixed, which is only added here.
            CreateDividerBindings();
            CreateClockFsoParameter();
            // Runs last so that the refresh covers every binding created above.
            InternalParameterBindings.RefreshBindings();
        }

        #endregion

        #region Private Methods

        /// <summary> Creates filter parameters. </summary>
        private void CreateFilterParameters()
        {
            // ADA2200LoadFilterSequence finds this path through a unique id ending in
            // "FilterFilePath", so renaming the id would break that lookup. The path is only used
            // when the Custom option is selected.
            var filterPathParam = new VirtualParameter<string>(
                name: "IIR Coefficients File Path",
                uniqueId: "FilterFilePath",
                validator: new FilePathValidator(false),
                defaultData: string.Empty,
                widget: Widgets.FileSelect);
            InternalParameters.Add(filterPathParam);

            // ADA2200LoadFilterSequence loads the file Filters/Filter{n}.dat from the plugin
            // directory for values 0 to 5. It returns without loading for 0x7FFFFFFE, and it reads
            // the custom file path for 0x7FFFFFFF. Those two values must match that sequence's
            // constants.
            var filterVal = new VirtualEnumerationValidator<int>(new[] {
                new EnumerationElement<int>("Default Bandpass Filter", 0),
                new EnumerationElement<int>("Bandpass Filter @ Nyq/2\n(2nd Order, Q=10, Gain=3dB)", 1),
                new EnumerationElement<int>("Bandpass Filter @ Nyq/2\n(2nd Order, For Nyq/2, Q=2, Gain=0dB)", 2),
                new EnumerationElement<int>("Lowpass Filter @ 0.4*Nyq\n(4th Order, All Pole, Gain=0dB)", 3),
                new EnumerationElement<int>("Lowpass Filter @ Nyq/4\n(4th order, All Pole, Gain=0dB)", 4),
                new EnumerationElement<int>("Notch Filter @ Nyq/2\n(1st Order)", 5),
                new EnumerationElement<int>("Current/No Change", 0x7FFFFFFE),
                new EnumerationElement<int>("Custom", 0x7FFFFFFF)
            });
            
            var predefinedFilterParam = new VirtualParameter<int>(
                name: "Predefined IIR Filter",
                uniqueId: "PredefinedFilterOption",
                validator: filterVal,
                defaultData: 0,
                widget: Widgets.ComboBox);
            InternalParameters.Add(predefinedFilterParam);
        }

        /// <summary> Creates divider bindings. </summary>
        private void CreateDividerBindings()
        {
            // const8div = 8
            var const8divVal = new VirtualRangeValidator<int>(8, 8, 1);
            // The range validator from 8 to 8 allows only the value 8.
            IDeviceParameter const8divParam = new VirtualParameter<int>(name: "const8div", uniqueId: "Const 8 Divider", defaultData: 8, validator: const8divVal, widget: Widgets.None);
            InternalParameters.Add(const8divParam);

            // The stored codes differ from the labels. For example, "256" is stored as 4, and the
            // code 3 is not offered. The FSO calculation maps these codes through DivVals.
            var clkdivVal = new VirtualEnumerationValidator<byte>(new[] {
                new EnumerationElement<byte>("1", 0),
                new EnumerationElement<byte>("16", 1),
                new EnumerationElement<byte>("64", 2),
                new EnumerationElement<byte>("256", 4)
                });
            var divider_clkin_div_fixed = InternalParameters.Add(
                new VirtualParameter<byte>(name: "clkin_div_fixed", uniqueId: "clkin_div_fixed", defaultData: 0, validator: clkdivVal, widget: Widgets.ComboBox));

            // This binding and the next one copy the byte in opposite directions, so a change to
            // either clkin_div_fixed or the clkin_div register field shows up in the other.
            InternalParameterBindings.CreateBinding(
                divider_clkin_div_fixed,
                Parameters.OfType<IDeviceParameter<byte>>().First(p => p.UniqueId == "clkin_div"),
                new ActionConverter((source, target) => { target.SetFirst(source.GetFirst<byte>()); })
            );

            InternalParameterBindings.CreateBinding(
                Parameters.OfType<IDeviceParameter<byte>>().First(p => p.UniqueId == "clkin_div"),
                divider_clkin_div_fixed,
                new ActionConverter((source, target) => { target.SetFirst(source.GetFirst<byte>()); })
            );

            // rclkdivVal = 4,8
            clkdivVal = new VirtualEnumerationValidator<byte>(new[] {
                new EnumerationElement<byte>("4", 1),
                new EnumerationElement<byte>("8", 2)
                });
            // The labels 4 and 8 are stored as codes 1 and 2, and the default is code 2, which is
            // a divider of 8.
            var divider_rclk_div_fixed = InternalParameters.Add(
                new VirtualParameter<byte>(name: "rclk_div_fixed", uniqueId: "rclk_div_fixed", defaultData: 2, validator: clkdivVal, widget: Widgets.ComboBox));

            // Like the clkin_div pair, these two bindings copy the byte both ways between
            // rclk_div_fixed and the rclk_div field.
            InternalParameterBindings.CreateBinding(
                divider_rclk_div_fixed,
                Parameters.OfType<IDeviceParameter<byte>>().First(p => p.UniqueId == "rclk_div"),
                new ActionConverter((source, target) => { target.SetFirst(source.GetFirst<byte>()); })
            );

            InternalParameterBindings.CreateBinding(
                Parameters.OfType<IDeviceParameter<byte>>().First(p => p.UniqueId == "rclk_div"),
                divider_rclk_div_fixed,
                new ActionConverter((source, target) => { target.SetFirst(source.GetFirst<byte>()); })
            );
        }

        /// <summary>
        /// Indexed by the clkin_div_fixed code: 0→1, 1→16, 2→64, 4→256. Index 3 (128) has no entry
        /// in the enumeration.
        /// </summary>
        private static readonly int[] DivVals = new[] { 1, 16, 64, 128, 256 };

        /// <summary> Creates clock fso parameter. </summary>
        private void CreateClockFsoParameter()
        {
            // Create clock and fso parameters
            var clkFreqParam = new VirtualParameter<decimal>("Clock Input", "clk_in_freq", 500e3m, Widgets.Numeric);
            // Starts at 0, and its value then comes only from the binding below.
            var fsoFreqParam = new VirtualParameter<decimal>("FSO Frequency", "fso_freq", 0m, Widgets.Numeric);
            InternalParameters.Add(clkFreqParam);
            InternalParameters.Add(fsoFreqParam);

            // Search for the "clkin_div_fixed" parameter.
            var clkdivParam = this.Parameters.First(p => p.UniqueId.EndsWith("clkin_div_fixed"));

            // Fso = Clock / 8 / divider
            InternalParameterBindings.CreateBinding(
                p_result: fsoFreqParam,
                sources: new IDeviceParameter[] { clkFreqParam, clkdivParam },
                conv: new ActionConverter((source, target) =>
                {
                    // Do the calcs
                    var c = DivVals[source.GetFirst<byte>()];
                    // Divides the decimal clock by 8 and then by the divider looked up from the
                    // byte code. For example, a 500 kHz clock with code 2 (64) gives 500000 / 8 /
                    // 64 = 976.5625 Hz. The default code 0 gives 62500 Hz.
                    target.SetFirst(source.GetFirst<decimal>() / 8.0m / c);
                }));
        }


        #endregion
    }
}
