using System;

namespace DortaTor.Csa.Evaluation.Transactions
{
   /// <summary>
   ///    Performs a lookup of parameter information
   /// </summary>
   /// <remarks>
   ///    This is provided solely for backward compatibility.
   /// </remarks>
   [global::DortaTor.Csa.Transactions.Transaction(
       IsScriptable = true,
       ScriptedName = "GetParameter",
       UpdatesSoftware = false,
       UpdatesDevice = false,
       UpdatesHardware = false,
       HelpText = "Gets information about a parameter")]
   [Obsolete("Use \"GetParameterState\" instead.")]
   public class GetParameterTransaction : GetParameterStateTransaction
   {
   }
}
