/*
 * Writes one raw value to a register address through a register map's controller. The target is
 * either a register object, whose address and current data are copied in when it is assigned, or a
 * scripted address, and assigning Address drops the register object. Context, MemoryMap and the
 * register are held weakly. DoInvoke picks the matching register map and calls WriteRegister on
 * its controller.
 */
using System;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.MemoryMap;

namespace DortaTor.Csa.Evaluation.Control
{
    [Transaction(IsScriptable = true, ScriptedName = "RawWriteRegister", UpdatesHardware = true, UpdatesDevice = true, HelpText = "Writes the specified register value to the part.  This operation updates the ACE.Device value.")]
    public class RawWriteRegisterTransaction : Transaction, IContextAware
    {
        private WeakReference context = new WeakReference(null);
        public IObjectNode Context
        {
            // Once the weak target is collected or was never set, the getter falls back to the
            // memory map's parent node.
            get { return context.Target as IObjectNode ?? (MemoryMap == null ? null : MemoryMap.GetNodeParent()); }
            set
            {
                context.Target = value;

                if (value != null)
                {
                    IMemoryMap mm = value as IMemoryMap; 
                    // A context that is itself a memory map is used directly. Otherwise the first
                    // memory-map child is taken, and MemoryMap becomes null if there is none.
                    MemoryMap = mm ?? value.Children.OfType<IMemoryMap>().FirstOrDefault();
                }
                else
                    MemoryMap = null;
            }
        }
        private WeakReference memoryMap = new WeakReference(null);

        public IMemoryMap MemoryMap
        {
            get	{ return memoryMap.Target as IMemoryMap; }
            set { memoryMap.Target = value; }
        }

        private WeakReference registerToWrite = new WeakReference(null);

        public IRegister RegisterToWrite
        {
            get	{ return registerToWrite.Target as IRegister; }
            set 
            {
                // The copy happens only when a different register is assigned, so reassigning the
                // same one keeps any Data set since.
                if (registerToWrite.Target != value)
                {
                    registerToWrite.Target = value;
                    if (value != null)
                    {
                        this.address = value.Address;
                        this.data = value.Data;
                    }
                }
            }
        }

        private int address;
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = true, HelpText="The address of the register to write.")]
        public int Address
        {
            get { return address; }
            set 
            {
                this.address = value;
                // Clearing the register makes DoInvoke write to this raw address instead.
                this.registerToWrite.Target = null;
            }
        }

        private BigInteger data;
	    [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = true, AllowVerilogFormat = true, HelpText = "The value to write.")]
	    public BigInteger Data
	    {
		    get { return data; }
		    set { data = value; }
	    }

	    protected override void DoInvoke()
        {
            IRegister regToWrite = this.RegisterToWrite;
            ExceptionHelpers.AssertParameterNotNull(this.MemoryMap, "MemoryMap");

            if (regToWrite == null)
            {
                // The first map holding any register at this address is chosen, and the first map
                // is used when none matches.
                IRegisterMap map = this.MemoryMap.RegisterMaps.FirstOrDefault(rmap => rmap.Registers.Any(reg => reg.Address == this.address));

                if (map == null)
                    map = this.MemoryMap.RegisterMaps.First();


                map.MapController.WriteRegister(this.address, this.data);

                return;
            }

            // The map containing this exact object is preferred, then any map with a register at
            // the same address, then the first map. The address comes from the register, but the
            // value is the Data field.
            IRegisterMap mapToWrite = this.MemoryMap.RegisterMaps.FirstOrDefault(rmap => rmap.Registers.Contains(regToWrite));

            if (mapToWrite == null)
                mapToWrite = this.MemoryMap.RegisterMaps.FirstOrDefault(rmap => rmap.Registers.Any(reg => reg.Address == regToWrite.Address)) ?? this.MemoryMap.RegisterMaps.First();

            mapToWrite.MapController.WriteRegister(regToWrite.Address, this.data);
        }

        /// <summary>
        /// Initializes the clone.
        /// </summary>
        /// <param name="clone">The clone.</param>
        protected override void InitializeClone(Transaction clone)
        {
            RawWriteRegisterTransaction wr = clone as RawWriteRegisterTransaction;
            // New WeakReference objects keep the clone from sharing instances, so setting Context
            // on one does not retarget the other.
            wr.context = new WeakReference(this.context.Target);
            wr.memoryMap = new WeakReference(this.memoryMap.Target);
            wr.registerToWrite = new WeakReference(this.registerToWrite.Target);
        }
    }
}
