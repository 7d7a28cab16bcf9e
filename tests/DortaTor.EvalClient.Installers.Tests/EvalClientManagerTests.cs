/*
 * Compiles a platform library and a board library into a fresh temporary folder. It then points
 * the EvalClientManager singleton at that folder and checks that the manager's builder creates
 * platforms and boards by their client type ids. An unknown id is refused with an exception that
 * quotes it.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Net;
using DortaTor.Peitho;
using Microsoft.CSharp;
using Xunit;

namespace DortaTor.EvalClient.Installers.Tests
{
    public class EvalClientManagerTests
    {
        /// <summary>
        /// Compiles a client library as the platform and board makers ship them: a client class
        /// named by its client type id, in a file whose name tells its kind.
        /// </summary>
        private static void CompileClient(string folder, string fileName, string code)
        {
            // The references are System.dll and the assemblies that define BasePlatform and
            // ExecutionContextBase, so a snippet can derive from them; the output assembly is
            // written as folder/fileName.
            var parameters = new CompilerParameters(new[] { "System.dll", typeof(BasePlatform).Assembly.Location, typeof(ExecutionContextBase).Assembly.Location },
                Path.Combine(folder, fileName));
            // The prepended usings let each snippet be a bare class declaration.
            var results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
                "using System; using System.Collections.Generic; using DortaTor.EvalClient; using DortaTor.Peitho; " + code);
            // The compiler errors become the assertion message, so a broken snippet reports why it
            // failed.
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
        }

        [Fact]
        public void ManagerFindsTheClientLibrariesInItsFolderAndBuildsPlatformsAndBoardsById()
        {
            // A GUID-named folder keeps the compiled libraries apart from other runs.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            CompileClient(folder, "Stand.Platform.dll",
                "[Client(ClientTypeId = \"stand\")] public class StandPlatform : GenericPlatform { " +
                "public StandPlatform(ExecutionContextBase executionContext, IClientFactory<BaseBoard> boardFactory) : base(executionContext, boardFactory) { } }");
            CompileClient(folder, "Stand.Board.dll",
                "[Client(ClientTypeId = \"standboard\")] public class StandBoard : BaseBoard { " +
                "public StandBoard(ExecutionContextBase executionContext, IClientFactory<BaseDevice> deviceFactory) : base(executionContext, deviceFactory) { } " +
                "public override List<Type> DeviceTypes => new List<Type>(); public override string Name => \"StandBoard\"; }");

            // Instance is process-wide, so this folder stays the one it was initialized with for
            // anything else in the same run.
            EvalClientManager.Instance.Initialize(folder);
            var builder = EvalClientManager.Instance.PlatformBuilder;
            var context = new ExecutionContext(new IPEndPoint(IPAddress.None, 0));

            var platform = builder.CreatePlatform("stand", context);
            // With a fallback board type set, Boards yields one board built by the "standboard"
            // library.
            platform.FallbackBoardType = "standboard";

            Assert.Equal("StandPlatform", platform.GetType().Name);
            Assert.Equal("StandBoard", ((BaseBoard)platform.Boards.Single()).Name);
            // "other" matches no compiled client, so creation throws and the message names the id
            // in quotes.
            var ex = Assert.Throws<ComponentCreationException>(() => builder.CreatePlatform("other", context));
            Assert.Contains("\"other\"", ex.Message);
            builder.Release(platform);
            Directory.Delete(folder, true);
        }
    }
}
