/*
 * Holds the attribute read and write handlers and the context timeout handler. IIOAttributeBase
 * turns its public properties into a DeviceParameterTransactionInfo for an attribute transaction
 * rather than a register transaction. The generic read and write classes build that first, stamp
 * the value type, send the request through ControllerService and then check the reply. The closed
 * subclasses fix the value type to bool, double, long or string.
 */
using System;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.IIOWCFServerHelper.IIOInfoObjects;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.WCFServiceUtility;
using DortaTor.Csa.WCFServiceUtility.InfoObjects;
using DortaTor.Csa.WCFServiceUtility.Messages;
using DortaTor.Csa.WCFServiceUtility.ServiceInterfaces;

namespace Hardware.IIOSupport.Protocol
{
    public abstract class IIOAttributeBase: IIOBaseHandler
    {
        public string AttributeName { get; set; }
        public string DeviceName { get; set; }
        public bool IsDeviceAttribute { get; set; }
        public bool IsChannelAttribute { get; set; }
        public string ChannelName { get; set; }
        protected DeviceParameterTransactionInfo TransactionInfo { get; set; }

        protected override void CreateValidators()
        {
        }

        /// <summary>
        /// Only builds TransactionInfo and sends nothing; derived handlers must call this before
        /// they use TransactionInfo. The register address is fixed at 0 for attribute transactions.
        /// </summary>
        protected override void DoProtocolOperation()
        {
            TransactionInfo = new DeviceParameterTransactionInfo
            {
                IsRegisterTransaction = false,
                IsChannelAttribute = IsChannelAttribute,
                IsDeviceAttribute = IsDeviceAttribute,
                DeviceName = DeviceName,
                ChannelName = ChannelName,
                AttributeName = AttributeName,
                RegisterAddress = 0,
                ControllerIdentifier = ControllerIdentifier
            };
        }
    }

    /// <summary>
    /// The type parameter is named Type, so inside this class typeof(Type) means the generic
    /// argument, not System.Type.
    /// </summary>
    public class IIOReadAttribute<Type> : IIOAttributeBase, ITransactionResult<Type>
        where Type : IComparable<Type>, IEquatable<Type>

    {
        public Type Result { get; private set; }

        protected override void DoProtocolOperation()
        {
            ReadDeviceParameterResponse response;
            try
            {
                base.DoProtocolOperation();
                // Sends the full CLR type name, for example System.Double for
                // IIOReadDoubleAttribute or System.String for the string variant.
                TransactionInfo.ValueType = typeof(Type).ToString();
                var requestMessage = new ReadDeviceParameterRequest
                {
                    TransactionInfo = TransactionInfo,
                };

                response = ControllerService.ReadDeviceParameter(requestMessage);
            }
            catch (Exception e)
            {
                // Any failure while building or sending the request is wrapped, with the original
                // kept as the inner exception.
                throw new InvalidOperationException($"Unable to perform Read action due to {e.Message}", e);
            }

            // A null result is logged and reported as a failed read before any conversion.
            if (null == response.Result)
            {
                var error = $"Failed to read value from controller {ControllerIdentifier} due to {response.ErrorMessage}";
                TraceLogger.WriteLine(error);
                throw new InvalidOperationException(error);
            }

            // The conversion runs outside the try, so a value that cannot be converted raises
            // Convert's own exception without wrapping. For example, a result of "1.5" becomes 1.5
            // for double but throws FormatException for long.
            Result = (Type)Convert.ChangeType(response.Result, typeof(Type));
        }
    }

    public class IIOReadBoolAttribute: IIOReadAttribute<bool>
    {
    }

    public class IIOReadDoubleAttribute: IIOReadAttribute<double>
    {
    }

    public class IIOReadLongAttribute : IIOReadAttribute<long>
    {
    }

    public class IIOReadStringAttribute : IIOReadAttribute<string>
    {
    }
    
    public class IIOSetContextTimeout :IIOBaseHandler
    {
        protected override void CreateValidators()
        {
        }

        public uint Timeout { get; set; }

        /// <summary>
        /// Failure shows only as an exception from the call, which is logged and rewrapped; the
        /// returned response is not read.
        /// </summary>
        protected override void DoProtocolOperation()
        {
            try
            {
                ControllerService.SetContextTimeout(new SetContextTimeoutRequest
                {
                    ControllerIdentifier = ControllerIdentifier,
                    Timeout = Timeout,
                });
            }
            catch (Exception e)
            {
                var exceptionString = $"Failed to set context timeout value: {e.Message}";
                TraceLogger.WriteLine(exceptionString);
                throw new InvalidOperationException(exceptionString, e);
            }
        }
    }

    public class IIOWriteAttribute<Type> : IIOAttributeBase
        where Type : IComparable<Type>, IEquatable<Type>
    {
        public Type WriteValue { get; set; }
        /// <summary>
        /// Unlike the read handler, nothing here is wrapped in a try, so exceptions from the
        /// service call reach the caller as they were thrown.
        /// </summary>
        protected override void DoProtocolOperation()
        {
            base.DoProtocolOperation();
            TransactionInfo.ValueType = typeof(Type).ToString();
            var requestMessage = new WriteDeviceParameterRequest
            {
                TransactionInfo = TransactionInfo,
                WriteValue = WriteValue,
            };
            var response = ControllerService.WriteDeviceParameter(requestMessage);
            // A false Result in the reply is logged together with the server's error message and
            // raised as InvalidOperationException.
            if (!response.Result)
            {
                var error = $"Failed to write value {WriteValue} to controller {ControllerIdentifier} " +
                            $"due to {response.ErrorMessage}";
                TraceLogger.WriteLine(error);
                throw new InvalidOperationException(error);
            }
        }
    }

    public class IIOWriteBoolAttribute : IIOWriteAttribute<bool>
    {
    }

    public class IIOWriteDoubleAttribute : IIOWriteAttribute<double>
    {
    }

    public class IIOWriteLongAttribute : IIOWriteAttribute<long>
    {
    }

    public class IIOWriteStringAttribute : IIOWriteAttribute<string>
    {
    }
}
