/*
 * Writes a complete googletest source module for one recorded task. BuildModule works in one
 * scoped builder and writes the context, the procedure calls and then the closeout. The context
 * emits the header, the includes and the helper macros, then a fixture class named after the task.
 * That fixture's SetUp and TearDown hold the given setup and teardown text. The context then opens
 * a test body that declares error_code, and WriteCloseoutContext later closes that body. By
 * default the error handler does nothing.
 */
using DortaTor.Peitho;
using DortaTor.Rosetta.CodeBuilderTypes;
using DortaTor.Rosetta.CodeProviders;
using DortaTor.Rosetta.Core;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace DortaTor.Rosetta.Grafoi
{
    public class GTestGrafeas : CGrafeasBase, IProceduralGrafeas
    {
        public string TestSetup { get; }
        public string TestTeardown { get; }

        public GTestGrafeas(string testSetup, string testTeardown)
        {
            TestSetup = testSetup;
            TestTeardown = testTeardown;

            // This is a single line with no '#', so the base setter accepts it.
            CustomErrorHandling = "{ } // do not handle errors";
        }

        public override void WriteContext(ICodeTask task, ProcedureCallCodeBuilder codeBuilder, Dictionary<object, string> namedDevices, IEnumerable<Assembly> otherNecessaryAssemblyImports = null)
        {
            StringBuilder builder = new StringBuilder();

            WriteDocumentationHeader(codeBuilder);

            WriteIncludes(task, codeBuilder, null);

            BuildHelperFunctions(codeBuilder);

            // The setup and teardown text is inserted verbatim into SetUp and TearDown, so it must
            // be valid code for those bodies.
            builder.AppendLine("class " + task.Name + " : public::testing::Test" +
                "\r\n    {" +
                "\r\n    public:" +
                "\r\n        virtual ~" + task.Name + "() = default;\r\n" +
                "\r\n        // Run before the first test in this test fixture" +
                "\r\n        static void SetUpTestCase()" +
                "\r\n        {" +
                "\r\n            // See TestEnvironment.Setup()" +
                "\r\n        }\r\n" +
                "\r\n        // Run after the last test in this test fixture" +
                "\r\n        static void TearDownTestCase()" +
                "\r\n        {" +
                "\r\n            // See TestEnvironment.TearDown()" +
                "\r\n        }\r\n" +
                "\r\n        // Run before each test" +
                "\r\n        virtual void SetUp()" +
                "\r\n        {" +
                "\r\n            " + TestSetup + "" +
                "\r\n        }\r\n" +
                "\r\n        // Run after each test" +
                "\r\n        virtual void TearDown()" +
                "\r\n        {" +
                "\r\n            " + TestTeardown + "" +
                "\r\n        }" +
                "\r\n    };");
            builder.AppendLine();

            // This is googletest's internal test macro, with the task name as test case, test name
            // and parent fixture, so the fixture's SetUp and TearDown run around the body.
            builder.AppendLine($"GTEST_TEST_({task.Name}, {task.Name}, {task.Name}, ::testing::internal::GetTypeId<{task.Name}>())");
            builder.AppendLine("{");
            // Each generated call assigns error_code, and the closeout returns it.
            builder.AppendLine($"\tint32_t error_code = 0;{Environment.NewLine}");
            codeBuilder.AddCodeSnippet(new CodeSnippet(builder.ToString(), CodeSnippetType.MainMethodDefinition));

            // Device contexts are written inside the test body, before the calls.
            WriteDeviceContexts(codeBuilder, namedDevices);
        }

        public CodeModule BuildModule(ICodeTask task)
        {
            // CleanSlate runs before the builder is created and before any devices are named.
            CleanSlate();
            ProcedureCallCodeBuilder builder;
            using (CreateNewScopedProcedureCallCodeBuilder(out builder))
            {
                // The devices are named once, so calls use the same variable names as the
                // declared contexts.
                Dictionary<object, string> namedDevices = GetNamedDevices(AllParentContextObjectsInLog(task));

                // Order matters: the context opens the test body that the closeout closes, and the
                // calls fall between them.
                WriteContext(task, builder, namedDevices);

                WriteProcedureCalls(builder, task, namedDevices);

                WriteCloseoutContext(task, builder);
            }

            return new CodeModule(task.Name, "c", builder);
        }

        public override void WriteCloseoutContext(ICodeTask task, ProcedureCallCodeBuilder codeBuilder)
        {
            StringBuilder builder = new StringBuilder();

            // The custom closeout text goes before the return, inside the test body.
            builder.Append(CustomCloseoutSection);
            builder.AppendLine("\treturn error_code;");
            builder.AppendLine("}");

            codeBuilder.AddCodeSnippet(new CodeSnippet(builder.ToString(), CodeSnippetType.MainMethodCloseout));
        }
    }
}
