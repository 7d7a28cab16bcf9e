/*
 * Acts as an IRequestExecutor that tracks registered client keys and answers each request with a
 * message echoing the key and the request, without executing anything.
 */
namespace DortaTor.Csa.Remoting.Servers
{
    using System.Collections.Generic;

    /// <summary>
    /// Simple request executor for debugging and testing
    /// </summary>
    public sealed class TestRequestExecutor : IRequestExecutor
    {
        /// <summary>
        /// The keys are the registered client keys, and every value is an empty string.
        /// </summary>
        private readonly Dictionary<int, string> clientContextPaths = new Dictionary<int, string>();

        public RequestExecutorOutput OutputFormat { get; set; }

        public bool IsDebuggingEnabled { get; set; }

        public IEnumerable<int> ClientKeys
        {
            get
            {
                // Returns the dictionary's live key collection, so later register and unregister
                // calls show through it.
                return this.clientContextPaths.Keys;
            }
        }

        public void RegisterClient(int clientKey)
        {
            // Dictionary.Add throws ArgumentException if the key is already registered.
            this.clientContextPaths.Add(clientKey, string.Empty);
        }

        public bool TryRegisterClient(int clientKey)
        {
            this.clientContextPaths.Add(clientKey, string.Empty);

            // This line is reached only when Add succeeded.
            return true;
        }

        public void UnregisterClient(int clientKey)
        {
            // Removing a key that was never registered does nothing.
            this.clientContextPaths.Remove(clientKey);
        }

        public string ProcessRequest(int clientKey, string request)
        {
            return this.ProcessRequest(clientKey, request, false);
        }

        public string ProcessRequest(int clientKey, string request, bool forceXml)
        {
            // A registered key gets the echo message with its key and request filled in. Any other
            // key gets the fixed invalid-key text.
            return this.clientContextPaths.ContainsKey(clientKey) ? "Request received! Client key = {0}, request = {1}".FormatCurrent(clientKey, request) : "Invalid client key!";
        }
    }
}
