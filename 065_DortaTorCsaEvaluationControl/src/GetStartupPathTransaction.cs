/*
 * Scriptable transaction that returns, as a single-value response, the directory containing the
 * assembly that defines this class. Result holds an empty string until the transaction has been
 * invoked.
 */
using System.IO;
using System.Reflection;

using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
    [Transaction(IsScriptable = true, ScriptedName = "GetStartupPath", UpdatesDevice = false, HelpText = "Returns the path of the ACE.exe executable")]
    public class GetStartupPathTransaction : Transaction, ITransactionResult<string>, ISerializableResultTransaction
    {
        private string result = string.Empty;

        public string Result
        {
            get
            {
                return this.result;
            }
        }

        public IResponseItem GetResult()
        {
            return new SingleValueResultItem(this.result);
        }

        protected override void DoInvoke()
        {
            // Uses the executing assembly's location, so the result is this assembly's folder,
            // whichever process loaded it.
            this.result = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
    }
}
