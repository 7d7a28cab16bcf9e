/*
 * Reads register maps like the raw version but with DeviceOnly false, so reads also update
 * software values.
 */
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Transactions;

using Obj = DortaTor.Csa.Exceptions.ObjectAccessExceptionArgs;
using Ctl = DortaTor.Csa.Evaluation.MemoryMap.RegisterOperationExceptionArgs;
using Page = DortaTor.Csa.Evaluation.MemoryMap.Paged.PagedRegisterOperationExceptionArgs;

namespace DortaTor.Csa.Evaluation.Control
{
   /// <summary>
   /// ReadRegisterMapTransaction
   /// </summary>
   public class ReadRegisterMapTransaction : RawReadRegisterMapTransaction
   {
      /// <summary>
      /// Gets a value indicating whether [device only].
      /// </summary>
      protected override bool DeviceOnly
      {
         // False is passed to the controller's bulk reads, and expanded reads use
         // ReadRegisterTransaction.
         get { return false; }
      }
   }// ReadRegisterMapTransaction
}
