/*
 * Replaces the script runner of the context script node with one created from ScriptTypeId and the
 * node's existing language, then hands the old runner back to the manager.
 */
using System;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Scripting.Transactions
{
    [Transaction(IsScriptable = true, ScriptedName = "SelectScriptRunner", UpdatesDevice = false, UpdatesHardware = false, UpdatesSoftware = false, HelpText = "Select the Script Runner for a Script, e.g. IronPython. Use ListScriptRunners to see available options.")]
    public class SelectScriptRunnerTransaction : ScriptTransactionBase
    {
        private readonly IScriptManager manager;
        public SelectScriptRunnerTransaction(IScriptManager manager)
        {
            manager.AssertNotNull(nameof(manager));
            this.manager = manager;
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "", HelpText = "The unique script type ID for the script runner to select")]
        public string ScriptTypeId { get; set; }

        protected override void DoInvoke()
        {
            var context = Context as IScriptNode;
            if (context == null)
            {
                throw new InvalidOperationException("The context must be an IScriptNode");
            }
            
            // The runner is created first, so if Create throws, the node keeps its current runner.
            var scriptRunner = manager.Create(ScriptTypeId, context.ScriptLanguage);
            var currentScriptRunner = context.ScriptRunner;
            // The old runner is released only after the node points at the new one.
            context.ScriptRunner = scriptRunner;
            manager.Release(currentScriptRunner);
        }
    }
}
