namespace DortaTor.Csa.Hardware.UI.Transactions
{
    using System.Collections.Generic;
    using System.Linq;

    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Evaluation.Remoting;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Remoting;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.VectorGenerator.Interfaces;

    /// <summary>
    /// Transaction to list all available contexts
    /// </summary>
    [Transaction(IsScriptable = true,
                        ScriptedName = "ListAvailableContexts",
                        UpdatesDevice = false,
                        HelpText = "List all contexts and their associated shortcut number")]
    public class ListAvailableContextsTransaction : Transaction, ITransactionResult<IEnumerable<string>>, ISerializableResultTransaction
    {
        private readonly IObjectNode root;

        /// <summary>
        /// Initializes a new instance of the <see cref="ListAvailableContextsTransaction" /> class.
        /// </summary>
        /// <param name="objectStore">The object store.</param>
        public ListAvailableContextsTransaction(ObjectStore objectStore)
        {
            objectStore.AssertNotNull(nameof(objectStore));
            this.root = objectStore.RootNode;
        }

        /// <summary>
        /// Gets or sets the result
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public IEnumerable<string> Result { get; set; }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <returns>Returns the Instrument Display Text</returns>
        public IResponseItem GetResult()
        {
            return new MultiValueResultItem(this.Result);
        }

        /// <summary>
        /// Invoke transaction
        /// </summary>
        protected override void DoInvoke()
        {
            // list available contexts
            var results = new List<string>();
            // The counter is shared by every group below, so numbers run on across eval chips,
            // vector generator contexts, boards and sub-nodes without restarting.
            var counter = 0; // we need sequential count independent of EvalSubsys contexts or VG Contexts

            // first get the one we know as Eval System
            var evalSys = this.root.Children.OfType<EvalSystem>().FirstOrDefault();
            // With no eval system node, only vector generator contexts are listed.
            if (evalSys != null)
            {
                if (evalSys.Children != null)
                {
                    // Chips come first, so they get the lowest shortcut numbers; reordering these
                    // blocks renumbers every entry.
                    results.AddRange(
                        evalSys.Children.SelectMany(subsys => subsys.Components)
                            .SelectMany(comp => comp.Children)
                            .Select(chip => string.Format("{0}) {1}", counter++, chip.GetScriptingPath())));
                }
            }

            // next grab VG system
            var vgSys = this.root.Children.OfType<IVectorGeneratorSystem>().FirstOrDefault();
            if (vgSys != null)
            {
                if (vgSys.Children != null)
                {
                    // The numbering continues after the last chip, e.g. three chips take 0 to 2
                    // and the first vector generator context gets 3.
                    results.AddRange(
                        vgSys.Children
                        .Select(vgCs => string.Format("{0}) {1}", counter++, vgCs.GetScriptingPath())));
                }
            }

            // Boards and chip sub-nodes are listed after the vector generator contexts, so their
            // numbers depend on how many of those exist.
            if (evalSys != null && evalSys.Children != null)
            {
                // now get boards and chip level contexts
                results.AddRange(
                    evalSys.Children.SelectMany(subsys => subsys.Components)
                        .Select(board => string.Format("{0}) {1}", counter++, board.GetScriptingPath())));

                // Each chip's sub-nodes are listed after all the boards, not straight after their
                // own board.
                results.AddRange(
                    evalSys.Children.SelectMany(subsys => subsys.Components)
                        .SelectMany(comp => comp.Children)
                        .SelectMany(chip => chip.GetSubNodesOfType<IObjectNode>())
                        .Select(node => string.Format("{0}) {1}", counter++, node.GetScriptingPath())));
            }

            // The list is filled eagerly, so the numbers are fixed here and do not change when
            // Result is enumerated again.
            this.Result = results;
        }
    }
}
