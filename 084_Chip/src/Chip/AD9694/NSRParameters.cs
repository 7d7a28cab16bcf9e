/*
 * Builds the NSR parameters for two inputs, with index 0 named "A/C_..." and index 1 named
 * "B/D_...". Each input gets a decimate-by-2 enable, a filter, a bandwidth mode and a byte tuning
 * word, and a single enable flag covers both inputs.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using Support.PluginExtensions;

namespace Chip.AD9694
{
    public class NSRParameters
    {

        public int Id;
        public VirtualParameterEx<int> decBy2_0;
        public VirtualParameterEx<int> filter_0;
        public VirtualParameterEx<int> BWMode_0;
        public VirtualParameterEx<byte> tuningWord_0;
        public VirtualParameterEx<int> decBy2_1;
        public VirtualParameterEx<int> filter_1;
        public VirtualParameterEx<int> BWMode_1;
        public VirtualParameterEx<byte> tuningWord_1;
        public VirtualParameterEx<bool> nsrEnabled;

        public NSRParameters(IChipControl owner)
        {
            decBy2_0 = owner.CreateParamEnum<int>(GetNSRName("nsr_dec2_en", 0), 0, ChipProperties.NSRDecBy2);
            filter_0 = owner.CreateParamEnum<int>(GetNSRName("nsr_dec2_hpf", 0), 0, ChipProperties.NSRFilter);
            BWMode_0 = owner.CreateParamEnum<int>(GetNSRName("nsr_bw_mode", 0), 0, ChipProperties.NSRMode);
            // The tuning word is a byte range parameter created with the numbers 0, 58, 0 and 1,
            // and its byte type limits any value to 0 through 255.
            tuningWord_0 = owner.CreateParamRange<byte>(GetNSRName("nsr_tune_freq", 0), 0, 58, 0, 1);

            decBy2_1 = owner.CreateParamEnum<int>(GetNSRName("nsr_dec2_en", 1), 0, ChipProperties.NSRDecBy2);
            filter_1 = owner.CreateParamEnum<int>(GetNSRName("nsr_dec2_hpf", 1), 0, ChipProperties.NSRFilter);
            BWMode_1 = owner.CreateParamEnum<int>(GetNSRName("nsr_bw_mode", 1), 0, ChipProperties.NSRMode);
            tuningWord_1 = owner.CreateParamRange<byte>(GetNSRName("nsr_tune_freq", 1), 0, 58, 0, 1);

            // It is built with device index 0, so its name is "A/C_nsr_enabled" even though it has
            // no "B/D" counterpart.
            nsrEnabled = owner.CreateParam<bool>(GetNSRName("nsr_enabled", 0), true);

        }

        /// <summary>
        /// Uses the same prefix rule as the analog-input and VDR classes: only 0 yields "A/C", so
        /// ("nsr_bw_mode", 1) gives "B/D_nsr_bw_mode".
        /// </summary>
        public string GetNSRName(string name, int device)
        {
            string str = device == 0 ? "A/C" : "B/D";
            return str + "_" + name;
        }

    }
}
