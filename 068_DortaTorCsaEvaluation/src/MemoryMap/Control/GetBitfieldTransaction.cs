/*
 * Reads the software-level value of one bitfield, chosen by its unique id, from a memory map and
 * reports it as lowercase hex. Context resolves the memory map, and BitfieldName selects the
 * bitfield; BitfieldToRead rewrites that name. PageIndex picks a page for paged bitfields, with -1
 * standing for the active page. DoInvokeForResult stores the value in the result field, which
 * GetResult formats as 0x followed by hex digits, so 255 becomes "0xff".
 */
using System;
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
	[TransactionAttribute(IsScriptable=true, ScriptedName="GetBitfield", UpdatesHardware=false, UpdatesDevice=false,
							HelpText="Gets the hex formatted software value of a specified bitfield. [BitfieldName][PageIndex].")]
    public class GetBitfieldTransaction : Transaction<BigInteger>, IContextAware
                                                                          , ISerializableResultTransaction
    {
        /// <summary>
        /// Holds the last value read; an invoke that finds no map or no usable page leaves it as it
        /// was.
        /// </summary>
        private BigInteger result;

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
        /// The value is matched against each bitfield's UniqueId, so a line from GetBitfieldNames
        /// must be given by its id part, not its name.
        /// </summary>
        [TransactionProperties(IsScriptable=true, ScriptOrder=1, ScriptBase16=false,
                                HelpText="The BitfieldName of the bitfield to return.")]
        public string BitfieldName
        {
            get
            {
                return bitfieldName;
            }
            set
            {
                if (bitfieldName != value)
                {
					bitfieldName = value;
                }
            }
        }

        [TransactionProperties(IsScriptable=true, ScriptOrder=2, ScriptBase16=false,
                                HelpText="The PageIndex of the bitfield to read.")]
        public int PageIndex
        {
            get
            {
                return pageIndex;
            }
            set
            {
                // Changing the page clears the weak reference to the chosen bitfield object and
                // leaves BitfieldName as it was.
                if (pageIndex != value)
                {
                    pageIndex = value;
                    bitfieldToRead.Target = null;
                }
            }
        }

		public IBitField BitfieldToRead
		{
			get
			{
				return bitfieldToRead.Target as IBitField;
			}
			set
			{
				if (bitfieldToRead.Target != value)
				{
					bitfieldToRead.Target = value;
                    // Setting a non-null bitfield also rewrites the name used for lookup; a null
                    // value keeps the current name.
                    if (value != null) bitfieldName = value.UniqueId;
				}
			}
		}

        public IResponseItem GetResult()
        {
			return new SingleValueResultItem("0x{0:x}".FormatCurrent(result));
        }

        protected override BigInteger DoInvokeForResult()
        {
            if (MemoryMap != null)
			{
				// First throws InvalidOperationException when no bitfield has this id; with
				// duplicate ids, the first in BitFields order wins.
				var bitfield = MemoryMap.BitFields.Where(bf => bf.UniqueId == bitfieldName).First();
				if (bitfield is IPagedBitField)
				{
                    // -1 means "use the active page"; the active page is resolved on each invoke.
                    var index = pageIndex;
                    if (index == -1)
                    {
                        // If ActivePageIndex also returns -1, the check below skips the read and
                        // result keeps its earlier value.
                        index = ((IPagedBitField)bitfield).PageGroup.ActivePageIndex;
                    }
					if (index != -1)
                    {
						// Example: PageIndex -1 with active page 2 reads page 2, while PageIndex 0
						// reads page 0 whichever page is active.
						result = ((IPagedBitField)bitfield).GetData(index, DeviceDataLevel.Software);
                    }
				}
				else
				{
					// Non-paged bitfields ignore PageIndex.
					result = bitfield.GetData(DeviceDataLevel.Software);
				}
			}

            return result;
        }

        protected override void InitializeClone(Transaction clone)
        {
            var t = clone as GetBitfieldTransaction;

			// The clone gets its own weak references to the same context, map and bitfield; the
			// name and page index are not copied by this method.
			t.context = new WeakReference(context.Target);
			t.memoryMap = new WeakReference(memoryMap.Target);
			t.bitfieldToRead = new WeakReference(bitfieldToRead.Target);
        }

		private WeakReference context = new WeakReference(null);
		private WeakReference memoryMap = new WeakReference(null);
		private WeakReference bitfieldToRead = new WeakReference(null);

        private string bitfieldName = string.Empty;
        /// <summary>
        /// Defaults to the active page.
        /// </summary>
        private int pageIndex = -1;
    }
}
