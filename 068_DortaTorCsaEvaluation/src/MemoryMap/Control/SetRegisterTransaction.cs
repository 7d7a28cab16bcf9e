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

    /// <summary>
    /// A transaction that sets a register value.
    /// </summary>
    [DortaTor.Csa.Transactions.Transaction(IsScriptable = true, ScriptedName = "SetRegister", UpdatesHardware = true, UpdatesDevice = true, HelpText = "Sets the specified register with the hex formatted ACE.Software value. [Address][Data][PageIndex].")]
    public class SetRegisterTransaction : Transaction, IContextAware
    {
        /// <summary>
        /// The data to write.
        /// </summary>
        private BigInteger data;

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
            // Uses the memory map's parent node when no live context is held.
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
                    // The context itself is taken if it is a memory map, else its first memory-map
                    // child, else null.
                    MemoryMap = map ?? value.Children.OfType<IMemoryMap>().FirstOrDefault();
                }
                else
                {
                    MemoryMap = null;
                }
            }
        }

        /// <summary>
        /// A weak reference to the memory map to write to.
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
        /// A weak reference to the register to modify.
        /// </summary>
        private WeakReference registerToWrite = new WeakReference(null);

        /// <summary>
        /// Selected address.
        /// </summary>
        private int address = -1;

        /// <summary>
        /// Gets or sets the address of the register to write to.
        /// </summary>
        /// <value>
        /// The selected register.
        /// </value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = true, HelpText = "The address of the register to set.")]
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
                    // Changing the address drops the cached register so it cannot point at a
                    // different address.
                    registerToWrite.Target = null;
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
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3, ScriptBase16 = false, HelpText = "The PageIndex of the register to set.")]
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
                    // Changing the page drops the cached register.
                    registerToWrite.Target = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the data to write.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = true, HelpText = "The value to write.")]
        public BigInteger Data
        {
            get
            {
                return data;
            }

            set
            {
                data = value;
            }
        }

        /// <summary>
        /// Invokes the transaction.
        /// </summary>
        protected override void DoInvoke()
        {
            // With no memory map, or with no register at the address, the transaction does nothing
            // and reports no error.
            if (MemoryMap != null)
            {
                IRegister regToWrite = null;
                bool done = false;
                // The first register with a matching address across register maps, in enumeration
                // order, is the one written.
                foreach (IRegisterMap map in MemoryMap.RegisterMaps)
                {
                    foreach (IRegister reg in map.Registers)
                    {
                        if (reg.Address == address)
                        {
                            regToWrite = reg;
                            done = true;
                            break;
                        }
                    }

                    if (done)
                    {
                        break;
                    }
                }

                if (regToWrite != null)
                {
                    if (regToWrite is IPagedRegister)
                    {
                        // -1 resolves to the group's active page for this run only, so later runs
                        // of this instance write the page that is active then.
                        var page = pageIndex;
                        if (page == -1)
                        {
                            page = (regToWrite as IPagedRegister).PageGroup.ActivePageIndex;
                        }

                        if (page != -1)
                        {
                            (regToWrite as IPagedRegister).SetData(page, data);
                        }
                    }
                    else
                    {
                        // BitOperation.None is passed through for unpaged registers; paged
                        // registers go through SetData(page, data) instead.
                        regToWrite.SetData(BitOperation.None, data);
                    }
                }
            }
        }

        protected override void InitializeClone(Transaction clone)
        {
            // The clone holds independent weak references to the same context, map and cached
            // register.
            var setRegClone = clone as SetRegisterTransaction;
            setRegClone.context = new WeakReference(context.Target);
            setRegClone.memoryMap = new WeakReference(memoryMap.Target);
            setRegClone.registerToWrite = new WeakReference(registerToWrite.Target);
        }
    }
}
