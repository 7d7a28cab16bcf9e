/*
 * Copies the DAC_INPUT_A and DAC_INPUT_B register data into the chip's DAC A and DAC B parameters,
 * the same refresh the register controller performs in update-all mode.
 */
namespace Chip.AD5663R.Sequences {
    using System.Collections.Generic;
    using System.Linq;
    using System.Numerics;
    using DortaTor.Csa.Evaluation.Devices.Sequences;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Evaluation.MemoryMap;
    using DortaTor.Csa.Transactions;

    [ContextName("InputToDac")]
    public class InputToDacSequence : DeviceSequenceTransaction {
        protected override void DoInvoke() {
            var context = this.Context as AD5663RChip;
            var dacList = context.DacValues;
            var registersEnumerated = new List<IRegister>();
            foreach (var map in context.MemoryMap.RegisterMaps) {
                registersEnumerated.AddRange(map.Registers);
            }
            var daca = registersEnumerated.Where(p => p.Name.Equals("DAC_INPUT_A")).FirstOrDefault();
            var dacb = registersEnumerated.Where(p => p.Name.Equals("DAC_INPUT_B")).FirstOrDefault();
            // Index 0 is DAC A and index 1 is DAC B, the order in which the chip builds its DAC
            // value list.
            dacList[0].Data = (int)daca.Data;
            dacList[1].Data = (int)dacb.Data;
        }
    }
}
