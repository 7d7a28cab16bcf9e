/*
 * Holds a seed UID together with a private list of bit fields, each built with DeepCopy from the
 * caller's list, and exposes both read-only.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    public class ArrayedBitfields
    {
        //data members

        private readonly string seedUID = string.Empty;
        private readonly List<ModuleMemoryMapBitField> bitfields = new List<ModuleMemoryMapBitField>();

        //constructors

        public ArrayedBitfields(string seedUID, List<ModuleMemoryMapBitField> bitfields)
        {
            this.seedUID = seedUID;
            foreach(var bf in bitfields)
            {
                var copy = bf.DeepCopy(bf.Name, bf.SWName, bf.UID);
                this.bitfields.Add(copy);
            }
        }
        //properties
        public string SeedUID => seedUID;
        /// <summary>
        /// Returns a read-only wrapper, so callers can enumerate the stored bit fields but cannot
        /// add or remove entries.
        /// </summary>
        public IEnumerable<ModuleMemoryMapBitField> Bitfields => bitfields.AsReadOnly();
    }
}
