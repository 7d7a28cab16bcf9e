using System.ServiceModel;

namespace DortaTor.Csa.Remoting.Contracts
{
    /// <summary>
    /// The WCF contract through which remote clients send text requests to the evaluation software.
    /// </summary>
    [ServiceContract]
    public interface IRemotingService
    {
        /// <summary>
        /// Processes a request and returns the response in the output format the request asks for.
        /// </summary>
        /// <param name="request">Request text.</param>
        /// <returns>Response text.</returns>
        [OperationContract]
        string ProcessRequest(string request);

        /// <summary>
        /// Processes a request and returns the response as XML.
        /// </summary>
        /// <param name="request">Request text.</param>
        /// <returns>Response XML.</returns>
        [OperationContract]
        string ProcessRequestWithXml(string request);
    }
}
