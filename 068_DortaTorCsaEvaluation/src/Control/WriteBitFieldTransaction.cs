#region Namespaces

using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;
using System.Numerics;

#endregion

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// The script arguments listed in the help text follow the ScriptOrder values on the
    /// properties: BitfieldName is 1, Data is 2 and PageIndex is 3.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "WriteBitField", UpdatesHardware = false, UpdatesDevice = true, HelpText = "Writes the specified ACE.Software value to the bitfield.  This operation updates the ACE.Device value. [BitfieldName][Data][PageIndex].")]
    public class WriteBitFieldTransaction : Transaction, IContextAware
    {
        #region Members
        private BigInteger data;
        /// <summary>
        /// The context node, memory map and chosen field are held weakly, so this transaction does
        /// not keep them alive; once a target is collected, its property reads as null.
        /// </summary>
        private WeakReference context = new WeakReference(null);
        private WeakReference memoryMap = new WeakReference(null);
        private WeakReference bitfieldToWrite = new WeakReference(null);
        private string bitfieldName = string.Empty;
        /// <summary>
        /// A value of -1 means the active page is used at invoke time; fields without pages ignore
        /// this value.
        /// </summary>
        private int pageIndex = -1;
        #endregion

        #region Constructors
        public WriteBitFieldTransaction()
        {
            //default Data
            Data = BigInteger.MinusOne;
        }
        #endregion

        #region Public Properties
        public IObjectNode Context
        {
            get 
            {
                // The stored node is null when it was never set or has been collected.
                IObjectNode context = this.context.Target as IObjectNode; 
             
                // In that case, the memory map's parent node stands in as the context, as long as
                // the map itself is still reachable.
                if (context == null && MemoryMap != null)
                {
                    //Get the device node.
                    return MemoryMap.GetNodeParent();   
                }

                return context;
            }
            set 
            { 
                this.context.Target = value; 

                if (value != null)
                {
                    // A node that is itself a memory map is used directly; otherwise its first
                    // child that is a memory map is used, or null when it has none.
                    var mm = value as IMemoryMap;
                    MemoryMap = (mm != null) ? mm : value.Children.OfType<IMemoryMap>().FirstOrDefault();  
                }
                else
                {
                    MemoryMap = null;
                }
            }
        }

        public IMemoryMap MemoryMap
        {
            get { return this.memoryMap.Target as IMemoryMap; }
            set 
            {
                this.memoryMap.Target = value;  
            }
        }

        public IBitField BitfieldToWrite
        {
            get { return this.bitfieldToWrite.Target as IBitField; }
            set 
            {
                // The comparison is by reference, so assigning the same instance again leaves the
                // name untouched.
                if (this.bitfieldToWrite.Target != value)
                {
                    this.bitfieldToWrite.Target = value;
                    // Keeps the name in step with the chosen field; clearing the field keeps the
                    // current name.
                    this.bitfieldName = value != null ? value.UniqueId : this.bitfieldName; 
                }
            }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = false, HelpText = "The BitfieldName of the bitfield to read.")]
        public string BitfieldName
        {
            get
            {
                return this.bitfieldName;
            }
            set
            {
                if (this.bitfieldName != value)
                {
                    this.bitfieldName = value;
                    // A new name drops the held field reference, so it cannot point to a field
                    // other than the one named.
                    this.bitfieldToWrite.Target = null;
                }
            }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 3,  ScriptBase16 = false, HelpText = "The PageIndex of the bitfield to read.")]
        public int PageIndex
        {
            get
            {
                return this.pageIndex;
            }
            set
            {
                if (this.pageIndex != value)
                {
                    this.pageIndex = value;
                    // A change of page likewise drops the held field reference.
                    this.bitfieldToWrite.Target = null;
                }
            }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = true, HelpText = "The value to write.")]
        public BigInteger Data
        {
            get
            {
                return this.data;
            }
            set
            {
                this.data = value;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The field is looked up by name on every invoke. The held field reference plays no part
        /// here.
        /// </summary>
        protected override void DoInvoke()
        {
            // Without a memory map, invoking does nothing and raises nothing.
            if (MemoryMap != null)
            {
                // First throws InvalidOperationException when no field in the map has this
                // UniqueId.
                var bitfield = MemoryMap.BitFields.Where(bf => bf.UniqueId == bitfieldName).First();
                ExceptionHelpers.AssertParameterNotNull(bitfield, "bitfield");

                // These are the registers that hold the field's bits. The first of them selects
                // the register map used for the write.
                var registers = bitfield.GetRegistersWithinElement(true);
                ExceptionHelpers.AssertParameterNotNull(registers, "registers");

                //get the blocks associated with the current register map (not the bitfield map).
                var rmap = MemoryMap.RegisterMaps.FirstOrDefault(map => map.Registers.Contains(registers.ElementAt(0)));
                // The map's controller is what performs the hardware write, so invoking stops here
                // when no register map owns the first register.
                ExceptionHelpers.AssertParameterNotNull(rmap, "RegisterMap");

                // A paged field keeps a separate value for each page, so the data goes to one page
                // only. For example, with PageIndex 2 only page 2 changes.
                if (bitfield is IPagedBitField)
                {
                    int page = this.pageIndex;
                    if (this.pageIndex == -1)
                    {
                        // Resolving -1 uses the active page for this invoke only; pageIndex keeps
                        // -1, so a later invoke follows the then active page.
                        page = ((IPagedBitField)bitfield).PageGroup.ActivePageIndex;
                    }
                    ((IPagedBitField)bitfield).SetData(page, this.data);
                }
                else
                {
                    // A field without pages holds a single value, which is replaced here before
                    // the registers are written.
                    bitfield.Data = this.data;
                } 

                //lastly update the hardware.
                rmap.MapController.WriteRegisters(registers);
            }
        }

        /// <summary>
        /// Each weak reference is rebuilt around the same target. The clone then shares the
        /// context, map and field with this instance, but reassigning a target on one leaves the
        /// other unchanged.
        /// </summary>
        protected override void InitializeClone(Transaction clone)
        {
            var wbt = clone as WriteBitFieldTransaction;

            wbt.context = new WeakReference(this.context.Target);
            wbt.memoryMap = new WeakReference(this.memoryMap.Target);
            wbt.bitfieldToWrite = new WeakReference(this.bitfieldToWrite.Target);  
        }
        #endregion
    }
}
