/*
 * Defines two sequence transactions that run against an IIO capture chip context and wrap each
 * handler failure in a generic exception after writing it to the trace log. PollIIODevice runs the
 * chip's poll handler and does nothing else. GetIIOInfoSequence fetches the IIO context and stores
 * it on the device. It then requires DeviceInfo to be present, sets up channels and the
 * data-capture flag when the device has channels, and creates the attribute controller on the
 * first run only. Any other context type throws before a handler is looked up.
 */
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using Hardware.IIOSupport;
using Hardware.IIOSupport.InfoClasses;
using Support.IIO.Chips;
using Support.IIO.Controllers;
using System;
using System.Linq;

namespace Support.IIO.Sequences
{

    [ContextName("PollIIODevice")]
    public class PollIIODevice : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            IIOCaptureChip device = Context as IIOCaptureChip;
            if (device == null)
            {
                throw new Exception("Couldn't resolve the device as IIO Capture Chip");
            }

            try
            {
                // Using out-of-box Transaction. If custom handler or message filter needed,please create a Request and Token
                var pollDevice = device.LookupHandler(SupportedIIOHandlers.PollDevice);
                // ExecuteTransaction runs the handler, and TryThrow then raises any failure
                // recorded on the transaction, so that failure reaches the catch below.
                TransactionManager.ExecuteTransaction(pollDevice);
                pollDevice.TryThrow();
            }
            catch (Exception e)
            {
                TraceLogger.WriteLine("Failed to poll controller: " + e.Message);
                // Only the fixed text goes to the caller; the inner message is kept in the trace
                // log.
                throw new Exception("Failed to poll controller");
            }
        }
    }

    [ContextName("GetIIOInfoSequence")]
    public class GetIIOInfoSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            IIOCaptureChip device = Context as IIOCaptureChip;
            if (device == null)
            {
                throw new Exception("Couldn't resolve the device as IIO Capture Chip");
            }

            try
            {
                var getContext = device.LookupHandler(SupportedIIOHandlers.GetIIOContext);
                TransactionManager.ExecuteTransaction(getContext);
                getContext.TryThrow();

                getContext.TryGetResult(out IIOContext contextInformation);
                // Stops a missing result before it can overwrite the stored ContextInformation.
                contextInformation.AssertNotNull(nameof(contextInformation), null);
                device.ContextInformation = contextInformation;

                // DeviceInfo is checked after the new context is assigned, so a null here is
                // reported as the board name missing from that context.
                if (device.DeviceInfo == null)
                {
                    throw new NotSupportedException("Could not find device with name " + device.BoardName + " in the context!");
                }

                // The datacaptureavailable flag is set only for devices with channels; for others
                // it is left as it was.
                if (device.DeviceInfo.Channels.Any())
                {
                    device.SetUpChannels();
                    device.Parameters.FindVirtualParameter<bool>("datacaptureavailable", false).SetData(DeviceDataLevel.Device, true);
                }

                // A controller made on an earlier run is kept, so repeated runs reuse it.
                if (device.AttributeController == null)
                {
                    device.AttributeController = new AttributeController(device, device.DeviceInfo);
                }
            }
            catch (Exception e)
            {
                TraceLogger.WriteLine($"Failed to get information {e}");
                // Unlike the poll sequence, the full inner exception text is put into the new
                // message.
                throw new Exception($"Failed to get IIO Information {e}");
            }
        }
    }
}
