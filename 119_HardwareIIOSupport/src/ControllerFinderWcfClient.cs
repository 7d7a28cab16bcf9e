/*
 * Forwards each controller-finder operation over a WCF channel to a remote
 * IControllerFinderService, so this class can be used wherever that interface is expected. The
 * constructors take the endpoint either from configuration by name or from an explicit binding and
 * address. After that, every method passes its request through ClientBase's Channel and returns
 * the reply as received.
 */
using System.ServiceModel;
using DortaTor.Csa.WCFServiceUtility.ServiceInterfaces;
using DortaTor.Csa.WCFServiceUtility.Messages;

namespace Hardware.IIOSupport
{
    internal class ControllerFinderWcfClient : ClientBase<IControllerFinderService>, IControllerFinderService
    {
        /// <summary>
        /// The parameterless form leaves endpoint selection to ClientBase, which reads the client
        /// endpoint for this contract from the application configuration.
        /// </summary>
        public ControllerFinderWcfClient()
        {
        }

        public ControllerFinderWcfClient(string endpointConfigurationName, string remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public ControllerFinderWcfClient(string endpointConfigurationName, EndpointAddress remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public ControllerFinderWcfClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) :
            base(binding, remoteAddress)
        {
        }

        public ConfirmActionResultResponse ConnectToControllerFinder(ConnectToControllerFinderRequest request)
        {
            // Nothing is caught here, so communication and timeout faults from the channel reach
            // the caller unchanged.
            return Channel.ConnectToControllerFinder(request);
        }

        public ControllerServiceInformationResponse ControllerServiceInfomation()
        {
            return Channel.ControllerServiceInfomation();
        }

        public void DisconnectServices()
        {
            Channel.DisconnectServices();
        }

        public SearchControllersResponse ScanControllers()
        {
            return Channel.ScanControllers();
        }

        public SearchControllersResponse SearchControllers(SearchForControllersRequest searchForControllersRequest)
        {
            return Channel.SearchControllers(searchForControllersRequest);
        }

        public ConfirmActionResultResponse TestTimeForTransfer(TestTimeForTransferRequest request)
        {
            return Channel.TestTimeForTransfer(request);
        }
    }
}
