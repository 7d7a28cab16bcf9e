/*
 * Serves text commands from remoting clients, each identified by an integer key and given its own
 * RemoteClientRequestState that holds its context, parser, output format and debug flag.
 * ProcessRequest registers an unknown client on demand, lets that state pre-process the command
 * line, then offers the command to an ordered chain of processors (empty, HELP, RUN) until one
 * reports Processed. A RUN command is parsed into name, component, arguments and search path; the
 * executor then resolves a context node, creates the transaction from that context or from the
 * broker, applies context and properties, executes it and adds its result. Failures during
 * processing become error items in the response, which is rendered as text or XML. One lock
 * serializes registration and all request processing across every client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Remoting
{
    /// <summary>
    /// Contains the logic to process commands and return results for all active remoting clients.
    /// </summary>
    public sealed class RequestExecutor : IRequestExecutor
    {
        /// <summary>
        /// Guards clientStates and is held for the whole of each request, so requests from
        /// different clients never run concurrently.
        /// </summary>
        private readonly object syncObject = new object();
        private readonly ITransactionBroker transactionBroker;
        private readonly ObjectStore objectStore;
        /// <summary>
        /// Per-client state keyed by the client key; an entry exists from registration until
        /// UnregisterClient removes it.
        /// </summary>
        private readonly Dictionary<int, RemoteClientRequestState> clientStates = new Dictionary<int, RemoteClientRequestState>();
        /// <summary>
        /// Shared parser handed to every new client state at registration.
        /// </summary>
        private readonly DefaultScriptParser defaultScriptParser;

        /// <summary>
        /// Command handlers tried in list order; each returns Processed to claim the command or
        /// NotApplicable to pass it on.
        /// </summary>
        private readonly List<Func<RemoteClientRequestState, string, DebugResponseItem, Response, CommandProcessResult>>
            processors;

        /// <summary>
        /// Initializes a new instance of the RequestExecutor class.
        /// </summary>
        /// <param name="transactionBroker"> The transaction broker to use in creating transactions. </param>
        /// <param name="objectStore"> The object store to use in looking up objects. </param>
        /// <param name="parser"> The DefaultScriptParser to use in identifying request context. </param>
        public RequestExecutor(ITransactionBroker transactionBroker, ObjectStore objectStore, DefaultScriptParser parser)
        {
            this.transactionBroker = transactionBroker;
            this.objectStore = objectStore;
            this.defaultScriptParser = parser;
            // The order matters because Any stops at the first handler that returns Processed:
            // empty input is claimed before the HELP and RUN prefix checks run.
            this.processors =
                new List<Func<RemoteClientRequestState, string, DebugResponseItem, Response, CommandProcessResult>>
            {
                this.ProcessEmptyRequest,
                this.ProcessHelpRequest,
                this.ProcessRunRequest
            };
        }

        ///<summary>
        /// Constant representing "HELP"
        ///</summary>
        private const string HelpCommand = @"HELP";

        ///<summary>
        /// Constant representing "HELP RUN"
        ///</summary>
        private const string HelpRunCommand = @"HELP RUN";

        ///<summary>
        /// Constant representing "HELP RUN CONTEXT"
        ///</summary>
        private const string HelpRunContext = @"HELP RUN CONTEXT";

        ///<summary>
        /// Constant representing "RUN "
        ///</summary>
        private const string RunTransactionCommand = @"RUN ";

        /// <summary>
        /// Returns the list of keys of the active remoting clients.
        /// </summary>
        public IEnumerable<int> ClientKeys
        {
            get
            {
                lock (this.syncObject)
                {
                    // Returns a sorted copy built under the lock, so callers can enumerate it
                    // after the lock is released while clients register or leave.
                    return this.clientStates.Keys.OrderBy(k => k).ToList();
                }
            }
        }

        /// <summary>
        /// Reserve the key of the specified remoting client.
        /// </summary>
        /// <param name="clientKey"> The unique key to associate with the client. </param>
        /// <exception cref="RequestExecutorExceptionArgs"> Exception is raised if client registration fails. </exception>
        public void RegisterClient(int clientKey)
        {
            lock (this.syncObject)
            {
                if (this.clientStates.ContainsKey(clientKey))
                {
                    // A duplicate key is rejected rather than replacing the existing state, which
                    // would lose that client's context and settings.
                    throw new RequestExecutorExceptionArgs(clientKey).CreateException();
                }

                // Each client gets a fresh state built from the shared parser, object store and
                // broker.
                this.clientStates.Add(clientKey, new RemoteClientRequestState(clientKey, this.defaultScriptParser, this.objectStore, this.transactionBroker));
            }
        }

        /// <summary>
        /// Removes the given client from the service.
        /// </summary>
        /// <param name="clientKey"> the key of the client to remove. </param>
        public void UnregisterClient(int clientKey)
        {
            lock (this.syncObject)
            {
                // Removing an unknown key is a silent no-op.
                if (this.clientStates.ContainsKey(clientKey))
                {
                    this.clientStates.Remove(clientKey);
                }
            }
        }

        /// <summary>
        /// Tries to reserve the key of the specified remoting client.
        /// </summary>
        /// <param name="clientKey"> The unique key to associate with the client. </param>
        /// <returns> True if the client was registered; otherwise false. </returns>
        public bool TryRegisterClient(int clientKey)
        {
            // Only the duplicate-registration exception is turned into false; any other exception
            // from RegisterClient still propagates.
            try
            {
                RegisterClient(clientKey);
                return true;
            }
            catch (Exception<RequestExecutorExceptionArgs>)
            {
                return false;
            }
        }

        /// <summary>
        /// Processes the given request for the specified client.
        /// </summary>
        /// <param name="clientKey"> The key of the client making the request. </param>
        /// <param name="request"> The text of the request to process. </param>
        /// <returns> The-result-of-the-processed-request. </returns>
        public string ProcessRequest(int clientKey, string request)
        {
            // With forceXml false, the client's own OutputFormat decides how the response is
            // rendered.
            return this.ProcessRequest(clientKey, request, false);
        }

        /// <summary>
        /// Processes the given request for the specified client using the specified format type.
        /// </summary>
        /// <param name="clientKey"> The key of the client making the request. </param>
        /// <param name="request"> The text of the request to process. </param>
        /// <param name="forceXml"> Indicates whether to force the results in XML format. </param>
        /// <returns> The-result-of-the-processed-request. </returns>
        public string ProcessRequest(int clientKey, string request, bool forceXml)
        {
            lock (this.syncObject)
            {
                if (!this.clientStates.ContainsKey(clientKey))
                {
                    // The lock is re-entrant, so RegisterClient can take it again here; the key
                    // was just checked, so this call cannot hit the duplicate case.
                    this.RegisterClient(clientKey);
                }

                RemoteClientRequestState state = this.clientStates[clientKey];
                Response response = new Response();
                // Debug output is collected only when the client has debugging on; otherwise debug
                // is null and every debug?.AddLine call does nothing.
                DebugResponseItem debug = state.IsDebuggingEnabled ? new DebugResponseItem() : null;
                // Null or whitespace input becomes an empty string; other input is trimmed, so "
                // RUN x  " becomes "RUN x".
                string cmd = string.IsNullOrWhiteSpace(request) ? string.Empty : request.Trim();

                debug?.AddLine($"Processing request \"{cmd}\"");

                try
                {
                    // cmd is passed by reference, so the state can replace the command text before
                    // the processor chain sees it.
                    state.ProcessCommandline(ref cmd, response, debug);

                    bool canProcess = this.processors.Any(p => p(state, cmd, debug, response) == CommandProcessResult.Processed);
                    if (!canProcess)
                    {
                        // No processor claimed the command; this is caught below and reported as
                        // an InvalidRequest error item.
                        throw new RemotingException(RemotingErrorCode.InvalidRequest, $"Unrecognized command \"{cmd}\".");
                    }
                }
                catch (RemotingException err)
                {
                    // RemotingException is caught first so its own error code is kept; any other
                    // exception is reported as ProcessingError.
                    response.AddItem(new ErrorResponseItem(err.Code, err));
                }
                catch (Exception err)
                {
                    response.AddItem(new ErrorResponseItem(RemotingErrorCode.ProcessingError, err));
                }

                // The debug item is appended after any error item, so the trace is returned even
                // when processing failed.
                if (debug != null)
                {
                    response.AddItem(debug);
                }

                // forceXml overrides the client's chosen format only for this one response.
                return response.ToString(forceXml ? RequestExecutorOutput.Xml : state.OutputFormat);
            }
        }

        /// <summary>
        /// Claims an empty command without adding any result item, so the response holds at most
        /// the debug item.
        /// </summary>
        private CommandProcessResult ProcessEmptyRequest(RemoteClientRequestState state, string cmd, DebugResponseItem debug, Response response)
        {
            if (string.IsNullOrWhiteSpace(cmd))
            {
                debug?.AddLine("Ignoring empty request.");
                return CommandProcessResult.Processed;
            }

            return CommandProcessResult.NotApplicable;
        }

        private CommandProcessResult ProcessHelpRequest(RemoteClientRequestState state, string cmd, DebugResponseItem debug, Response response)
        {
            // Only the exact command HELP lists the general commands; longer HELP forms fall
            // through to the prefix check below.
            if (cmd.EqualsOrdinal(HelpCommand, true))
            {
                var contents = new[]
                {
                        "ACE remoting commands:",
                        "SET CONTEXT <path>             // Sets default context to the specified path.",
                        "GET CONTEXT                    // Gets the default context.",
                        "SET OUTPUT <text|xml>          // Sets default output format to TEXT or XML.",
                        "GET OUTPUT                     // Gets the default output format.",
                        "SET DEBUG <on|off>             // Sets debugging on or off.",
                        "GET DEBUG                      // Gets the debugging setting.",
                        "GET VERSION                    // Gets ACE version.",
                        "HELP RUN                       // Gets a list of the transactions that can be run.",
                        "HELP RUN <transaction>         // Gets help for the specified transaction.",
                        "HELP RUN CONTEXT <transaction> // Checks what context transactions are available for the selected context.",
                        "HELP RUN CONTEXT               // Checks what context transactions are available for the selected context.",
                        "RUN <transaction>              // Runs the specified transaction."
                    };

                response.AddItem(new MultiValueResultItem(contents));
                return CommandProcessResult.Processed;
            }
            else if(cmd.StartsWithOrdinal(HelpRunCommand, true))
            {
                debug?.AddLine("Processing help request.");
                // Checked first so that "HELP RUN CONTEXT adc" is treated as a context query
                // instead of a help lookup for a transaction named "CONTEXT adc".
                if (cmd.StartsWithOrdinal(HelpRunContext, true))
                {
                    if (ProcessCheckContextRequest(state, cmd) != null)
                    {
                        response.AddItem(ProcessCheckContextRequest(state, cmd));
                        return CommandProcessResult.Processed;
                    }

                    throw new RemotingException(RemotingErrorCode.ConversionResultError, "No available Context transactions for context : " + state.Context.Name + " ");
                }
                else
                {
                    IResponseItem item;
                    // Strips the 8-character prefix: "HELP RUN foo" gives " foo", trimmed to
                    // "foo".
                    string tran = cmd.Substring(HelpRunCommand.Length).Trim();

                    // With no transaction named, the reply lists every transaction name the
                    // client's parser knows.
                    if (string.IsNullOrEmpty(tran))
                    {
                        item = new MultiValueResultItem(state.Parser.TransactionNames);
                    }
                    else
                    {
                        HelpResponseItem help = state.Parser.Help(tran);

                        item = help;
                        if (help == null)
                        {
                            // The parser returns null for a name it does not know, and that is
                            // reported as MissingRequest.
                            throw new RemotingException(RemotingErrorCode.MissingRequest, $"Unknown transaction \"{tran}\".");
                        }
                    }

                    response.AddItem(item);
                    return CommandProcessResult.Processed;
                }
            }

            return CommandProcessResult.NotApplicable;
        }

        private IResponseItem ProcessCheckContextRequest(RemoteClientRequestState state, string cmd)
        {

            // Strips the 16-character prefix, so "HELP RUN CONTEXT adc" yields "adc" and the bare
            // command yields an empty name.
            string tran = cmd.Substring(HelpRunContext.Length).Trim();
            // Only a context that implements IContextTransactionResolver can list or resolve
            // context transactions; otherwise txs is null.
            IContextTransactionResolver txs = state.Context as IContextTransactionResolver;

            // With no transaction named, the reply lists what the current context offers, or
            // raises MissingRequest when the context cannot resolve transactions.
            if (string.IsNullOrEmpty(tran))
            {
                if (txs != null)
                {
                    IEnumerable<string> item = txs.AvailableTransactions();
                    return new MultiValueResultItem(item);
                }

                throw new RemotingException(RemotingErrorCode.MissingRequest, "No available context transaction for given context.");
            }

            // A named context transaction is described through the parser's Help overload that
            // takes the resolver.
            HelpResponseItem help = (state.Parser as DefaultScriptParser).Help(txs, tran);

            if (help == null)
            {
                throw new RemotingException(RemotingErrorCode.MissingRequest, " Unknown Context transaction ");
            }

            return help;
        }

        private CommandProcessResult ProcessRunRequest(RemoteClientRequestState state, string cmd, DebugResponseItem debug, Response response)
        {
            // The prefix includes a trailing space, and input is trimmed earlier, so a bare "RUN"
            // matches nothing here and ends as an unrecognized command.
            if (cmd.StartsWithOrdinal(RunTransactionCommand, true))
            {
                debug?.AddLine($"Processing run request \"{cmd}\".");
                // "RUN foo bar" loses its 4-character prefix, leaving "foo bar" for the parser.
                cmd = cmd.Substring(RunTransactionCommand.Length).Trim();
                debug?.AddLine($"Parsing scripted transaction \"{cmd}\".");

                string name, component, arguments, searchPath;
                // TryParse splits the text into transaction name, component, argument text and
                // context search path; a failed parse is reported as InvalidAccess.
                if (!state.Parser.TryParse(cmd, out name, out component, out arguments, out searchPath))
                {
                    throw new RemotingException(RemotingErrorCode.InvalidAccess, $"Bad transaction information in \"{cmd}\".");
                }

                debug?.AddLine($"Transaction name \"{name}\".");
                debug?.AddLine($"Transaction component is \"{component}\".");
                debug?.AddLine($"Transaction data is \"{arguments}\".");
                debug?.AddLine($"Transaction context \"{searchPath}\".");

                IObjectNode context;
                try
                {
                    // An empty search path, or one that forms a remoting path when prefixed with
                    // "@", is resolved against the client's current context (an empty path has no
                    // segments, so the context itself is used). Any other path is looked up in the
                    // object store, and a missing entry raises InvalidOperationException.
                    context = NodePath.IsRemotingPath("@" + searchPath) || string.IsNullOrEmpty(searchPath) ? state.Context.GetRelativeNode(searchPath) : this.objectStore.TryGetObject(searchPath, out context) ? context : throw new InvalidOperationException($"\"{searchPath}\" is not a valid path.");
                }
                catch (Exception err)
                {
                    // Every context resolution failure, including a bad relative path, reaches the
                    // client as ConversionResultError with the original as inner exception.
                    throw new RemotingException(RemotingErrorCode.ConversionResultError, $"Could not resolve context {searchPath}", err);
                }

                Transaction tran;
                debug?.AddLine("Creating transaction.");
                // Names beginning with "@" are context transactions resolved by the context node;
                // other names are created by the broker from the parsed component.
                if (name.StartsWithOrdinal("@", true))
                {
                    try
                    {
                        if (context is IContextTransactionResolver txs)
                        {
                            tran = txs.Resolve(name);
                            if (tran is DeviceSequenceTransaction device)
                            {
                                // Transactions resolved as device sequences get their scriptable
                                // defaults applied before any arguments are set.
                                tran.SetScriptableDefaults();
                            }
                        }
                        else
                        {
                            // This exception is caught by the handler below and rewrapped, so the
                            // client sees ProcessingError with this MissingRequest as inner
                            // exception.
                            throw new RemotingException(RemotingErrorCode.MissingRequest, $"Could not resolve transaction \"{name}\" for current context.");
                        }
                    }
                    catch (Exception err)
                    {
                        throw new RemotingException(RemotingErrorCode.ProcessingError, $"Error creating transaction \"{name}\".", err);
                    }
                }
                else
                {
                    try
                    {
                        tran = this.transactionBroker.Create<Transaction>(component);
                    }
                    catch (Exception<FactoryExceptionArgs>)
                    {
                        throw new RemotingException(RemotingErrorCode.MissingRequest, $"Could not find a transaction named \"{name}\".");
                    }
                    catch (Exception err)
                    {
                        throw new RemotingException(RemotingErrorCode.ProcessingError, $"Error creating transaction \"{name}\".", err);
                    }
                }

                try
                {
                    // Only IContextAware transactions receive the resolved context; for others the
                    // resolved node is not used.
                    if (tran is IContextAware contextAware)
                    {
                        debug?.AddLine($"Setting transaction context.");
                        contextAware.Context = context;
                    }
                }
                catch (Exception err)
                {
                    throw new RemotingException(RemotingErrorCode.ConversionResultError, "Could not set context for the transaction.", err);
                }

                try
                {
                    // The arguments are applied after the context is set; empty argument text
                    // leaves the transaction's current property values unchanged.
                    if (!string.IsNullOrEmpty(arguments))
                    {
                        debug?.AddLine("Setting scriptable transaction properties.");
                        tran.SetScriptableProperties(arguments);
                    }
                }
                catch (Exception err)
                {
                    throw new RemotingException(RemotingErrorCode.InvalidAccess, "Error setting transaction value(s).", err);
                }

                debug?.AddLine("Invoking transaction.");
                // Execution failures are not thrown here; they are read back from HasException and
                // ErrorCause.
                TransactionManager.ExecuteTransaction(tran);

                // On failure the debug trace records the transaction's context path, its current
                // scriptable properties and the full error, while the client error carries only
                // the error message as ResultUndefined.
                if (tran.HasException)
                {
                    debug?.AddLine("Error innvoking transaction.");
                    debug?.AddLine($"Context: {(tran is IContextAware ctx ? ctx.Context?.GetPath() : null) ?? "None"}");
                    debug?.AddLine($"Arguments: {tran.GetScriptableProperties()}");
                    debug?.AddLine(tran.ErrorCause.ToString());
                    throw new RemotingException(RemotingErrorCode.ResultUndefined, tran.ErrorCause.Message);
                }

                // Transactions that produce a serializable result return it; all others yield a
                // fixed success message.
                if (tran is ISerializableResultTransaction serializableResult)
                {
                    response.AddItem(serializableResult.GetResult());
                }
                else
                {
                    response.AddItem(new SingleValueResultItem("Transaction ran successfully."));
                }

                return CommandProcessResult.Processed;
            }

            return CommandProcessResult.NotApplicable;
        }

        /// <summary>
        /// Processed ends the processor chain for the current request; NotApplicable passes the
        /// command to the next processor.
        /// </summary>
        private enum CommandProcessResult
        {
            Processed,
            NotApplicable
        }
    }
}
