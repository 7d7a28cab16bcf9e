using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using DortaTor.Csa.Remoting.Contracts;
using DortaTor.Csa.Remoting.Loader;

namespace DortaTor.Csa.Remoting.Clients
{
    /// <summary>
    /// An exception to indicate that an error occurred when specifying an operation on the device that
    /// isn't generally supported.
    /// </summary>
    [Serializable]
    public class AceOperationException : InvalidOperationException
    {
        /// <summary>Instantiates a new instance of the <see cref="AceOperationException"/> class.</summary>
        /// <param name="message">Message that describes the error.</param>
        public AceOperationException(string message)
            : base(message)
        {
        }

        /// <summary>Instantiates a new instance of the <see cref="AceOperationException"/> class.</summary>
        /// <param name="message">Message that describes the error.</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception. If the <paramref name="innerException"/> parameter is not a null
        /// reference, the current exception is raised in a catch block that handles the inner exception.
        /// </param>
        public AceOperationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>Instantiates a new instance of the <see cref="AceOperationException"/> class.</summary>
        public AceOperationException()
        {
        }

        /// <summary>Used to deserialize an instance of the <see cref="AceOperationException"/> class.</summary>
        /// <param name="serializationInfo">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="streamingContext">The StreamingContext that contains contextual information about the source or destination.</param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        protected AceOperationException(System.Runtime.Serialization.SerializationInfo serializationInfo, System.Runtime.Serialization.StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }

    /// <summary>
    /// Base class that manages instances of a <see cref="RequestClient"/> request objects to communicate
    /// with an instance of the Connectivity Engineer. The <see cref="RequestClient"/> instances are
    /// used to send requests to the ACE and can also be used to set the context and output format when
    /// used with the <see cref="ClientManager"/>.
    /// </summary>
    /// <remarks>
    /// Use the static <see cref="Create()"/> method to create an instance if this class and the use
    /// the <see cref="CreateRequestClient(string)"/> to create an instance of the <see cref="RequestClient"/>
    /// that will be used to communicate with the ACE server.
    /// 
    /// This class is intended to be used with the context of a using() block.
    /// </remarks>
    public abstract class ClientManager : IDisposable
    {
        private readonly List<RequestClient> clients = new List<RequestClient>();
        private EventHandler unloadHandler;

        protected abstract RequestClient DoCreateRequestClient(int port, string host);
        protected abstract RequestClient DoCreateRequestClient(int port, string host, int connectionTimeout, int sendTimeout, int receiveTimeout);

        /// <summary>
        /// Creates an instance of the <see cref="ClientManager"/>. Use the <see cref="RequestClient"/> to
        /// create an instance that can be used to communicate with the server. The derived <see cref="RequestClient"/>
        /// instances are managed by this object and are closed/released when the <see cref="ClientManager"/>
        /// instance is disposed.
        /// </summary>
        /// <returns>Manager instance to manager remote ACE clients.</returns>
        public static ClientManager Create()
        {
            // The 1000 ms argument is passed on, but Create(int) does not read it.
            return Create(1000);
        }

        /// <summary>
        /// Creates an instance of the <see cref="ClientManager"/>. Use the <see cref="RequestClient"/> to
        /// create an instance that can be used to communicate with the server. The derived <see cref="RequestClient"/>
        /// instances are managed by this object and are closed/released when the <see cref="ClientManager"/>
        /// instance is disposed.
        /// </summary>
        /// <param name="socketPersistMillis">Socket persist duration in milliseconds; currently unused.</param>
        /// <returns>Manager instance to manager remote ACE clients.</returns>
        public static ClientManager Create(int socketPersistMillis)
        {
            ClientManager manager = new RemotingClientManager();
            // The handler keeps the manager reachable until it is disposed or the AppDomain unloads,
            // and disposes it then if the caller has not. Dispose removes the handler again. A
            // repeated Dispose is harmless, because the client list is cleared after the first call.
            manager.unloadHandler = (sender, args) => manager.Dispose();
            AppDomain.CurrentDomain.DomainUnload += manager.unloadHandler;
            return manager;
        }

        /// <summary>
        /// Create a client to communicate with an ACE server using a formatted addressing. Specify the port
        /// using a positive integer if connecting to 'localhost' or specify the host address and port separate
        /// by a colon (eg 10.30.15.17:1234). IPv6 addresses are not supported.
        /// </summary>
        /// 
        /// <remarks>
        /// Optionally, connection, send, and receive timeouts can be specified by separating the timevalues
        /// with semi-colons (eg 2000;2000;5000).
        /// </remarks>
        /// 
        /// <param name="address">Address to create a request client for. (ie "8500", "10.30.15.17:8500 2000;2000;5000"</param>
        /// <returns>Instance of the <see cref="RequestClient"/> that can be used to communicate with an ACE server.</returns>
        public RequestClient CreateRequestClient(string address)
        {
            if (string.IsNullOrEmpty(address))
                throw new ArgumentException("No address host specified.");

            address = address.Trim();

            // See if the address is just a port number (ie local server host)
            if (int.TryParse(address, out int localPort))
                return CreateRequestClient(localPort);

            string[] splits = address.Split(new[] { ' ' }, 2);
            if (splits.Length < 1 || !Uri.TryCreate($"net.tcp://{splits[0]}", UriKind.Absolute, out Uri uri))
                throw new ArgumentException("Address is not valid, specify port number for a local host or host:port for a remote host.");

            // See if there's just an IP/HOST address, go ahead and use the default timeout values
            if (splits.Length == 1)
                return CreateRequestClient(uri.Port, uri.Host);

            // Splitting into at most 3 parts means any extra ';' stays in the third value, so
            // int.TryParse rejects that value.
            string[] timeouts = splits[1].Split(new[] { ';' }, 3);
            if (timeouts.Length < 3)
                throw new ArgumentException("All timeouts must be specified in this order connectionTimeout;sendTimeout;receiveTimeout");

            // These starting values never survive. TryParse overwrites each one, and the method
            // throws if any of them fails to parse.
            int connectionTimeout = 2000, sendTimeout = 2000, receiveTimeout = 30000;
            if (!int.TryParse(timeouts[0], out connectionTimeout) || !int.TryParse(timeouts[1], out sendTimeout) || !int.TryParse(timeouts[2], out receiveTimeout))
                throw new ArgumentException("Invalid timeouts specified");

            return CreateRequestClient(uri.Port, uri.Host, connectionTimeout, sendTimeout, receiveTimeout);
        }

        /// <summary>Create a client to communicate with the specified server.</summary>
        /// <param name="port">Port that the TCP/WCF server is listening on.</param>
        /// <param name="host">Host address.</param>
        /// <returns>An instance of a <see cref="RequestClient"/> that can be user to communicated with an ACE server.</returns>
        public RequestClient CreateRequestClient(int port, string host)
        {
            // A null client from the derived factory is returned to the caller but not tracked, so
            // it is not disposed with the manager.
            var client = DoCreateRequestClient(port, host);
            if (client != null)
                clients.Add(client);

            return client;
        }

        /// <summary>
        /// Create a client to communicate with the specified server using specific timeout parameters.
        /// </summary>
        /// <param name="port">Port that the TCP/WCF server is listening on.</param>
        /// <param name="host">Host address.</param>
        /// <param name="connectionTimeout">Timeout in milliseconds for a connection to the server.</param>
        /// <param name="sendTimeout">Timeout in milliseconds for a send to the server.</param>
        /// <param name="receiveTimeout">Timeout in milliseconds for a receive from the server.</param>
        /// <returns>An instance of a <see cref="RequestClient"/> that can be user to communicated with an ACE server.</returns>
        public RequestClient CreateRequestClient(int port, string host, int connectionTimeout, int sendTimeout, int receiveTimeout)
        {
            var client = DoCreateRequestClient(port, host, connectionTimeout, sendTimeout, receiveTimeout);
            if (client != null)
                clients.Add(client);

            return client;
        }

        /// <summary>Creates a client to communicate on the specific port using an 'localhost' for the host address.</summary>
        /// <param name="port">Port that the TCP/WCF server is listening on.</param>
        /// <returns>An instance of a <see cref="RequestClient"/> that can be user to communicated with an ACE server.</returns>
        public RequestClient CreateRequestClient(int port)
        {
            return CreateRequestClient(port, "localhost");
        }

        /// <summary>
        /// Dispose pattern implementation to cleanup resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The derived types should override this method to cleanup resources. Ensure that base
        /// is called first in the override.
        /// </summary>
        /// <param name="disposing">Indicates that the Dispose was explictly called.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each tracked client is disposed once, and then the list is cleared so a second
                // Dispose does nothing.
                clients.ForEach(x => x.Dispose());
                clients.Clear();
                AppDomain.CurrentDomain.DomainUnload -= unloadHandler;
            }
        }
    }

    /// <summary>
    /// Concrete implementation of the <see cref="ClientManager"/> class.
    /// </summary>
    internal sealed class RemotingClientManager : ClientManager
    {
        #region ClientManager Overrides

        /// <summary>
        /// Create a client to communicate with the specified server.
        /// </summary>
        /// <param name="host">Host address.</param>
        /// <param name="port">Port that the TCP/WCF server is listening on.</param>
        /// <returns>An instance of a <see cref="RequestClient"/> that can be user to communicated with an ACE server.</returns>
        protected override RequestClient DoCreateRequestClient(int port, string host)
        {
            if (string.IsNullOrEmpty(host))
                throw new ArgumentException("Host is required.", "host");
            // Port 0 is accepted here, because only negative values and values above 65535 are
            // rejected.
            if (port < 0 || port > UInt16.MaxValue)
                throw new ArgumentException("Port number is out of range.", "port");

            // The default timeouts are 60 s to connect and 10 min each to send and receive. These
            // are passed in milliseconds.
            return new RemotingRequestClient($"net.tcp://{host.Trim()}:{port}", 60000, 600000, 600000);
        }

        /// <summary>
        /// Create a client to communicate with the specified server.
        /// </summary>
        /// <param name="port">Port that the TCP/WCF server is listening on.</param>
        /// <param name="host">Host address.</param>
        /// <param name="connectionTimeout">Timeout in milliseconds for a connection to the server.</param>
        /// <param name="sendTimeout">Timeout in milliseconds for a send to the server.</param>
        /// <param name="receiveTimeout">Timeout in milliseconds for a receive from the server.</param>
        /// <returns>An instance of a <see cref="RequestClient"/> that can be user to communicated with an ACE server.</returns>
        protected override RequestClient DoCreateRequestClient(int port, string host, int connectionTimeout, int sendTimeout, int receiveTimeout)
        {
            if (string.IsNullOrEmpty(host))
                throw new ArgumentException("Host is required.", "host");
            if (port < 0 || port > UInt16.MaxValue)
                throw new ArgumentException("Port number is out of range.", "port");
            // Zero or negative timeouts are rejected because they are turned into WCF TimeSpan
            // limits.
            if (connectionTimeout <= 0 || sendTimeout <= 0 || receiveTimeout <= 0)
                throw new ArgumentException("Timeouts must be greater than 0.");

            return new RemotingRequestClient($"net.tcp://{host.Trim()}:{port}", connectionTimeout, sendTimeout, receiveTimeout);
        }

        #endregion
    }

    /// <summary>
    /// Concrete implementation of the <see cref="RequestClient"/> that uses the WCF interface.
    /// </summary>
    internal sealed class RemotingRequestClient : RequestClient
    {
        private readonly string address;
        private readonly NetTcpBinding tcpBinding;
        private RemotingServiceClient client;
        private readonly object syncObj = new object();

        internal RemotingRequestClient(string address, int connectionTimeout = 60000, int sendTimeout = 600000, int receiveTimeout = 600000)
        {
            this.address = address;
            ConnectionTimeout = connectionTimeout;
            SendTimeout = sendTimeout;
            ReceiveTimeout = receiveTimeout;

            // Open and Close share the connection timeout. MaxStringContentLength is raised to
            // int.MaxValue so that large text replies are not cut off by the reader quota.
            tcpBinding = new NetTcpBinding
            {
                OpenTimeout = new TimeSpan(0, 0, 0, 0, ConnectionTimeout),
                CloseTimeout = new TimeSpan(0, 0, 0, 0, ConnectionTimeout),
                SendTimeout = new TimeSpan(0, 0, 0, 0, SendTimeout),
                ReceiveTimeout = new TimeSpan(0, 0, 0, 0, ReceiveTimeout),
                ReaderQuotas = new XmlDictionaryReaderQuotas { MaxStringContentLength = int.MaxValue }
            };

            client = new RemotingServiceClient(tcpBinding, new EndpointAddress(address));
            // The channel is opened eagerly, so an unreachable server makes the constructor throw.
            // That exception is not wrapped as a RemotingException.
            try
            {
                client.Open();
            }
            catch
            {
                client.Abort();
                throw;
            }
        }

        #region C-tor & Overrides

        /// <summary>
        /// Calls the SendRequest method of the WCF client to process the request and return the response
        /// as a string.
        /// </summary>
        /// <param name="request">Request text.</param>
        /// <param name="forceXml">Force an Xml response.</param>
        /// <returns>Response from the server.</returns>
        protected override string DoSendReceive(string request, bool forceXml)
        {
            // The lock serialises the fault check, the client replacement and the call itself.
            // Without it, two threads could both replace the client, or one could call a client
            // that another thread is aborting.
            lock (syncObj)
            {
                // A faulted WCF channel cannot be reopened. It has to be aborted and replaced with
                // a new client on the same binding and address before the next call can succeed.
                if (client.State == CommunicationState.Faulted)
                {
                    client.Abort();
                    client = new RemotingServiceClient(tcpBinding, new EndpointAddress(address));
                }

                // A replaced client starts in the Created state and must be opened here. Opening a
                // faulted client would throw.
                if (client.State != CommunicationState.Opened)
                {
                    client.Open();
                }

                return forceXml ? client.ProcessRequestWithXml(request): client.ProcessRequest(request);
            }
        }

        /// <summary>
        /// Cleanup nested disposable resources.
        /// </summary>
        /// <param name="disposing">Indicates whether or not the object was explicitly disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // The base Dispose does nothing. It is called first only to follow the pattern
            // described on ClientManager.Dispose.
            base.Dispose(disposing);

            if (disposing)
            {
                if (client == null)
                    return;

                try
                {
                    // Close can throw on a faulted channel or when it times out. Abort then tears
                    // down the channel without waiting.
                    client.Close();
                }
                catch
                {
                    client.Abort();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Client that communicates with a WCF service using the <see cref="IRemotingService"/> interface.
    /// </summary>
    internal class RemotingServiceClient : ClientBase<IRemotingService>, IRemotingService
    {
        #region C-tor and Overrides
        /// <summary>
        /// Default constructor
        /// </summary>
        public RemotingServiceClient()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="endpointConfigurationName">Endpoint configuration name.</param>
        /// <param name="remoteAddress">Endpoint address.</param>
        public RemotingServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="endpointConfigurationName">Endpoint configuration name.</param>
        /// <param name="remoteAddress">Endpoint address.</param>
        public RemotingServiceClient(string endpointConfigurationName, EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="binding">Binding.</param>
        /// <param name="remoteAddress">Endpoint address.</param>
        public RemotingServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Send the request to remote WCF server to process the request using the <see cref="IRemotingService"/> interface.
        /// </summary>
        /// <param name="request">Request text.</param>
        /// <returns>Response text.</returns>
        public string ProcessRequest(string request)
        {
            return Channel.ProcessRequest(request);
        }

        /// <summary>
        /// Send the request to remote WCF server to process the request using the <see cref="IRemotingService"/> interface.
        /// </summary>
        /// <param name="request">Request text.</param>
        /// <returns>Response text.</returns>
        public string ProcessRequestWithXml(string request)
        {
            return Channel.ProcessRequestWithXml(request);
        }

        #endregion
    }

    /// <summary>
    /// Defines an object that will be used to send requests to the evaluation software and
    /// handle returning those results to the callers.
    /// </summary>
    public abstract class RequestClient : Evaluation.Remoting.EvaluationRequestClient, IDisposable
    {
        protected abstract string DoSendReceive(string request, bool forceXml);

        #region Get/Set Context

        /// <summary>Get or sets the context object (ie "Root::Application::C23456").</summary>
        public override string ContextPath
        {
            get
            {
                // Callers that read .Result.Value will throw a NullReferenceException if the reply
                // has no Result element. That exception is raised outside SendRequest, so it is
                // not wrapped. The 11 skipped characters are the length of "Context is ".
                string response = SendRequest("GET CONTEXT /OUTPUT=XML").Result.Value;
                response = response.StartsWith("Context is ", StringComparison.OrdinalIgnoreCase)
                    ? response.Substring(11).Trim()
                    : response;

                return response;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("value", "Context path cannot be null.");

                Send("SET CONTEXT " + value.Trim());
            }
        }

        /// <summary>Get or sets the expected output format for responses.</summary>
        /// <remarks>This setting can override the endpoint settings.</remarks>
        public override RequestExecutorOutput OutputFormat
        {
            get
            {
                string response = SendRequest("GET OUTPUT /OUTPUT=XML").Result.Value;
                // 17 is the length of "Output format is ". If the remainder does not match an enum
                // name, Enum.Parse throws and the getter falls back to Text.
                response = response.StartsWith("Output format is ", StringComparison.OrdinalIgnoreCase)
                    ? response.Substring(17).Trim()
                    : response;

                try
                {
                    return (RequestExecutorOutput)Enum.Parse(typeof(RequestExecutorOutput), response);
                }
                catch
                {
                    return RequestExecutorOutput.Text;
                }
            }
            set
            {
                Send("SET OUTPUT " + value.ToString());
            }
        }

        /// <summary>Enables debugging on the calls.</summary>
        public override bool DebuggingEnabled
        {
            get
            {
                // The server answers "Debugging is ON" or "Debugging is OFF"; any other reply reads as false.
                return SendRequest("GET DEBUG /OUTPUT=XML").Result.Value.Equals("debugging is on", StringComparison.OrdinalIgnoreCase);
            }
            set
            {
                Send("SET DEBUG " + (value ? "ON" : "OFF"));
            }
        }

        #endregion

        #region IEvaluationRequestClient Members
        public override int ConnectionTimeout { get; set; } = 2000;
        public override int SendTimeout { get; set; } = 2000;
        public override int ReceiveTimeout { get; set; } = 30000;

        public override string Run(string request)
        {
            // A null or empty request is passed to Send as null, which makes Send throw
            // ArgumentNullException for the "request" parameter.
            return Send(string.IsNullOrEmpty(request) ? null : "RUN " + request);
        }

        public override string Run(string context, string request)
        {
            if (string.IsNullOrWhiteSpace(context))
                throw new ArgumentException("Context must not be null or empty.", "context");

            // A context that already starts with "@" or "Root::" is sent unchanged. Anything else
            // gets an "@" prefix, so "C23456" becomes "@C23456".
            context = context.StartsWith("@") || context.StartsWith("Root::")
                ? context
                : "@" + context;

            // The server command has the form "RUN @C23456: request".
            return Send(string.IsNullOrEmpty(request) ? null : "RUN " + context + ": " + request);
        }

        public override Loader.RemotingResponse RunForResponse(string request)
        {
            // Because of this check, request is never empty below, so the null branch of the
            // conditional cannot be reached.
            if (string.IsNullOrEmpty(request))
                throw new ArgumentNullException("request", "Request cannot be null.");

            return SendRequest(string.IsNullOrEmpty(request) ? null : "RUN " + request, true);
        }

        /// <summary>
        /// Send a text command to the server to be executed and return the results as string text.
        /// </summary>
        /// <param name="request">Request message.</param>
        /// <returns>Server Handler object in string format or empty string.</returns>
        /// <exception cref="Contracts.RemotingRequestInvalidException"/>
        public string Send(string request)
        {
            if (string.IsNullOrEmpty(request))
                throw new ArgumentNullException("request", "Request cannot be null.");

            RemotingResponse response = SendRequest(request, true);
            // The first non-null part wins, in this order: plain text, single result, multiple
            // results, XML result. Any other parts of the same response are ignored.
            if (response.Text?.Value != null)
                return response.Text.Value;

            if (response.Result != null)
                return response.Result.SerializeToXmlString();

            if (response.Results != null)
                return response.Results.SerializeToXmlString();

            if (response.XmlResult != null)
                return response.XmlResult.SerializeToXmlString();

            // A reply with none of these parts, for example only Debug or Help, gives an empty
            // string.
            return string.Empty;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
        #endregion

        private Loader.RemotingResponse SendRequest(string request, bool forceXml = false)
        {
            try
            {
                string responseText = DoSendReceive(request, forceXml);
                // An empty reply is mapped to a response where Text, Result and Results are all
                // present but empty. Callers that read .Result.Value, such as the property
                // getters, then get an empty string instead of a NullReferenceException.
                if (string.IsNullOrEmpty(responseText))
                {
                    return new Loader.RemotingResponse
                    {
                        Text = new RemotingResponseText { Value = string.Empty },
                        Result = new SingleValueResultResponse { Value = string.Empty },
                        Results = new MultiValueResultResponse()
                    };
                }

                // Ensure the service didn't return an error
                Loader.RemotingResponse response = responseText.DeserializeFromXmlString<Loader.RemotingResponse>();
                // Server-side errors arrive as a normal XML reply and are turned into an
                // AceOperationException. The catch filter below lets that exception through
                // unwrapped.
                if (response.Error != null)
                    throw CreateExceptionFromError(response.Error);

                return response;
            }
            catch (Exception exception) when (!(exception is System.Runtime.Remoting.RemotingException || exception is AceOperationException))
            {
                // Every failure not already a RemotingException or AceOperationException is
                // wrapped here, including transport faults, XML deserialization errors and
                // ArgumentNullException from Send. The original exception's full type name is kept
                // in Data["ExceptionType"] and the code is always CommunicationFailed.
                throw new System.Runtime.Remoting.RemotingException("Communication with ACE failed.", exception)
                { Data = { { "Code", RemotingErrorCode.CommunicationFailed.ToString() }, { "ExceptionType", exception.GetType().FullName } } };
            }
        }

        private AceOperationException CreateExceptionFromError(Loader.ErrorResponse errorResponse)
        {
            // Build the stack of errors so we can convert to the proper exception 
            var stack = new Stack<Loader.ErrorResponse>();
            // The walk starts at the nested error, not at errorResponse itself, because the
            // outermost error becomes the AceOperationException's own message and code below.
            Loader.ErrorResponse error = errorResponse.Error;
            while (error != null)
            {
                stack.Push(error);
                error = error.Error;
            }

            System.Exception inner = null;
            // Errors are pushed outermost first and popped innermost first, so each new Exception
            // wraps the deeper one. For a chain A -> B -> C, this gives AceOperationException(A)
            // with inner B, and B's inner is C.
            while (stack.Count > 0)
            {
                error = stack.Pop();
                inner = new System.Exception(error.Message, inner);
                // Data.Add throws on a duplicate key, but each Exception here is new, so "Code" is
                // only added once per instance.
                inner.Data.Add("Code", error.Code);
            }
            return new AceOperationException(errorResponse.Message, inner)
            { Data = { { "Code", errorResponse.Code } } };
        }
    }

    /// <summary>
    /// Concrete implementation of the <see cref="ClientManager"/> class.
    /// </summary>
    internal sealed class TestClientManager : ClientManager
    {
        /// <summary>
        /// Create a client to communicate with the specified server.
        /// </summary>
        /// <param name="port">Port that the TCP/WCF server is listening on.</param>
        /// <param name="ipAddress">Host address.</param>
        /// <returns>An instance of a <see cref="RequestClient"/> that can be user to communicated with an ACE server.</returns>
        protected override RequestClient DoCreateRequestClient(int port, string ipAddress)
        {
            return new TestRequestClient();
        }

        /// <summary>
        /// Create a client to communicate with the specified server.
        /// </summary>
        /// <param name="port">Port that the TCP/WCF server is listening on.</param>
        /// <param name="host">Host address.</param>
        /// <param name="connectionTimeout">Timeout in milliseconds for a connection to the server.</param>
        /// <param name="sendTimeout">Timeout in milliseconds for a send to the server.</param>
        /// <param name="receiveTimeout">Timeout in milliseconds for a receive from the server.</param>
        /// <returns>An instance of a <see cref="RequestClient"/> that can be user to communicated with an ACE server.</returns>
        protected override RequestClient DoCreateRequestClient(int port, string host, int connectionTimeout, int sendTimeout, int receiveTimeout)
        {
            return new TestRequestClient();
        }
    }

    /// <summary>
    /// Test implementation of the <see cref="RequestClient"/> that echoes the request back.
    /// </summary>
    internal sealed class TestRequestClient : RequestClient
    {
        protected sealed override string DoSendReceive(string request, bool forceXml)
        {
            // The echoed text is not XML, so SendRequest's deserialization fails and every call
            // through this client ends in a CommunicationFailed RemotingException.
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "Request received: {0}", request);
        }
    }

    /// <summary>
    /// Represents a timeout occurring
    /// </summary>
    public class TimeoutException : System.Exception
    {
        public TimeoutException(string message) : base(message) { }
        public TimeoutException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
