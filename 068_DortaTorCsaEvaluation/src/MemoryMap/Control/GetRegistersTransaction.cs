/*
 * Dumps every register of one memory map with its address, name and software values as text lines
 * for a scripted call. Context resolves the memory map. DoInvokeForResult walks each register
 * map's registers and reads one value per register, or one per page for paged registers. It stores
 * the lines ordered by address unless Sort is off, and GetResult wraps them as a multi-value
 * response. Maps are held through weak references, so an invoke after the map is collected leaves
 * the earlier result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.MemoryMap.Control
{
	[TransactionAttribute(IsScriptable=true, ScriptedName="GetRegisters", UpdatesHardware=false, UpdatesDevice=false,
							HelpText="Gets a collection of registers' names. [Sort].")]
    public class GetRegistersTransaction : Transaction<IEnumerable<string>>, IContextAware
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

        [TransactionProperties(IsScriptable=true, ScriptOrder=1, ScriptBase16=false,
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
				var regs = new List<string>();
				// Scratch value for each read; both branches assign it before it is formatted.
				BigInteger data = BigInteger.Zero;
                foreach (var rm in MemoryMap.RegisterMaps)
				{
					// The foreach cast to IRegister throws InvalidCastException for any item that
					// is not an IRegister.
					foreach (IRegister r in rm.Registers)
					{
						var regData = string.Empty;
						if (r is IPagedRegister)
						{
							// Every page is read, so pages holding 0 and 16 give "0x0,0x10"; with
							// zero pages the Remove(-1) below throws ArgumentOutOfRangeException.
							for (var idx = 0; idx < ((IPagedRegister)r).PageGroup.PageCount; idx++)
							{
								data = ((IPagedRegister)r).GetData(idx, DeviceDataLevel.Software);
								regData += "0x" + data.ToString("X") + ",";
							}
							regData = regData.Remove(regData.Length - 1); // remove last comma		
						}
						else
						{
							data = r.GetData(DeviceDataLevel.Software);
							regData = "0x" + data.ToString("X");
						}
						// Addresses are not zero-padded here, so sorting parses them back to numbers.
						regs.Add("0x" + r.Address.ToString("X") + " : " + r.Name + " : " + regData);
					}
				}
				result = regs;
				// The sort key is the text between "0x" and the first space. A leading "0" is
				// added because hexadecimal BigInteger.Parse reads a top digit of 8 or more as
				// negative, so "FF" alone would give -1 but "0FF" gives 255.
				if (sort == true)
				{
					// Sorting is on by default and orders lines by numeric address, then as strings.
					result = regs.OrderBy(s => BigInteger.Parse("0" + s.Substring(2, s.IndexOf(' ') - 2), NumberStyles.AllowHexSpecifier)).ThenBy(s => s);
				}
            }

            return result;
        }

        protected override void InitializeClone(Transaction clone)
        {
			var t = clone as GetRegistersTransaction;

			// Sort is not copied by this method.
			t.context = new WeakReference(context.Target);
			t.memoryMap = new WeakReference(memoryMap.Target);
        }

		private WeakReference context = new WeakReference(null);
		private WeakReference memoryMap = new WeakReference(null);

        /// <summary>
        /// Address ordering is the default.
        /// </summary>
        private bool sort = true;
    }
}
