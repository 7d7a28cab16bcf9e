/*
 * Creates the VDR parameters. The input mode, bandwidth mode and enable flag exist once, under the
 * "A/C_" prefix, while the tuning word exists twice, once per prefix, and the enable flag starts
 * false.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using Support.PluginExtensions;

namespace Chip.AD9694
{
    public class VDRParameters
    {
        public int Id;
        public VirtualParameterEx<int> inputMode;
        public VirtualParameterEx<int> BWMode;
        public VirtualParameterEx<byte> tuningWord0;
        public VirtualParameterEx<byte> tuningWord1;
        public VirtualParameterEx<bool> vdrEnabled;

        public VDRParameters(IChipControl owner)
        {
            inputMode = owner.CreateParamEnum<int>(GetVDRName("vdr_complex_en", 0),1, ChipProperties.VDRInputMode);
            BWMode = owner.CreateParamEnum<int>(GetVDRName("vdr_sel_wideband", 0), 0, ChipProperties.VDRBWMode);
            // Both tuning words use the name "vdr_freq", and only the device index keeps them
            // apart, giving "A/C_vdr_freq" and "B/D_vdr_freq".
            tuningWord0 = owner.CreateParamRange<byte>(GetVDRName("vdr_freq", 0), 0, 15, 0, 1);
            tuningWord1 = owner.CreateParamRange<byte>(GetVDRName("vdr_freq", 1), 0, 15, 0, 1);
            vdrEnabled = owner.CreateParam<bool>(GetVDRName("vdr_enabled", 0), false);

        }

        public string GetVDRName(string name, int device)
        {
            string str = device == 0 ? "A/C" : "B/D";
            return str + "_" + name;
        }

    }
}
