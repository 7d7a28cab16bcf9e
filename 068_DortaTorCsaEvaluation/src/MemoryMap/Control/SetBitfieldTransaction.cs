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
    /// A transaction that sets a bitfield value.
    /// </summary>
    [DortaTor.Csa.Transactions.Transaction(IsScriptable = true, ScriptedName = "SetBitfield", UpdatesHardware = true, UpdatesDevice = true, HelpText = "Sets the specified bitfield with the hex formatted ACE.Software value. [BitfieldName][Data][PageIndex].")]
    public class SetBitfieldTransaction : Transaction, IContextAware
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
        /// A weak reference to the bitfield to modify.
        /// </summary>
        private WeakReference bitfieldToWrite = new WeakReference(null);

        /// <summary>
        /// The name of the bitfield to set.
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
                    // The cached bitfield is dropped whenever the name changes, so the cache and
                    // the name never disagree.
                    bitfieldToWrite.Target = null;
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
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3, ScriptBase16 = false, HelpText = "The PageIndex of the bitfield to set.")]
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
                    bitfieldToWrite.Target = null;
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
            // With no memory map nothing is written and nothing is reported.
            if (MemoryMap != null)
            {
                // First() throws when no bitfield has this UniqueId, so an unknown name fails here
                // rather than being silently skipped.
                IBitField bitfield = MemoryMap.BitFields.Where(bf => bf.UniqueId == bitfieldName).First();

                if (bitfield != null)
                {
                    if (bitfield is IPagedBitField)
                    {
                        // A paged bitfield with PageIndex left at -1 is written through the
                        // unpaged Data, which sets the active page.
                        if (pageIndex != -1)
                        {
                            ((IPagedBitField)bitfield).SetData(pageIndex, data);
                        }
                        else
                        {
                            bitfield.Data = data;
                        }
                    }
                    else
                    {
                        // Only the software value is set here; any hardware write depends on what
                        // the Data setter does.
                        bitfield.Data = data;
                    }
                }
            }
        }

        protected override void InitializeClone(Transaction clone)
        {
            // The clone gets its own weak references to the same context, map and cached bitfield.
            var setBfClone = clone as SetBitfieldTransaction;
            setBfClone.context = new WeakReference(context.Target);
            setBfClone.memoryMap = new WeakReference(memoryMap.Target);
            setBfClone.bitfieldToWrite = new WeakReference(bitfieldToWrite.Target);
        }
    }
}
