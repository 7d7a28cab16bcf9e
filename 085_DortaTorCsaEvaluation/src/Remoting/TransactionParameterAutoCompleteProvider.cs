  /*
   * Produces signature hints for calls written after "client." in a script expression, using
   * reflection over the public methods of EvaluationRequestClient. HasOptions runs a pipeline over
   * two working fields, updatedExpression and updatedPosition. First string literals collapse to
   * placeholders, then the call around the caret is found, calls nested inside it collapse, and
   * the caret's argument is counted. Each step rewrites the text and shifts the caret, so the
   * steps must run in this order. The results stay in Options and the highlight range, which the
   * caller reads after HasOptions returns true.
   */
  using DortaTor.Csa.Logging;
  using DortaTor.Csa.Scripting;
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Reflection;
  using System.Text.RegularExpressions;
  
  namespace DortaTor.Csa.Evaluation.Remoting
  {
      /// <summary>
      /// Auto Complete Provider for parameters of the evaluation request transactions.
      /// </summary>
      public class TransactionParameterAutoCompleteProvider : IAutoCompleteListProvider
      {
          public string Name
          {
              get
              {
                  return "Transaction Parameters";
              }
          }
  
          public string UniqueId
          {
              get
              {
                  return "TransactionParameterProvider";
              }
          }
  
          public int LengthEntered
          {
              get
              {
                  return 0;
              }
          }
  
          /// <summary>
          /// Character range of the caret's parameter inside the first entry of Options. Both
          /// values are zero when no parameter is found.
          /// </summary>
          public int HighlightStart { get { return highlightStart; } }
  
          public int HighlightEnd { get { return highlightEnd; } }
  
          public bool ShowAsToolTip
          {
              get
              {
                  return true;
              }
          }
  
          private readonly string clientName = "client.";
  
          /// <summary>
          /// The actual options available for the user to select.
          /// </summary>
          public IEnumerable<string> Options
          {
              get { return options; }
          }
  
          /// <summary>
          /// options and the highlight fields hold the results of the last HasOptions call. The
          /// updated fields are scratch state that each call rewrites.
          /// </summary>
          private IEnumerable<string> options;
          private IEnumerable<string> allAvailableTransactions;
          private IEnumerable<MethodInfo> clientMethods;
          private int highlightStart;
          private int highlightEnd;
          private string updatedExpression;
          private int updatedPosition;
  
          public bool HasOptions(string expression, int position, string scriptLanguage)
          {
              try
              {
                  // Only the text before the caret decides whether a client call is open. A
                  // position past the end of expression makes Substring throw, and the catch below
                  // logs that and returns false.
                  var expressionToPosition = expression.Substring(0, position).Trim();
                  highlightStart = highlightEnd = 0;
                  if (!expressionToPosition.Contains(clientName) ||
                          expressionToPosition.EndsWith(clientName) ||
                          !expressionToPosition.Contains('('))
                  {
                      return false;
                  }
  
                  UpdateTransactions();
                  return BreakDownExpression(expression, position);
  
              }
              catch (Exception ex)
              {
                  TraceLogger.WriteLine(String.Format("Error in the Auto Complete Provider List. \n {0}", ex));
              }
  
              return false;
          }
  
          /// <summary>
          /// Builds the tooltip text from CLR type names: a method Foo(int count, string name)
          /// becomes "Foo(Int32 count, String name)".
          /// </summary>
          private string ConvertMethodToString(MethodInfo methodInfo)
          {
              string converted = string.Join(", ",
                  methodInfo.GetParameters()
                      .Select(p => p.ParameterType.Name + " " + p.Name));
              return methodInfo.Name + "(" + converted + ")";
          }
  
          private void UpdateTransactions()
          {
              // Reflection runs once per instance. allAvailableTransactions is a deferred query
              // over the cached clientMethods that yields sorted, distinct names, so each
              // overloaded name appears once. GetMethods also returns inherited public members
              // such as ToString.
              if (allAvailableTransactions == null)
              {
                  var type = typeof(EvaluationRequestClient);
                  clientMethods = type.GetMethods();
                  allAvailableTransactions = clientMethods.Select(cm => cm.Name).OrderBy(x => x).Distinct();
              }
          }
  
          private bool BreakDownExpression(string expression, int position)
          {
              updatedExpression = expression;
              updatedPosition = position;
              ConvertAllQuotesToStrings();
              string methodName = GetCurrentMethod(out int methodStartIndex, out int methodEndIndex);
              if (!allAvailableTransactions.Contains(methodName))
              {
                  return false;
              }
  
              // Skips the method name and its opening bracket, so the argument text starts right
              // after '('.
              int parameterStartIndex = methodStartIndex + methodName.Length + 1;
              // The second argument is the offset of the closing bracket from parameterStartIndex,
              // not an absolute index.
              int currentParameterIndex = GetCurrentParameterIndex(parameterStartIndex, methodEndIndex - parameterStartIndex, out int parameterCount);
              return TryGenerateOptions(methodName, parameterCount, currentParameterIndex);
          }
  
          private void ConvertAllQuotesToStrings()
          {
              int stringCount = 0;
              string positionString = string.Empty;
              var allStrings = Regex.Matches(updatedExpression, @"""(.*?)""").OfType<Match>();
              var surroundingString = allStrings.Where(m => m.Index < updatedPosition).OrderByDescending(m => m.Index).FirstOrDefault();
              if (surroundingString == null)
              {
                  return;
              }
              // Every literal becomes stringN, not only the one nearest the caret, so commas and
              // brackets inside quotes are not read as syntax later.
              updatedExpression = Regex.Replace(updatedExpression,
                  @"""(.*?)""",
                  m =>
                  {
                      string converted = string.Format(@"string{0}", stringCount++);
                      if (m.Name.EqualsOrdinal(surroundingString.Name) && m.Value.EqualsOrdinal(surroundingString.Value))
                      {
                          positionString = converted;
                      }
                      return converted;
                  }
              );
  
              // A caret inside the last literal before it jumps to that literal's placeholder.
              // Otherwise the caret shifts by the size change up to that literal's end, which
              // includes every earlier literal. Example: in Foo("abc", x) the caret at x is 11;
              // "abc" (index 4, length 5) becomes string0, which ends at 11, so the caret moves to
              // 11 - (9 - 11) = 13.
              updatedPosition = updatedPosition >= surroundingString.Index && updatedPosition <= surroundingString.Index + surroundingString.Length
                  ? updatedExpression.IndexOf(positionString, StringComparison.Ordinal)
                  : updatedPosition - (surroundingString.Index + surroundingString.Length - (updatedExpression.IndexOf(positionString, StringComparison.Ordinal) + positionString.Length));
          }
  
          private string GetCurrentMethod(out int methodStartIndex, out int methodEndIndex)
          {
              var allMethodMatches = BreakIntoMethods(updatedExpression);
              int currentMethodEnd = 0;
              Collection<int> closingBracketIndices = new Collection<int>();
              // Calls are tried from the last start backwards, and each one claims the first ')'
              // after it that a later call has not claimed. An inner call therefore takes the
              // nearer bracket. The first call whose span holds the caret wins, and a call with no
              // ')' yet runs to the end of the text. If none matches, the default pair has a null
              // name and BreakDownExpression returns false.
              var currentMethod = allMethodMatches
                  .OrderByDescending(m => m.Key)
                  .FirstOrDefault(m => {
                      int closingIndex = updatedExpression.IndexOfOrdinal(")", m.Key);
                      while (closingBracketIndices.Contains(closingIndex) && closingIndex > 0)
                      {
                          closingIndex = updatedExpression.IndexOfOrdinal(")", closingIndex + 1);
                      }
                      closingBracketIndices.Add(closingIndex);
                      if (updatedPosition >= m.Key && (updatedPosition <= closingIndex || closingIndex < 0))
                      {
                          currentMethodEnd = closingIndex < 0 ? updatedExpression.Length - 1 : closingIndex;
                          return true;
                      }
                      return false;
                  });
  
              ReplaceInternalMethods(allMethodMatches, currentMethod, currentMethodEnd);
              methodStartIndex = currentMethod.Key;
              // The end is looked up again because ReplaceInternalMethods has shortened the text,
              // so the first ')' after the start now closes the current call.
              methodEndIndex = updatedExpression.IndexOfOrdinal(")", methodStartIndex);
              methodEndIndex = methodEndIndex < 0 ? updatedExpression.Length - 1 : methodEndIndex;
              return currentMethod.Value;
          }
  
          private void ReplaceInternalMethods(Dictionary<int, string> methodDictionary, KeyValuePair<int, string> currentMethod, int currentMethodEnd)
          {
              // Calls nested inside the current one collapse to method_N. Their inner commas then
              // do not count as arguments of the current call, and the caret moves back by the
              // removed length when it lies past them. The last call is replaced first, so the
              // start indices of the earlier ones stay valid and an inner call is collapsed before
              // the call around it.
              var internalMethods = methodDictionary.Where(m => m.Key > currentMethod.Key && m.Key < currentMethodEnd).OrderByDescending(m => m.Key).ToList();
              if (internalMethods.Any())
              {
                  int internalMethodCount = 0;
                  internalMethods.ForEach(m => {
                      int closingIndex = updatedExpression.IndexOfOrdinal(")", m.Key);
                      string placeHolder = string.Format("method_{0}", internalMethodCount);
                      // Example: a nested call 12 characters long, replaced by the 8-character
                      // method_0, moves a caret at or past its ')' back by 4.
                      updatedPosition = updatedPosition >= closingIndex ? updatedPosition - (closingIndex + 1 - m.Key - placeHolder.Length) : updatedPosition;
                      updatedExpression = updatedExpression.Remove(m.Key, closingIndex + 1 - m.Key).Insert(m.Key, placeHolder);
                  });
              }
          }
  
          private Dictionary<int, string> BreakIntoMethods(string expression)
          {
              Dictionary<int, string> methodDictionary = new Dictionary<int, string>();
              // \w excludes '.', so in client.Foo( the match is Foo at the index of F. Keys are
              // unique because no two matches start at the same index.
              string matchPattern = @"(?<transaction>\w+)\(";
  
              foreach (Match methodMatch in Regex.Matches(expression, matchPattern))
              {
                  methodDictionary.Add(methodMatch.Index, methodMatch.Value.TrimEnd('('));
              }
  
              return methodDictionary;
          }
  
          private int GetCurrentParameterIndex(int startIndex, int endIndex, out int parameterCount)
          {
              string remainingString = updatedExpression.Substring(startIndex);
              int positionWithOffset = updatedPosition - startIndex;
              // Arguments are runs of non-comma characters, and runs that start after the
              // closing-bracket offset lie past the call. Example: in Foo(1, 2, 3) the runs are
              // "1", " 2" and " 3)", so a caret on the 2 gives index 1 and a count of 3.
              var parameters = Regex.Matches(remainingString, @"(?<parameter>[^,]+)").OfType<Match>().Where(m => m.Index <= endIndex).ToList();
              // The caret offset must satisfy Index <= offset < Index + Length. Otherwise, for
              // example right after a comma, IndexOf gives -1 and no parameter is highlighted.
              var currentParameter = parameters.FirstOrDefault(m => m.Index <= positionWithOffset && m.Index + m.Length > positionWithOffset);
              parameterCount = parameters.Count;
              return parameters.IndexOf(currentParameter);
          }
  
          private bool TryGenerateOptions(string transactionName, int parameterCount, int currentParameterIndex)
          {
              var matchingTransactions = clientMethods.Where(m => m.Name.EqualsOrdinal(transactionName)).ToList();
              // Overloads that can take every typed argument come first, fewest parameters first,
              // and then the shorter ones. With 2 arguments, overloads of 1, 2 and 3 parameters
              // are listed as 2, 3, 1. BreakDownExpression has already checked the name, so at
              // least one overload matches.
              var methodInfos = matchingTransactions.Where(m => m.GetParameters().Count() >= parameterCount).OrderBy(m => m.GetParameters().Count())
                  .Concat(matchingTransactions.Where(m => m.GetParameters().Count() < parameterCount).OrderBy(m => m.GetParameters().Count())).ToList();
              options = methodInfos.Select(ConvertMethodToString).ToList();
              SetCurrentParameterHighlight(methodInfos.FirstOrDefault(), currentParameterIndex);
              return true;
          }
  
          private void SetCurrentParameterHighlight(MethodInfo method, int currentParameterIndex)
          {
              var parameters = method.GetParameters();
              // Only the first listed overload is highlighted, and its "Type name" text is
              // searched in the first option. Example: index 1 of Foo(Int32 a, String b) gives
              // start 13 and end 21.
              if (currentParameterIndex >= 0 && parameters.Length > currentParameterIndex)
              {
                  System.Reflection.ParameterInfo parameter = parameters[currentParameterIndex];
                  string parameterString = parameter.ParameterType.Name + " " + parameter.Name;
                  highlightStart = options.FirstOrDefault().IndexOfOrdinal(parameterString);
                  highlightEnd = HighlightStart + parameterString.Length;
              }
          }
      }
  }
