/*
 * Proxies the per-controller operations over WCF to a remote IControllerService: information,
 * polling, parameter reads and writes, capture and context timeout. Construction takes the
 * endpoint from configuration or from an explicit binding and address. After that, each method
 * hands its request to ClientBase's Channel and returns the reply as is.
 */
using System.ServiceModel;
using DortaTor.Csa.WCFServiceUtility.ServiceInterfaces;
using DortaTor.Csa.WCFServiceUtility.Messages;

namespace Hardware.IIOSupport
{
    internal class ControllerWcfClient : ClientBase<IControllerService>, IControllerService
    {
        /// <summary>
        /// The parameterless form leaves endpoint selection to ClientBase, which reads the client
        /// endpoint for this contract from the application configuration.
        /// </summary>
        public ControllerWcfClient()
        {
        }

        public ControllerWcfClient(string endpointConfigurationName, string remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public ControllerWcfClient(string endpointConfigurationName, EndpointAddress remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public ControllerWcfClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) :
            base(binding, remoteAddress)
        {
        }

        public ControllerInformationResponse GetControllerInformation(GetControllerInformationRequest request)
        {
            // Exceptions from the channel are not caught here; any catching or wrapping is left to
            // the caller.
            return Channel.GetControllerInformation(request);
        }

        public ConfirmActionResultResponse PollDevice(GetControllerInformationRequest request)
        {
            return Channel.PollDevice(request);
        }

        public ReadDeviceParameterResponse ReadDeviceParameter(ReadDeviceParameterRequest request)
        {
            return Channel.ReadDeviceParameter(request);
        }

        public RunCaptureResponse RunCapture(RunCaptureRequest request)
        {
            return Channel.RunCapture(request);
        }

        public ConfirmActionResultResponse SetContextTimeout(SetContextTimeoutRequest request)
        {
            return Channel.SetContextTimeout(request);
        }

        public ConfirmActionResultResponse WriteDeviceParameter(WriteDeviceParameterRequest request)
        {
            return Channel.WriteDeviceParameter(request);
        }
    }
}
