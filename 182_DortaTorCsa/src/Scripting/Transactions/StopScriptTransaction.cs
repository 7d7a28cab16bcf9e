/*
 * Stops the context script node's running script by asking its runner to abort.
 */
using System;
using System.Linq;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Scripting.Transactions
{
    [Transaction(IsScriptable = true, ScriptedName = "StopScript", UpdatesDevice = false, UpdatesHardware = false, UpdatesSoftware = false, HelpText = "Stop a running script that has been loaded in ACE from a scripting context, e.g. Root::Scripts.MyScriptName")]
    public class StopScriptTransaction : ScriptTransactionBase, IContextAware
    {
        private readonly ScriptManager scriptManager;

        public StopScriptTransaction(ScriptManager scriptManager)
        {
            scriptManager.AssertNotNull(nameof(scriptManager));
            this.scriptManager = scriptManager;
        }

        protected override void DoInvoke()
        {
            var context = Context as IScriptNode;
            if (context == null)
            {
                throw new InvalidOperationException("The context must be an IScriptNode");
            }
            
            // For a StandardScriptRunner this kills the engine process, and the run ends with
            // status Aborted. With nothing running, the call does nothing, and the transaction
            // does not wait for the run to end.
            context.ScriptRunner.Abort();
        }
    }
}
