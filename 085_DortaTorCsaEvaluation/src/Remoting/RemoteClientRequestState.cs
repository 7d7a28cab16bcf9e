/*
 * Keeps one remote client's session state: its current object context, and an output format and
 * debug flag that each exist as a lasting default and a per-request value. ProcessCommandline
 * first resets the per-request values to the defaults. It then removes switches such as
 * "/OUTPUT=XML" from the command and applies them for this request only. Finally it handles a
 * whole "get NAME" command or a "set NAME value" prefix, and empties the command when one matched.
 * SET changes both the default and the per-request value, so the change lasts into later requests.
 * Any command text that matches nothing is passed back through the ref argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Remoting
{
    public class RemoteClientRequestState
    {
        private static readonly Dictionary<string, Action<RemoteClientRequestState, Response, DebugResponseItem>> GetProcessors = CreateGetProcessors();

        /// <summary>
        /// Switch keys are searched anywhere in the command. Each one sets only a per-request
        /// value, which the next ApplyDefaults call undoes.
        /// </summary>
        private static readonly Dictionary<string, Action<RemoteClientRequestState>> CommandSwitchProcessors = CreateCommandSwitchProcessors();

        /// <summary>
        /// These are built per instance because the CONTEXT handler uses this instance's
        /// transactionBroker and store.
        /// </summary>
        private readonly Dictionary<string, Action<string, RemoteClientRequestState, Response, DebugResponseItem>> setProcessors;

        /// <summary>
        /// Root of the tree that held the first context. The Context getter falls back to it when
        /// the current node has been detached.
        /// </summary>
        private readonly IObjectNode baseContext;

        private ITransactionBroker transactionBroker;

        /// <summary>
        /// Only the ObjectStore constructor assigns this. SET CONTEXT uses it to look up paths that
        /// are not remoting paths.
        /// </summary>
        private ObjectStore store;

        private IObjectNode context;

        public RemoteClientRequestState(int key, IScriptParser parser, IObjectNode context, ITransactionBroker transactionBroker)
        {
            context.AssertNotNull(nameof(context));
            parser.AssertNotNull(nameof(parser));
            transactionBroker.AssertNotNull(nameof(transactionBroker));
            this.Key = key;
            this.Parser = parser;
            this.Context = context;
            this.baseContext = context.GetRelativeNode("\\");
            this.DefaultOutputFormat = RequestExecutorOutput.Text;
            this.transactionBroker = transactionBroker;
            // Built last, after transactionBroker is assigned, because these lambdas capture this
            // instance.
            this.setProcessors = this.CreateSetProcessors();
        }

        public RemoteClientRequestState(int key, IScriptParser parser, ObjectStore store, ITransactionBroker transactionBroker)
            : this(key, parser, store.RootNode, transactionBroker)
        {
            store.AssertNotNull(nameof(store));
            this.store = store;
        }

        public int Key { get; private set; }

        public IScriptParser Parser { get; internal set; }

        public IObjectNode Context
        {
            get
            {
                // Context needs to be rescoped when context object leaves object tree => no parent => not root
                if (this.context.Parent == null && this.context.IsRootNode() == false)
                {
                    this.context = this.baseContext;
                }

                return this.context;
            }

            private set
            {
                this.context = value;
            }
        }

        /// <summary>
        /// Only SET OUTPUT changes this default. GET OUTPUT reports it, and ApplyDefaults copies it
        /// into OutputFormat.
        /// </summary>
        public RequestExecutorOutput DefaultOutputFormat { get; internal set; }

        public bool DefaultIsDebuggingEnabled { get; internal set; }

        /// <summary>
        /// Per-request value. A switch in the current command can override it until the next
        /// ApplyDefaults.
        /// </summary>
        public RequestExecutorOutput OutputFormat { get; private set; }

        public bool IsDebuggingEnabled { get; private set; }

        public void ProcessCommandline(ref string command, Response response, DebugResponseItem debug)
        {
            if (string.IsNullOrEmpty(command))
            {
                // Returns before ApplyDefaults, so the per-request values keep whatever the
                // previous command set.
                return;
            }

            // Resetting before switches are read stops one request's switch from carrying over
            // into the next.
            this.ApplyDefaults();

            foreach (var sw in CommandSwitchProcessors)
            {
                debug?.AddLine($"Looking for commandline switch\"{sw.Key}\".");
                var index = command.IndexOfOrdinal(sw.Key, true);
                if (index >= 0)
                {
                    debug?.AddLine($"Applying switch \"{sw.Key}\".");
                    // Only the first occurrence of each switch is removed. For example,
                    // "/OUTPUT=XML get context" becomes "get context".
                    command = command.Remove(index, sw.Key.Length).Trim();
                    sw.Value(this);
                    debug?.AddLine($"Switch \"{sw.Key}\" was applied.");
                }
            }

            var cmd = command.Trim();

            // The whole command must equal "get NAME", so "get context now" matches nothing. After
            // the first match the command is emptied to mark it as handled.
            foreach (var p in GetProcessors.Where(p => cmd.EqualsOrdinal("get " + p.Key, true)))
            {
                debug?.AddLine($"Processing GET {p.Key}");
                p.Value(this, response, debug);
                command = string.Empty;
                return;
            }

            foreach (var p in this.setProcessors.Where(p => cmd.StartsWithOrdinal("set " + p.Key, true)))
            {
                // Removes "set " plus the key, then trims. For "set output xml", the first 10
                // characters are removed, leaving "xml". No separator is required, so "set
                // outputxml" also gives "xml". A bare "set debug" passes an empty value, which the
                // handler rejects.
                var value = cmd.Remove(0, Math.Min(cmd.Length, p.Key.Length + 4)).Trim();
                debug?.AddLine($"Processing SET {p.Key} = {value}");
                p.Value(value, this, response, debug);
                command = string.Empty;
                return;
            }
        }

        public void ApplyDefaults()
        {
            this.OutputFormat = this.DefaultOutputFormat;
            this.IsDebuggingEnabled = this.DefaultIsDebuggingEnabled;
        }

        private static Dictionary<string, Action<RemoteClientRequestState>> CreateCommandSwitchProcessors()
        {
            return new Dictionary<string, Action<RemoteClientRequestState>>()
            {
                { "/OUTPUT=TEXT", x => x.OutputFormat = RequestExecutorOutput.Text },
                { "/OUTPUT=XML", x => x.OutputFormat = RequestExecutorOutput.Xml },
                { "/DEBUG=ON", x => x.IsDebuggingEnabled = true },
                { "/DEBUG=OFF", x => x.IsDebuggingEnabled = false },
            };
        }

        private static Dictionary<string, Action<RemoteClientRequestState, Response, DebugResponseItem>> CreateGetProcessors()
        {
            return new Dictionary<string, Action<RemoteClientRequestState, Response, DebugResponseItem>>()
            {
                {
                    "CONTEXT",
                    (state, response, debug) =>
                    {
                        // Reading Context here may first rescope a detached context to the tree
                        // root.
                        response.AddItem(new SingleValueResultItem("Context is " + state.Context.GetScriptingPath()));
                    }
                },
                {
                    "OUTPUT",
                    (state, response, debug) =>
                    {
                        // Reports the default, not the per-request value, so "/OUTPUT=XML get
                        // output" still shows the lasting setting.
                        response.AddItem(new SingleValueResultItem("Output format is " + state.DefaultOutputFormat.ToString().ToUpper()));
                    }
                },
                {
                    "DEBUG", (state, response, debug) =>
                        {
                            var debugStatus = state.DefaultIsDebuggingEnabled ? "ON" : "OFF";
                            response.AddItem(new SingleValueResultItem("Debugging is " + debugStatus));
                        }
                },
                {
                    "VERSION",
                    (state, response, debug) =>
                    {
                        response.AddItem(new SingleValueResultItem("ACE version is " + RuntimeEnvironment.CurrentApplicationVersion.ToString()));
                    }
                }
            };
        }

        private Dictionary<string, Action<string, RemoteClientRequestState, Response, DebugResponseItem>> CreateSetProcessors()
        {
            return new Dictionary<string, Action<string, RemoteClientRequestState, Response, DebugResponseItem>>()
            {
                {
                    "CONTEXT",
                    (s, state, response, debug) =>
                    {
                        try
                        {
                            // Handle numeric index choice from multiple choice prompt...
                            if (int.TryParse(s, out int index))
                            {
                                var getDevices = this.transactionBroker.Create(StandardTransactionId.GetDevices);
                                // The lookup is the executor's own step, not the user's: silent, it stays
                                // out of a macro being recorded.
                                getDevices.IsSilent = true;
                                getDevices.Command.Execute(null);
                                s = ((ITransactionResult<IEnumerable<string>>)getDevices).Result.ElementAt(index).ParseContext().Trim();
                            }

                            // The "@" prefix is added only for this check. The unprefixed text is
                            // what gets resolved relative to the current context.
                            if (NodePath.IsRemotingPath(s.StartsWithOrdinal("@") ? s : "@" + s))
                            {
                                state.Context = state.Context.GetRelativeNode(s);
                            }
                            else
                            {
                                // Text that is not a remoting path must name an object the store
                                // holds, or it is rejected.
                                if (!this.store.TryGetObject(s, out var node))
                                {
                                    throw new InvalidOperationException($"\"{s}\" is not a valid path.");
                                }

                                state.Context = node;
                            }

                            response.AddItem(new SingleValueResultItem("Context set to " + state.Context.GetScriptingPath()));
                        }
                        catch (Exception e)
                        {
                            // Every failure, including a bad index, a failed lookup or a broker
                            // error, becomes ContextNotFound with the original exception kept as
                            // the inner exception.
                            throw new RemotingException(RemotingErrorCode.ContextNotFound, $"Error setting context to \"{s}\".", e);
                        }
                    }
                },
                {
                    "OUTPUT",
                    (s, state, response, debug) =>
                    {
                        if (s.EqualsOrdinal("XML", true))
                        {
                            // The chained assignment updates the default and this request's value
                            // together.
                            state.DefaultOutputFormat = state.OutputFormat = RequestExecutorOutput.Xml;
                        }
                        else if (s.EqualsOrdinal("TEXT", true))
                        {
                            state.DefaultOutputFormat = state.OutputFormat = RequestExecutorOutput.Text;
                        }
                        else
                        {
                            // Any other value throws before anything changes, so both format
                            // values stay as they were.
                            throw new RemotingException(RemotingErrorCode.InvalidInputValue, $"Invalid output format \"{s}\" specified.  Value must be TEXT or XML.");
                        }

                        response.AddItem(new SingleValueResultItem("Output format set to " + state.DefaultOutputFormat.ToString().ToUpper()));
                    }
                },
                {
                    "DEBUG",
                    (s, state, response, debug) =>
                    {
                        if (s.EqualsOrdinal("on", true))
                        {
                            // As with OUTPUT, both the lasting default and this request's flag
                            // change.
                            state.DefaultIsDebuggingEnabled = state.IsDebuggingEnabled = true;
                        }
                        else if (s.EqualsOrdinal("off", true))
                        {
                            state.DefaultIsDebuggingEnabled = state.IsDebuggingEnabled = false;
                        }
                        else
                        {
                            throw new RemotingException(RemotingErrorCode.InvalidInputValue, $"Invalid debug value \"{s}\".");
                        }

                        var debugStatus = state.DefaultIsDebuggingEnabled ? "ON" : "OFF";
                        response.AddItem(new SingleValueResultItem("Debugging set to " + debugStatus));
                    }
                }
            };
        }
    }
}
