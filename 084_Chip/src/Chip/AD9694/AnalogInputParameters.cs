/*
 * Builds the analog-input parameter set for two input slots, creating one full-scale parameter and
 * two buffer-control parameters per slot through the owning chip control. GetAnalogInputName
 * supplies each name, so the slot index alone decides the prefix each parameter is created under.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using Support.PluginExtensions;

namespace Chip.AD9694
{
    public class AnalogInputParameters
    {
        public int Id;
        public VirtualParameterEx<int> inputFS_0;
        public VirtualParameterEx<int> bufferCtrl1_0;
        public VirtualParameterEx<int> bufferCtrl2_0;
        public VirtualParameterEx<int> inputFS_1;
        public VirtualParameterEx<int> bufferCtrl1_1;
        public VirtualParameterEx<int> bufferCtrl2_1;


        /// <summary>
        /// Slot 0 and slot 1 get identical definitions and only the name prefix differs; both
        /// buffer-control parameters of a slot share one enumeration table and the value argument
        /// 12.
        /// </summary>
        public AnalogInputParameters(IChipControl owner)
        {
            inputFS_0 = owner.CreateParamEnum<int>(GetAnalogInputName("input_full_scale",0),
                13, ChipProperties.InputFullScale);
            bufferCtrl1_0 = owner.CreateParamEnum<int>(GetAnalogInputName("buffer_control1",0),
                12, ChipProperties.InputBufferControl);
            bufferCtrl2_0 = owner.CreateParamEnum<int>(GetAnalogInputName("buffer_control2",0),
                12, ChipProperties.InputBufferControl);

            inputFS_1 = owner.CreateParamEnum<int>(GetAnalogInputName("input_full_scale",1),
                13, ChipProperties.InputFullScale);
            bufferCtrl1_1 = owner.CreateParamEnum<int>(GetAnalogInputName("buffer_control1",1),
                12, ChipProperties.InputBufferControl);
            bufferCtrl2_1 = owner.CreateParamEnum<int>(GetAnalogInputName("buffer_control2",1),
                12, ChipProperties.InputBufferControl);
        }

        /// <summary>
        /// Any device value other than 0 maps to "B/D": ("input_full_scale", 0) gives
        /// "A/C_input_full_scale", while ("buffer_control1", 1), or even 5, gives
        /// "B/D_buffer_control1".
        /// </summary>
        public string GetAnalogInputName(string name, int device)
        {
            string str = device == 0 ? "A/C" : "B/D";
            return str + "_" + name;
        }
    }
}
