/*
 * Lists register addresses and names across all register maps of one memory map for a scripted
 * call, optionally limited to a hexadecimal address range. Context resolves the memory map;
 * Contains holds the range text and Sort the ordering. DoInvokeForResult walks every register of
 * every register map, keeps those inside the range through Includes, and stores the list.
 * GetResult returns that list as a multi-value response. Maps are held through weak references, so
 * an invoke after the map is collected leaves the earlier result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.MemoryMap.Control
{
	[TransactionAttribute(IsScriptable=true, ScriptedName="GetRegisterAddresses", UpdatesHardware=false, UpdatesDevice=false,
							HelpText="Gets a collection of registers' names. [Contains min-max][Sort bool].")]
    public class GetRegisterAddressesTransaction : Transaction<IEnumerable<string>>, IContextAware
                                                                          , ISerializableResultTransaction
    {
        private IEnumerable<string> result;

        public IObjectNode Context
        {
            get
            {
                var result = context.Target as IObjectNode;

                if (result == null && MemoryMap != null)
                    result = MemoryMap.GetNodeParent();

                return result;
            }
            set
            {
                context.Target = value;

                if (value != null)
                {
                    var result = value as IMemoryMap;
					MemoryMap = result ?? value.Children.OfType<IMemoryMap>().FirstOrDefault();
                }
                else
                    MemoryMap = null;
            }
        }

        public IMemoryMap MemoryMap
        {
            get
            {
                return memoryMap.Target as IMemoryMap;
            }
            set
            {
                memoryMap.Target = value;
            }
        }

        /// <summary>
        /// Expected as "min-max" or as a single address, in hex without a prefix; "**" clears it.
        /// </summary>
        [TransactionProperties(IsScriptable=true, ScriptOrder=1, ScriptBase16=false,
                                HelpText="A filter of the registers to return.")]
        public string Contains
        {
            get
            {
                return contains;
            }
            set
            {
                string str = value;

                if (str == "**")
                    str = string.Empty;

               contains = str;
            }
        }

        [TransactionProperties(IsScriptable=true, ScriptOrder=2, ScriptBase16=false,
                                HelpText="The sorting order of the registers to return.")]
        public bool Sort
        {
            get
            {
                return sort;
            }
            set
            {
				sort = value;
            }
        }

        public IResponseItem GetResult()
        {
            return new MultiValueResultItem(result);
        }

        protected override IEnumerable<string> DoInvokeForResult()
        {
            if (MemoryMap != null)
			{
                var regAddrs = new List<string>();

                foreach (var rm in MemoryMap.RegisterMaps)
                {
                    foreach (var r in rm.Registers)
                    {
                        if (!string.IsNullOrEmpty(contains))
                        {
                            // Includes re-parses the range for every register, so a filter that is
                            // not hex makes int.Parse throw FormatException on the first register
                            // checked.
                            if (Includes(r.Address))
                            {
                                // X8 pads to eight hex digits, so address 0x1A becomes "0000001A :
                                // name", and text order matches numeric order for non-negative
                                // addresses.
                                regAddrs.Add(r.Address.ToString("X8") + " : " + r.Name);
                            }
                        }
                        else
                        {
                            regAddrs.Add(r.Address.ToString("X8") + " : " + r.Name);
                        }
                    }
                }
				result = regAddrs;
				if (sort == true)
				{
					// Lines start with the padded address, so this string sort orders by address,
					// then by name.
					result = regAddrs.OrderBy(s => s);
				}
            }

            return result;
        }

        protected override void InitializeClone(Transaction clone)
        {
			var t = clone as GetRegisterAddressesTransaction;

			t.context = new WeakReference(context.Target);
			t.memoryMap = new WeakReference(memoryMap.Target);
        }

        /// <summary>
        /// Bounds are inclusive: "100-1FF" gives 256 to 511, so address 0x180 is in and 0x200 is
        /// out. With no dash, dashIdx is -1 and both bounds parse the whole text, so "40" matches
        /// only address 0x40.
        /// </summary>
        private bool Includes(int address)
        {
            bool result = false;
            int dashIdx = contains.IndexOf("-", 0, StringComparison.Ordinal);
            int minHexAddr = int.Parse(dashIdx < 0 ? contains : contains.Substring(0, dashIdx), NumberStyles.HexNumber);
            // When there is no dash, dashIdx + 1 is 0, so this takes the whole string.
            int maxHexAddr = int.Parse(contains.Substring(dashIdx + 1, contains.Length - dashIdx - 1), NumberStyles.HexNumber);

            if (address >= minHexAddr && address <= maxHexAddr)
                result = true;
            return result;
        }

		private WeakReference context = new WeakReference(null);
		private WeakReference memoryMap = new WeakReference(null);

        private bool sort = true;
        private string contains = string.Empty;
    }
}
