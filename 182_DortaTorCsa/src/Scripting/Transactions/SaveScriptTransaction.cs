/*
 * Saves the script node set as context to FilePath, optionally switching its text encoding first.
 * The encoding name is checked against the table shared with OpenScriptTransaction. A false result
 * from SaveScript becomes an InvalidOperationException.
 */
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

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "", HelpText = "Choose between the encoding the script was opened with (empty string), Default, UTF8, Unicode and ASCII, contact mailto:script.support@vendor.example if you need more options.")]
        public string Encoding { get; set; }


        protected override void DoInvoke()
        {
            var context = Context as IScriptNode;
            if (context == null)
            {
                throw new InvalidOperationException("The context must be an IScriptNode");
            }

            // An empty Encoding keeps the encoding the script was opened with.
            if (!string.IsNullOrEmpty(Encoding))
            {
                // Unknown names fail before the script is changed.
                if (!OpenScriptTransaction.EncodingLookup.TryGetValue(Encoding, out System.Text.Encoding encoding))
                {
                    throw new InvalidOperationException($"Unrecognized encoding '{Encoding}', choose between Default, UTF8, Unicode or ASCII.");
                }

                // The text is read with the old encoding before the new one is set for writing.
                context.ReadScriptLines();
                ((ScriptNode)context).TextEncoding = encoding;
            }

            // FilePath is resolved against the current directory, so "a.py" becomes a full path
            // under it and the Uri passed on is absolute.
            if (!scriptManager.SaveScript(context, new Uri(Path.GetFullPath(FilePath))))
            {
                throw new InvalidOperationException($"The script could not be saved to '{FilePath}'.");
            }
        }
    }
}
