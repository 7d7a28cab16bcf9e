/*
 * Builds one text line per memory-map bitfield holding its name, UniqueId and software-level value
 * in hex, reading every page of each paged bitfield. The run stores the list in result, and
 * GetResult wraps whatever the last run stored. When Sort is true, the stored result is an ordered
 * view over the built list.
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
    /// An Transaction that returns a string array of Bitfield names.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "GetBitfields", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Gets a collection of bitfields' names and hex-formatted values. [Sort].")]
    public class GetBitfieldsTransaction : MemoryMapTransactionResultBase<IEnumerable<string>>, ISerializableResultTransaction
    {
        private bool sort = true;
        private IEnumerable<string> result;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = false, DefaultValue = "true", HelpText = "The sorting order of the bitfields to return.")]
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
                List<string> bitfields = new List<string>();
                BigInteger value = BigInteger.Zero;
                foreach (IBitField bitfield in MemoryMap.BitFields)
                {
                    string bf = String.Empty;
                    string data = String.Empty;
                    IPagedBitField paged = bitfield as IPagedBitField;
                    // A paged bitfield contributes each page's value in page order, joined by
                    // commas, so pages holding 1 and 10 give 0x1,0xA.
                    if (paged != null)
                    {
                        int numPages = paged.PageGroup.PageCount;
                        for (int page = 0; page < numPages; page++)
                        {
                            value = paged.GetData(page, Devices.Parameters.DeviceDataLevel.Software);
                            data += "0x" + value.ToString("X") + (",");
                        }
                        // Drops the trailing comma left by the loop; this step relies on at least
                        // one page having been appended.
                        data = data.Remove(data.Length - 1);
                    }
                    else
                    {
                        value = bitfield.GetData(Devices.Parameters.DeviceDataLevel.Software);
                        data = "0x" + value.ToString("X");
                    }
                    // Each line reads Name : UniqueId : data.
                    bf = bitfield.Name + " : " + bitfield.UniqueId + " : " + data;
                    bitfields.Add(bf);
                }

                result = bitfields;

                // Sorting compares whole lines, so the order is by name first, then by id.
                if (sort)
                    result = bitfields.OrderBy(bf => bf);
            }

            return result;
        }
    }

}
