using System.Collections.Generic;

namespace DortaTor.Csa.Remoting
{
    /// <summary>
    /// Handler for scripts that are transmitted to Coherent Solution using HTTP and Tcp remoting.
    /// </summary>
    public interface IRequestExecutor
    {
        /// <summary>
        /// Keys of the clients registered so far; a request from any other key can be refused with
        /// ClientNotRegistered.
        /// </summary>
        IEnumerable<int> ClientKeys { get; }
        void RegisterClient(int clientKey);
        void UnregisterClient(int clientKey);
        /// <summary>
        /// Non-throwing form of RegisterClient; returns false, for example, when the key is already
        /// taken.
        /// </summary>
        bool TryRegisterClient(int clientKey);

        /// <summary>
        /// Sends a request
        /// </summary>
        /// <param name="clientKey">A random number identifying which client is requesting a send/receive operation.</param>
        /// <param name="request">The request string.</param>
        string ProcessRequest(int clientKey, string request);
        /// <summary>
        /// forceXml returns the response as XML whatever output format is otherwise in force.
        /// </summary>
        string ProcessRequest(int clientKey, string request, bool forceXml);
    }
}
