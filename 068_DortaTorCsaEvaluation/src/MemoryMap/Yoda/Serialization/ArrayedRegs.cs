/*
 * Holds a seed UID and a private list of registers, each rebuilt with DeepCopy so that its address
 * is an int converted from the Yoda text and its bit-field references are reduced to their BFUID
 * strings, and exposes both read-only.
 */
using DortaTor.Csa.Exceptions;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    public class ArrayedRegs
    {
        //data members

        private readonly string seedUID = string.Empty;
        private readonly List<ModuleMemoryMapRegisterMapRegister> regs = new List<ModuleMemoryMapRegisterMapRegister>();

        //constructors

        public ArrayedRegs(string seedUID, List<ModuleMemoryMapRegisterMapRegister> regs)
        {
            ExceptionHelpers.AssertParameterNotNull(regs, nameof(regs));
            // A null regs list is rejected by the assertion, while a null seed UID is stored as an
            // empty string.
            this.seedUID = seedUID ?? string.Empty;
            foreach(var reg in regs)
            {
                // Throws ArgumentException naming the Address field if the text is null, empty or
                // not a number.
                int addr = YodaValueConverter.ConvertYodaValueToDecimal(reg.Address, nameof(ModuleMemoryMapRegisterMapRegister.Address));
                var bfuids = new List<string>();
                foreach(var brefs in reg.BitFieldRefs)
                {
                    bfuids.Add(brefs.BFUID);
                }
                this.regs.Add(reg.DeepCopy(addr, reg.UID, reg.Name, reg.SWName, bfuids.ToArray()));
            }
        }

        //properties
        public string SeedUID => seedUID;
        public IEnumerable<ModuleMemoryMapRegisterMapRegister> Regs => regs.AsReadOnly();
    }
}
