using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Scripting
{
    /// <summary>
    /// Generate and provide a list of the options availbe
    /// </summary>
    public class ContextAutoCompleteListProvider : IAutoCompleteListProvider
    {
        private IEnumerable<string> options;
        private int lengthEntered;
        private Transaction contextTransaction;
        /// <summary>
        /// Spaces are stripped from the input before the check, so "client.ContextPath = " also
        /// matches.
        /// </summary>
        private readonly string contextSet = "client.ContextPath=";

        /// <summary>
        /// The name...not used...maybe we use it for diagnostics
        /// </summary>
        public string Name
        {
            get { return "Context Provider"; }
        }

        /// <summary>
        /// The unique id that we use to instantiate this like all other extensions
        /// </summary>
        public string UniqueId
        {
            get { return "ContextProvider"; }
        }

        /// <summary>
        /// The length entered determines what we filter on
        /// </summary>
        public int LengthEntered
        {
            get { return lengthEntered; }
        }

        /// <summary>
        /// Not used...maybe if we want to highlight somethign
        /// </summary>
        public int HighlightStart { get { return 0; } }

        /// <summary>
        /// Not Used...
        /// </summary>
        public int HighlightEnd { get { return 0; } }

        /// <summary>
        /// Not used...options are not shown as a tool tip
        /// </summary>
        public bool ShowAsToolTip { get { return false; } }

        /// <summary>
        /// Returns the options we provided in the expression
        /// </summary>
        public IEnumerable<string> Options
        {
            get { return options; }
        }

        /// <summary>
        /// We have a different method but at a basic level this is all we use
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="position"></param>
        /// <param name="scriptLanguage"></param>
        /// <returns></returns>
        public bool HasOptions(string expression, int position, string scriptLanguage)
        {
            try
            {
                // Removing all spaces lets the marker match with or without spaces around '='. A
                // line break typed after the marker is kept, so a new line gets no options.
                var substring = expression.Substring(0, position).Replace(" ", string.Empty);

                var markerIndex = substring.LastIndexOf(contextSet, StringComparison.Ordinal);
                if (markerIndex < 0 || substring.IndexOfAny(new[] { '\n', ';' }, markerIndex) >= 0)
                {
                    return false;
                }
                if (contextTransaction == null)
                {
                    // The transaction is created once and reused; it runs again on every call, so
                    // the context list is always current.
                    contextTransaction = TransactionManager.TransactionBroker.Create<Transaction>("Hardware.UI.ListAvailableContexts");
                }
                TransactionManager.ExecuteTransaction(contextTransaction);
                IEnumerable<string> contextList;
                // The result of TryGetResult is not checked; a null list throws inside Select and
                // is logged by the catch.
                contextTransaction.TryGetResult<IEnumerable<string>>(out contextList);
            
                // Counts the characters typed after the last marker, up to the caret. Example:
                // "client.ContextPath=\"ab" gives 3.
                var entered = substring.Substring(markerIndex + contextSet.Length);
                lengthEntered = RawLength(expression, position, entered.Count(c => !char.IsWhiteSpace(c)));
                // Each context keeps the text from two characters after the first ')', and the
                // option is wrapped in quotes. With no ')', the first character is dropped.
                options = contextList.Select(c => "\"" + c.Substring(c.IndexOf(')') + 2) + "\"");
               
                return true;
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine(string.Format("Error in the Auto Complete Provider List. \n {0}", ex));
            }
            return false;
        }

        private static int RawLength(string text, int end, int count)
        {
            var length = 0;
            while (count > 0 && end - length > 0)
            {
                if (!char.IsWhiteSpace(text[end - length - 1]))
                {
                    count--;
                }
                length++;
            }
            return length;
        }
    }
}
