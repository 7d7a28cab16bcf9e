/*
 * Wraps a Transaction as one line of a macro so a UI can bind to it. It can be built from a live
 * Transaction or parsed from text with a leading run of '>', an optional "@path:" context prefix
 * and a trailing comment. From text it keeps only strings at first. The Transaction getter later
 * resolves the transaction lazily from shortCommand, using either the TransactionBroker or the
 * target context. It then applies scriptable defaults and the parsed arguments. Command is rebuilt
 * on every read from levelPrefix, targetPath and ShortCommand, and setters raise change
 * notifications for every derived property that depends on them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.UI.Models
{
    /// <summary>
    /// Macro Command wraps a Transaction and provides the UI with an makes it easy
    /// for the UI to bind to it.
    /// </summary>
    public class MacroCommand : ViewModelBase, IMacroCommand
    {
        /// <summary>
        /// Set only by the string constructors. When non-null it sets defaults and property values
        /// in place of the transaction's own methods, and it makes ShortCommand rebuild its text
        /// from the transaction on every read.
        /// </summary>
        private readonly TransactionPropertyParserBase parser;

        /// <summary>
        /// The indicator found earliest in the text wins. The first entry is reported as the
        /// indicator when comment text exists but none was recorded.
        /// </summary>
        private readonly string[] commentIndicators = { "--", "//", "#" };

        /// <summary>
        /// May be null. It is filled lazily by the Transaction getter, cleared for nested commands
        /// at construction, and cleared when a new context fails validation.
        /// </summary>
        private Transaction transaction;

        private int      level;
        private string targetPath = string.Empty;
        /// <summary>
        /// Kept in step with level by the Level setter; level 2 gives "&gt;&gt; ".
        /// </summary>
        private string levelPrefix = string.Empty;

        private MacroCommandState state;

        /// <summary>
        /// Cached full text, overwritten on every read of Command. IsComment also reads it, where
        /// empty means only a comment was left after parsing.
        /// </summary>
        private string       command;
        private string       shortCommand;
        private IObjectNode  targetContext;
        private bool         skip;
        private bool         breakpoint;
        private string       errorMessage;
        private string       comment;
        private string       commentIndicator;
        private IEnumerable<IMacroParameter> parameters;
        /// <summary>
        /// Cached once non-null. If no attribute supplies a name it stays null and is looked up
        /// again on each read.
        /// </summary>
        private string transactionName;

        public MacroCommand(Transaction transaction, int level) : this(transaction, Thread.CurrentThread.ManagedThreadId, level) { }

        /// <summary>
        /// Create a macro command from a transaction.
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="threadId">threadeId is used to recover the command as a string due to lazy
        /// loading of the Command property from the Transaction</param>
        /// <param name="level">level represents the depth into the current command. If level is 0 it is
        /// considered a top level command. If level is non zero it is depth into a scenario level 1 is a direct call,
        /// level 2 is an indirect call.</param>
        public MacroCommand(Transaction transaction, int threadId, int level)
        {
            // Only stored here.
            OriginalThreadId = threadId;
            Level = level;
            
            // Top-level commands work on a copy obtained from the TransactionBroker, while nested
            // ones use the given instance.
            this.transaction = Level != 0 ? transaction : TransactionManager.TransactionBroker.Copy<Transaction>(transaction);
            
            // targetContext is assigned before TargetPath so the TargetPath setter can find a
            // context whose path already contains the new path and skip the MacroManager lookup.
            var contextAware = transaction as IContextAware;
            IsContextAware = contextAware != null;
            if (contextAware != null && contextAware.Context != null)
            {
                this.targetContext = contextAware.Context;
                TargetPath = contextAware.Context.GetPath();
            }

            // Reading Command while the transaction is still set builds and caches the text from
            // it, because shortCommand is still empty at this point.
            command = Command;
            SaveParameters();

            // Nested commands drop the transaction after caching their text, so a later read of
            // Transaction resolves a fresh one from shortCommand.
            if (Level != 0)
            {
                this.transaction = null;
            }
        }

        public MacroCommand(string command) : this(command, string.Empty) { }

        public MacroCommand(string command, TransactionPropertyParserBase parser) : this(command, string.Empty, parser) { }
        public MacroCommand(string command, string redirectedContext) : this(command, redirectedContext, null) { }

        /// <summary>
        /// Create a MacroCommand from the a command string<br/>
        /// {&gt;}+ @[\](<see cref="TransactionAttribute.ScriptedName"/>|transactionName)?: transactionName(paramName1: param1, ...)]<br/>
        /// or<br/>
        /// {&gt;}+ transactionName(paramName1: param1, ...)
        /// </summary>
        /// <param name="command">full macro command string to parse</param>
        /// <param name="redirectedContext">redirected context path to use as the base of relative paths</param>
        public MacroCommand(string command, string redirectedContext, TransactionPropertyParserBase parser)
        {
            OriginalThreadId = Thread.CurrentThread.ManagedThreadId;

            this.parser = parser;

            // The index of the last '>' in the leading run gives the nesting depth, because the
            // prefix is a run of '>' characters; for example ">> @Dev: Foo();" has its last '>' at
            // index 1, giving Level 2. With no leading '>' the result is -1, giving Level 0.
            var level = command.Length - command.TrimStart('>').Length - 1;
            Level = level < 0 ? 0 : level + 1;
            // Removes any mix of leading '>' and spaces.
            this.command = command.TrimStart('>', ' ');
            // Splits off a trailing comment at the earliest indicator. For "Foo(); # note" the
            // command becomes "Foo();", the comment "note" and the indicator "#". A line holding
            // only "-- text" leaves the command empty, which makes IsComment true.
            commentIndicators.Select(x => new {indicator = x, pos = this.command.IndexOfOrdinal(x)})
                             .Where(x=>x.pos>=0).OrderBy(x=>x.pos).Take(1).ToList()
                             .ForEach(x =>
                                     {
                                         comment = this.command.Substring(x.pos + x.indicator.Length).Trim();
                                         this.command = this.command.Substring(0, x.pos).Trim();
                                         commentIndicator = x.indicator;
                                     });
            // Defaults to the whole text and is replaced below when a context prefix is present.
            shortCommand = this.command;

            // Drops the root prefix after '@' so rooted and unrooted context paths are handled the
            // same way.
            this.command = this.command.Replace("@" + NodePath.RootPrefix, "@");

            // The command is context aware only if it starts with '@' and its first colon leaves
            // at least one character of path. For "@Dev.Sub: Foo(x: 1);" the colon is at index 8,
            // the path is "Dev.Sub" and shortCommand is "Foo(x: 1);".
            int parenColonIndex = this.command.IndexOf(':');
            IsContextAware = this.command.StartsWith("@", StringComparison.InvariantCultureIgnoreCase) && parenColonIndex > 1;
            if (IsContextAware)
            {
                shortCommand = this.command.Substring(parenColonIndex + 1).Trim();
                // The path is redirected against redirectedContext as the base for relative paths.
                // The setter then normalizes it and may look up the context.
                TargetPath   = NodePath.Redirect(this.command.Substring(1, parenColonIndex - 1), redirectedContext);
            }
        }

        public string Comment
        {
            // Never returns null.
            get { return comment ?? string.Empty; }
            set
            {
                comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }
        public string CommentIndicator
        {
            // Empty when there is no comment text, otherwise the recorded indicator or "--".
            get { return string.IsNullOrEmpty(Comment) ? string.Empty : commentIndicator ?? commentIndicators.First(); }
            set
            {
                commentIndicator = value;
                OnPropertyChanged(nameof(CommentIndicator));
            }
        }
        public int OriginalThreadId { get; private set; }

        /// <summary>
        /// when Level is zero it is considered a top level command, non-zero indicates <see cref="TargetPath"/> has
        /// been redirected. The more '&gt;' the higher the redirect level is (indirect calls)
        /// </summary>
        public int Level
        {
            get { return level; }
            set
            {
                // Skips redundant notifications. In the string constructors a computed level of 0
                // leaves levelPrefix empty.
                if (level == value)
                    return;

                level = value;

                // Command, PrefixedShortCommand and Skip all depend on level, so each of them is
                // notified.
                levelPrefix = level == 0 ?  string.Empty : new string('>', level) + " ";
                OnPropertyChanged(nameof(Command));
                OnPropertyChanged(nameof(Level));
                OnPropertyChanged(nameof(IsTopLevel));
                OnPropertyChanged(nameof(PrefixedShortCommand));
                OnPropertyChanged(nameof(Skip));
            }
        }

        [ExcludeFromCodeCoverage]
        public bool IsTopLevel => level == 0;
        /// <summary>
        /// Resolves on first use. It can still return null when shortCommand is blank, and it can
        /// throw when the name cannot be resolved.
        /// </summary>
        public Transaction Transaction
        {
            get
            {
                if (transaction == null)
                {
                    ResolveTransaction();
                }
                return transaction; 
            }
        }

        /// <summary>
        /// Macro Command in its entirety with handling of internal state.
        /// </summary>
        public string Command
        {
            get
            {
                // Rebuilt on each read. At level 1 with targetPath "Dev.Sub" and ShortCommand
                // "Foo();" this gives "> @Dev.Sub: Foo();", and without a context it gives ">
                // Foo();".
                command = !string.IsNullOrEmpty(targetPath) && IsContextAware
                          ? levelPrefix + "@" + targetPath + ": " + ShortCommand
                          : PrefixedShortCommand;
                return command;
            }
        }

        /// <summary>
        /// First part of the command go to transaction includes the transactionName and ending - excluding
        /// the context path and context prefix.
        /// </summary>
        public string ShortCommand
        {
            get
            {
                try
                {
                    // With a parser the text is always regenerated, so it reflects the
                    // transaction's current property values as "Name(named properties);". Resolve
                    // failures are logged and the cached text is returned.
                    if (string.IsNullOrEmpty(shortCommand) || parser != null)
                    {
                        if (Transaction != null)
                        {
                            shortCommand = transaction.Name                                            +
                                           "("                                                         +
                                           transaction.GetScriptableProperties(Transaction.ScriptOutputFormat.NamedProperties) +
                                           ");";
                        }
                    }
                }
                catch (Exception ex)
                {
                    TraceLogger.WriteLine("Could not resolve Transaction\n" + ex.Message);
                }
                return shortCommand;
            }
        }

        public string PrefixedShortCommand => levelPrefix + ShortCommand;

        /// <summary>
        /// True only when an indicator was found and no command text remains, as with "# note".
        /// </summary>
        public bool IsComment => !string.IsNullOrEmpty(commentIndicator) && string.IsNullOrEmpty(command);
        public string TargetPath
        {
            get { return targetPath; }
            set
            {
                // value must be non-null. "Root::System.Dev.Sub" becomes "Dev.Sub".
                targetPath = value.Replace("Root::System", string.Empty).TrimStart('.');
                // Asks MacroManager to update the context when none is set or the current
                // context's path does not contain the new path.
                if (TargetContext == null  || !TargetContext.GetPath().Contains(targetPath))
                {
                    MacroManager.UpdateTargetContext(this);
                }
                
                OnPropertyChanged(nameof(TargetPath));
                OnPropertyChanged(nameof(Command));
            }
        }

        /// <summary>
        /// For commands that are not context aware, reading this clears TargetContext through its
        /// setter and returns true. For context-aware commands it is true only once a context has
        /// been resolved.
        /// </summary>
        public bool IsTargetPathValid => IsContextAware == false ? (TargetContext = null) == null : TargetContext != null;

        public IObjectNode TargetContext
        {
            get { return targetContext; }
            internal set
            {
                if (targetContext == value)
                    return;

                targetContext = value;

                // For a ContextTransaction the command text is captured while the transaction
                // still exists. The transaction is then dropped if the new context fails
                // validation, so the next Transaction read re-resolves it against that context.
                var contextTransaction = transaction as ContextTransaction;
                if (contextTransaction != null)
                {
                    shortCommand = ShortCommand;

                    if (!contextTransaction.ValidateContext(targetContext))
                        transaction = null;
                }
                    // ReSharper disable once SuspiciousTypeConversion.Global
                var contextAwareTransactionAware = Transaction as IContextAware;
                if (contextAwareTransactionAware != null && targetContext != null)
                {
                    contextAwareTransactionAware.Context = targetContext;
                }

                OnPropertyChanged(nameof(TargetContext));
                OnPropertyChanged(nameof(IsTargetPathValid));
            }
        }

        
        public bool IsContextAware { get; }

        /// <summary>
        /// Determines if the command should be skipped when running the sequnecer.
        /// </summary>
        public bool Skip
        {
            // Comment lines and nested commands are always skipped, so the skip flag only matters
            // for top-level command lines.
            get { return IsComment || skip || level != 0; }
            set
            {
                skip = value; 
                OnPropertyChanged(nameof(Skip));
            }
        }

        public bool Breakpoint
        {
            // A breakpoint is never reported on a comment line.
            get { return !IsComment && breakpoint; }
            set
            {
                breakpoint = value;
                OnPropertyChanged(nameof(Breakpoint));
            }
        }
        public bool IsRunning => State == MacroCommandState.Running;
        public bool IsRunSuccess => State == MacroCommandState.RanWithSuccess;
        public bool IsRunError => State == MacroCommandState.RanWithError;
        public string ErrorMessage
        {
            // The stored message is kept across states but exposed only while State is
            // RanWithError.
            get { return State != MacroCommandState.RanWithError ? null : errorMessage; }
            set
            {
                errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        public MacroCommandState State
        {
            get { return state; }
            set
            {
                // Raises notifications for the three flags derived from the state.
                state = value;
                OnPropertyChanged(nameof(IsRunning));
                OnPropertyChanged(nameof(IsRunSuccess));
                OnPropertyChanged(nameof(IsRunError));
            }
        }

        #region IMacroCommand implementation

        //Explicit interface implementation = To disable intellisense for the interface implementation

        string IMacroCommand.TransactionName
        {
            get
            {
                if (transactionName == null)
                {
                    // Reads attributes from the type with proxy types stripped. A
                    // ContextNameAttribute name is assigned after ScriptedName, so it takes
                    // precedence when both are present.
                    var transactionType = Transaction.GetType().StripProxyTypes();

                    var transactionAttribute = (TransactionAttribute)Attribute.GetCustomAttribute(transactionType, typeof(TransactionAttribute), true);
                    if (!string.IsNullOrEmpty(transactionAttribute?.ScriptedName))
                    {
                        transactionName = transactionAttribute.ScriptedName;
                    }

                    var contextNameAttribute = (ContextNameAttribute)Attribute.GetCustomAttribute(transactionType, typeof(ContextNameAttribute), true);
                    if (!string.IsNullOrEmpty(contextNameAttribute?.Name))
                    {
                        transactionName = contextNameAttribute?.Name;
                    }
                }

                return transactionName;
            }
        }

        IEnumerable<IMacroParameter> IMacroCommand.Parameters
        {
            get
            {
                // Load parameters of command if not loaded yet
                if (parameters == null)
                {
                    // Loads the parameters on first access, resolving the transaction if needed.
                    ApplyTransactionArguments(true);
                }

                return parameters;
            }
        }

        string IMacroCommand.Context => FormatContextPath();

        #endregion
        public void ApplyTransactionArguments(bool saveParams)
        {
            // Resolving a missing transaction applies the arguments itself. An existing
            // transaction has its defaults reset and the arguments from shortCommand applied
            // again.
            if (transaction == null)
            {
                ResolveTransaction();
            }
            else
            {
                var transactionArguments = GetTransactionArguments();
                UpdatePropertyValues(transactionArguments);
            }

            if (saveParams)
            {
                SaveParameters();
            }
        }

        public void SaveParameters()
        {
            // Builds a snapshot of the scriptable properties ordered by ScriptOrder and then by
            // name, with positions 0, 1, 2 and so on. The query is deferred, so property values
            // are read only when Parameters is enumerated, and each read goes through the
            // Transaction getter.
            parameters = Transaction.GetType()
                                         .StripProxyTypes()
                                         .GetProperties()
                                         .Select(p => new
                                                      {
                                                          Attribute = (TransactionPropertiesAttribute)Attribute.GetCustomAttribute(p, typeof(TransactionPropertiesAttribute), true),
                                                          Property  = p
                                                      })
                                         .Where(o => o.Attribute != null && o.Attribute.IsScriptable)
                                         .OrderBy(o => o.Attribute.ScriptOrder)
                                         .ThenBy(o => o.Property.Name)
                                         .Select((o, i) => new MacroParameter(i, o.Property.Name, o.Property.PropertyType, o.Property.GetValue(Transaction)));
        }

        private void ResolveTransaction()
        {
            // If the command's code (shortCommand) is null or empty
            // then just leave it unresolved.
            // Sometimes this happens when loading custom transactions.
            if (string.IsNullOrWhiteSpace(shortCommand))
            {
                return; 
            }

            // The arguments are parsed before creation and applied after it, followed by the
            // context, so a new instance ends up with defaults, its values and the current target.
            var transactionArguments = GetTransactionArguments();

            ResolveTransactionFromCommandName();

            UpdatePropertyValues(transactionArguments);
            
            // ReSharper disable once SuspiciousTypeConversion.Global
            if (transaction is IContextAware contextAwareTransactionAware && !ReferenceEquals(contextAwareTransactionAware.Context, targetContext))
            {
                // Assigns even a null targetContext whenever it differs from the transaction's
                // current context.
                contextAwareTransactionAware.Context = targetContext;
            }
        }

        /// <summary>
        /// Format the context path as it is used in scriptable transactions
        /// </summary>
        /// <returns></returns>
        private string FormatContextPath()
        {
            if(string.IsNullOrEmpty(TargetPath))
            {
                return string.Empty;
            }

            var formattedContextPath = TargetPath.Replace(NodePath.RootPrefix, string.Empty);
            // The first path segment picks the format. Under the default branch "Dev.Sub" becomes
            // "\System\Dev\Sub", using TargetPath with dots turned into single backslashes. The
            // Scripts, Macros and VectorGenerator branches emit doubled backslashes instead, so
            // "VectorGenerator.Ch1" becomes "\VectorGenerator\\Ch1".
            switch (formattedContextPath.Split('.').FirstOrDefault())
            {
                case "Scripts":
                    return "\\" + formattedContextPath.Replace(NodePath.ScriptsNodeName, "Scripts\\\\");
                case "Macros":
                    return "\\" + formattedContextPath.Replace(NodePath.MacrosNodeName, "Macros\\\\");
                case "VectorGenerator":
                    return  "\\" + formattedContextPath.Replace(".", "\\\\");
                default:
                    return "\\System\\" + TargetPath.Replace(".", "\\");
            }
        }

        private void UpdatePropertyValues(string tranData)
        {
            // Does nothing when there is no transaction.
            if (transaction != null)
            {
                if (parser != null)
                {
                    // Defaults are applied before values so properties left out of the text
                    // revert. ProtocolHandler transactions skip this reset and keep their current
                    // values. Empty argument text applies only the defaults.
                    if (!(transaction is ProtocolHandler))
                        parser.SetScriptableDefaults(transaction);
                    if (tranData.Length > 0)
                        parser.SetScriptablePropertyValues(transaction, tranData);
                }
                else
                {
                    if (!(transaction is ProtocolHandler))
                        transaction.SetScriptableDefaults();
                    if (tranData.Length > 0)
                        transaction.SetScriptableProperties(tranData);
                }
            }
        }

        private void ResolveTransactionFromCommandName()
        {
            // The name runs up to '(' or else ';' or else to the end, so "Foo(x: 1);" gives "Foo"
            // and "Bar;" gives "Bar".
            var transactionArgsindex = shortCommand.IndexOf('(');
            if (transactionArgsindex == -1)
                transactionArgsindex = shortCommand.IndexOf(';');

            var name = transactionArgsindex == -1 ? shortCommand : shortCommand.Substring(0, transactionArgsindex);
            if (name.StartsWith("@", StringComparison.InvariantCultureIgnoreCase))
            {
                // A path that failed to resolve to a context is an error. A context that is not an
                // IContextTransactionResolver leaves the transaction unchanged.
                if (!string.IsNullOrEmpty(TargetPath) && TargetContext == null)
                {
                    throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(),
                                                              "Could not resolve context \"{0}\"".FormatInvariant(targetPath));
                }

                if (TargetContext is IContextTransactionResolver contextTransactionResolver)
                {
                    transaction = contextTransactionResolver.Resolve(name);
                }
            }
            else
            {
                try
                {
                    // Broker failures are wrapped in a resolve exception that names the
                    // transaction.
                    transaction = TransactionManager.TransactionBroker.Create<Transaction>(name);
                }
                catch(Exception exc)
                {
                    throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(),
                                                              "Could not resolve transaction {0} from the TransactionBroker".FormatInvariant(name),exc);
                }
            }
        }

        private string GetTransactionArguments()
        {
            // "Foo(x: 1, y: 2);" becomes "(x: 1, y: 2);", then "(x: 1, y: 2)" and finally "x: 1,
            // y: 2". Text with no '(' gives an empty string. The first character is always '('
            // here, so stripping the first and last characters removes the parentheses.
            var index = shortCommand.IndexOf('(');
            if (index == -1)
                return string.Empty;

            var transactionArguments = shortCommand.Substring(index).Trim();
            if (transactionArguments.EndsWithOrdinal(";"))
                transactionArguments = transactionArguments.Substring(0, transactionArguments.Length - 1);
            if (transactionArguments.EndsWithOrdinal(")"))
            {
                transactionArguments = transactionArguments.Substring(1, transactionArguments.Length - 2);
            }
            return transactionArguments;
        }

        /// <summary>
        /// An immutable snapshot of one scriptable property, with its position in script order,
        /// name, type and value.
        /// </summary>
        private class MacroParameter : IMacroParameter
        {
            public MacroParameter(int position, string name, Type type, object value)
            {
                Position = position;
                Name     = name;
                Type     = type;
                Value    = value;
            }

            #region IMacroParameter implementation
            public int    Position { get; }
            public string Name     { get; }
            public Type   Type     { get; }
            public object Value    { get; }
            #endregion
        }
    }
}
