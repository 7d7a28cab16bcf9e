namespace DortaTor.Csa.Evaluation.MemoryMap.Control
{
    using System;
    using System.Linq;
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
    /// A transaction that returns a register value.
    /// </summary>
    [DortaTor.Csa.Transactions.Transaction(IsScriptable = true, ScriptedName = "GetRegister", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Gets the hex formatted software value of a specified bitfield. [Address][PageIndex].")]
    public class GetRegisterTransaction : Transaction<BigInteger>, IContextAware, ISerializableResultTransaction
    {
        /// <summary>
        /// The result of invoking the transaction.
        /// </summary>
        private BigInteger result;

        /// <summary>
        /// The address of the register to read.
        /// </summary>
        private int address;

        /// <summary>
        /// Initializes a new instance of the <see cref="GetRegisterTransaction"/> class.
        /// </summary>
        public GetRegisterTransaction()
        { }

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
            // Falls back to the memory map's parent node when no context was set or the weakly
            // held context has been collected, so a transaction given only a memory map still
            // reports a context.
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
                    // A context that is itself a memory map is used directly; otherwise the first
                    // memory map among its direct children is taken, and the map becomes null if
                    // there is none.
                    IMemoryMap map = value as IMemoryMap;
                    MemoryMap = map ?? value.Children.OfType<IMemoryMap>().FirstOrDefault();
                }
                else
                {
                    // Clearing the context also clears the memory map, so Context and MemoryMap
                    // never point at different trees after a set.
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
                // The map is held weakly, so this returns null once the map is collected; every
                // caller must treat null as "nothing to do".
                return memoryMap.Target as IMemoryMap;
            }

            set
            {
                memoryMap.Target = value;
            }
        }

        /// <summary>
        /// Gets or sets the address of the register to read.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = true, HelpText = "The address of the register to return.")]
        public int Address
        {
            get
            {
                return address;
            }

            set
            {
                if (address != value)
                {
                    address = value;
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
                    // Changing the page drops the cached register, so a register picked for one
                    // page is never reused for another.
                    registerToRead.Target = null;
                }
            }
        }

        /// <summary>
        /// A weak reference to the register to read.
        /// </summary>
        private WeakReference registerToRead = new WeakReference(null);

        /// <summary>
        /// Gets or sets the register to read.
        /// </summary>
        /// <value>
        /// The register to read.
        /// </value>
        public IRegister RegisterToRead
        {
            get
            {
                return registerToRead.Target as IRegister;
            }

            set
            {
                if (registerToRead.Target != value)
                {
                    registerToRead.Target = value;
                    // Setting a register also makes Address follow it; clearing it with null
                    // keeps the current Address.
                    if (value != null) address = value.Address;
                }
            }
        }

        /// <summary>
        /// Invokes the transaction and returns the result.
        /// </summary>
        protected override BigInteger DoInvokeForResult()
        {
            // With no memory map the previous result is returned unchanged: zero on a fresh
            // instance, or the last value read on a reused one.
            if (MemoryMap != null)
            {
                IRegister regToRead = null;
                bool done = false;
                // Linear search over every register map; the first register whose address matches
                // wins, so duplicate addresses across maps resolve to the earliest map in
                // enumeration order.
                foreach (IRegisterMap map in MemoryMap.RegisterMaps)
                {
                    foreach (IRegister reg in map.Registers)
                    {
                        if (reg.Address == address)
                        {
                            regToRead = reg;
                            done = true;
                            break;
                        }
                    }

                    if (done)
                    {
                        break;
                    }
                }

                if (regToRead != null)
                {
                    if (regToRead is IPagedRegister)
                    {
                        // -1 means "use the active page". The resolved index is kept local, so
                        // each invocation of this instance follows the group's current active page.
                        int page = pageIndex;
                        if (page == -1)
                        {
                            page = (regToRead as IPagedRegister).PageGroup.ActivePageIndex;
                        }

                        // Still -1 when the page group itself reports no active page; result then
                        // keeps its previous value.
                        if (page != -1)
                        {
                            result = (regToRead as IPagedRegister).GetData(page, DeviceDataLevel.ACE_Device);
                        }
                    }
                    else
                    {
                        result = regToRead.GetData(DeviceDataLevel.ACE_Device);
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
            // Formats as lowercase hex with a 0x prefix, for example 255 becomes "0xff". A
            // negative BigInteger prints as its two's-complement hex digits.
            return new SingleValueResultItem($"0x{result:x}");
        }

        protected override void InitializeClone(Transaction clone)
        {
            // The clone gets its own weak references to the same targets, so clearing a target on
            // one instance does not affect the other.
            var getRegClone = clone as GetRegisterTransaction;
            getRegClone.context = new WeakReference(context.Target);
            getRegClone.memoryMap = new WeakReference(memoryMap.Target);
            getRegClone.registerToRead = new WeakReference(registerToRead.Target);
        }
    }
}
