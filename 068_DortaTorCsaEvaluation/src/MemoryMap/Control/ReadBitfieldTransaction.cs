namespace DortaTor.Csa.Evaluation.MemoryMap.Control
{
    using System;
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;
    using System.Numerics;

    using DortaTor.Csa.Events;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Properties;
    using DortaTor.Csa.Remoting;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.Evaluation.MemoryMap.Paged;
    using DortaTor.Csa.Evaluation.Devices.Parameters;

    /// <summary>
    /// A transaction that returns a bitfield value.
    /// </summary>
    [DortaTor.Csa.Transactions.Transaction(IsScriptable = true, ScriptedName = "ReadBitfield", UpdatesHardware = false, UpdatesDevice = true, HelpText = "Gets the hex formatted ACE.Device value of a specified bitfield. [BitfieldName][PageIndex].")]
    public class ReadBitfieldTransaction : Transaction<BigInteger>, IContextAware, ISerializableResultTransaction
    {
        /// <summary>
        /// The result of invoking the transaction.
        /// </summary>
        private BigInteger result;

        /// <summary>
        /// A weak reference to the context.
        /// </summary>
        private WeakReference context = new WeakReference(null);

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        public IObjectNode Context
        {
            // Same fallback as the other transactions: with no live context, the memory map's
            // parent node stands in.
            get
            {
                IObjectNode node = context.Target as IObjectNode;
                if (node == null && MemoryMap != null)
                {
                    node = MemoryMap.GetNodeParent();
                }

                return node;
            }

            set
            {
                context.Target = value;
                if (value != null)
                {
                    IMemoryMap map = value as IMemoryMap;
                    // Prefers the context itself as the map, otherwise its first child memory map,
                    // or null when it has none.
                    MemoryMap = map ?? value.Children.OfType<IMemoryMap>().FirstOrDefault();
                }
                else
                {
                    MemoryMap = null;
                }
            }
        }

        /// <summary>
        /// A weak reference to the memory map to read from.
        /// </summary>
        private WeakReference memoryMap = new WeakReference(null);

        /// <summary>
        /// Gets or sets the memory map.
        /// </summary>
        /// <value>
        /// The memory map.
        /// </value>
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
        /// A weak reference to the bitfield to read.
        /// </summary>
        private WeakReference bitfieldToRead = new WeakReference(null);

        /// <summary>
        /// Gets or sets the bitfield to read.
        /// </summary>
        /// <value>
        /// The bitfield to read.
        /// </value>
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
                    // A null value keeps the name; selecting a bitfield also sets BitfieldName,
                    // which is what the lookup in DoInvokeForResult actually uses.
                    if (value != null) bitfieldName = value.UniqueId;
                }
            }
        }

        /// <summary>
        /// The name of the bitfield to read.
        /// </summary>
        private string bitfieldName = string.Empty;

        /// <summary>
        /// Gets or sets the name/UniqueId of the bitfield.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = false, HelpText = "The BitfieldName of the bitfield to read.")]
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
                    // The name is compared with UniqueId during invocation, so changing it drops
                    // the cached bitfield to keep the two consistent.
                    bitfieldToRead.Target = null;
                }
            }
        }

        /// <summary>
        /// Index of the page.
        /// </summary>
        private int pageIndex = -1;

        /// <summary>
        /// Gets or sets the index of the active page.
        /// </summary>
        /// <value>
        /// Index of the page.
        /// </value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = false, HelpText = "The PageIndex of the bitfield to read.")]
        public int PageIndex
        {
            get
            {
                return pageIndex;
            }

            set
            {
                if (pageIndex != value)
                {
                    pageIndex = value;
                    // Changing the page drops the cached bitfield.
                    bitfieldToRead.Target = null;
                }
            }
        }

        /// <summary>
        /// Invokes the transaction and returns the result.
        /// </summary>
        protected override BigInteger DoInvokeForResult()
        {
            // With no memory map the previous result is returned unchanged.
            if (MemoryMap != null)
            {
                //Just need to get the readable bitfield, nothing else
                IBitField bitfield = MemoryMap.BitFields.Where(bf => bf.UniqueId == bitfieldName).First();

                // Fetch the bitfield register
                IEnumerable<IRegister> regs = bitfield.GetRegistersWithinElement(true);
                // First() throws when no bitfield's UniqueId matches the name, so the null check
                // on bitfield below is never the path for an unknown name.
                if (regs != null)
                {
                    // The register map that owns the bitfield's first register is the one whose
                    // controller performs the read. ElementAt(0) throws if the register sequence
                    // is empty.
                    IRegisterMap map = MemoryMap.RegisterMaps.FirstOrDefault(rmap => rmap.Registers.Contains(regs.ElementAt(0)));
                    if (map != null)
                    {
                        // Reads from hardware come before GetData, so the returned value reflects
                        // the device rather than a stale cached copy.
                        map.MapController.ReadRegisters(regs, false);

                        if (bitfield != null)
                        {
                            if (bitfield is IPagedBitField)
                            {
                                // Unlike GetRegister, -1 is not resolved to a page index here;
                                // a paged bitfield with no page given is read through the
                                // unpaged GetData.
                                if (pageIndex != -1)
                                {
                                    result = ((IPagedBitField)bitfield).GetData(pageIndex, DeviceDataLevel.ACE_Device);
                                }
                                else
                                {
                                    result = bitfield.GetData(DeviceDataLevel.ACE_Device);
                                }
                            }
                            else
                            {
                                result = bitfield.GetData(DeviceDataLevel.ACE_Device);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <returns>
        /// The result of the transaction.
        /// </returns>
        public IResponseItem GetResult()
        {
            // Lowercase hex with a 0x prefix, for example 4096 becomes "0x1000".
            return new SingleValueResultItem($"0x{result:x}");
        }

        protected override void InitializeClone(Transaction clone)
        {
            // Each reference is re-wrapped, so the clone and the original hold the same targets
            // through independent weak references.
            var readBfClone = clone as ReadBitfieldTransaction;
            readBfClone.context = new WeakReference(context.Target);
            readBfClone.memoryMap = new WeakReference(memoryMap.Target);
            readBfClone.bitfieldToRead = new WeakReference(bitfieldToRead.Target);
        }
    }
}
