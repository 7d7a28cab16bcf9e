/*
 * A scriptable transaction named SaveVectorConfiguration whose invocation always throws
 * NotSupportedException, so scripts that call it fail instead of saving anything.
 */
using System;
using DortaTor.Csa.Transactions;

namespace DortaTor.Vector.Common.Transactions
{
    [Serializable]
    [Transaction(IsScriptable = true, ScriptedName = "SaveVectorConfiguration", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = false,
                 HelpText = "Saves a Vector Generator configuration.")]
    public class SaveVectorConfigurationTransaction : VectorGeneratorTransactionBase
    {
        protected override void DoInvoke()
        {
            throw new NotSupportedException("Saving a Vector Generator configuration is not supported.");
        }
    }
}
