/*
 * Keeps a register map's name with an ordered list of ArrayedRegs, which grows only through
 * AddArrayedRegisters.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    public class RegisterMapCollection
    {
        private readonly string regMapName = string.Empty;
        private List<ArrayedRegs> arrayedRegsList = new List<ArrayedRegs>();

        public RegisterMapCollection(string regMapName)
        {
            this.regMapName = regMapName;
        }

        public string RegMapName { get => regMapName; }

        /// <summary>
        /// Wrapped with AsReadOnly, so callers can read the entries but cannot add or remove them
        /// here.
        /// </summary>
        public IEnumerable<ArrayedRegs> ArrayedRegsList => arrayedRegsList.AsReadOnly();

        public void AddArrayedRegisters(ArrayedRegs arrayedRegs)
        {
            arrayedRegsList.Add(arrayedRegs);
        }
    }
}
