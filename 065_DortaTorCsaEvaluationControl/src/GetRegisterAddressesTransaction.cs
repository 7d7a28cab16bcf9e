/*
 * Lists the registers of every register map as address and name lines, optionally limited to a
 * hexadecimal address range given in Contains. The run walks each map's registers, keeps those
 * that Includes accepts, and stores the list, sorted as text when Sort is true; GetResult wraps
 * the stored list. Includes parses the Contains text again for every register, so a malformed
 * filter fails on the first register checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
using System.Globalization;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// An Transaction that returns a string array of Register names.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "GetRegisterAddresses", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Gets a collection of registers' names. [Contains=min-max][Sort=bool].")]
    public class GetRegisterAddressesTransaction : MemoryMapTransactionResultBase<IEnumerable<string>>, ISerializableResultTransaction
    {
        private bool sort = true;
        private string contains = String.Empty;
        private IEnumerable<string> result;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = false, HelpText = "A filter of the registers to return, e.g. \"Contains=0a-ff\".    To reset the filter, specify \"Contains=**\".")]
        public string Contains
        {
            get
            {
                lock (LockObject)
                    return contains;
            }
            set
            {
                // The token ** resets the filter to empty, which the run treats as listing every
                // register.
                lock (LockObject)
                    contains = (value == "**" ? String.Empty : value);
            }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = false, DefaultValue = "true", HelpText = "The sorting order of the registers to return.")]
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
            // With no memory map, the previous run's list is returned unchanged, which is null
            // before any run.
            if (MemoryMap != null)
            {
                List<string> registers = new List<string>();
                foreach (IRegisterMap map in MemoryMap.RegisterMaps)
                    foreach (IRegister register in map.Registers)
                    {
                        if (!String.IsNullOrEmpty(contains))
                        {
                            if (Includes(register.Address))
                                registers.Add(register.Address.ToString("X8") + " : " + register.Name);
                        }
                        else
                            registers.Add(register.Address.ToString("X8") + " : " + register.Name);
                    }
                result = registers;

                if (sort)
                    result = registers.OrderBy(s => s);
            }

            return result;
        }
        
        /// <summary>
        /// Reads Contains as min-max in hex, inclusive at both ends. For 0a-ff the dash is at index
        /// 2, so min is 10 and max is 255, and address 16 passes. Without a dash, separator is -1,
        /// both substrings are the whole text, and only that one address passes, so 1f matches just
        /// 0x1F. Int32.Parse throws FormatException on text that is not hex.
        /// </summary>
        private bool Includes(int address)
        {
            bool result = false;

            int separator = contains.IndexOf("-", 0, StringComparison.Ordinal);
            int min = Int32.Parse(contains.Substring(0, separator < 0 ? contains.Length : separator), NumberStyles.HexNumber);
            int max = Int32.Parse(contains.Substring(separator + 1, contains.Length - separator - 1), NumberStyles.HexNumber);
            if (address >= min && address <= max)
                result = true;

            return result;
        }
    }
}
