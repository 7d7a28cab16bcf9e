/*
 * Groups the chip-wide parameters: clocking, application mode, decimation, sample rate and its
 * fractions, output frequency, test modes and link test settings. Every field except clockInput
 * and chipId gets a new parameter from the ControlBase owner in the constructor. Those two arrive
 * from the caller, so the caller decides which parameter objects they are.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using Support.PluginExtensions;

namespace Chip.AD9694
{
    public class ChipParameters
    {
        public VirtualParameterEx<bool> enabled;
        public VirtualParameterEx<decimal> clockInput;
        public VirtualParameterEx<int> chipId;
        public VirtualParameterEx<int> clockDivider;
        public VirtualParameterEx<bool> clockDetected;
        public VirtualParameterEx<int> clockDelayMode;
        public VirtualParameterEx<int> clockThreshold;
        public VirtualParameterEx<bool> fullBandwidth;
        public VirtualParameterEx<int> chipAppMode;
        public VirtualParameterEx<int> chipDecimationRatio;
        public VirtualParameterEx<bool> chipIOnly;
        public VirtualParameterEx<decimal> fs;
        public VirtualParameterEx<string> fsError;
        public VirtualParameterEx<decimal> fs2;
        public VirtualParameterEx<decimal> fs4;
        public VirtualParameterEx<decimal> fs8;
        public VirtualParameterEx<decimal> fout;
        public VirtualParameterEx<bool> showDdcDetails;
        public VirtualParameterEx<int> acTesting;
        public VirtualParameterEx<int> bdTesting;
        public VirtualParameterEx<int> jtxTestMode;
        public VirtualParameterEx<int> jtxTestPoint;

        public ChipParameters(ControlBase owner, VirtualParameterEx<decimal> clockInput, VirtualParameterEx<int> chipId)
        {
            this.clockInput = clockInput;
            this.chipId = chipId;
            enabled = owner.CreateParam("pair_enabled", true);
            clockDivider = owner.CreateParamEnum<int>("clock_divider", 0, ChipProperties.ClockDivider_enum);
            clockDetected = owner.CreateParam<bool>("clock_detect", false);
            clockDelayMode = owner.CreateParamEnum<int>("clock_delay_mode",0, ChipProperties.ClockDelayMode_enum);
            // The parameter type comes from the initial value: "clock_threshold" becomes an int
            // parameter because 1 is an int literal, and "full-bandwidth" becomes bool because of
            // true.
            clockThreshold = owner.CreateParam("clock_threshold", 1);
            chipAppMode = owner.CreateParamEnum<int>("chip_app_mode", 0, ChipProperties.ChipAppMode_enum);
            chipIOnly = owner.CreateParam<bool>("chip_i_only", false);
            chipDecimationRatio = owner.CreateParamEnum<int>("chip_dec_ratio", 0, ChipProperties.chip_decimation);
            fullBandwidth = owner.CreateParam("full-bandwidth", true);
            // fs and its three fractions are set from DefaultSampleSpeed once, at construction.
            // With a default of 1 000 000 000 they would start at 1 000 000 000, 500 000 000, 250
            // 000 000 and 125 000 000. Nothing in this constructor updates the fractions when fs
            // changes later.
            fs = owner.CreateParam("fs", ChipProperties.DefaultSampleSpeed);
            fs2 = owner.CreateParam("fs/2", ChipProperties.DefaultSampleSpeed/2);
            fs4 = owner.CreateParam("fs/4", ChipProperties.DefaultSampleSpeed / 4);
            fs8 = owner.CreateParam("fs/8", ChipProperties.DefaultSampleSpeed / 8);
            // The explicit decimal type argument is needed because 500000000 is an int literal,
            // and inference alone would produce an int parameter that cannot be assigned to fout.
            fout = owner.CreateParam<decimal>("Fout", 500000000);
            showDdcDetails = owner.CreateParam<bool>("show_details", false);
            // Both test-mode parameters use the same TestModes table; "test_mode1" is stored in
            // acTesting and "test_mode2" in bdTesting.
            acTesting = owner.CreateParamEnum<int>("test_mode1", 0, ChipProperties.TestModes);
            bdTesting = owner.CreateParamEnum<int>("test_mode2", 0, ChipProperties.TestModes);
            jtxTestMode = owner.CreateParamEnum<int>("jtx_test_mode", 0, ChipProperties.JtxTestModes);
            jtxTestPoint = owner.CreateParamEnum<int>("jtx_test_point", 0, ChipProperties.JtxTestPoints);
            var reLoadWizard = owner.CreateParam("reload-wizard", false);
            reLoadWizard.DataChanged += (obj, evt) =>
            {
            };

           

        }

    }

}
