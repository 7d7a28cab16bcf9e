namespace DortaTor.Csa.Hardware.Infrastructure 
{
	using DortaTor.Csa.Evaluation;

	/// <summary>
	/// Represents a device which can set/reset <see cref="ProtocolHandler"/> instances and
	/// make them accessible to a client object.
	/// </summary>
	public interface IProtocolHandlerManager
	{
		/// <summary>
		/// Gets an instance of valid <see cref="ProtocolHandler"/> with matching 
		/// <see cref="StreamName"/> property.
		/// </summary>
		/// <param name="handlerName">Handler name to match.</param>
		/// <param name="source">The <see cref="IEvalConnector"/> requesting the handler.</param>
		/// <returns>Matching <see cref="ProtocolHandler"/> or null.</returns>
		ProtocolHandler GetHandler(string handlerName, IEvalConnector source);

		/// <summary>
		/// Gets an instance of valid <see cref="ProtocolHandler"/> with matching 
		/// <see cref="StreamName"/> property.
		/// </summary>
		/// <param name="handlerName">Handler name to match.</param>
		/// <param name="source">The <see cref="IEvalConnector"/> requesting the handler.</param>
		/// <param name="handler">The matching handler or null.</param>
		/// <returns><c>true</c> if the handler is found, otherwise <c>false</c>.</returns>
		bool TryGetHandler(string handlerName, IEvalConnector source, out ProtocolHandler handler);

		/// <summary>
		/// Determines if a handler instance is supported by the specified connector instance.
		/// </summary>
		/// <param name="handlerName">Handler name to look for.</param>
		/// <param name="source">The <see cref="IEvalConnector"/> requesting the service.</param>
		/// <returns><c>true</c> if the specific handler is supported by this instance, otherwise <c>false</c>.</returns>
		bool IsHandlerSupported(string handlerName, IEvalConnector source);
	}
}
