using System;
using System.IO;
using System.Text;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Scripting.Transactions
{
    public class SaveScriptTransaction : ScriptTransactionBase, IContextAware
    {
        private readonly ScriptManager scriptManager;

        public SaveScriptTransaction(ScriptManager scriptManager)
        {
            scriptManager.AssertNotNull(nameof(scriptManager));
            this.scriptManager = scriptManager;
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "", HelpText = "The path to the script file")]
        public string FilePath { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "", HelpText = "Choose between OS Default (empty string), UTF8, Unicode and ASCII, contact mailto:script.support@vendor.example if you need more options.")]
        public string Encoding { get; set; }


        /// <summary>
        /// FilePath is resolved against the current directory, so relative paths are accepted.
        /// </summary>
        protected override void DoInvoke()
        {
            var context = Context as IScriptNode;
            if (context == null)
            {
                throw new InvalidOperationException("The context must be an IScriptNode");
            }

            scriptManager.SaveScript(context, new Uri(Path.GetFullPath(FilePath)));
        }
    }
}
