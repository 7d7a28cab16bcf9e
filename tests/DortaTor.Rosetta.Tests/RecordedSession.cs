namespace DortaTor.Rosetta.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using DortaTor.EvalClient;
    using DortaTor.EvalClient.Tests;
    using DortaTor.EvalClient.EvalClientServerInterface;
    using DortaTor.EvalClient.Standard;
    using DortaTor.Peitho;
    using DortaTor.Rosetta.Core;
    using DortaTor.Rosetta.NamingConventions;
    using DortaTor.Rosetta.SpecialEntries;

    /// <summary>
    /// A device client as the generated client libraries make them: a BaseDevice whose calls go
    /// through the platform's Common feature set.
    /// </summary>
    public class AdcDevice : BaseDevice
    {
        public AdcDevice(ExecutionContextBase executionContext) : base(executionContext)
        {
            Common = new Common(this);
            Spi = new Spi(this);
        }

        public Common Common { get; }

        public Spi Spi { get; }

        public override string Version() => "1.0";
    }

    /// <summary>
    /// A feature set as the generated clients write one, taking a text buffer.
    /// </summary>
    public class Spi : FeatureSet
    {
        public Spi(ExecutionContextBase executionContext) : base(executionContext)
        {
        }

        public int spi_write(byte[] label)
        {
            Logger?.RecordLogEntry(new LogEntry(this, (uint)_Spi_ids.kspi_write_id, label));
            return 0;
        }
    }

    internal enum _Spi_ids : int
    {
        kspi_write_id = 1,
    }

    [Client(ClientTypeId = "TestBoard")]
    public class AdcBoard : BaseBoard
    {
        public AdcBoard(ExecutionContextBase executionContext, IClientFactory<BaseDevice> deviceFactory) : base(executionContext, deviceFactory) { }
        public override List<Type> DeviceTypes => new List<Type> { typeof(AdcDevice) };
        public override string Name => "TestBoard";
    }

    /// <summary>
    /// Hands out the generic platform, the ADC board and its device, as the client loader does.
    /// </summary>
    internal class AdcClientFactory : IClientFactory<BasePlatform>, IClientFactory<BaseBoard>, IClientFactory<BaseDevice>
    {
        public BasePlatform GetById(string id, ExecutionContextBase executionContext) => new GenericPlatform(executionContext, this);
        BaseBoard IClientFactory<BaseBoard>.GetById(string id, ExecutionContextBase executionContext) => new AdcBoard(executionContext, this);
        BaseDevice IClientFactory<BaseDevice>.GetById(string id, ExecutionContextBase executionContext) => new AdcDevice(executionContext);
        public void Release(BasePlatform instance) => instance.Dispose();
        public void Release(BaseBoard instance) => instance.Dispose();
        public void Release(BaseDevice instance) { }
    }

    /// <summary>
    /// Records a session the way the program does: the client's calls go to a null transport
    /// (no server) and the EvalClient logger keeps them.
    /// </summary>
    public static class RecordedSession
    {
        public static IReadOnlyCollection<LogEntry> Record()
        {
            var logger = new Logger();
            var context = new ExecutionContext(new IPEndPoint(IPAddress.None, 0)) { Logger = logger };
            var device = new AdcDevice(context);

            device.Common.platform_identify(new platform_identity_t());
            logger.RecordLogEntry(new CommentLogEntry("clear the error record"));
            device.Common.errors_clear();
            device.Common.errors_get(new Error_t());
            device.Spi.spi_write(System.Text.Encoding.ASCII.GetBytes("adc0\0\0\0\0"));
            logger.RecordLogEntry(new PrintLogEntry("done"));
            return logger.Log;
        }

        /// <summary>
        /// Records a session against the platform stand-in on 127.0.0.1: the platform is created,
        /// its board got (the platform and board identify it through the server interface) and a
        /// device call made.
        /// </summary>
        public static IReadOnlyCollection<LogEntry> RecordOnPlatform()
        {
            using (var server = new StandInPlatformServer())
            {
                var logger = new Logger();
                var context = new ExecutionContext(Transports.CreateDefaultTcpTransport("127.0.0.1:" + server.EndPoint.Port)) { Logger = logger };
                var platform = new PlatformBuilder(new AdcClientFactory()).CreatePlatform(null, context);
                platform.BoardGet("TestBoard", 0).DeviceGet<AdcDevice>(0).Common.platform_identify(new platform_identity_t());
                return logger.Log;
            }
        }

        /// <summary>
        /// The naming the program's logger view gives every writer.
        /// </summary>
        public static IServerSideMethodNameProvider ServerNames() => new StripKayRaldarenIdServerSideMethodNameProvider(new NamespaceEnumerationProvider());

        public static IClientSideMethodNameProvider ClientNames() => new FlexClientSideMethodNameProvider(ServerNames());

        /// <summary>
        /// Asserts that each part appears in the text, in the order given.
        /// </summary>
        public static void InOrder(string text, params string[] parts)
        {
            var position = 0;
            foreach (var part in parts)
            {
                var found = text.IndexOf(part, position, System.StringComparison.Ordinal);
                Xunit.Assert.True(found >= 0, $"'{part}' missing after position {position} in:\n{text}");
                position = found + part.Length;
            }
        }
    }
}
