using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using DortaTor.EvalClient.EvalClientServerInterface;
using DortaTor.Peitho;
using Xunit;

namespace DortaTor.EvalClient.Tests
{
    /// <summary>
    /// Registered under "TestBoard", the id that the fallback board type and BoardGet use; it lists
    /// no device types.
    /// </summary>
    [Client(ClientTypeId = "TestBoard")]
    public class TestBoard : BaseBoard
    {
        public TestBoard(ExecutionContextBase executionContext, IClientFactory<BaseDevice> deviceFactory) : base(executionContext, deviceFactory) { }
        public override List<Type> DeviceTypes => new List<Type>();
        public override string Name => "TestBoard";
    }

    /// <summary>
    /// Hands out the generic platform and the test board by client type id, as the client loader
    /// does for the client assemblies it finds.
    /// </summary>
    internal class TestFactory : IClientFactory<BasePlatform>, IClientFactory<BaseBoard>, IClientFactory<BaseDevice>
    {
        /// <summary>
        /// Only "generic" yields a platform, and it gets this factory to build its boards; any
        /// other id throws ComponentCreationException.
        /// </summary>
        public BasePlatform GetById(string id, ExecutionContextBase executionContext) =>
            id == "generic" ? new GenericPlatform(executionContext, this) : throw new ComponentCreationException(id);
        BaseBoard IClientFactory<BaseBoard>.GetById(string id, ExecutionContextBase executionContext) =>
            id == "TestBoard" ? new TestBoard(executionContext, this) : throw new ComponentCreationException(id);
        /// <summary>
        /// No device ids are known, so every device request throws.
        /// </summary>
        BaseDevice IClientFactory<BaseDevice>.GetById(string id, ExecutionContextBase executionContext) => throw new ComponentCreationException(id);
        public void Release(BasePlatform instance) => instance.Dispose();
        public void Release(BaseBoard instance) => instance.Dispose();
        public void Release(BaseDevice instance) { }
    }

    public class PlatformTests
    {
        [Fact]
        public void BuilderConnectsIdentifiesAndGetsTheBoardWhileTheLoggerRecordsCalls()
        {
            using (var server = new StandInPlatformServer())
            {
                var context = new ExecutionContext(Transports.CreateDefaultTcpTransport("127.0.0.1:" + server.EndPoint.Port)) { Logger = new Logger() };
                var builder = new PlatformBuilder(new TestFactory());

                var platform = builder.CreatePlatform(null, context);
                var board = platform.BoardGet("TestBoard", 0);

                Assert.IsType<GenericPlatform>(platform);
                Assert.Equal("generic", platform.Identify());
                Assert.IsType<TestBoard>(board);
                Assert.Equal(new uint[] { 2, 2, 1 }, context.Logger.Log.Select(entry => entry.MethodId));
                Assert.Equal("TestBoard", ((board_identity_t)context.Logger.Log.First().ParameterArray[0]).name);
                builder.Release(platform);
            }
        }

        [Fact]
        public void BuilderRefusesAnotherPlatformThanTheOneAskedFor()
        {
            // The server names itself "other" while "generic" is asked for, so the builder refuses
            // with the PlatformId error.
            using (var server = new StandInPlatformServer { PlatformName = "other" })
            {
                var ex = Assert.Throws<ServerCompatibilityException>(() =>
                    new PlatformBuilder(new TestFactory()).CreatePlatform("generic", new ExecutionContext(server.EndPoint)));
                Assert.Equal(ServerCompatibilityException.Errors.PlatformId, ex.Error);
            }
        }

        [Fact]
        public void ErrorResultFetchesAndClearsTheServerErrorAsErpcException()
        {
            // A BoardResult of -1 makes board identify fail, so the retriever fetches the error
            // (method 3) with the code and message set here and then clears it (method 4, oneway).
            using (var server = new StandInPlatformServer { BoardResult = -1, ErrorCode = 77, ErrorMessage = "no board" })
            {
                var context = new ExecutionContext(server.EndPoint) { ErrorRetriever = new ErrorRetriever() };
                var board = new TestBoard(context, new TestFactory());

                var ex = Assert.Throws<ErpcException>(() => board.Identify());

                Assert.Equal(77, ex.ErrorCode);
                Assert.Equal("no board", ex.RemoteError.errormessage);
                Assert.Contains("Error number 77", ex.ToString());
                Assert.Equal(new byte[] { 2, 3, 4 }, server.MethodsCalled.Take(3));
            }
        }

        [Fact]
        public void PlatformWithoutAddressRunsOnTheNullTransport()
        {
            // IPAddress.None with port 0 gives a context on the null transport: Identify returns
            // an empty string, and the board comes from the fallback type.
            var context = new ExecutionContext(new IPEndPoint(IPAddress.None, 0));
            var platform = new PlatformBuilder(new TestFactory()).CreatePlatform("generic", context);

            Assert.Equal("", platform.Identify());
            platform.FallbackBoardType = "TestBoard";
            Assert.IsType<TestBoard>(platform.Boards.Single());
        }

        [Fact]
        public void DirectoryCopyLeavesOutExcludedExtensions()
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(root, "src", "sub"));
            File.WriteAllText(Path.Combine(root, "src", "a.txt"), "a");
            File.WriteAllText(Path.Combine(root, "src", "sub", "b.bin"), "b");
            File.WriteAllText(Path.Combine(root, "src", "sub", "c.csv"), "c");
            try
            {
                // Exclude is a flag set; BIN | CSV drops b.bin and c.csv from the subfolder, so
                // a.txt is the only file under dst, which the copy creates.
                FileManager.Copy(new DirectoryDescriptor(Path.Combine(root, "src")), new DirectoryDescriptor(Path.Combine(root, "dst")),
                    new FileCopyPreferences { LatestVersionOnly = false, Exclude = FileFilters.BIN | FileFilters.CSV });

                Assert.Equal(new[] { "a.txt" }, Directory.GetFiles(Path.Combine(root, "dst"), "*", SearchOption.AllDirectories).Select(Path.GetFileName));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void DirectoryCopyWithOverwriteReplacesFilesAlreadyAtTheDestination()
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(root, "src"));
            Directory.CreateDirectory(Path.Combine(root, "dst"));
            File.WriteAllText(Path.Combine(root, "src", "a.txt"), "new");
            File.WriteAllText(Path.Combine(root, "dst", "a.txt"), "old");
            try
            {
                // OverwriteExisting lets the source's "new" replace the "old" already in dst.
                FileManager.Copy(new DirectoryDescriptor(Path.Combine(root, "src")), new DirectoryDescriptor(Path.Combine(root, "dst")),
                    new FileCopyPreferences { LatestVersionOnly = false, OverwriteExisting = true, Exclude = FileFilters.None });

                Assert.Equal("new", File.ReadAllText(Path.Combine(root, "dst", "a.txt")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
