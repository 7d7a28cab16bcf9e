/*
 * Returns the script type IDs the script manager offers, optionally limited to one language, and
 * wraps the list as a multi-value result for callers.
 */
using System.Collections.Generic;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Scripting.Transactions
{
    [Transaction(IsScriptable = true, ScriptedName = "ListSupportedScripts", UpdatesDevice = false, UpdatesHardware = false, UpdatesSoftware = false, HelpText = "List all the available supported script types")]
    public class ListSupportedScriptsTransaction : Transaction<IEnumerable<string>>, ISerializableResultTransaction
    {
        private readonly ScriptManager scriptManager;

        public ListSupportedScriptsTransaction(ScriptManager scriptManager)
        {
            this.scriptManager = scriptManager;
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "", HelpText = "Filter available script runners by language.")]
        public string ScriptLanguage { get; set; }

        /// <summary>
        /// Wraps the last computed Result while holding the transaction lock.
        /// </summary>
        public IResponseItem GetResult()
        {
            lock (LockObject)
            {
                return new MultiValueResultItem(Result);
            }
        }

        /// <summary>
        /// A null or empty ScriptLanguage, which is the default "", lists every type ID. Any other
        /// value goes to the language-filtered overload.
        /// </summary>
        protected override IEnumerable<string> DoInvokeForResult()
        {
            if (string.IsNullOrEmpty(ScriptLanguage))
            {
                return scriptManager.ListScriptTypeIds();
            }
            else
            {
                return scriptManager.ListScriptTypeIds(ScriptLanguage);
            }
        }
    }
}
