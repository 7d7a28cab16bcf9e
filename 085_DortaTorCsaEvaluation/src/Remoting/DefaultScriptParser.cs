/*
 * Parses script commands into a transaction name, optional path and argument data, and resolves
 * names against a catalogue of scriptable transactions found by reflection over loaded assemblies.
 * The catalogue is built on first access of TransactionInfo and cached in a field, so assemblies
 * loaded afterwards are not scanned. Help and TryParse look a name up by scripted name first, then
 * by component name, both ignoring case. The resolver overload of Help instead asks a context
 * resolver and builds a fresh TransactionInfo for the resolved transaction.
 */
namespace DortaTor.Csa.Evaluation.Remoting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Remoting;
    using DortaTor.Csa.Transactions;

    public class DefaultScriptParser : IScriptParser
    {
        private const String AnalogPackageIdentifier = "DortaTor.";

        private List<TransactionInfo> transactionInfo;

        public IEnumerable<string> TransactionNames
        {
            // Distinct uses default string equality, so names that differ only in case are both
            // listed.
            get { return this.TransactionInfo.Select(t => t.ScriptedName).Distinct().OrderBy(n => n); }
        }

        public List<TransactionInfo> TransactionInfo
        {
            get
            {
                if (this.transactionInfo == null)
                {
                    // Only assemblies whose full name starts with the package prefix or with
                    // "Support.Transactions", ignoring case, are scanned.
                    var analogAssemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.StartsWithOrdinal(AnalogPackageIdentifier, true) || a.FullName.StartsWithOrdinal("Support.Transactions", true));
                    
                    this.GetTransactionInfo(analogAssemblies);

                    // Log duplicates
                    this.transactionInfo.GroupBy(x => x.ScriptedName.ToLowerInvariant()).Where(x => x.Count() > 1).ToList()
                        .ForEach(x =>
                        {
                            // Duplicates are only logged; lookups use FirstOrDefault and take
                            // whichever entry comes first in assembly and type order.
                            TraceLogger.WriteLine("There are {0} transactions using ScriptedName \"{1}\"", x.Count(), x.Key);
                        });
                }

                return this.transactionInfo;
            }
        }

        public HelpResponseItem Help(String transactionName)
        {
            transactionName = transactionName ?? string.Empty;

            // A scripted-name match wins even when another entry's component name equals the
            // input.
            TransactionInfo info = this.TransactionInfo.FirstOrDefault(t => t.ScriptedName.EqualsOrdinal(transactionName, true))
                ?? this.TransactionInfo.FirstOrDefault(t => t.ComponentName.EqualsOrdinal(transactionName, true));

            if (info == null)
            {
                return null;
            }

            return info.GetHelp();
        }

        public HelpResponseItem Help(IContextTransactionResolver resolver, String transactionName)
        {
            TransactionInfo info = null;
            transactionName = transactionName ?? string.Empty;

            Transaction tran;

            if (resolver.TryResolve(transactionName, out tran))
            {
                var tranType = tran.GetType().StripProxyTypes();

                // Device sequence transactions get their sequence id and the name without leading
                // '@' as the fallback scripted name, e.g. "@Seq1" gives "Seq1".
                if (tran is Devices.Sequences.DeviceSequenceTransaction sTran)
                {                    
                    info = new TransactionInfo(tranType, sTran.SequenceId, transactionName.TrimStart('@'));
                }
                else
                {
                    info = new TransactionInfo(tranType);
                }
            }
            // Null when the resolver cannot resolve the name.
            return info?.GetHelp();
        }

        public Boolean TryParse(String command, out String transactionName, out String transactionComponentName, out String transactionData, out String transactionPath)
        {
            // A null command throws here.
            command = command.Trim();
            transactionData = string.Empty;
            transactionPath = string.Empty;

            var index = -1;
            if (NodePath.IsPath(command))
            {
                index = command.IndexOfOrdinal(":");
                // The first character is skipped, so "/a/b:Foo" gives colon index 4, path "a/b"
                // and command "Foo".
                if (index > 1)
                {
                    transactionPath = command.Substring(1, index - 1).Trim();
                    command = command.Remove(0, index + 1).Trim();
                }
            }

            transactionName = command;

            var delimiterSearch = command.Length - 1;

            // The earliest delimiter wins because delimiterSearch shrinks: "Foo(1, 2)" splits at
            // '(' (3), not the space (6), giving name "Foo" and data "1, 2" once the closing
            // parenthesis is removed.
            foreach (var d in "( \t".ToCharArray())
            {
                index = command.IndexOf(d);
                // A delimiter at position 0 or at the last character is ignored, so "Foo(" stays a
                // bare name.
                if ((index > 0) && (delimiterSearch > index))
                {
                    delimiterSearch = index;
                    transactionName = command.Substring(0, index).Trim();

                    var data = command.Substring(index + 1).Trim().Trim(';');
                    data = (d == '(' && data.EndsWithOrdinal(")") && data.Length > 0 ? data.Remove(data.Length - 1) : data);
                    // For "Foo ()", the later space split leaves data "()", which means no
                    // arguments.
                    if (data.EqualsOrdinal("()"))
                    {
                        data = string.Empty;
                    }

                    transactionData = data;
                }
            }

            // Names starting with '@' are contexts and are returned without lookup.
            if (!transactionName.StartsWithOrdinal("@", true))
            {
                var name = transactionName;

                var info = this.TransactionInfo.FirstOrDefault(t => t.ScriptedName.EqualsOrdinal(name, true))
                    ?? this.TransactionInfo.FirstOrDefault(t => t.ComponentName.EqualsOrdinal(name, true));

                if (info != null)
                {
                    // The typed form is replaced by the canonical scripted name, so a
                    // component-name or different-case match is normalized.
                    transactionName = info.ScriptedName;
                    transactionComponentName = info.ComponentName;

                    return true;
                }
                else
                {
                    transactionComponentName = string.Empty;
                    // On false, transactionName and transactionData still hold the parsed text.
                    return false;
                }
            }
            else // It's a context, we're done parsing
            {
                transactionComponentName = string.Empty;
                return true;
            }
        }

        private void GetTransactionInfo(IEnumerable<System.Reflection.Assembly> analogAssemblies)
        {
            // The catalogue keeps public, concrete types deriving from Transaction but not
            // ContextTransaction, and only those whose TransactionInfo is scriptable.
            this.transactionInfo = analogAssemblies
                .SelectMany(a =>
                {
                    try
                    {
                        // When GetTypes throws, the whole assembly is logged and skipped.
                        return a.GetTypes();
                    }
                    catch (Exception ex)
                    {
                        TraceLogger.WriteLine("Error in GetTypes Method from assembly " + a.FullName + ". " + ex.Message);
                        return Array.Empty<Type>();
                    }
                })
                .Where(t => t.IsPublic && !t.IsAbstract && typeof(Transaction).IsAssignableFrom(t) && !typeof(ContextTransaction).IsAssignableFrom(t))
                .Select(t => new TransactionInfo(t))
                .Where(t => t.IsScriptable).ToList();
        }

        static readonly Regex PathRegex = new Regex(@"^\@\\\bSystem\b\\");
    }
}
