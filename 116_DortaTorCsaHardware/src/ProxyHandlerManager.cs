using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;

namespace DortaTor.Csa.Hardware
{
    /// <summary>
    /// Implementation proxy for protocol manager that uses a controller proxy.
    /// </summary>
    internal sealed class ProxyHandlerManager : IProtocolHandlerManager
    {
        private ControllerProxy proxy;


        /// <summary>
        /// Constructor
        /// </summary>
        public ProxyHandlerManager( ControllerProxy proxy )
        {
            this.proxy = proxy;
        }


        /// <summary>
        /// Fetches the REAL controller's IProtocolHandlerManager.
        /// </summary>
        private IProtocolHandlerManager RealHandlerManager
        {
            get
            {
                // Throws if the proxy has no real controller. Callers check AttachmentState first.
                return ( proxy.RealController.ProtocolHandlerManager );
            }
        }


        /// <summary>
        /// Generic function to get a controller handler based on some protocol type.
        /// </summary>
        /// <param name="handlerName">The name of the handler to retrieve.</param>
        /// <param name="source">The protocol connector source that has the remote connection info.</param>
        /// <returns>A protocol handler for the indicated type.</returns>
        public ProtocolHandler GetHandler( string handlerName, IEvalConnector source )
        {
            ProtocolHandler handler = null;

            if ( proxy.AttachmentState == ControllerAttachmentState.Attached )
            {
                handler = RealHandlerManager.GetHandler( handlerName, source );
                // Re-initialises with the proxy as controller, so the handler locks and reports
                // through the proxy and not the real controller.
                handler.Init( proxy, source );
            }
            else
            {
                throw new Exception<ProtocolExceptionArgs>( new ProtocolExceptionArgs(), "Controller is not attached, the protocol handler could not be retrieved!" );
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
        public bool TryGetHandler( string handlerName, IEvalConnector source, out ProtocolHandler handler )
        {
            handler = null;
            // The short-circuit skips the real manager when the proxy is detached, leaving handler
            // null.
            if (( proxy.AttachmentState == ControllerAttachmentState.Attached ) && RealHandlerManager.TryGetHandler( handlerName, source, out handler ))
            {
                handler.Init( proxy, source );
            }
            return ( handler != null );
        }


        /// <summary>
        /// Base definition of whether a type of handler is supported or not.
        /// </summary>
        /// <param name="handlerName">Name of the handler to test.</param>
        /// <param name="source">The protocol connector source that has the remote connection info.</param>
        public bool IsHandlerSupported( string handlerName, IEvalConnector source )
        {
            return ( ( proxy.AttachmentState == ControllerAttachmentState.Attached ) && RealHandlerManager.IsHandlerSupported( handlerName, source ) );
        }
    }
}
