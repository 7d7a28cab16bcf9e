/*
 * Pairs a register map name with its own copy of the register UIDs to remove.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization
{
    /// <summary>
    /// Collect a list of registers to delete from a register map
    /// </summary>
    public class RegisterMapDeletionCollection
    {
        private readonly string regMapName = string.Empty;
        private readonly List<string> uidsOfRegsToDeleteList = new List<string>();

        public RegisterMapDeletionCollection(string regMapName, List<string> uidsOfRegsToDeleteList)
        {
            this.regMapName = regMapName;

            // Copied item by item, so later edits to the caller's list don't reach this one; a
            // null list throws here.
            foreach (var regToDelete in uidsOfRegsToDeleteList)
            {
                this.uidsOfRegsToDeleteList.Add(regToDelete);
            }
        }

        public string RegMapName { get => regMapName; }

        /// <summary>
        /// Hands out the internal list itself, so edits by callers change this collection.
        /// </summary>
        public List<string> UidsOfRegsToDeleteList => uidsOfRegsToDeleteList;
    }
}
