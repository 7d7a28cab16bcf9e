/*
 * A scriptable transaction named LoadVectorConfiguration whose invocation always throws
 * NotSupportedException, so scripts that call it fail instead of loading anything.
 */
using System;
using DortaTor.Csa.Transactions;

namespace DortaTor.Vector.Common.Transactions
{
    [Serializable]
    [Transaction(IsScriptable = true, ScriptedName = "LoadVectorConfiguration", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = false,
                 HelpText = "Loads a Vector Generator configuration.")]
    public class LoadVectorConfigurationTransaction : VectorGeneratorTransactionBase
    {
        protected override void DoInvoke()
        {
            throw new NotSupportedException("Loading a Vector Generator configuration is not supported.");
        }
    }
}
