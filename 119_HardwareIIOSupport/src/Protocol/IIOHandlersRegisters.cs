/*
 * Holds the register read and write handlers and the data capture handler. IIORegisterBase builds
 * a register transaction in which only the device name, register address and controller identifier
 * vary. The value type is always System.UInt32 and the attribute fields are left empty. Read and
 * write build this first and then send the request, while the capture handler builds its own
 * DataCaptureInfo. Each handler reports a failed reply by logging it and throwing
 * InvalidOperationException.
 */
using System;
using DortaTor.Csa.IIOWCFServerHelper.IIOInfoObjects;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.WCFServiceUtility.InfoObjects;
using DortaTor.Csa.WCFServiceUtility.Messages;

namespace Hardware.IIOSupport.Protocol
{
    public abstract class IIORegisterBase: IIOBaseHandler
    {
        public uint RegisterAddress { get; set; }
        public string DeviceName { get; set; }
        public string ChannelName { get; set; }
        protected DeviceParameterTransactionInfo TransactionInfo { get; set; }

        protected override void CreateValidators()
        {
        }

        protected override void DoProtocolOperation()
        {
            // Channel and attribute names are sent as empty strings, so in this message only the
            // device name and RegisterAddress identify the target.
            TransactionInfo = new DeviceParameterTransactionInfo
            {
                IsRegisterTransaction = true,
                IsChannelAttribute = false, 
                IsDeviceAttribute = false,
                DeviceName = DeviceName,
                ChannelName = string.Empty,
                AttributeName = string.Empty,
                ValueType = typeof(uint).ToString(),
                RegisterAddress = RegisterAddress,
                ControllerIdentifier = ControllerIdentifier
            };
        }
    }

    public class IIORegisterRead :IIORegisterBase, ITransactionResult<uint>
    {
        public uint Result { get; private set; }

        protected override void DoProtocolOperation()
        {
            base.DoProtocolOperation();
            var requestMessage = new ReadDeviceParameterRequest
            {
                TransactionInfo = TransactionInfo,
            };

            // Exceptions from the call are not caught here, unlike in the attribute read handler.
            var response = ControllerService.ReadDeviceParameter(requestMessage);

            if (null == response.Result)
            {
                var error = $"Failed to read value from controller {ControllerIdentifier} due to {response.ErrorMessage}";
                TraceLogger.WriteLine(error);
                throw new InvalidOperationException(error);
            }

            // Convert.ToUInt32 accepts numeric or numeric-string results, so 4096 and "4096" both
            // give 4096. A negative value, or one above uint.MaxValue, throws OverflowException.
            Result = Convert.ToUInt32(response.Result);
        }
    }

    public class IIORunDataCapture : IIOBaseHandler, ITransactionResult<byte[]>
    {
        public string DeviceName { get; set; }
        public uint CaptureSizeBytes { get; set; }
        public string ChannelName { get; set; }
        public bool CircularBuffer { get; set; }
        public int BytesPerSample { get; set; }
        public bool RawRead { get; set; }
        public bool AllChannels { get; set; }
        public byte[] Result { get; private set; }

        protected override void CreateValidators()
        {
        }

        protected override void DoProtocolOperation()
        {
            // Capture settings are copied from the properties as they were set; nothing here
            // checks the size, bytes per sample or channel selection.
            var requestMessage = new RunCaptureRequest
            {
                TransactionInfo = new DataCaptureInfo
                {
                    DeviceName = DeviceName,
                    CaptureSizeBytes = CaptureSizeBytes,
                    ChannelName = ChannelName,
                    CircularBuffer = CircularBuffer,
                    BytesPerSample = BytesPerSample,
                    RawRead = RawRead,
                    ControllerIdentifier = ControllerIdentifier,
                    AllChannels = AllChannels
                },
            };
            var response = ControllerService.RunCapture(requestMessage);

            // On success, the returned capture bytes become Result as received, with no length
            // check.
            if (!response.SuccessfullCapture)
            {
                var error = $"Failed to capture date on controller {ControllerIdentifier} due to {response.ErrorMessage}";
                TraceLogger.WriteLine(error);
                throw new InvalidOperationException(error);
            }

            Result = response.CaptureResult;
        }
    }

    /// <summary>
    /// Writes a 32-bit value to RegisterAddress; because WriteValue is a uint, negative values
    /// cannot be expressed.
    /// </summary>
    public class IIORegisterWrite : IIORegisterBase
    {
        public uint WriteValue { get; set; }
        protected override void DoProtocolOperation()
        {
            base.DoProtocolOperation();
            var requestMessage = new WriteDeviceParameterRequest
            {
                TransactionInfo = TransactionInfo,
                WriteValue = WriteValue,
            };
            // This is the same reply check as in the attribute write: a false Result is logged
            // with the server's message and thrown.
            var response = ControllerService.WriteDeviceParameter(requestMessage);
            if (!response.Result)
            {
                var error = $"Failed to write value {WriteValue} to controller {ControllerIdentifier} " +
                            $"due to {response.ErrorMessage}";
                TraceLogger.WriteLine(error);
                throw new InvalidOperationException(error);
            }
        }
    }

}
