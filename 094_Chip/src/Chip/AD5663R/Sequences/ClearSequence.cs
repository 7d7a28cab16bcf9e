/*
 * Resets the AD5663R's values held in software: it zeroes the DAC_INPUT_A, DAC_INPUT_B and
 * INT_REF_SETUP registers, found by name across all register maps, and sets both DAC value
 * parameters to 0.
 */
namespace Chip.AD5663R.Sequences {
    using System.Collections.Generic;
    using System.Linq;
    using System.Numerics;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Evaluation.Devices.Sequences;
    using DortaTor.Csa.Evaluation.MemoryMap;
    using DortaTor.Csa.Transactions;

    [ContextName("Clear")]
    public class ClearSequence : DeviceSequenceTransaction {
        protected override void DoInvoke() {
            var context = this.Context as AD5663RChip;
            var dacList = context.DacValues;
            // Registers are gathered from every map into one list, so if a name appears in more
            // than one map the first match wins.
            var registersEnumerated = new List<IRegister>();
            foreach (var map in context.MemoryMap.RegisterMaps) {
                registersEnumerated.AddRange(map.Registers);
            }
            var daca = registersEnumerated.Where(p => p.Name.Equals("DAC_INPUT_A")).FirstOrDefault();
            var dacb = registersEnumerated.Where(p => p.Name.Equals("DAC_INPUT_B")).FirstOrDefault();
            daca.Data = 0;
            dacb.Data = 0;
            registersEnumerated.Where(p => p.Name.Equals("INT_REF_SETUP")).FirstOrDefault().Data = 0;
            dacList[0].Data = 0;
            dacList[1].Data = 0;
        }

    }
}
