/*
 * Client stubs for a remote Common service. Each public method locks the shared client, builds a
 * header with a method id, runs the request over Transport and reads the reply into the caller's
 * object in a fixed field order. Calls that return a status read an int last. Logging and
 * HandleServerResult run after the lock is released.
 */
using System;
using DortaTor.Hermes;
using DortaTor.Peitho;
using DortaTor.EvalClient.EvalClientServerInterface;
namespace DortaTor.EvalClient.Standard
{
    public class Common : FeatureSet
    {
        public Common(ExecutionContextBase executionContext) : base(executionContext)
        {
        }
        public int platform_identify(platform_identity_t id)
        {
            int _result = default;
            // Holding the lock from header to final read stops another thread from interleaving
            // its own message on the same client.
            lock (client)
            {
                client.BuildHeader(ErpcMessageType.kInvocationMessage, 0, (uint)_Common_ids.kplatform_identify_id);
                client.PerformRequest(Transport, true);
                // The reply is read in order, with the identity fields first and the int status
                // after them, so this must come before reading _result.
                read_platform_identity_t_struct(client, id);
                client.Read<int>(ref _result);
            }
            Logger?.RecordLogEntry(new LogEntry(this, (uint)_Common_ids.kplatform_identify_id, id));
            HandleServerResult(_result);
            return _result;
        }
        public int board_identify(board_identity_t id)
        {
            int _result = default;
            lock (client)
            {
                client.BuildHeader(ErpcMessageType.kInvocationMessage, 0, (uint)_Common_ids.kboard_identify_id);
                client.PerformRequest(Transport, true);
                read_board_identity_t_struct(client, id);
                client.Read<int>(ref _result);
            }
            Logger?.RecordLogEntry(new LogEntry(this, (uint)_Common_ids.kboard_identify_id, id));
            HandleServerResult(_result);
            return _result;
        }
        /// <summary>
        /// No status is read here, so HandleServerResult is never called; the method only fills
        /// error.
        /// </summary>
        public void errors_get(Error_t error)
        {
            lock (client)
            {
                client.BuildHeader(ErpcMessageType.kInvocationMessage, 0, (uint)_Common_ids.kerrors_get_id);
                client.PerformRequest(Transport, true);
                read_Error_t_struct(client, error);
            }
            Logger?.RecordLogEntry(new LogEntry(this, (uint)_Common_ids.kerrors_get_id, error));
        }
        public void errors_clear()
        {
            lock (client)
            {
                // This is a one-way message with false passed to PerformRequest, and nothing is
                // read back.
                client.BuildHeader(ErpcMessageType.kOnewayMessage, 0, (uint)_Common_ids.kerrors_clear_id);
                client.PerformRequest(Transport, false);
            }
            Logger?.RecordLogEntry(new LogEntry(this, (uint)_Common_ids.kerrors_clear_id, Array.Empty<object>()));
        }
        void read_platform_identity_t_struct(HermesClient client, platform_identity_t data)
        {
            client.Read<byte>(ref data.name);
            client.Read<byte>(ref data.serverVersion);
        }
        void read_board_identity_t_struct(HermesClient client, board_identity_t data)
        {
            client.Read<byte>(ref data.name);
        }
        /// <summary>
        /// The reply bytes map onto Error_t in this order and with these widths; changing either
        /// shifts every later field.
        /// </summary>
        void read_Error_t_struct(HermesClient client, Error_t data)
        {
            client.Read<int>(ref data.errSource);
            client.Read<int>(ref data.errCode);
            client.Read<uint>(ref data.errLine);
            client.Read<byte>(ref data.errFunc);
            client.Read<byte>(ref data.errFile);
            client.Read<byte>(ref data.varName);
            client.Read<byte>(ref data.errormessage);
            client.Read<int>(ref data.lastAction);
            client.Read<int>(ref data.newAction);
            client.Read<byte>(ref data.logEnable);
        }
    }
}
namespace DortaTor.EvalClient.Standard
{
    internal enum Standard_interface_ids : int
    {
        kCommon_service_id = 0,
    }
}
namespace DortaTor.EvalClient.Standard
{
    /// <summary>
    /// These method ids go into each header and must match the server's numbering. The 0 passed to
    /// BuildHeader equals kCommon_service_id.
    /// </summary>
    internal enum _Common_ids : int
    {
        kplatform_identify_id = 1,
        kboard_identify_id = 2,
        kerrors_get_id = 3,
        kerrors_clear_id = 4,
    }
}
