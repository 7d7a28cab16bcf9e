/*
 * Removes the script node set as this transaction's context from the script manager.
 */
using System;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Scripting.Transactions
{
    [Transaction(IsScriptable = true, ScriptedName = "CloseScript", UpdatesDevice = false, UpdatesHardware = false, UpdatesSoftware = false, HelpText = "Close the script set as context")]
    public class CloseScriptTransaction : ScriptTransactionBase
    {
        private readonly ScriptManager scriptManager;

        public CloseScriptTransaction(ScriptManager scriptManager)
        {
            scriptManager.AssertNotNull(nameof(scriptManager));
            this.scriptManager = scriptManager;
        }

        protected override void DoInvoke()
        {
            // The context is held weakly, so a collected node also arrives here as null and fails
            // just like a context of the wrong type.
            var context = Context as IScriptNode;
            if (context == null)
            {
                throw new InvalidOperationException("The context must be an IScriptNode");
            }

            // The script is removed without first calling TryCloseScriptTab, which the session
            // close path does.
            scriptManager.RemoveScript(context);
        }
    }
}
