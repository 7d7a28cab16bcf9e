/*
 * Lists the memory map's bitfields as text lines, optionally filtered by a name substring, and
 * either sorts them alphabetically or tags each with its position in the map. Scripts set Contains
 * and Sort, the run builds the list into result, and GetResult wraps that stored list, so
 * GetResult reports the last completed run. Every property read and write goes through LockObject.
 */
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// An Transaction that returns a string array of Bitfield names.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "GetBitfieldNames", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Gets a collection of bitfields' names. [Contains string or **][Sort bool].")]
    public class GetBitfieldNamesTransaction : MemoryMapTransactionResultBase<IEnumerable<string>>, ISerializableResultTransaction
    {
        /// <summary>
        /// Defaults to true, so the alphabetical branch runs unless a script turns it off.
        /// </summary>
        private bool sort = true;
        /// <summary>
        /// An empty filter means every bitfield is listed; see the Contains setter for how a script
        /// clears it.
        /// </summary>
        private string contains = String.Empty;
        private IEnumerable<string> result;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = false, HelpText = "A filter of the bitfields to return.")]
        public string Contains
        {
            get
            {
                lock (LockObject)
                    return contains;
            }
            set
            {
                // The token ** is stored as an empty string, which the run treats as no filter, so
                // a script can reset a filter it set earlier.
                lock (LockObject)
                    contains = (value == "**" ? String.Empty : value);
            }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = false, DefaultValue = "true", HelpText = "The sorting order of the bitfields to return.")]
        public bool Sort
        {
            get
            {
                lock (LockObject)
                    return sort;
            }
            set
            {
                lock (LockObject)
                    sort = value;
            }
        }

        public IResponseItem GetResult()
        {
            lock (LockObject)
                return new MultiValueResultItem(result);
        }

        protected override IEnumerable<string> DoInvokeForResult()
        {
            // With no memory map nothing is rebuilt, and the list from the previous run is
            // returned, which is null before any run.
            if (MemoryMap != null)
            {
                // Sorted lines read Name : UniqueId and are ordered as whole strings, so the name
                // decides the order and the id only breaks ties between equal names; the name
                // match uses String.Contains, which is case-sensitive.
                if (sort)
                {
                    if (!String.IsNullOrEmpty(contains))
                        result = MemoryMap.BitFields.Where(bf => bf.Name.Contains(contains)).Select(bf => bf.Name + " : " + bf.UniqueId).OrderBy(bf => bf).ToList();
                    else
                        result = MemoryMap.BitFields.Select(bf => bf.Name + " : " + bf.UniqueId).OrderBy(bf => bf).ToList();
                }
                else
                {
                    var index = 0;
                    var sorted = new List<string>();
                    var unsorted = new List<Evaluation.MemoryMap.IBitField>();
                    // Records each bitfield's position in the full BitFields sequence before any
                    // filtering, so a filtered line still shows where the bitfield sits in the
                    // map; Dictionary.Add throws if the sequence yields the same bitfield twice.
                    var map = new Dictionary<Evaluation.MemoryMap.IBitField, int>();
                    foreach (var bitfield in MemoryMap.BitFields)
                    {
                        map.Add(bitfield, index);
                        ++index;
                    }

                    if (!String.IsNullOrEmpty(contains))
                        unsorted = MemoryMap.BitFields.Where(bf => bf.Name.Contains(contains)).ToList();
                    else
                        unsorted = MemoryMap.BitFields.ToList();
                    foreach (var bitfield in unsorted)
                    {
                        // The position is padded to six digits, so the bitfield at position 7
                        // becomes 000007 : Name : UniqueId, and the lines keep the map's
                        // enumeration order.
                        sorted.Add(map[bitfield].ToString("D6") + " : " + bitfield.Name + " : " + bitfield.UniqueId);
                        ++index;
                    }
                    result = sorted;
                }
            }
            return result;
        }
    }
}
