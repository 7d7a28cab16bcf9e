/*
 * Reads the board's context information through the controller service and exposes it as the
 * transaction result. An exception from the call is logged and raised as
 * InvalidOperationException. A reply without context information is handled the same way, so
 * Result is set only on success.
 */
using System;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.WCFServiceUtility.InfoObjects;
using DortaTor.Csa.WCFServiceUtility.Messages;

namespace Hardware.IIOSupport.Protocol
{
    public class IIOGetInformation : IIOBaseHandler, ITransactionResult<ContextInfo>
    {
        public ContextInfo Result { get; private set; }

        protected override void CreateValidators()
        {
        }

        protected override void DoProtocolOperation()
        {
            ControllerInformationResponse response;
            try
            {
                // The request names only the controller identifier that was cached when the
                // handler was locked.
                response = ControllerService.GetControllerInformation(new GetControllerInformationRequest
                {
                    ControllerIdentifier = ControllerIdentifier,
                });
            }
            catch (Exception e)
            {
                var exceptionString = $"Failed to get board information: {e.Message}";
                TraceLogger.WriteLine(exceptionString);
                throw new InvalidOperationException(exceptionString, e);
            }

            // Covers both a null response and a response whose ContextInformation is null.
            if (null == response?.ContextInformation)
            {
                var exceptionString = "Failed to get board information.";
                TraceLogger.WriteLine(exceptionString);
                throw new InvalidOperationException(exceptionString);
            }

            Result = response.ContextInformation;
        }
    }
}
