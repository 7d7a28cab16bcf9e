namespace DortaTor.Peitho
{
    using System.Net;
    using DortaTor.Hermes;

    /// <summary>
    /// Holds the connection settings; each property setter rejects null, so a null field here only
    /// comes from the parameterless constructor, TrackParentValues, or the constructor that takes
    /// the other of endpoint and transport.
    /// </summary>
    public abstract class ExecutionContextBase
    {
        private IPEndPoint ipEndPoint;
        private int? timeout_ms;
        private IErrorHandler errorHandler;
        private IErrorRetriever errorRetriever;
        private ILogger logger;
        private IHermesTransport transport;
        private HermesBufferManager bufferManager;

        internal ExecutionContextBase(IPEndPoint ipEndPoint)
        {
            ipEndPoint.AssertNotNull(nameof(ipEndPoint) + " in " + nameof(ExecutionContextBase) + " constructor");
            this.ipEndPoint = ipEndPoint;
            this.SetDefaults();
        }

        internal ExecutionContextBase(IHermesTransport transport)
        {
            transport.AssertNotNull(nameof(transport) + " in " + nameof(ExecutionContextBase) + " constructor");
            this.transport = transport;
            this.SetDefaults();
        }

        private void SetDefaults()
        {
            // Default timeout of 10000 ms, that is 10 seconds.
            this.timeout_ms = 10000;
            this.errorHandler = new ServerExceptionThrower();
            this.errorRetriever = new ServerExceptionCreator();
            this.logger = new EmptyLogger();
            // The buffer sizes that the null transports are built with.
            this.bufferManager = new HermesBufferManager(1024u, 1073741824u, 60);
        }

        internal ExecutionContextBase(ExecutionContextBase copyFrom)
        {
            copyFrom.AssertNotNull(nameof(copyFrom) + " in " + nameof(ExecutionContextBase) + " constructor");
            // Copies the field, not the property, so a child's inherited endpoint is not captured.
            this.ipEndPoint = copyFrom.ipEndPoint;
            // Uses the properties, so inherited values are resolved and copied at this moment.
            this.timeout_ms = copyFrom.Timeout_ms;
            this.errorHandler = copyFrom.ErrorHandler;
            this.errorRetriever = copyFrom.ErrorRetriever;
            this.logger = copyFrom.Logger;
            this.transport = copyFrom.Transport;
            this.bufferManager = copyFrom.BufferManager;
        }

        internal ExecutionContextBase()
        {

        }

        public virtual IPEndPoint IPEndPoint
        {
            get
            {
                return this.ipEndPoint;
            }

            set
            {
                value.AssertNotNull(nameof(this.IPEndPoint));
                this.ipEndPoint = value;
            }
        }

        public virtual int? Timeout_ms
        {
            get
            {
                return this.timeout_ms;
            }

            set
            {
                value.AssertNotNull(nameof(this.Timeout_ms));
                this.timeout_ms = value;
            }
        }

        public virtual IErrorHandler ErrorHandler
        {
            get
            {
                return this.errorHandler;
            }

            set
            {
                value.AssertNotNull(nameof(this.ErrorHandler));
                this.errorHandler = value;
            }
        }

        public virtual IErrorRetriever ErrorRetriever
        {
            get
            {
                return this.errorRetriever;
            }

            set
            {
                value.AssertNotNull(nameof(this.ErrorRetriever));
                this.errorRetriever = value;
            }
        }

        public virtual ILogger Logger
        {
            get
            {
                return this.logger;
            }

            set
            {
                value.AssertNotNull(nameof(this.Logger));
                this.logger = value;
            }
        }

        /// <summary>
        /// The transport that the feature sets send their calls over.
        /// </summary>
        public virtual IHermesTransport Transport
        {
            get
            {
                return this.transport;
            }

            set
            {
                value.AssertNotNull(nameof(this.Transport));
                this.transport = value;
            }
        }

        /// <summary>
        /// Gives each feature set's client its buffer.
        /// </summary>
        public virtual HermesBufferManager BufferManager
        {
            get
            {
                return this.bufferManager;
            }

            set
            {
                value.AssertNotNull(nameof(this.BufferManager));
                this.bufferManager = value;
            }
        }

        public abstract bool IsRoot { get; }

        /// <summary>
        /// Sets all values that would otherwise be stored in a parent instance to null.
        /// This has no effect on a root execution context.
        /// </summary>
        public void TrackParentValues()
        {
            // Clearing the fields makes a child's getters fall back to its parent.
            if(!this.IsRoot)
            {
                this.ipEndPoint = null;
                this.timeout_ms = null;
                this.errorHandler = null;
                this.errorRetriever = null;
                this.logger = null;
                this.transport = null;
                this.bufferManager = null;
            }
        }

        /// <summary>
        /// Zero means success; any other code goes to the retriever, and the resulting exception
        /// goes to the handler.
        /// </summary>
        protected void HandleServerResult(int result)
        {
            if (result != 0)
            {
                // With no handler or retriever set, the error is silently dropped.
                this.ErrorHandler?.HandleError(this.ErrorRetriever?.RetrieveException(result, this));
            }
        }

    }
}
