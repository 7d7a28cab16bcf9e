/*
 * Reads a single register, chosen either by an IRegister or by an address, through the controller
 * of the register map that holds it. It returns the value and keeps it for GetResult.
 * RegisterToRead and Address keep each other consistent, so whichever was set last decides the
 * register that is read. Node, map and register are held through weak references and are copied as
 * new references when the transaction is cloned.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

using Obj = DortaTor.Csa.Exceptions.ObjectAccessExceptionArgs;
using Ctl = DortaTor.Csa.Evaluation.MemoryMap.RegisterOperationExceptionArgs;

namespace DortaTor.Csa.Evaluation.Control
{
   /// <summary>
   /// RawReadRegisterTransaction
   /// </summary>
   [Transaction(IsScriptable = true, ScriptedName = "RawReadRegister", UpdatesDevice = true,
                HelpText = "Reads the specified register from the part, returning the value that was read in hex format.")]
   public class RawReadRegisterTransaction : Transaction<BigInteger>, IContextAware, ISerializableResultTransaction
   {
      private WeakReference context     = new WeakReference(null);
      private WeakReference memoryMap   = new WeakReference(null);
      private WeakReference regToRead   = new WeakReference(null);
      /// <summary>
      /// Stays in step with RegisterToRead and remains usable when no register object is set.
      /// </summary>
      private int           address     = 0;
      /// <summary>
      /// Holds the last value read for GetResult; it is zero until an invoke runs.
      /// </summary>
      private BigInteger    result      = default(BigInteger);

      /// <summary>
      /// Gets or Sets The Node that this transaction is applied to.
      /// </summary>
      public IObjectNode Context
      {
         get
         {
            var retObj = context.Target as IObjectNode;
            if(retObj == null && MemoryMap != null)
            {
               return MemoryMap.GetNodeParent();
            }
            return retObj;
         }
         set
         {
            context.Target = value;
            if(value != null)
            {
               var mm = value as IMemoryMap;
               MemoryMap = mm ?? value.Children.OfType<IMemoryMap>().FirstOrDefault();
            }
            else
            {
               MemoryMap = null;
            }
         }
      }

      /// <summary>
      /// 
      /// </summary>
      public IMemoryMap MemoryMap
      {
         get { return memoryMap.Target as IMemoryMap; }
         set { memoryMap.Target = value; }
      }

      /// <summary>
      /// Gets or Sets the register to read.
      /// </summary>
      public IRegister RegisterToRead
      {
         get { return regToRead.Target as IRegister; }
         set
         {
            if(regToRead.Target != value)
            {
               regToRead.Target = value;
               // Setting a register copies its address; for example, a register at 0x10 makes
               // Address 0x10.
               if(value != null) address = value.Address;
            }
         }
      }

      /// <summary>
      /// Gets or Sets the address to read from.
      /// </summary>
      [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = true, HelpText = "The address of the register to read.")]
      public int Address
      {
         get { return address; }
         set
         {
            if(address != value)
            {
               address = value;
               // A changed address clears the register, so the read goes by address; setting the
               // same address again keeps the register.
               regToRead.Target = null;
            }
         }
      }

      /// <summary>
      /// Gets a value indicating whether [device only].
      /// </summary>
      protected virtual bool DeviceOnly
      {
         get { return true; }
      }

      /// <summary>
      /// Gets the serializable result for this transaction if available.
      /// </summary>
      /// <returns>
      /// Returns the IResponseItem result for this transaction if any, otherwise null.
      /// </returns>
      public IResponseItem GetResult()
      {
         // Formatted as lowercase hex padded to at least four digits; for example, a result of 26
         // gives "001a".
         return new SingleValueResultItem("{0:x4}".FormatCurrent(result));
      }

      /// <summary>
      /// Does the invoke for result.
      /// </summary>
      /// <returns></returns>
      protected override BigInteger DoInvokeForResult()
      {
         var tempReg = RegisterToRead;
         // A given register is located by membership; otherwise the first map holding a register
         // at the address is used.
         var targetMap = tempReg != null ? 
                                MemoryMap.RegisterMaps.FirstOrDefault(rmap => rmap.Registers.Contains(tempReg)) :
                                MemoryMap.RegisterMaps.FirstOrDefault(rmap => rmap.Registers.Any(reg => reg.Address == address));
         if(targetMap == null)
         {
            // Only device-only reads may go on without a matching map, and they fall back to the
            // first register map.
            if(!DeviceOnly) throw new System.InvalidOperationException("Register Map not found!");
            targetMap = MemoryMap.RegisterMaps.First();
         }

         if(tempReg == null)
         {
            // With no register object, the controller reads the address directly and returns the
            // value.
            result = targetMap.MapController.ReadRegister(address, DeviceOnly);
         }
         else
         {
            targetMap.MapController.ReadRegister(tempReg, DeviceOnly);
            // With a register object, the controller reads into the register, and the raw-level
            // data is then taken from it.
            result = tempReg.GetData(DeviceDataLevel.Raw);
         }
         
         return result;
      }

      /// <summary>
      /// Initializes the cloned transaction to this transactions parameters.
      /// </summary>
      /// <param name="clone">The clone Transaction to initialize.</param>
      protected override void InitializeClone(Transaction clone)
      {
         base.InitializeClone(clone);

         var cTrans = clone as RawReadRegisterTransaction;
         cTrans.context                   = new WeakReference(context.Target);
         cTrans.memoryMap                 = new WeakReference(memoryMap.Target);
         // The register reference is copied; address is not set here.
         cTrans.regToRead                 = new WeakReference(regToRead.Target);
      }

   }// RawReadRegisterTransaction
}
