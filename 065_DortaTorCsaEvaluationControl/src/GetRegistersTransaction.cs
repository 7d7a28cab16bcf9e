/*
 * Builds one line per register across all register maps, giving its address, name and
 * software-level value in hex, and reads every page of each paged register. With Sort true, the
 * registers are ordered by numeric address before formatting; otherwise they keep map order. The
 * run stores the list in result, and GetResult wraps it.
 */
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// An Transaction that returns a string array of Register names.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "GetRegisters", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Gets a collection of registers' names. [Sort].")]
    public class GetRegistersTransaction : MemoryMapTransactionResultBase<IEnumerable<string>>, ISerializableResultTransaction
    {
        private bool sort = true;
        private IEnumerable<string> result;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = false, DefaultValue = "true", HelpText = "Determines if the registers should be sorted by address")]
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
                BigInteger value = BigInteger.Zero;

                IEnumerable<IRegister> regs = MemoryMap.RegisterMaps.SelectMany((map) => map.Registers);
                // Sorting uses the numeric Address rather than the formatted text, which matters
                // because addresses are written without padding: compared as text, 0x10 would come
                // before 0x2.
                if (sort)
                    regs = regs.OrderBy(reg => reg.Address);

                foreach (IRegister register in regs)
                {
                    string data = String.Empty;
                    IPagedRegister paged = register as IPagedRegister;
                    if (paged != null)
                    {
                        // A paged register contributes each page's value in page order, joined by
                        // commas; the trailing comma is then removed, which relies on at least one
                        // page having been appended.
                        int numPages = paged.PageGroup.PageCount;
                        for (int page = 0; page < numPages; page++)
                        {
                            value = paged.GetData(page, Devices.Parameters.DeviceDataLevel.Software);
                            data += "0x" + value.ToString("X") + (",");
                        }
                        data = data.Remove(data.Length - 1);
                    }
                    else
                    {
                        value = register.GetData(Devices.Parameters.DeviceDataLevel.Software);
                        data = "0x" + value.ToString("X");
                    }
                    registers.Add("0x" + register.Address.ToString("X") + " : " + register.Name + " : " + data);
                }
                result = registers;
            }

            return result;
        }
    }
}
