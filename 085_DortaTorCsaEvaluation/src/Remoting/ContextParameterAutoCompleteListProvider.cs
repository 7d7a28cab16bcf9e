/*
 * Suggests call signatures for a script editor: given an expression and a cursor position, it
 * finds the innermost call the cursor is in, works out which argument is being typed, and lists
 * matching signatures with that argument's text marked. HasOptions drives each query and fills
 * Options and the highlight offsets, so the properties report the most recent call. The expression
 * is first normalised on a working copy: quoted strings become placeholder words and calls nested
 * inside the current call are collapsed, with the cursor shifted to match. Signatures come from
 * public methods of EvaluationRequestClient, from scriptable properties of transactions known to
 * the script parser, and from '@'-prefixed transactions that context nodes in the object store
 * resolve.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Remoting
{
    /// <summary>
    /// Holds per-query state in fields, so one instance handles one query at a time.
    /// </summary>
    public class ContextParameterAutoCompleteListProvider : IAutoCompleteListProvider
    {
        public ContextParameterAutoCompleteListProvider( DefaultScriptParser scriptParser, ObjectStore store)
        {
            this.parser = scriptParser;
            this.store = store;
        }
        public string Name {
            get {
                return "Context Parameter Provider";
            }
        }

        public string UniqueId {
            get {
                return "ContextTransactionProvider";
            }
        }

		/// <summary>
		/// Always 0, so the provider never reports any already-typed text.
		/// </summary>
		public int LengthEntered { get { return 0; } }

        /// <summary>
        /// Offset into the first entry of Options where the current argument starts. It is reset to
        /// 0 at the start of each HasOptions call and stays 0 when no argument can be matched.
        /// </summary>
        public int HighlightStart { get { return this.highlightStart;  } }

        public int HighlightEnd { get { return this.highlightEnd; } }

        public bool ShowAsToolTip { get { return true; } }

        /// <summary>
        /// Not cleared when HasOptions returns false, so it keeps the list from the last call that
        /// produced one, and it is null until then.
        /// </summary>
        public IEnumerable<string> Options
        {
            get
            {
                return this.options;
            }
        }

        /// <summary>
        /// Any exception is logged and turned into false, so a failed query shows no suggestions.
        /// </summary>
        public bool HasOptions(string expression, int position, string scriptLanguage)
        {
            try
            {
                this.highlightStart = this.highlightEnd = 0;
                // Refreshed on every call so that transactions added to the parser or the object
                // store since the last query are offered.
                this.UpdateTransactions();

                return this.BreakDownExpression(expression, position);
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine(string.Format("Error in the Auto Complete Provider List. \n {0}", ex));
            }

            return false;
        }

        /// <summary>
        /// Uses the short CLR type name, giving text such as "Int32 count".
        /// SetCurrentParameterHighlight builds the same text to find in the option string, so the
        /// two formats must stay identical.
        /// </summary>
        private string ConvertMethodToString(MethodInfo methodInfo)
        {
            string parameterString = string.Join(", ", methodInfo.GetParameters().Select(p => p.ParameterType.Name + " " + p.Name));

            return methodInfo.Name + "(" + parameterString + ")";
        }

        /// <summary>
        /// Reflection runs only once, guarded by the null check. Parser names are merged in on
        /// every call and then deduplicated.
        /// </summary>
        private void UpdateTransactions()
        {
            if (this.allAvailableTransactions == null)
            {
                // GetMethods returns every public method, including those inherited from object,
                // so names such as ToString also count as transactions.
                this.clientMethods = typeof(EvaluationRequestClient).GetMethods();
                this.allAvailableTransactions = this.clientMethods.Select(cm => cm.Name).OrderBy(x => x).Distinct();
            }

            this.allAvailableTransactions = this.allAvailableTransactions.Concat(this.parser.TransactionNames).OrderBy(x => x).Distinct();
            this.TryGetAllContextTransactions();
        }

        /// <summary>
        /// The '@' test in BreakDownExpression looks these names up with a leading '@'.
        /// </summary>
        private bool TryGetAllContextTransactions()
        {
            this.contextTransactions =
                this.GetAllContexts().OfType<IContextTransactionResolver>()
                    .SelectMany(c => c.AvailableTransactions())
                    .OrderBy(x => x)
                    .Distinct();

            return this.contextTransactions.Any();
        }

        /// <summary>
        /// Gathers nodes under the first EvalSystem child of the root: children of components, the
        /// components themselves, and all sub-nodes of those children. A node can appear more than
        /// once. Downstream code tolerates this because names pass through Distinct and resolved
        /// transactions are grouped by key. Without an EvalSystem the result is empty.
        /// </summary>
        private IEnumerable<IObjectNode> GetAllContexts()
        {
            var allContexts = new List<IObjectNode>();
            var system = this.store.RootNode.Children.OfType<EvalSystem>().FirstOrDefault();

            if (system != null && system.Children != null)
            {
                allContexts.AddRange(system.Children.SelectMany(subSys => subSys.Components).SelectMany(comp => comp.Children));
            }

            if (system != null && system.Children != null)
            {
                allContexts.AddRange(system.Children.SelectMany(subSys => subSys.Components));
                allContexts.AddRange(system.Children.SelectMany(subSys => subSys.Components).SelectMany(comp => comp.Children)
                    .SelectMany(chip => chip.GetSubNodesOfType<IObjectNode>()));
            }

            return allContexts;
        }

        /// <summary>
        /// Works on a copy of the expression and cursor held in fields. Every later step reads the
        /// text produced by the quote and nested-call rewrites, not the caller's text.
        /// </summary>
        private bool BreakDownExpression(string expression, int position)
        {
            this.updatedExpression = expression;
            this.updatedPosition = position;

            var paramStartIndex = -1;
            var paramEndIndex = -1;

            this.ConvertAllQuotesToStrings();

            var methodStartIndex = -1;
            var methodEndIndex = -1;
            // Returns null when the cursor is inside no call, which ends the query with false.
            var transactionName = this.GetCurrentMethod(out methodStartIndex, out methodEndIndex);

            if (string.IsNullOrEmpty(transactionName))
            {
                return false;
            }

            // Check is this a context transaction for devices. "@Transaction(adc_count,dac_count)"
            if (methodStartIndex > 0 && this.updatedExpression[methodStartIndex - 1].Equals('@') && this.contextTransactions.Contains("@" + transactionName))
            {
                // Resolvers that list the name but fail to resolve it yield null here, and
                // GetDeviceSequenceParameters drops those nulls.
                var matchedTransactions =
                    this.GetAllContexts()
                        .OfType<IContextTransactionResolver>()
                        .Where(c => c.AvailableTransactions().Contains("@" + transactionName))
                        .Select(
                            m =>
                            {
                                Transaction trans;
                                m.TryResolve(transactionName, out trans);
                                return trans;
                            });

                // Skips the name and the opening bracket. The match index points at the name,
                // after the '@'.
                paramStartIndex = methodStartIndex + transactionName.Length + 1;
                var totalParams = -1;
                paramEndIndex = this.GetCurrentParameterIndex(paramStartIndex, methodEndIndex - paramStartIndex, out totalParams);

                this.options = this.GetDeviceSequenceParameters(matchedTransactions, paramEndIndex, totalParams);

                return true;
            }

            // Calls whose names are known to neither the client nor the parser give no
            // suggestions.
            if (!this.allAvailableTransactions.Contains(transactionName))
            {
                return false;
            }

            paramStartIndex = methodStartIndex + transactionName.Length + 1;
            int paramCount;
            paramEndIndex = this.GetCurrentParameterIndex(paramStartIndex, methodEndIndex - paramStartIndex, out paramCount);

            return this.TryGenerateOptions(transactionName, paramCount, paramEndIndex);
        }

        /// <summary>
        /// Replaces each quoted literal with string0, string1 and so on, so commas and brackets
        /// inside strings can't split arguments or open calls. It does nothing when no literal
        /// starts before the cursor.
        /// </summary>
        private void ConvertAllQuotesToStrings()
        {
            var stringCount = 0;
            var positionString = string.Empty;
            var allMatches = Regex.Matches(this.updatedExpression, "\"(.*?)\"").OfType<Match>();
            // The reference literal is the last one starting before the cursor. The cursor is
            // later placed relative to its replacement.
            var matchWithPosition = allMatches.Where(m => m.Index < this.updatedPosition).OrderByDescending(m => m.Index).FirstOrDefault();

            if (matchWithPosition == null)
            {
                return;
            }

            this.updatedExpression = Regex.Replace(this.updatedExpression, "\"(.*?)\"", m =>
                {
                    var returnString = string.Format("string{0}", stringCount++);

                    if (m.Index == matchWithPosition.Index && m.Value.EqualsOrdinal(matchWithPosition.Value))
                    {
                        positionString = returnString;
                    }

                    return returnString;
                });

            // A cursor inside the literal moves to the start of its placeholder. Otherwise it
            // shifts by the change in the literal's end. For Foo("abc", 1) with the cursor at 11
            // after the 1, the end goes from 9 to 11, so the cursor becomes 13 in Foo(string0, 1).
            this.updatedPosition = this.updatedPosition >= matchWithPosition.Index && this.updatedPosition <= matchWithPosition.Index + matchWithPosition.Length ?
                this.updatedExpression.IndexOf(positionString, StringComparison.Ordinal) :
                this.updatedPosition - (matchWithPosition.Index + matchWithPosition.Length - (this.updatedExpression.IndexOf(positionString, StringComparison.Ordinal) + positionString.Length));
        }

        /// <summary>
        /// Pairs each call with a closing bracket, starting from the rightmost call, and picks the
        /// first call whose span holds the cursor; a call with no closing bracket runs to the end
        /// of the text. The start index comes from the rewritten text and the end from the text
        /// after nested calls are collapsed.
        /// </summary>
        private string GetCurrentMethod(out int methodStartIndex, out int methodEndIndex)
        {
            var allTransactions = this.BreakIntoMethods(this.updatedExpression);
            var currentMethodEnd = 0;
            var closingBracketIndices = new Collection<int>();
            var currentMethod = allTransactions.OrderByDescending(m => m.Key).FirstOrDefault(m =>
            {
                var closingBracketIndex = this.updatedExpression.IndexOfOrdinal(")", m.Key);

                // A bracket already claimed by a call further right belongs to that inner call, so
                // the search moves on to the next one. When none is left, the index is -1 and the
                // call is treated as open.
                while (closingBracketIndices.Contains(closingBracketIndex) && closingBracketIndex > 0)
                {
                    closingBracketIndex = this.updatedExpression.IndexOfOrdinal(")", closingBracketIndex + 1);
                }

                closingBracketIndices.Add(closingBracketIndex);

                if (this.updatedPosition >= m.Key)
                {
                    if (this.updatedPosition <= closingBracketIndex || closingBracketIndex < 0)
                    {
                        // For A(1, B(2), 3 with the cursor at 11, B's bracket at 8 lies before the
                        // cursor. A's only bracket is claimed by B, so A is chosen with its end at
                        // index 11.
                        currentMethodEnd = closingBracketIndex < 0 ? this.updatedExpression.Length - 1 : closingBracketIndex;
                        return true;
                    }
                }

                return false;
            });

            this.ReplaceInternalMethods(allTransactions, currentMethod, currentMethodEnd);

            methodStartIndex = currentMethod.Key;
            // After collapsing, the first ')' after the start belongs to the current call, or the
            // call is still open.
            methodEndIndex = this.updatedExpression.IndexOfOrdinal(")", methodStartIndex);
            methodEndIndex = methodEndIndex < 0 ? this.updatedExpression.Length - 1 : methodEndIndex;

            return currentMethod.Value;
        }

        /// <summary>
        /// Replaces every call that starts inside the current call, up to its first ')', with a
        /// method_ placeholder, so commas inside it don't count as arguments of the outer call. A
        /// cursor at or beyond that bracket moves by the change in length. In A(1, B(2), 3 the
        /// cursor moves from 11 to 15.
        /// </summary>
        private void ReplaceInternalMethods(Dictionary<int, string> methodDictionary, KeyValuePair<int, string> currentMethod, int currentMethodEnd)
        {
            var internalMethods = methodDictionary.Where(m => m.Key > currentMethod.Key && m.Key < currentMethodEnd).OrderByDescending(m => m.Key).ToList();

            if (internalMethods.Any())
            {
                var internalMethodCount = 0;
                internalMethods.ForEach(m =>
                    {
                        var currentMethodLength = this.updatedExpression.IndexOfOrdinal(")", m.Key);
                        var newText = string.Format("method_{0}", internalMethodCount);
                        this.updatedPosition = this.updatedPosition >= currentMethodLength ?
                            this.updatedPosition - (currentMethodLength + 1 - m.Key - newText.Length) :
                            this.updatedPosition;
                        // The keys in methodDictionary still hold positions from before the first
                        // collapse, so calls are collapsed from right to left and no collapse
                        // shifts a call still to come.
                        this.updatedExpression = this.updatedExpression.Remove(m.Key, currentMethodLength + 1 - m.Key).Insert(m.Key, newText);
                    });
            }
        }

        /// <summary>
        /// Keys are match start indexes, so each call is unique. A name needs a '(' directly after
        /// it to count as a call.
        /// </summary>
        private Dictionary<int, string> BreakIntoMethods(string expression)
        {
            var returnDictionary = new Dictionary<int, string>();
            var matches = Regex.Matches(expression, @"(?<transaction>\w+)\(");

            foreach (Match method in matches)
            {
                returnDictionary.Add(method.Index, method.Value.TrimEnd('('));
            }

            return returnDictionary;
        }

        /// <summary>
        /// The endIndex argument is a length measured from startIndex. Arguments are the runs
        /// between commas. Returns the zero-based index of the run that holds the cursor, or -1
        /// when the cursor is on a comma or no argument exists. For "1, method_0, 3" with the
        /// cursor offset at 13, there are three runs, and the cursor is in " 3" at 12, so the
        /// result is 2.
        /// </summary>
        private int GetCurrentParameterIndex(int startIndex, int endIndex, out int parameterCount)
        {
            var partialExpression = this.updatedExpression.Substring(startIndex);
            var positionWithOffset = this.updatedPosition - startIndex;

            var allParameters = Regex.Matches(partialExpression, @"(?<parameter>[^,]+)").OfType<Match>().Where(m => m.Index <= endIndex).ToList();
            var currentParam = allParameters.FirstOrDefault(m => m.Index <= positionWithOffset && m.Index + m.Length > positionWithOffset);

            parameterCount = allParameters.Count;
            return allParameters.IndexOf(currentParam);
        }

        /// <summary>
        /// Always returns true once the name is known. Client methods take precedence, and parser
        /// transactions are used only when no client method has this name.
        /// </summary>
        private bool TryGenerateOptions(string transactionName, int parameterCount, int currentParameterIndex)
        {
            var matchingMethods = this.clientMethods.Where(m => m.Name.EqualsOrdinal(transactionName)).ToList();
            if (matchingMethods.Any())
            {
                // Show matching amount of parameters first
                // Exact parameter matches first, then more than possible parameters.
                var methodList = matchingMethods.Where(m => m.GetParameters().Count() >= parameterCount).OrderBy(m => m.GetParameters().Count()).Concat(
                                 matchingMethods.Where(m => m.GetParameters().Count() < parameterCount).OrderBy(m => m.GetParameters().Count())).ToList();

                // The first option is the closest overload, ordered by parameter count, and the
                // highlight is computed against it.
                this.options = methodList.Select(this.ConvertMethodToString).ToList();

                this.SetCurrentParameterHighlight(methodList.FirstOrDefault(), currentParameterIndex);

                return true;
            }

            // Any highlight is set as a side effect of GetScriptParserTransactions.
            this.options = this.GetScriptParserTransactions(transactionName, parameterCount, currentParameterIndex);

            return true;

        }

        /// <summary>
        /// Only called with a non-null method. An argument index of -1 or one past the method's
        /// parameters leaves the highlight at 0.
        /// </summary>
        private void SetCurrentParameterHighlight(MethodInfo method, int currentParameterIndex)
        {
            var parameters = method.GetParameters();
            if (currentParameterIndex >= 0 && parameters.Length > currentParameterIndex)
            {
                var parameter = parameters[currentParameterIndex];
                var parameterString = parameter.ParameterType.Name + " " + parameter.Name;
                this.highlightStart = this.options.FirstOrDefault().IndexOfOrdinal(parameterString);
                this.highlightEnd = this.HighlightStart + parameterString.Length;
            }
        }

        /// <summary>
        /// Each signature lists the combined scriptable properties of every parser entry with this
        /// scripted name.
        /// </summary>
        private IEnumerable<string> GetScriptParserTransactions(string transactionName, int parameterCount, int currentParameterIndex)
        {
            var methodInfos = this.parser.TransactionInfo.Where(t => t.ScriptedName.EqualsOrdinal(transactionName)).ToList();

            var propertyDictionary = methodInfos.SelectMany(t => this.GetTransactionProperties(t.TransactionType)).ToDictionary(pair => pair.Key, pair => pair.Value);
            var returnDictionary = methodInfos.SelectMany(t => this.CreateToolTipString(propertyDictionary, t.ScriptedName)).ToDictionary(pair => pair.Key, pair => pair.Value);

            return this.SetContextParameterHighlight(returnDictionary, propertyDictionary, currentParameterIndex, parameterCount);
        }

        /// <summary>
        /// Keeps only properties with a TransactionPropertiesAttribute that has IsScriptable set,
        /// taking the first such attribute found.
        /// </summary>
        private Dictionary<PropertyInfo, TransactionPropertiesAttribute> GetTransactionProperties(Type transactionType)
        {
            var properties = new Dictionary<PropertyInfo, TransactionPropertiesAttribute>();
            transactionType.GetProperties().ForEach(p => properties.Add(p, p.GetCustomAttributes(true).OfType<TransactionPropertiesAttribute>().FirstOrDefault()));

            return properties.Where(p => p.Value != null && p.Value.IsScriptable).ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        /// <summary>
        /// Builds one signature per prefix of the properties in ScriptOrder. Each signature is
        /// keyed to the ScriptOrder of its last property, and an empty signature gets the value
        /// 100. With Int32 a at order 1 and String b at order 2, the result is Ramp(Int32 a) at 1,
        /// Ramp(Int32 a, String b) at 2 and Ramp() at 100.
        /// </summary>
        private Dictionary<string, int> CreateToolTipString(Dictionary<PropertyInfo, TransactionPropertiesAttribute> properties, string scriptedName)
        {
            var transactionConstructors = new Dictionary<string, int>();
            var baseString = scriptedName + "(";
            properties.OrderBy(p => p.Value.ScriptOrder).ForEach(p =>
                {
                    baseString += (transactionConstructors.Count > 0 ? ", " : string.Empty) + p.Key.PropertyType.Name + " " + p.Key.Name;

                    if (!transactionConstructors.ContainsKey(baseString + ")"))
                    {
                        transactionConstructors.Add(baseString + ")", p.Value.ScriptOrder);
                    }
                });

            transactionConstructors.Add(scriptedName + "()", 100);

            return transactionConstructors;
        }

        /// <summary>
        /// Unlike the parser path, duplicate properties or signatures from several resolvers are
        /// merged, keeping the first.
        /// </summary>
        private IEnumerable<string> GetDeviceSequenceParameters(IEnumerable<Transaction> matchedContextTransactions, int parameterIndex, int parameterCount)
        {
            matchedContextTransactions = matchedContextTransactions.Where(t => t != null).ToList();

            var propertyDictionary = matchedContextTransactions.SelectMany(t => this.GetTransactionProperties(t.GetType())).GroupBy(pair => pair.Key).ToDictionary(g => g.Key, g => g.First().Value);
            var returnDictionary = matchedContextTransactions.SelectMany(t => this.CreateToolTipString(propertyDictionary, t.Name)).GroupBy(pair => pair.Key).ToDictionary(g => g.Key, g => g.First().Value);

            return this.SetContextParameterHighlight(returnDictionary, propertyDictionary, parameterIndex, parameterCount);
        }

        /// <summary>
        /// Entries are reordered: those at or past position parameterCount - 1 in the dictionary's
        /// enumeration come first, sorted by their value, and the rest follow. For the Ramp example
        /// with two arguments typed, the order is the two-argument signature, then Ramp(), then
        /// Ramp(Int32 a).
        /// </summary>
        private IEnumerable<string> SetContextParameterHighlight(
            Dictionary<string, int> transactionDictionary,
            Dictionary<PropertyInfo, TransactionPropertiesAttribute> propertyDictionary,
            int parameterIndex,
            int parameterCount)
        {
            var transactionList = transactionDictionary.ToList();
            var returnDictionary =
                transactionDictionary.Where(pair => transactionList.IndexOf(pair) >= parameterCount - 1).OrderBy(pair => pair.Value)
                                     .Concat(
                                         transactionDictionary.Where(pair => transactionList.IndexOf(pair) < parameterCount - 1)
                                                              .OrderBy(pair => pair.Value)
                                     )
                                     .ToDictionary(pair => pair.Key, pair => pair.Value);

            var firstPairKey = returnDictionary.FirstOrDefault();

            // With no current argument, or an index past the known properties, the list is
            // returned without a highlight.
            if (parameterIndex < 0 || propertyDictionary.Count <= parameterIndex)
            {
                return returnDictionary.Keys;
            }

            // The argument index maps to a property by ScriptOrder, which matches the order
            // CreateToolTipString writes the properties in.
            var pairKey = propertyDictionary.OrderBy(p => p.Value.ScriptOrder).ElementAt(parameterIndex).Key;
            if (pairKey == null)
            {
                return new List<string>();
            }

            var parameterString = pairKey.PropertyType.Name + " " + pairKey.Name;
            // The offset is found in the first entry after reordering. It is -1 if that entry does
            // not contain the argument's text.
            this.highlightStart = firstPairKey.Key.IndexOf(parameterString);
            this.highlightEnd = this.highlightStart + parameterString.Length;

            return returnDictionary.Keys;
        }

        private readonly ObjectStore store;

        private readonly DefaultScriptParser parser;

        private IEnumerable<string> options = null;

        private IEnumerable<string> contextTransactions = null;

        /// <summary>
        /// Deferred LINQ query of known transaction names, rebuilt on each UpdateTransactions call.
        /// </summary>
        private IEnumerable<string> allAvailableTransactions = null;

        /// <summary>
        /// Public methods of EvaluationRequestClient, loaded on the first query.
        /// </summary>
        private IEnumerable<MethodInfo> clientMethods = null;

        private int highlightStart = 0;

        private int highlightEnd = 0;

        /// <summary>
        /// Working copy of the expression after string and nested-call rewrites. updatedPosition is
        /// the cursor within that copy.
        /// </summary>
        private string updatedExpression = null;

        private int updatedPosition = 0;
    }
}
