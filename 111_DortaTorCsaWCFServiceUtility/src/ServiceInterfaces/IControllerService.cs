/*
 * WCF service contract for working with controllers, where each request names its controller by
 * identifier. It gets a controller's device and channel description, reads or writes device
 * parameters, runs a capture, polls the device and sets a context timeout.
 */
using DortaTor.Csa.WCFServiceUtility.Messages;
using System.ServiceModel;

namespace DortaTor.Csa.WCFServiceUtility.ServiceInterfaces
{
    [ServiceContract]
    public interface IControllerService
    {
        [OperationContract]
        ControllerInformationResponse GetControllerInformation(GetControllerInformationRequest request);

        [OperationContract]
        ConfirmActionResultResponse WriteDeviceParameter(WriteDeviceParameterRequest request);

        [OperationContract]
        ReadDeviceParameterResponse ReadDeviceParameter(ReadDeviceParameterRequest request);

        [OperationContract]
        RunCaptureResponse RunCapture(RunCaptureRequest request);

        /// <summary>
        /// PollDevice reuses GetControllerInformationRequest, so it takes only a controller
        /// identifier.
        /// </summary>
        [OperationContract]
        ConfirmActionResultResponse PollDevice(GetControllerInformationRequest request);

        [OperationContract]
        ConfirmActionResultResponse SetContextTimeout(SetContextTimeoutRequest request);
    }
}
