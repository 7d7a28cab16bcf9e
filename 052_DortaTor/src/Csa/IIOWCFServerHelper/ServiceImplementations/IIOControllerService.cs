/*
 * Exposes the iio controller operations as a per-session WCF service in which each session keeps
 * at most one IIOController. Each operation takes the lock, ensures through
 * ConfigureActiveController that the controller for the requested identifier is connected, and
 * then delegates to it. A request for a different identifier, or a controller whose poll fails,
 * causes the current controller to be disposed and a new one opened. Exceptions raised inside each
 * operation's try block are reported through the response's ErrorMessage and result fields rather
 * than escaping the call. Disposing the service disposes the active controller.
 */
using System;
using System.Linq;
using System.ServiceModel;
using DortaTor.Csa.IIOWCFServerHelper.IIOInfoObjects;
using DortaTor.Csa.WCFServiceUtility.Messages;
using DortaTor.Csa.WCFServiceUtility.ServiceInterfaces;

namespace DortaTor.Csa.IIOWCFServerHelper.ServiceImplementations
{
    /// <summary>
    /// PerSession gives each client session its own instance and activeController, and Single
    /// concurrency lets WCF run one call at a time on that instance; the lock serializes the
    /// operations within the class as well.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true,
                     InstanceContextMode = InstanceContextMode.PerSession,
                     ConcurrencyMode = ConcurrencyMode.Single)]
    public class IIOControllerService : IControllerService, IDisposable
    {
        private object lockObject = new object();

        /// <summary>
        /// Holds the controller for the identifier most recently used in this session; only
        /// TryToSetController and DisposeControllerContext replace or clear it.
        /// </summary>
        private IIOController activeController = null;



        public ControllerInformationResponse GetControllerInformation(GetControllerInformationRequest request)
        {
            lock (lockObject)
            {
                ControllerInformationResponse response = new ControllerInformationResponse()
                {
                    ControllerIdentifier = request.ControllerIdentifier,
                };

                try
                {
                    string errorMessage = string.Empty;
                    // On failure the response still echoes the requested identifier but carries no
                    // context information.
                    if (!ConfigureActiveController(request.ControllerIdentifier, ref errorMessage))
                    {
                        response.ErrorMessage = errorMessage;
                        return response;
                    }

                    // SystemInformation is the snapshot taken when this controller was created,
                    // not a fresh read.
                    response.ContextInformation = activeController.SystemInformation;
                    response.ConnectionType = activeController.ConnectionType;
                    Console.WriteLine(">>> Gathering information for --> " + activeController.Identifier);
                }
                catch (Exception e)
                {
                    response.ErrorMessage = e.Message;
                }
                return response;
            }
        }

        public RunCaptureResponse RunCapture(RunCaptureRequest request)
        {
            lock (lockObject)
            {
                RunCaptureResponse response = new RunCaptureResponse();

                try
                {
                    string errorMessage = string.Empty;
                    if (!ConfigureActiveController(request.TransactionInfo.ControllerIdentifier, ref errorMessage))
                    {
                        response.ErrorMessage = errorMessage;
                        response.SuccessfullCapture = false;
                        return response;
                    }

                    // Validation runs after connecting, so an invalid request for a new identifier
                    // still switches the session's controller.
                    ValidateDataCaptureInputs(request.TransactionInfo);

                    response.CaptureResult = activeController.RunCapture(request.TransactionInfo);

                    // A capture that returns null or zero bytes counts as failed even without an
                    // exception.
                    response.SuccessfullCapture = (response.CaptureResult != null && response.CaptureResult.Any());
                    response.ErrorMessage = response.SuccessfullCapture ? string.Empty : "Failed To Generate Capture Data";

                    Console.WriteLine($">>> Capture Success --> {response.SuccessfullCapture}");
                }
                catch (Exception e)
                {
                    response.SuccessfullCapture = false;
                    // Timeout, cancellation and invalid-operation exceptions from
                    // IIOController.RunCapture all end here, and only their messages reach the
                    // client.
                    response.ErrorMessage = "Exception: " + e.Message;
                }
                return response;
            }
        }

        public ReadDeviceParameterResponse ReadDeviceParameter(ReadDeviceParameterRequest request)
        {
            lock (lockObject)
            {
                string errorMessage = string.Empty;
                ReadDeviceParameterResponse response = new ReadDeviceParameterResponse();
                try
                {
                    if (!ConfigureActiveController(request.TransactionInfo.ControllerIdentifier, ref errorMessage))
                    {
                        response.ErrorMessage = errorMessage;
                        // Result is an object, so false marks the failure here; when the read
                        // itself throws, Result keeps its default.
                        response.Result = false;
                        return response;
                    }

                    Helper.AssertNotNull(request.TransactionInfo, nameof(request.TransactionInfo));
                    response.Result = activeController.ReadDeviceParameter(request.TransactionInfo);

                    Console.WriteLine(">>> Successful read ");
                }
                catch(Exception e)
                {
                    response.ErrorMessage = "Read Operation Failed! " + e.Message;
                }
                return response;
            }
        }

        public ConfirmActionResultResponse WriteDeviceParameter(WriteDeviceParameterRequest request)
        {
            lock (lockObject)
            {
                string errorMessage = string.Empty;
                ConfirmActionResultResponse response = new ConfirmActionResultResponse();

                try
                {
                    if (!ConfigureActiveController(request.TransactionInfo.ControllerIdentifier, ref errorMessage))
                    {
                        response.ErrorMessage = errorMessage;
                        response.Result = false;
                        return response;
                    }

                    Helper.AssertNotNull(request.TransactionInfo, nameof(request.TransactionInfo));

                    // WriteValue is passed on unchanged, so its runtime type must match what the
                    // register or attribute path casts to.
                    activeController.WriteDeviceParameter( request.TransactionInfo, request.WriteValue);

                    Console.WriteLine(">>> Successful write ");
                    response.Result = true;

                }
                catch (Exception e)
                {
                    response.ErrorMessage = "Write Operation Failed! " + e.Message;
                }
                return response;
            }
        }

        public ConfirmActionResultResponse PollDevice(GetControllerInformationRequest request)
        {
            lock (lockObject)
            {
                ConfirmActionResultResponse response = new ConfirmActionResultResponse();
                try
                {
                    string errorMessage = string.Empty;
                    if (!ConfigureActiveController(request.ControllerIdentifier, ref errorMessage))
                    {
                        response.ErrorMessage = errorMessage;
                        response.Result = false;
                        return response;
                    }

                    // For a reused controller this is a second poll, since CheckIsControllerActive
                    // already polled once; for a newly opened one it is the first.
                    response.Result = activeController.PollController();
                }
                catch (Exception e)
                {
                    response.Result = false;
                    response.ErrorMessage = e.Message;
                }
                return response;
            }
        }

        public ConfirmActionResultResponse SetContextTimeout(SetContextTimeoutRequest request)
        {
            lock (lockObject)
            {
                ConfirmActionResultResponse response = new ConfirmActionResultResponse();
                try
                {
                    string errorMessage = string.Empty;
                    if (!ConfigureActiveController(request.ControllerIdentifier, ref errorMessage))
                    {
                        response.ErrorMessage = errorMessage;
                        response.Result = false;
                        return response;
                    }

                    // The timeout lives on the current context only; a later reconnect in this
                    // session opens a new context without it.
                    activeController.SetContextTimeout(request.Timeout);
                    response.Result = true;

                }
                catch (Exception e)
                {
                    response.Result = false;
                    response.ErrorMessage = e.Message;
                }
                return response;
            }
        }

        public void Dispose()
        {
            // WCF disposes a PerSession instance when the session ends, which releases the
            // controller's context.
            DisposeControllerContext();
        }

        private void ValidateDataCaptureInputs(DataCaptureInfo info)
        {
            Helper.AssertNotNull(info.BytesPerSample, nameof(info.BytesPerSample));
            if (!info.AllChannels)
            {
                Helper.AssertNotNull(info.ChannelName, nameof(info.ChannelName));
            }
            Helper.AssertNotNull(info.DeviceName, nameof(info.DeviceName));

            // Zero sizes are rejected here because IIOController.RunCapture divides by
            // BytesPerSample; the IndexOutOfRangeException message reaches the client through
            // RunCapture's catch.
            if (info.CaptureSizeBytes == 0 || info.BytesPerSample == 0)
            {
                throw new IndexOutOfRangeException("Bytes per sample and capture size bytes must have positive non zero values");
            }
        }

        /// <summary>
        /// Trace: with controller A active and healthy, a call for "a" returns true at once because
        /// identifiers compare case-insensitively; a call for B, or for A after its poll failed,
        /// disposes A and opens B, and if opening throws, errorMessage is set and activeController
        /// is left null.
        /// </summary>
        private bool ConfigureActiveController(string identifier, ref string errorMessage)
        {
            errorMessage = string.Empty;
            if (CheckIsControllerActive(identifier))
            {
                return true;
            }
            if(!TryToSetController(identifier))
            {
                errorMessage = "Failed to set controller " + identifier;
                Console.WriteLine(">>> Failed to gather information for --> " + identifier);
                return false;
            }
            return true;
        }

        private bool CheckIsControllerActive(string identifier)
        {
            // Polls on every service call, so reusing a controller still costs up to one attribute
            // read.
            return (activeController != null && activeController.Identifier.Equals(identifier, StringComparison.OrdinalIgnoreCase) && activeController.PollController());
        }

        private bool TryToSetController(string identifier)
        {
            try
            {
                // The old controller is disposed before the new one is built, so a failing
                // constructor leaves no controller and the next request retries from scratch.
                DisposeControllerContext();
                activeController = new IIOController(identifier);
                Console.WriteLine(">>> Successfully connected to controller " + identifier);
                return true;
            }
            catch
            {
                // Exceptions from opening the context are swallowed; the caller learns only that
                // connecting failed, not why.
                return false;
            }
        }

        private void DisposeControllerContext()
        {
            if (activeController != null)
            {
                activeController.Dispose();
                // Clearing the field makes the next request treat the session as disconnected and
                // open a new controller.
                activeController = null;
            }
        }
    }
}
