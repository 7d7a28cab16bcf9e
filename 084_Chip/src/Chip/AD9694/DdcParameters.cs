using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using Support.PluginExtensions;

namespace Chip.AD9694
{
    public class DdcParameters
    {
        public int Id;
        public VirtualParameterEx<bool> Powerdown;
        public VirtualParameterEx<bool> MixerSelect;
        public VirtualParameterEx<int> QInput;
        public VirtualParameterEx<int> IInput;
        public VirtualParameterEx<decimal> NcoFreq;
        public VirtualParameterEx<long> NcoFreqReg;
        public VirtualParameterEx<long> NcoFreqReg_MSB;
        public VirtualParameterEx<int> IfMode;
        public VirtualParameterEx<bool> GainEnable;
        public VirtualParameterEx<bool> C2rEnable;
        public VirtualParameterEx<int> Decimation;
        public VirtualParameterEx<decimal> Bandwidth;
        public VirtualParameterEx<bool> NcoReset;
        public VirtualParameterEx<bool> ShowDetails;

        public DdcParameters(IChipControl owner, int id)
        {
            EnumerationElement<int>[] inputSources;
            // The AB, CD and MA pairings each select their own input table; any other pairing
            // passes null to both selector parameters.
            switch (owner.Pair)
            {
                case Pairing.AB:
                    inputSources = ChipProperties.ABDdc_Input;
                    break;
                case Pairing.CD:
                    inputSources = ChipProperties.CDDdc_Input;
                    break;
                case Pairing.MA:
                    inputSources = ChipProperties.MasterDdc_Input;
                    break;
                default:
                    inputSources = null;
                    break;
            }
            // Id must be set before any GetDdcName call because the prefix is read from it. If
            // this assignment moved below, every instance would build names from the default 0,
            // such as "ddc0_powerdown".
            Id = id;
            ShowDetails = owner.CreateParam<bool>(GetDdcName("show_details"), false);
            Powerdown = owner.CreateParam<bool>(GetDdcName("powerdown"), true);
            MixerSelect = owner.CreateParam<bool>(GetDdcName("mixer_sel"), false);
            IInput = owner.CreateParamEnum<int>(GetDdcName("i_select"), id, inputSources);
            QInput = owner.CreateParamEnum<int>(GetDdcName("q_select"), id, inputSources);
            NcoFreq = owner.CreateParam<decimal>(GetDdcName("nco_freq"), 0);
            // The NCO frequency is held in three parameters: the decimal NcoFreq and two long
            // register values, the second with an _msb suffix. This constructor starts all three
            // at 0 independently of one another.
            NcoFreqReg = owner.CreateParam<long>(GetDdcName("nco_freq_reg"), 0);
            NcoFreqReg_MSB = owner.CreateParam<long>(GetDdcName("nco_freq_reg_msb"), 0);
            IfMode = owner.CreateParamEnum<int>(GetDdcName("if_mode"), 0, ChipProperties.Ddc_IF_mode);
            GainEnable = owner.CreateParam<bool>(GetDdcName("6db_gain"), false);
            C2rEnable = owner.CreateParam<bool>(GetDdcName("c2r"), false);
            Decimation = owner.CreateParamEnum<int>(GetDdcName("decimation"), 3, ChipProperties.Ddc_decimation);
            Bandwidth = owner.CreateParam<decimal>(GetDdcName("bandwidth"), 1);
            NcoReset = owner.CreateParam<bool>(GetDdcName("nco_soft_reset"), false);
        }

        public string GetDdcName(string name)
        {
            // Joins "ddc", Id and name; Id 3 with "nco_freq" gives "ddc3_nco_freq".
            return $"{"ddc"}{Id}_{name}";
        }
    }
}
