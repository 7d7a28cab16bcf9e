using DortaTor.Csa.Evaluation.Remoting;
using DortaTor.Csa.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DortaTor.Csa.Scripting
{
    /// <summary>
    /// Suggests remote client member names once the text before the caret contains "client.".
    /// </summary>
    public class TransactionAutoCompleteListProvider : IAutoCompleteListProvider
    {
        /// <summary>Options to show in the autocomplete list</summary>
        private IEnumerable<string> options;

        /// <summary>Number of characters entered after the period if not slected</summary>
        private int lengthEntered;

        /// <summary>List of all transactions available from EvaluationRequestClient</summary>
        private IEnumerable<string> allAvailableTransactions;

        /// <summary>
        /// The trailing period is part of the trigger, so a bare "client" never opens the list.
        /// </summary>
        private readonly string clientName = "client.";

        /// <summary>
        /// Extra names listed here are always offered, even when reflection yields none of them;
        /// Distinct drops any duplicate.
        /// </summary>
        private readonly string[] transactionsToAdd = new[] { nameof(EvaluationRequestClient.ContextPath) };


        /// <summary>
        /// Creates an instance of TransactionAutoCompleteListProvider 
        /// </summary>
        public TransactionAutoCompleteListProvider()
        {
        }

        /// <summary>
        /// The name used to describe this provider
        /// </summary>
        public string Name => "Remoting Transactions";

        /// <summary>
        /// The unique id of this provider
        /// </summary>
        public string UniqueId => "RemotingTransactions";

        /// <summary>
        /// The number of characters that have been entered after the point
        /// at which the auto-complete box was opened. Equals 0 if the box
        /// was just opened; 2 if the user typed 2 characters, etc.
        /// </summary>
        public int LengthEntered => lengthEntered;

        /// <summary>The position in the options where the matching text begins</summary>
        public int HighlightStart => 0;

        /// <summary>The position in the options where the matching text stops</summary>
        public int HighlightEnd => 0;

        /// <summary>Determines whether the options are tooltips or in a drop-down</summary>
        public bool ShowAsToolTip => false;

        /// <summary>The options that have been found to match the typed text</summary>
        public IEnumerable<string> Options => options;

        /// <summary>
        /// The method that will be asked whether there are options available
        /// </summary>
        /// <param name="expression">The whole expression that was entered</param>
        /// <param name="position">The position where options are needed for the expression</param>
        /// <param name="scriptLanguage">The language for which to get the options</param>
        /// <returns></returns>
        public bool HasOptions(string expression, int position, string scriptLanguage)
        {
            try
            {
                // Builds the list on the first call only; later calls reuse it.
                GetAllAvailableTransactions();

                // Trim drops trailing spaces, so "client. " still counts as ending with the
                // prefix. A position past the end throws and lands in the catch.
                string lineTillTyped = expression.Substring(0, position).Trim();

                if (!lineTillTyped.Contains(clientName))
                {
                    return false; // client de-parameter not present on the line
                }

                if (lineTillTyped.EndsWith(clientName))
                {
                    options = allAvailableTransactions; // all transactions as options
                    lengthEntered = 0;
                    return true;
                }

                // Finding the line typed after client.

                int lastClientIndex = lineTillTyped.LastIndexOf(clientName, StringComparison.Ordinal);
                // Only the last "client." counts: for "client.A(client.Re" the text after it is
                // "Re".
                string lineAfterClient = lineTillTyped.Substring(lastClientIndex + clientName.Length);

                // Once a call, assignment or space follows, the member name is complete.
                if (lineAfterClient.Contains('(') || lineAfterClient.Contains('=') || lineAfterClient.Contains(' ')) // No options if any of these characters preset on the line after client.
                {
                    return false;
                }

                lengthEntered = lineAfterClient.Length;
                // Where is deferred; the filter runs each time Options is enumerated.
                options = allAvailableTransactions.Where(s => s.Contains(lineAfterClient, true));
                return true;
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed so the editor simply shows no options.
                TraceLogger.WriteLine($"Error in the Auto Complete Provider List. \n {e}");
            }
            return false;
        }

        private void GetAllAvailableTransactions()
        {
            if (allAvailableTransactions == null)
            {
                MethodInfo[] clientMethods = typeof(EvaluationRequestClient).GetMethods();
                // Dropping names with "_" removes property and event accessors such as get_X.
                // Distinct collapses overloads sharing a name.
                allAvailableTransactions = clientMethods.Select(cm => cm.Name).Where(x => !x.Contains("_")).Concat(transactionsToAdd).OrderBy(x => x).Distinct();
            }
        }
    }
}
