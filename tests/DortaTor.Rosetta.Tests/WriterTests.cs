/*
 * Turns one recorded session into source for each supported language and checks the written file,
 * mostly with InOrder, which only asserts that fragments occur in sequence. Each fact writes into
 * its own temporary directory, which Dispose removes. One fact records against a local platform
 * server so that server-interface calls appear. Another splits the session into per-task C modules
 * with a generated main.
 */
namespace DortaTor.Rosetta.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using DortaTor.Rosetta.CodeProviders;
    using DortaTor.Rosetta.Core;
    using DortaTor.Rosetta.Grafoi;
    using DortaTor.Rosetta.StringDiscriminators;
    using Xunit;
    using static RecordedSession;

    /// <summary>
    /// A recorded session turned into code by each writer, set up as the program's logger view
    /// sets them up.
    /// </summary>
    public class WriterTests : IDisposable
    {
        /// <summary>
        /// Rebuilt for each fact with the same six entries. Expected names such as id_0 and error_3
        /// come from each entry's position.
        /// </summary>
        private readonly CodeTask task = new CodeTask("session", Record());
        /// <summary>
        /// The GUID keeps repeated or parallel runs from writing into the same folder.
        /// </summary>
        private readonly string directory = Path.Combine(Path.GetTempPath(), "rosetta-" + Guid.NewGuid());

        public void Dispose()
        {
            // Deleted recursively because the writers may leave several files there. Facts that
            // never write leave no folder, hence the check.
            if (Directory.Exists(directory)) Directory.Delete(directory, true);
        }

        /// <summary>
        /// The file name comes from the task's name plus the writer's extension, so callers pass
        /// session.py, session.m and so on.
        /// </summary>
        private string Write(IProceduralGrafeas grafeas, string fileName)
        {
            grafeas.BuildModule(task).WriteToFile(directory);
            return File.ReadAllText(Path.Combine(directory, fileName));
        }

        [Fact]
        public void PythonScriptReplaysTheSession()
        {
            var code = Write(new PythonGrafeas
            {
                ClientSideMethodNameProvider = ClientNames(),
                ConnectionCodeProvider = new PythonTcpClientConnectionCodeProvider("127.0.0.1", "analog", "pw", "/srv", "server", "5000"),
                StringDiscriminator = new LengthBasedStringDiscriminator(256, 256),
            }, "session.py");

            // Values given to the connection provider reappear in the script, here the address.
            InOrder(code, "clr.AddReference(\"DortaTor.EvalClient\")", "def session():", "ipAddress = '127.0.0.1'",
                "\tadcDevice_0 = board.DeviceGet[AdcDevice](0)",
                "\terror_code_0 = adcDevice_0.Common.platform_identify(id_0)",
                "\t# clear the error record", "\tadcDevice_0.Common.errors_clear()",
                "adcDevice_0.Common.errors_get(", "\tprint(\"done\")", "if __name__ == '__main__':");
            // Generated Python indents with tabs; a newline followed by four spaces would mean
            // space indentation crept in.
            Assert.DoesNotContain("\n    ", code);
        }

        [Fact]
        public void MatlabFunctionReplaysTheSessionAndEndsWithItsHelpers()
        {
            var code = Write(new MatlabGrafeas
            {
                ClientSideMethodNameProvider = ClientNames(),
                ConnectionCodeProvider = new MatlabTcpClientConnectionCodeProvider("127.0.0.1", "analog", "pw", "/srv", "server", "5000"),
            }, "session.m");

            // MATLAB calls the generic DeviceGet through NET.invokeGenericMethod with the full
            // type name. Its helper functions follow the session function's end.
            InOrder(code, "function [adcDevice_0] = session()", "NET.addAssembly([INSTALL_DIRECTORY 'DortaTor.EvalClient.dll']);",
                "board = boardArray(1);", "adcDevice_0 = NET.invokeGenericMethod(board, 'DeviceGet', { 'DortaTor.Rosetta.Tests.AdcDevice' }, 0);",
                "[error_code_0] = adcDevice_0.Common.platform_identify(id_0);", "% clear the error record",
                "adcDevice_0.Common.errors_clear();", "fprintf(\"done\\n\");", "end", "function [buff] = build_str_buff(len, s)");
        }

        [Fact]
        public void CFunctionCallsTheServerNamesAndHandlesEachError()
        {
            // Without CustomErrorHandling, the macro returns any non-zero code, and every call is
            // followed by the macro.
            var code = Write(new CGrafeas { ClientSideMethodNameProvider = ClientNames(), ServerSideMethodNameProvider = ServerNames() }, "session.c");

            InOrder(code, "#include \"raldaren_common.h\"", "#define AUTOGENERATOR_ERROR_HANDLER(errorCode) if (0 != errorCode) { return errorCode; }",
                "int session()", "raldaren_adc_Device_t * adcDevice_0 = NULL;",
                "raldaren_platform_identity_t id_0 = {", ".name = \"\"",
                "error_code = raldaren_platform_identify(adcDevice_0, &id_0);", "AUTOGENERATOR_ERROR_HANDLER(error_code);",
                "/* clear the error record */", "error_code = raldaren_errors_clear(adcDevice_0);", "AUTOGENERATOR_ERROR_HANDLER(error_code);",
                "error_code = raldaren_errors_get(adcDevice_0, &error_3);", "printf(\"%s\", \"done\");", "return error_code;");
        }

        [Fact]
        public void LegacyCFunctionReplaysTheSession()
        {
            var code = Write(new LegaCGrafeas { ClientSideMethodNameProvider = ClientNames(), ServerSideMethodNameProvider = ServerNames() }, "session.c");

            // Only the calls and their order are checked here.
            InOrder(code, "int session()", "error_code = raldaren_platform_identify(adcDevice_0, &id_0);", "error_code = raldaren_errors_clear(adcDevice_0);");
        }

        [Fact]
        public void GTestRunsTheSessionAsOneTestBetweenSetupAndTeardown()
        {
            // The two strings become the fixture's setup and teardown code. In GTest output the
            // error macro expands to an empty block.
            var code = Write(new GTestGrafeas("platform_open();", "platform_close();") { ClientSideMethodNameProvider = ClientNames(), ServerSideMethodNameProvider = ServerNames() }, "session.c");

            InOrder(code, "#define AUTOGENERATOR_ERROR_HANDLER(errorCode) { } // do not handle errors", "class session : public::testing::Test",
                "platform_open();", "platform_close();", "GTEST_TEST_(session, session, session, ::testing::internal::GetTypeId<session>())",
                "error_code = raldaren_platform_identify(adcDevice_0, &id_0);", "return error_code;");
        }

        [Fact]
        public void CSharpProgramReplaysTheSession()
        {
            // C# output builds the feature set directly on the context as common_0 instead of
            // going through a device getter.
            var code = Write(new CSharpGrafeas { ConnectionCodeProvider = new CSharpTcpClientConnectionCodeProvider("127.0.0.1", "analog", "pw", "/srv", "server", "5000") }, "session.cs");

            InOrder(code, "using DortaTor.EvalClient.Standard;", "namespace DortaTor.Autogenerated", "public static class sessionClass",
                "public static void Main(string[] args)", "var transport = Transports.CreateDefaultTcpTransport(ipAddress + ':' + portNumber);",
                "var common_0 = new Common(context);", "common_0.platform_identify(id_0);", "// clear the error record",
                "common_0.errors_clear();", "Console.WriteLine(\"done\");");
        }

        [Fact]
        public void CSharpDeviceGetterUsesTheBoardTheBoardGetterDeclares()
        {
            var code = new System.Text.StringBuilder();
            // Any BaseBoard type will do; what matters is the variable name the getter declares,
            // because the device line reads from it.
            new CSharpBoardGetProvider().GetBoard(code, typeof(DortaTor.EvalClient.BaseBoard));
            // The device is only used for its type name; the IPAddress.None end point is never
            // contacted.
            new CSharpDeviceGetInitializationProvider().InitializeDevice(code, new AdcDevice(new DortaTor.EvalClient.ExecutionContext(new System.Net.IPEndPoint(System.Net.IPAddress.None, 0))), "adcDevice_0");

            InOrder(code.ToString(), "var board = ", "var adcDevice_0 = board.DeviceGet<AdcDevice>(0);");
        }

        [Fact]
        public void EachWriterReplaysTheServerInterfaceCallsOfAPlatformSession()
        {
            // Recorded over TCP on 127.0.0.1. Getting the platform and the board adds two
            // board_identify calls, each through its own interface instance, before the device's
            // platform_identify, which therefore becomes entry 2.
            var platformTask = new CodeTask("session", RecordOnPlatform());
            string Code(IProceduralGrafeas grafeas) => grafeas.BuildModule(platformTask).CodeBuilder.ToString();

            // All three C writers derive from CGrafeasBase, so the same name providers and the
            // same expected fragments apply to each.
            foreach (var c in new CGrafeasBase[] { new CGrafeas(), new LegaCGrafeas(), new GTestGrafeas("platform_open();", "platform_close();") })
            {
                c.ClientSideMethodNameProvider = ClientNames();
                c.ServerSideMethodNameProvider = ServerNames();
                InOrder(Code((IProceduralGrafeas)c), "#include \"raldaren_evalclient_server_interface.h\"", "raldaren_EvalClient_server_interface * evalClient_server_interface_0 = NULL;",
                    "raldaren_adc_Device_t * adcDevice_0 = NULL;", ".name = \"TestBoard\"", "error_code = raldaren_board_identify(evalClient_server_interface_0, &id_0);",
                    "error_code = raldaren_board_identify(evalClient_server_interface_1, &id_1);", ".name = \"generic\"", "error_code = raldaren_platform_identify(adcDevice_0, &id_2);");
            }
            InOrder(Code(new PythonGrafeas { ClientSideMethodNameProvider = ClientNames() }), "board = platform.Boards[0]",
                "\tevalClient_server_interface_0 = EvalClient_server_interface(context)", "\tadcDevice_0 = board.DeviceGet[AdcDevice](0)",
                "id_0 = board_identity_t(\"TestBoard\")", "error_code_0 = evalClient_server_interface_0.board_identify(id_0)",
                "error_code_1 = evalClient_server_interface_1.board_identify(id_1)", "error_code_2 = adcDevice_0.Common.platform_identify(id_2)");
            InOrder(Code(new MatlabGrafeas { ClientSideMethodNameProvider = ClientNames() }),
                "\tevalClient_server_interface_0 = DortaTor.EvalClient.EvalClientServerInterface.EvalClient_server_interface(context);",
                "[error_code_0] = evalClient_server_interface_0.board_identify(id_0);", "[error_code_2] = adcDevice_0.Common.platform_identify(id_2);");
            InOrder(Code(new CSharpGrafeas { ConnectionCodeProvider = new CSharpTcpClientConnectionCodeProvider("127.0.0.1", "analog", "pw", "/srv", "server", "5000") }),
                "var evalClient_server_interface_0 = new EvalClient_server_interface(context);", "var common_0 = new Common(context);",
                "evalClient_server_interface_0.board_identify(id_0);", "evalClient_server_interface_1.board_identify(id_1);", "common_0.platform_identify(id_2);");
        }

        [Fact]
        public void CTaskModulesGiveMainAHeaderAndABodyPerTask()
        {
            var grafeas = new CGrafeas { ClientSideMethodNameProvider = ClientNames(), ServerSideMethodNameProvider = ServerNames() };
            var log = Record();

            // Take(1) keeps platform_identify, and Skip(2).Take(1) keeps errors_clear, skipping
            // the comment entry between them.
            var modules = grafeas.BuildTaskModules(new[] { new CodeTask("identify", log.Take(1)), new CodeTask("clear", log.Skip(2).Take(1)) });
            modules.WriteToFiles(directory);

            // A main module comes first, then one module per task in the order given.
            Assert.Equal(new[] { "main", "identify", "clear" }, modules.Select(m => m.Name));
            // main includes each task header and calls each task function with the device, in task
            // order.
            InOrder(File.ReadAllText(Path.Combine(directory, "main.c")), "#include \"identify.h\"", "#include \"clear.h\"", "int main()",
                "error_code = identify(adcDevice_0);", "error_code = clear(adcDevice_0);");
            // The header has an include guard built from the upper-cased task name and declares
            // the function that takes the device pointer.
            InOrder(File.ReadAllText(Path.Combine(directory, "clear.h")), "#ifndef _CLEAR_H_", "#include \"raldaren_common.h\"",
                "int clear(raldaren_adc_Device_t * adcDevice_0);", "#endif");
            InOrder(File.ReadAllText(Path.Combine(directory, "clear.c")), "#include \"clear.h\"", "int clear(raldaren_adc_Device_t * adcDevice_0)",
                "error_code = raldaren_errors_clear(adcDevice_0);");
        }
    }
}
