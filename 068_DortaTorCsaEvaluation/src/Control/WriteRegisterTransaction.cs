using System;
using System.Linq;
using System.Numerics;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;


namespace DortaTor.Csa.Evaluation.Control
{
   /// <summary>
   /// WriteRegisterTransaction
   /// </summary>
   [Transaction(IsScriptable = true, ScriptedName = "WriteRegister", UpdatesHardware = true, UpdatesDevice = true,
                UpdatesSoftware = true, HelpText = "Writes the specified register value to hardware. " +
                                                   "This operation updates the ACE.Device and ACE.Software values.")]
   public class WriteRegisterTransaction : RawWriteRegisterTransaction
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="WriteRegisterTransaction"/> class.
      /// </summary>
      public WriteRegisterTransaction()
      {
         // MinusOne marks "no data given", so a write without Data sends the register's current
         // value unchanged.
         Data = BigInteger.MinusOne;
      }

      /// <summary>
      /// Does the invoke.
      /// </summary>
      protected override void DoInvoke()
      {
         // A register set directly wins over Address; the address lookup is used only when no
         // register is held.
         var regToWrite = RegisterToWrite;
         ExceptionHelpers.AssertParameterNotNull(MemoryMap, "MemoryMap");

         if(regToWrite == null)
         {
            // Maps are searched in order and the first register whose address matches is written,
            // so duplicate addresses across maps resolve to the earliest map.
            foreach(var map in MemoryMap.RegisterMaps)
            {
               regToWrite = map.Registers.FirstOrDefault(reg => reg.Address == Address);
               if(regToWrite != null)
               {
                  //Our Register to write is in this map.
                  DoWrite(map, regToWrite);
                  return;
               }
            }
            // The address is shown as at least four hex digits, e.g. 0x001F.
            throw new Exception<RegisterOperationExceptionArgs>(
               new RegisterOperationExceptionArgs(RegisterOperationError.RegisterAddressNotFound),
               "Register not found at address 0x{0:X4}".FormatCurrent(Address)
            );
         }

         //Grab the map that contains this register and write it
         var targetMap = MemoryMap.RegisterMaps.FirstOrDefault(rmap => rmap.Registers.Contains(regToWrite));
         // If no map contains the register, targetMap is null and the write fails on its
         // controller.
         DoWrite(targetMap, regToWrite);
      }

      private void DoWrite(IRegisterMap map, IRegister regToWrite)
      {
         //Set the data and write it
         if(!Data.Equals(BigInteger.MinusOne))
         {
            regToWrite.Data = Data;
         }
         map.MapController.WriteRegister(regToWrite);
      }

   }// WriteRegisterTransaction
}
