/*
 * Holds two device sequences that act on the AD5667R chip context. Both look up its DAC_INPUT_A
 * and DAC_INPUT_B registers by exact name across all register maps. Clear sets those registers,
 * INT_REF_SETUP and both DAC parameters to zero. InputToDac copies the input register values into
 * the DAC parameters, just as the controller's update-all branch does.
 */
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Chip.AD5667R.Sequences
{
    [ContextName("Clear")]
    public class ClearSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            var context = Context as AD5667RChip;
            var dacNameCollection = context.DacValues;

            // Flattens every register map into one list so that a name lookup sees registers from
            // all the maps.
            var registerCollection = new List<IRegister>();

            foreach (var reg in context.MemoryMap.RegisterMaps)
            {
                registerCollection.AddRange(reg.Registers);
            }

            IRegister regdacInputA = registerCollection.Where(p => p.Name.Equals("DAC_INPUT_A")).FirstOrDefault();
            IRegister regdacInputB = registerCollection.Where(p => p.Name.Equals("DAC_INPUT_B")).FirstOrDefault();
            IRegister regIntRefSetup = registerCollection.Where(p => p.Name.Equals("INT_REF_SETUP")).FirstOrDefault();

            //set new value
            regIntRefSetup.Data = 0x000;
            regdacInputA.Data = 0x000;
            regdacInputB.Data = 0x000;

            // Zeroing the parameters as well keeps the shown DAC values consistent with the
            // cleared input registers.
            dacNameCollection[0].Data = 0x000;
            dacNameCollection[1].Data = 0x000;
        }
    }

    [ContextName("InputToDac")]
    public class InputToDacSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            var context = Context as AD5667RChip;
            var dacNameCollection = context.DacValues;

            var registerCollection = new List<IRegister>();

            foreach (var reg in context.MemoryMap.RegisterMaps)
            {
                registerCollection.AddRange(reg.Registers);
            }

            IRegister regdacInputA = registerCollection.Where(p => p.Name.Equals("DAC_INPUT_A")).FirstOrDefault();
            IRegister regdacInputB = registerCollection.Where(p => p.Name.Equals("DAC_INPUT_B")).FirstOrDefault();

            // Each register's Data is cast to int and stored in the channel parameter, pairing
            // DAC_INPUT_A with index 0 and DAC_INPUT_B with index 1.
            dacNameCollection[0].Data = (int)regdacInputA.Data;
            dacNameCollection[1].Data = (int)regdacInputB.Data;

        }
    }
}
