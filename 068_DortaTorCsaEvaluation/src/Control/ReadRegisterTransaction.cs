/*
 * Reads one register like the raw version but with DeviceOnly false, which also updates software
 * values.
 */
using DortaTor.Csa;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
   /// <summary>
   /// ReadRegisterTransaction
   /// </summary>
   [Transaction(IsScriptable = true, ScriptedName = "ReadRegister", UpdatesDevice = true, UpdatesSoftware = true,
                HelpText = "Reads the specified register from the part, returning the value that was read in hex format. " +
                           "This operation updates the ACE.Device and ACE.Software values.")]
   public class ReadRegisterTransaction : RawReadRegisterTransaction
   {
      /// <summary>
      /// Gets a value indicating whether [device only].
      /// </summary>
      protected override bool DeviceOnly
      {
         // False also makes the read throw when no register map holds the register or address,
         // with no fallback to the first map.
         get { return false; }
      }
   }// ReadRegisterTransaction
}
