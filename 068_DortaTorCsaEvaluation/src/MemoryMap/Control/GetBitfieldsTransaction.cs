/*
 * Dumps every bitfield of one memory map with its software values as text lines for a scripted
 * call. Context resolves the memory map. DoInvokeForResult reads each bitfield once, or once per
 * page for paged bitfields, and formats one line per bitfield; it stores the list sorted unless
 * Sort is off. GetResult wraps that list as a multi-value response. Maps are held through weak
 * references, so an invoke after the map is collected leaves the earlier result.
 */
using System;
using System.Collections.Generic;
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
	[TransactionAttribute(IsScriptable=true, ScriptedName="GetBitfields", UpdatesHardware=false, UpdatesDevice=false,
							HelpText="Gets a collection of bitfields' names and hex-formatted values. [Sort].")]
    public class GetBitfieldsTransaction : Transaction<IEnumerable<string>>, IContextAware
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
                                HelpText="The sorting order of the bitfields to return.")]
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
                var bfs = new List<string>();
                // Scratch value for each read; both branches assign it before it is formatted.
                BigInteger data = BigInteger.Zero;
                foreach (var bf in MemoryMap.BitFields)
				{
					var bfVal = string.Empty;
					var bfData = string.Empty;
					if (bf is IPagedBitField)
					{
						// Pages are read from 0 to PageCount-1, not just the active page, so two
						// pages holding 1 and 255 give "0x1,0xFF".
						for (var idx = 0; idx < ((IPagedBitField)bf).PageGroup.PageCount; idx++)
						{
							data = ((IPagedBitField)bf).GetData(idx, DeviceDataLevel.Software);
							bfData += "0x" + data.ToString("X") + ",";
						}
						// Needs at least one page: with PageCount 0 the string is empty and
						// Remove(-1) throws ArgumentOutOfRangeException.
						bfData = bfData.Remove(bfData.Length - 1); // remove last comma		
					}
					else
					{
						data = bf.GetData(DeviceDataLevel.Software);
						bfData = "0x" + data.ToString("X");
					}
					
					// Lines read "name : id : values", with values in uppercase hex without
					// padding.
					bfVal = bf.Name + " : " + bf.UniqueId + " : " + bfData;
					bfs.Add(bfVal);
                }
				result = bfs;
				if (sort == true)
				{
					// Ordering by the whole line sorts by name first; OrderBy is deferred, so the
					// order is applied when the response enumerates the result.
					result = bfs.OrderBy(bf => bf);
				}
			}

            return result;
        }

        protected override void InitializeClone(Transaction clone)
        {
            var t = clone as GetBitfieldsTransaction;

			// Sort is not copied by this method, only the weak references.
			t.context = new WeakReference(context.Target);
			t.memoryMap = new WeakReference(memoryMap.Target);
        }

		private WeakReference context = new WeakReference(null);
		private WeakReference memoryMap = new WeakReference(null);
        private bool sort = true;
    }
}
