/*
 * Base for the Vector Generator transactions. It holds the context node weakly, exposes a
 * scriptable wildcard NameFilter, and resolves the target generator either as the context itself
 * or as the first matching sub-node.
 */
using DortaTor.Csa;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace DortaTor.Vector.Common.Transactions
{
    [Serializable]
    public abstract class VectorGeneratorTransactionBase : ContextTransaction
    {
        /// <summary>
        /// With a WeakReference, Context reads as null once the node has been collected, even while
        /// this transaction is still held.
        /// </summary>
        private WeakReference weakContext = new WeakReference(null);
        
        public override IObjectNode Context
        {
            get { return weakContext.Target as IObjectNode; }
            set { weakContext.Target = value; }
        }

        [TransactionProperties(IsScriptable = true,
            ScriptOrder = 0,
            HelpText = "Filter Vector Generators by a wildcard name, e.g. 'Vec*, *Gen*'")]
        public string NameFilter { get; set; }

        public override bool ValidateContext(IObjectNode target)
        {
            return true;
        }

        protected VectorGeneratorNode FindVectorGenerator()
        {                      
            Regex regexFilter = this.NameFilter?.GetRegexFromCsv(RegexOptions.IgnoreCase);

            // A context that is itself a VectorGeneratorNode is used even if the filter does not
            // match its name. A null NameFilter lets every sub-node match, and a null Context
            // gives null.
            return Context as VectorGeneratorNode ??
                   this.Context?.GetSubNodesOfType<VectorGeneratorNode>().FirstOrDefault(n => regexFilter?.IsMatch(n.Name)?? true);
        }

        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            ((VectorGeneratorTransactionBase)clone).weakContext = new WeakReference(Context);
        }
    }
}
