// Written from its callers: 150 holds only the chip's sequences (its Clear sequence uses DacValues and the register
// names of the map) and 089's board takes the chip from the chip factory; the chip class itself stood nowhere.
namespace Chip.AD5767
{
    using System.Collections.Generic;
    using DortaTor.Csa.Evaluation.Chips.Standard;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// The 16-channel DAC AD5767: its register map (DAC_INPUT_0..15, dither and monitor registers) and the value of
    /// each DAC channel.
    /// </summary>
    public sealed class AD5767Chip : StandardMemoryChip
    {
        private const int ChannelCount = 16;

        /// <summary>
        /// Index n is DAC channel n.
        /// </summary>
        private readonly List<VirtualParameter<int>> dacValues = new List<VirtualParameter<int>>();

        public AD5767Chip()
        {
            for (var channel = 0; channel < ChannelCount; channel++)
            {
                var dacValue = new VirtualParameter<int>("DAC " + channel, "DAC_" + channel, 0, new VirtualRangeValidator<int>(0, 65535), Widgets.Hexadecimal);
                this.dacValues.Add(dacValue);
                this.InternalParameters.Add(dacValue);
            }
        }

        public List<VirtualParameter<int>> DacValues
        {
            get { return this.dacValues; }
        }
    }
}
