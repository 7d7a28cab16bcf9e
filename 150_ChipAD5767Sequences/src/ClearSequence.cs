/*
 * Zeroes sixteen DAC input registers, the chip's first sixteen DAC value parameters, and six
 * dither and monitor registers. DoInvoke casts the sequence's Context to the chip, gathers the
 * registers of every register map into one list, looks up each target by exact name and sets its
 * Data to 0. The DAC input registers are cleared first, then the DacValues parameters, then the
 * dither and monitor registers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Hardware;

namespace Chip.AD5767.Sequences
{
    [ContextName("Clear")]
    public class ClearSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Runs the clear in a single pass with no return value; the only effect is the Data
        /// assignments below.
        /// </summary>
        protected override void DoInvoke()
        {
            AD5767Chip chip = Context as AD5767Chip;
            List<VirtualParameter<int>> d = chip.DacValues;
            List<IRegister> registers = new List<IRegister>();

            // Flattening lets each name be found whatever map holds it; if two maps share a name,
            // the first in map order is taken.
            foreach (var registerMap in chip.MemoryMap.RegisterMaps)
            {
                registers.AddRange(registerMap.Registers);
            }

            // String.Equals here is an ordinal, case-sensitive match, so "dac_input_0" would not
            // be found.
            var d0 = registers.Where(p => p.Name.Equals("DAC_INPUT_0")).FirstOrDefault();
            var d1 = registers.Where(p => p.Name.Equals("DAC_INPUT_1")).FirstOrDefault();
            var d2 = registers.Where(p => p.Name.Equals("DAC_INPUT_2")).FirstOrDefault();
            var d3 = registers.Where(p => p.Name.Equals("DAC_INPUT_3")).FirstOrDefault();
            var d4 = registers.Where(p => p.Name.Equals("DAC_INPUT_4")).FirstOrDefault();
            var d5 = registers.Where(p => p.Name.Equals("DAC_INPUT_5")).FirstOrDefault();
            var d6 = registers.Where(p => p.Name.Equals("DAC_INPUT_6")).FirstOrDefault();
            var d7 = registers.Where(p => p.Name.Equals("DAC_INPUT_7")).FirstOrDefault();
            var d8 = registers.Where(p => p.Name.Equals("DAC_INPUT_8")).FirstOrDefault();
            var d9 = registers.Where(p => p.Name.Equals("DAC_INPUT_9")).FirstOrDefault();
            var d10 = registers.Where(p => p.Name.Equals("DAC_INPUT_10")).FirstOrDefault();
            var d11 = registers.Where(p => p.Name.Equals("DAC_INPUT_11")).FirstOrDefault();
            var d12 = registers.Where(p => p.Name.Equals("DAC_INPUT_12")).FirstOrDefault();
            var d13 = registers.Where(p => p.Name.Equals("DAC_INPUT_13")).FirstOrDefault();
            var d14 = registers.Where(p => p.Name.Equals("DAC_INPUT_14")).FirstOrDefault();
            var d15 = registers.Where(p => p.Name.Equals("DAC_INPUT_15")).FirstOrDefault();

            d0.Data = 0;
            d1.Data = 0;
            d2.Data = 0;
            d3.Data = 0;
            d4.Data = 0;
            d5.Data = 0;
            d6.Data = 0;
            d7.Data = 0;
            d8.Data = 0;
            d9.Data = 0;
            d10.Data = 0;
            d11.Data = 0;
            d12.Data = 0;
            d13.Data = 0;
            d14.Data = 0;
            d15.Data = 0;
            // The chip's DacValues list needs at least sixteen entries, since indices 0 through 15
            // are read directly.
            d[0].Data = 0;
            d[1].Data = 0;
            d[2].Data = 0;
            d[3].Data = 0;
            d[4].Data = 0;
            d[5].Data = 0;
            d[6].Data = 0;
            d[7].Data = 0;
            d[8].Data = 0;
            d[9].Data = 0;
            d[10].Data = 0;
            d[11].Data = 0;
            d[12].Data = 0;
            d[13].Data = 0;
            d[14].Data = 0;
            d[15].Data = 0;

            // These cover both dither groups (DAC0–DAC7 and DAC8–DAC15), the dither invert setting
            // and the monitor mux.
            var s0 = registers.Where(p => p.Name.Equals("APPLY_DITHER_DAC0_DAC7")).FirstOrDefault();
            var s1 = registers.Where(p => p.Name.Equals("APPLY_DITHER_DAC8_DAC15")).FirstOrDefault();
            var s2 = registers.Where(p => p.Name.Equals("DITHER_INVERT")).FirstOrDefault();
            var s3 = registers.Where(p => p.Name.Equals("DITHER_SCALE_DAC0_DAC7")).FirstOrDefault();
            // When no register is named DITHER_SCALE_DAC8_DAC15, s4 refers to the same register as
            // s3, so it is written with 0 twice.
            var s4 = registers.Where(p => p.Name.Equals("DITHER_SCALE_DAC8_DAC15")).FirstOrDefault() ?? s3;
            var s5 = registers.Where(p => p.Name.Equals("MONITOR_MUX")).FirstOrDefault();

            s0.Data = 0;
            s1.Data = 0;
            s2.Data = 0;
            s3.Data = 0;
            s4.Data = 0;
            s5.Data = 0;
        }
    }
}
