using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Hardware
{
    /// <summary>
    /// The handler manager that is to be used for any controller that has need to coordinate between generic Core interfaces
    /// and a specific controller.
    /// </summary>

    public class ProtocolHandlerManager : IProtocolHandlerManager, IDisposable
    {
        /// <summary>
        /// Creates handlers by the name "prefix.handlerName".
        /// </summary>
        private readonly ITransactionBroker broker;
        private readonly string handlerPrefix;
        private readonly List<string> availableHandlers;
        private IController controller;
        private bool disposed = false;


        /// <summary>
        /// Constructor
        /// </summary>
        public ProtocolHandlerManager( IController controller, string handlerPrefix, ITransactionBroker broker, params string[] handlerNames )
        {
            ExceptionHelpers.AssertParameterNotNull( controller, "controller" );
            ExceptionHelpers.AssertStringNotNullOrEmpty( handlerPrefix, "handlerPrefix" );
            ExceptionHelpers.AssertParameterNotNull( broker, "broker" );

            this.controller = controller;
            // Subscribed so the manager can let go of the controller when its attachment is
            // removed. Dispose unsubscribes.
            this.controller.AttachmentStateChanged += this.HandleAttachmentStateChanged;

            this.handlerPrefix = handlerPrefix;
            this.broker = broker;
            this.availableHandlers = new List<string>( handlerNames );
        }


        /// <summary>
        /// The controller that is hosting this Protocol Handler Manager
        /// </summary>
        protected IController Controller
        {
            get
            {
                if ( controller == null )
                {
                    throw new InvalidOperationException( "The Controller is not attached, this handler manager is defunct" );
                }

                return controller;
            }
        }


        /// <summary>
        /// The prefix to reject the driver protocol name.
        /// </summary>
        protected string HandlerPrefix
        {
            get
            {
                return ( handlerPrefix );
            }
        }


        /// <summary>
        /// Generic function to get a controller handler based on some protocol type.
        /// </summary>
        /// <param name="handlerName">The name of the handler to retrieve.</param>
        /// <param name="source">The protocol connector source that has the remote connection info.</param>
        /// <returns>A protocol handler for the indicated type.</returns>
        public virtual ProtocolHandler GetHandler( string handlerName, IEvalConnector source )
        {
            ProtocolHandler handler = null;

            if ( String.IsNullOrEmpty( handlerName ) )
            {
                throw new ArgumentException( "The handler name must be specified for this method!" );
            }

            if ( this.IsHandlerSupported( handlerName, source ) )
            {
                handler = broker.Create<ProtocolHandler>( this.handlerPrefix + "." + handlerName );
                // Controller throws if the attachment was removed, even after the support check
                // passed.
                handler.Init( this.Controller, source );
            }
            else
            {
                throw new Exception<ProtocolExceptionArgs>( new ProtocolExceptionArgs(), String.Format( "Handler {0} is not supported!", handlerName ) );
            }
            return ( handler );
        }


        /// <summary>
        /// Generic function to get a controller handler based on some protocol type, without causing exceptions when a handler doesn't exist
        /// or cannot be created.
        /// </summary>
        /// <param name="handlerName">The name of the handler to retrieve.</param>
        /// <param name="source">The protocol connector source that has the remote connection info.</param>
        /// <param name="handler">An output parameter that will contain a valid reference only if the return result is true; otherwise contains a null value.</param>
        public virtual bool TryGetHandler( string handlerName, IEvalConnector source, out ProtocolHandler handler )
        {
            handler = null;
            // Checks the field directly, so a detached manager returns false instead of throwing.
            if ( IsHandlerSupported( handlerName, source ) && ( this.controller != null ) )
            {
                try
                {
                    handler = broker.Create<ProtocolHandler>( this.handlerPrefix + "." + handlerName );
                    handler.Init( this.Controller, source );
                }
                catch
                {
                    handler = null;
                }
            }
            return ( handler != null );
        }
        

        /// <summary>
        /// Base definition of whether a type of handler is supported or not.
        /// </summary>
        /// <param name="handlerName">Name of the handler to test.</param>
        /// <param name="source">The protocol connector source that has the remote connection info.</param>
        public virtual bool IsHandlerSupported( string handlerName, IEvalConnector source )
        {
            // Case-insensitive match against the names given to the constructor. The source
            // argument is ignored here.
            return ( this.availableHandlers.Contains( handlerName, StringComparer.InvariantCultureIgnoreCase ) );
        }


        /// <summary>
        /// IDisposable implementation
        /// </summary>
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }


        protected virtual void Dispose( bool disposing )
        {
            try
            {
                if ( disposing == true )
                {
                    // Unsubscribes only once. The attachment-removed handler may already have
                    // unsubscribed and cleared the controller.
                    if ( ( this.disposed == false ) && ( this.controller != null ) )
                    {
                        this.controller.AttachmentStateChanged -= this.HandleAttachmentStateChanged;
                    }
                }
            }
            finally
            {
                // Runs in finally, so the manager is defunct even if unsubscribing throws.
                this.controller = null;
                this.disposed = true;
            }
        }


        private void HandleAttachmentStateChanged( object sender, AttachmentEventArgs e )
        {
            if( e.EventState == Enumerations.ControllerAttachmentState.Detached )
            {
                // After this, Controller throws and TryGetHandler returns false.
                this.controller.AttachmentStateChanged -= this.HandleAttachmentStateChanged;
                this.controller = null;
            }
        }
    }
}
