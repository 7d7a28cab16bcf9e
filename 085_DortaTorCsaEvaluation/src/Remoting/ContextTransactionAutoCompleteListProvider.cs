/*
 * Supplies Python script autocompletion for the transaction name argument of client.Run( and
 * client.RunForResponse( calls. HasOptions checks the language and the text before the caret,
 * refreshes the list of known transaction names, then parses the argument typed so far. Its result
 * is left in Options and LengthEntered, so those are read after HasOptions returns true. Without
 * an '@' in the argument, the options are the public method names of EvaluationRequestClient
 * merged with the parser's transaction names; after an '@', they come from context nodes in the
 * object store. Any exception is logged and reported as no options.
 */
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DortaTor.Csa.Evaluation.Remoting
{
    public class ContextTransactionAutoCompleteListProvider : IAutoCompleteListProvider
    {
        private readonly DefaultScriptParser parser;
        private readonly ObjectStore store;
        /// <summary>
        /// Number of characters before the caret that the chosen option replaces; set by
        /// BreakdownExpression.
        /// </summary>
        private int lengthEntered;
        private IEnumerable<string> options;
        /// <summary>
        /// Filled by reflection on first use, then merged with the parser's names, sorted and
        /// deduplicated on every refresh.
        /// </summary>
        private IEnumerable<string> allAvailableTransactions;
        private IEnumerable<MethodInfo> clientMethods;
        private string runTransactionText = "client.Run(";
        private string runForResponseTransactionText = "client.RunForResponse(";

        public ContextTransactionAutoCompleteListProvider(DefaultScriptParser scriptParser, ObjectStore store)
        {
            this.parser = scriptParser;
            this.store = store;
        }

        public string Name => "Context Transaction Provider";

        public string UniqueId => "ContextTransactionProvider";

        public int LengthEntered => this.lengthEntered;

        public int HighlightStart => 0;

        public int HighlightEnd => 0;

        public bool ShowAsToolTip => false;

        public IEnumerable<string> Options => this.options;

        public bool HasOptions(string expression, int position, string scriptLanguage)
        {
            try
            {
                if (!scriptLanguage.Equals("Python"))
                {
                    return false;
                }

                // Only text up to the caret decides whether a run call is being typed.
                string trimmedText = expression.Substring(0, position).Trim();
                
                if (!trimmedText.Contains(this.runTransactionText) && !trimmedText.Contains(this.runForResponseTransactionText))
                {
                    return false;
                }

                this.UpdateTransactions();

                return this.BreakdownExpression(expression, position);
            }
            catch (Exception e)
            {
                TraceLogger.WriteLine($"Error in the Auto Complete Provider List. \n {e}");
            }

            return false;           
        }

        private void UpdateTransactions()
        {
            if (this.allAvailableTransactions == null)
            {
                this.clientMethods = typeof(EvaluationRequestClient).GetMethods();
                this.allAvailableTransactions = this.clientMethods.Select(cm => cm.Name);
            }

            // The parser's names are merged on each call, so names it gained since the previous
            // call are included.
            this.allAvailableTransactions =
                allAvailableTransactions.Concat(this.parser.TransactionNames)
                .OrderBy(x => x)
                .Distinct();
        }

        private bool BreakdownExpression(string expression, int position)
        {
            // The call nearest before the caret is used; "client.Run(" does not match inside
            // "client.RunForResponse(".
            int runIndex = expression.Substring(0, position).LastIndexOf(this.runTransactionText);
            int responseIndex = expression.Substring(0, position).LastIndexOf(this.runForResponseTransactionText);
            // The later of the two matches wins; start is the index just past its opening
            // parenthesis.
            int start = responseIndex > runIndex ? responseIndex + this.runForResponseTransactionText.Length : runIndex + this.runTransactionText.Length;
            // For client.Run("Foo with the caret at the end (15), start is 11 and expressionLength
            // is 3. The character at start, here the quote, is skipped by both values.
            int expressionLength = position - start - 1;
            string actualExpression = expression.Substring(start + 1);
            
            // A '(' inside the typed argument means the caret is inside a nested call, so no names
            // are offered.
            if (actualExpression.IndexOf('(') != -1 && actualExpression.IndexOf('(') < expressionLength)
            {
                return false;
            }

            if (actualExpression.IndexOf('@') != -1 && actualExpression.IndexOf('@') < expressionLength)
            {
                // For "Foo@Ba typed, '@' is at 3 and expressionLength is 6, so 3 characters,
                // "@Ba", are replaced.
                this.lengthEntered = expressionLength - actualExpression.IndexOf('@');
                return this.TryGetAllContextTransactions();
            }
            else
            {
                this.lengthEntered = expressionLength;
                // Null names are shown as empty strings.
                this.options = this.allAvailableTransactions.Select(t => t ?? "");
                return true;
            }
        }
                
        private bool TryGetAllContextTransactions()
        {
            // Only contexts implementing IContextTransactionResolver contribute. Their lists are
            // merged, sorted and deduplicated.
            this.options = this.GetAllContexts()
                .OfType<IContextTransactionResolver>()
                .SelectMany(c => c.AvailableTransactions())
                .OrderBy(x => x)
                .Distinct();

            // Returns false when no context offers any transaction, so no list is shown.
            return this.options.Any();
        }

        private IEnumerable<IObjectNode> GetAllContexts()
        {
            var contexts = new List<IObjectNode>();

            //Get all chip and board contexts
            var evalSystem = this.store.RootNode.Children.OfType<EvalSystem>().FirstOrDefault();
            // Without an EvalSystem under the root node, the list stays empty and no context
            // transactions are offered.
            if (evalSystem != null && evalSystem.Children != null)
            {
                contexts.AddRange(
                    evalSystem.Children.SelectMany(subsys => subsys.Components).SelectMany(comp => comp.Children));
            }

            //Get all component contexts and the sub-node contexts of each chip
            if (evalSystem != null && evalSystem.Children != null)
            {
                contexts.AddRange(evalSystem.Children.SelectMany(subsys => subsys.Components));
                // Adds the sub-nodes found by GetSubNodesOfType under each child of every
                // component.
                contexts.AddRange(evalSystem.Children.SelectMany(subsys => subsys.Components).SelectMany(comp => comp.Children).SelectMany(chip => chip.GetSubNodesOfType<IObjectNode>()));
            }

            return contexts;
        }
    }
}
