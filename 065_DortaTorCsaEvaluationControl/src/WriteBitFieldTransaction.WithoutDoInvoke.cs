/*
 * Holds the settings of a scripted transaction that writes a value to a named bitfield: the name,
 * the data and the page index, plus weakly held links to a context node, its memory map and a
 * resolved bitfield. Setting Context also finds the memory map. Reading Context falls back to the
 * map's parent once the context target is gone. Changing the name or page index drops the resolved
 * bitfield, while assigning a bitfield copies its name.
 */
using System;
using System.Linq;

using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
   using BigInteger = System.Numerics.BigInteger;

   [TransactionAttribute(IsScriptable = true, ScriptedName = "WriteBitField", UpdatesHardware = false, UpdatesDevice = true,
                          HelpText = "Writes the specified ACE.Software value to the bitfield.  This operation updates the ACE.Device value. [BitfieldName][Data][PageIndex].")]
   public class WriteBitFieldTransaction : Transaction, IContextAware
   {
      /// <summary>
      /// Weak references do not keep the object tree alive, so each getter can return null once its
      /// target has been collected.
      /// </summary>
      WeakReference context = new WeakReference(null);
      WeakReference memoryMap = new WeakReference(null);

      WeakReference bitfieldToWrite = new WeakReference(null);
      
      string bitfieldName = String.Empty;

      BigInteger data;
      /// <summary>
      /// Starts at -1, and any later change clears the resolved bitfield.
      /// </summary>
      int pageIndex = -1;

      public WriteBitFieldTransaction()
      {
         // Data starts at -1 rather than BigInteger's default of zero.
         this.Data = BigInteger.MinusOne;
      }

      public IObjectNode Context
      {
         get
         {
            var rc = this.context.Target as IObjectNode;
            if (rc == null && this.MemoryMap != null)
               rc = this.MemoryMap.GetNodeParent();

            return rc;
         }
         set
         {
            this.context.Target = value;

            if (value != null)
            {
               // A node that is itself a memory map is used directly; otherwise its first
               // memory-map child is used, or null if it has none.
               this.MemoryMap = (value as IMemoryMap) ?? value.Children.OfType<IMemoryMap>().FirstOrDefault();
            }
            else
               this.MemoryMap = null;
         }
      }

      public IMemoryMap MemoryMap
      {
         get { return this.memoryMap.Target as IMemoryMap; }
         set { this.memoryMap.Target = value; }
      }

      public IBitField BitfieldToWrite
      {
         get { return this.bitfieldToWrite.Target as IBitField; }
         set
         {
            // Reference comparison, so assigning the same bitfield again leaves the name as it is.
            if (this.bitfieldToWrite.Target != (object)value)
            {
               this.bitfieldToWrite.Target = value;
               this.bitfieldName = value.Name;
            }
         }
      }

      [TransactionPropertiesAttribute(IsScriptable = true, ScriptOrder = 1,
                                 ScriptBase16 = false, HelpText = "The BitfieldName of the bitfield to read.")]
      public String BitfieldName
      {
         get { return this.bitfieldName; }
         set
         {
            if (this.bitfieldName != value)
            {
               this.bitfieldName = value;
               // The old bitfield may no longer match the new name, so it is dropped.
               this.bitfieldToWrite.Target = null;
            }
         }
      }

      [TransactionPropertiesAttribute(IsScriptable = true, ScriptOrder = 3,
                                 ScriptBase16 = false, HelpText = "The PageIndex of the bitfield to read.")]
      public Int32 PageIndex
      {
         get { return this.pageIndex; }
         set
         {
            if (this.pageIndex != value)
            {
               this.pageIndex = value;
               this.bitfieldToWrite.Target = null;
            }
         }
      }

      [TransactionPropertiesAttribute(IsScriptable = true, ScriptOrder = 2,
                                 ScriptBase16 = true, HelpText = "The value to write.")]
      public BigInteger Data
      {
         get { return this.data; }
         set { this.data = value; }
      }

      protected override void InitializeClone(Transaction clone)
      {
         var t = clone as WriteBitFieldTransaction;
         // The clone gets its own WeakReference objects aimed at the same targets, so clearing one
         // transaction's link leaves the other's intact.
         t.context = new WeakReference(context.Target);
         t.memoryMap = new WeakReference(memoryMap.Target);
         t.bitfieldToWrite = new WeakReference(bitfieldToWrite.Target);
      }
   }

}
