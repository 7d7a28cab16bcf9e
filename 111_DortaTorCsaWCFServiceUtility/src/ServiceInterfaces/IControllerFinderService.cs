/*
 * WCF service contract for finding controllers. Its operations connect to a finder by name, scan
 * for controllers or search for listed ones, time a byte transfer, report the service name and
 * endpoint, and disconnect.
 */
using DortaTor.Csa.WCFServiceUtility.Messages;
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.ServiceInterfaces
{
    [ServiceContract]
    public interface IControllerFinderService
    {
        [OperationContract]
        ConfirmActionResultResponse ConnectToControllerFinder(ConnectToControllerFinderRequest request);

        [OperationContract]
        SearchControllersResponse ScanControllers();

        [OperationContract]
        SearchControllersResponse SearchControllers(SearchForControllersRequest searchForControllersRequest);

        [OperationContract]
        ConfirmActionResultResponse TestTimeForTransfer(TestTimeForTransferRequest request);
                
        [OperationContract]
        ControllerServiceInformationResponse ControllerServiceInfomation();

        /// <summary>
        /// This is still a request-reply operation despite the void return, because IsOneWay is not
        /// set.
        /// </summary>
        [OperationContract]
        void DisconnectServices();
    }
}
