/*
 * Checks the code generators against one recorded macro: the factory and plug-in lookup, the text
 * each language generator writes, the hex formats, and the C# solution written to disk. Each test
 * builds a fresh container through Host.Create and resolves a generator by its full id. Generate
 * normalises line breaks and Lines splits output into comparable lines, so expectations can be
 * written as plain string arrays. Two tests start a python3 process, so python3 must be on the
 * PATH, and the solution test compiles the written code with CodeDom.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.CodeGeneration.Generators;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using Xunit;

namespace DortaTor.Csa.Evaluation.CodeGeneration.Tests
{
    /// <summary>
    /// Tests share no state: every generator comes from a new Host, and the file-system tests each
    /// write into their own new temporary folder.
    /// </summary>
    public class CodeGenerationTests
    {
        /// <summary>
        /// Backslash-separated context path of the recorded chip; the expectations use it verbatim
        /// for C# and MATLAB, with doubled backslashes for Python, and in dotted form without the
        /// leading separator for the context hex format.
        /// </summary>
        private const string Chip = @"\System\Subsystem_1\AD9081 Board\AD9081";

        /// <summary>
        /// A macro as the macro tool records it: a comment, hardware added, register writes and reads in a chip's
        /// context, a skipped write, a breakpoint, a support transaction and a line that is no call.
        /// </summary>
        private static readonly RecordedMacro Recorded = new RecordedMacro(
            new RecordedCommand { Comment = "Bring up the board", CommentIndicator = "#" },
            new RecordedCommand("AddAttachedHardware(\"AD9081-FMCA-EBZ\");", "AddAttachedHardware", "", new Parameter(0, "componentId", "AD9081-FMCA-EBZ")),
            new RecordedCommand("WriteRegister(0x20, 0x5F);", "WriteRegister", Chip, new Parameter(1, "data", "0x5F"), new Parameter(0, "address", "0x20")),
            new RecordedCommand("ReadRegister(0x20);", "ReadRegister", Chip, new Parameter(0, "address", "0x20")) { Breakpoint = true },
            new RecordedCommand("WriteRegister(0x21, 0x01);", "WriteRegister", Chip, new Parameter(0, "address", "0x21"), new Parameter(1, "data", "0x01")) { Skip = true },
            new RecordedCommand("Support.Transactions.ImportData(\"C:\\data\\capture.csv\");", "ImportData", ""),
            new RecordedCommand("Wait 100", null, ""));

        [Fact]
        public void FactoryGivesEveryBuiltInGeneratorByDisplayName()
        {
            // The factory lists ids, not display names; ordinal sorting keeps the comparison
            // independent of registration order.
            var factory = Host.Create().Container.Resolve<ICodeGeneratorFactory>();

            Assert.Equal(
                new[] { "BuiltIn.ACE Hex", "BuiltIn.ACE Macro", "BuiltIn.C# Solution", "BuiltIn.Hex", "BuiltIn.MATLAB", "BuiltIn.Python" },
                factory.GeneratorIds.OrderBy(id => id, StringComparer.Ordinal));
            // Lookup needs the "BuiltIn." prefix plus the display name.
            Assert.True(factory.TryGetCodeGenerator("BuiltIn.Python", out var python));
            Assert.IsType<PythonGenerator>(python);
            // The bare display name is no id.
            Assert.False(factory.TryGetCodeGenerator("Python", out _));
        }

        [Fact]
        public void PluginGeneratorIsKeyedByItsExtensionIdAndLeavesWithThePlugin()
        {
            var host = Host.Create();
            // Loads the plug-in folder named by id and version; the generator it adds is keyed by
            // the plug-in id, "MoreGenerators", plus the display name.
            var plugins = host.LoadPlugin("MoreGenerators.1.0.0");
            var factory = host.Container.Resolve<ICodeGeneratorFactory>();

            Assert.True(factory.TryGetCodeGenerator("MoreGenerators.Hex", out var generator));
            Assert.IsType<HexGenerator>(generator);
            // Seven ids: the six built-in generators plus the one from the plug-in.
            Assert.Equal(7, factory.GeneratorIds.Count());

            // Unloading goes through the repository that loaded the plug-in and takes the id
            // without its version; afterwards the same factory no longer finds the generator.
            Assert.True(plugins.TryUnloadPlugin("MoreGenerators"));
            Assert.False(factory.TryGetCodeGenerator("MoreGenerators.Hex", out _));
        }

        [Fact]
        public void CSharpGeneratorWritesClientCalls()
        {
            // From Recorded, the expected body shows: parameters ordered by Position (the first
            // write lists data before address but prints address first), the skipped write left
            // out, the breakpoint ignored, one ContextPath line before the first chip command, the
            // support transaction sent through Run, and the line that is no call turned into a
            // comment.
            var code = Generate("C# Solution");

            // The address carries the port 2357 that Host registers for the remoting server.
            Assert.Contains("RequestClient client = manager.CreateRequestClient(\"localhost:2357\");", code);
            Assert.Contains(string.Join("\n",
                "        public static void ExecuteMacro(RequestClient client)",
                "        {",
                "           client.AddByComponentId(\"AD9081-FMCA-EBZ\");",
                "           client.ContextPath = @\"" + Chip + "\";",
                "           client.WriteRegister(\"0x20\", \"0x5F\");",
                "           client.ReadRegister(\"0x20\");",
                "           client.Run(\"ImportData(C:\\\\data\\\\capture.csv)\");",
                "           // Wait 100",
                "         }"), code);
        }

        [Fact]
        public void PythonGeneratorWritesClientCalls()
        {
            var code = Generate("Python");

            // Same body as for C#, but Python needs each backslash of the context path doubled,
            // and two blank lines then separate the function from the main block.
            Assert.Contains("    client = manager.CreateRequestClient(\"localhost:2357\")", code);
            Assert.Contains(string.Join("\n",
                "def execute_macro(client):",
                "    client.AddByComponentId(\"AD9081-FMCA-EBZ\")",
                "    client.ContextPath = \"" + Chip.Replace("\\", "\\\\") + "\"",
                "    client.WriteRegister(\"0x20\", \"0x5F\")",
                "    client.ReadRegister(\"0x20\")",
                "    client.Run(\"ImportData(C:\\\\data\\\\capture.csv)\")",
                "    # Wait 100",
                "",
                "",
                "if __name__ == \"__main__\":"), code);
        }

        [Fact]
        public void MatlabGeneratorWritesClientCalls()
        {
            var code = Generate("MATLAB");

            // MATLAB code gets only the port number, not "localhost:port".
            Assert.Contains("client = manager.CreateRequestClient(2357);", code);
            Assert.Contains(string.Join("\n",
                "function execute_macro(client)",
                "    client.AddByComponentId('AD9081-FMCA-EBZ');",
                "    client.ContextPath = '" + Chip + "';",
                "    client.WriteRegister('0x20', '0x5F');",
                "    client.ReadRegister('0x20');",
                "    client.Run('ImportData(C:\\\\data\\\\capture.csv)');",
                "    % Wait 100",
                "end"), code);
        }

        [Fact]
        public void MacroGeneratorWritesCommandsWithSkipAndBreakMarkers()
        {
            // Unlike the remoting generators, the macro format keeps every command, including the
            // skipped one. Each command is written as its recorded text, with " [break]" or "
            // [skip]" appended, and the header comes first.
            var lines = Lines(Generate("ACE Macro"));

            Assert.Equal("-- DortaTor, Inc. evaluation macro file", lines[0]);
            Assert.Equal(new[]
            {
                "# Bring up the board",
                "AddAttachedHardware(\"AD9081-FMCA-EBZ\");",
                "WriteRegister(0x20, 0x5F);",
                "ReadRegister(0x20); [break]",
                "WriteRegister(0x21, 0x01); [skip]",
                "Support.Transactions.ImportData(\"C:\\data\\capture.csv\");",
                "Wait 100",
            }, lines.Skip(1));
        }

        [Fact]
        public void MacroGeneratorKeepsUserCommentsAndWritesTheHeaderOnce()
        {
            // The first comment already equals the header text, so the generator must not write
            // the header a second time; the "//" indicator of the user comment is kept as
            // recorded.
            var macro = new RecordedMacro(
                new RecordedCommand { Comment = "DortaTor, Inc. evaluation macro file", CommentIndicator = "--" },
                new RecordedCommand { Comment = "Set the clock", CommentIndicator = "//" },
                new RecordedCommand("WriteRegister(0x20, 0x5F);", "WriteRegister", Chip));

            Assert.Equal(new[]
            {
                "-- DortaTor, Inc. evaluation macro file",
                "// Set the clock",
                "WriteRegister(0x20, 0x5F);",
            }, Lines(Generate("ACE Macro", macro)));
        }

        [Fact]
        public void HexGeneratorsWriteRegisterAccessesAsHex()
        {
            // Both hex formats keep only comments and register accesses, so hardware, support and
            // non-call lines drop out. Values lose their "0x" prefix and leading zeros ("0x01"
            // becomes "1"). The skipped write is still written here.
            Assert.Equal(new[] { "# Bring up the board", "W \t20\t5F\t", "R \t20\t", "W \t21\t1\t" }, Lines(Generate("Hex")));
            Assert.Equal(new[]
            {
                "# Bring up the board",
                "System.Subsystem_1.AD9081 Board.AD9081\tW\t20\t5F\t",
                "System.Subsystem_1.AD9081 Board.AD9081\tR\t20\t",
                "System.Subsystem_1.AD9081 Board.AD9081\tW\t21\t1\t",
            }, Lines(Generate("ACE Hex")));
        }

        [Fact]
        public void HexGeneratorsKeepRegisterCommentsAndRejectValuesThatAreNoNumbers()
        {
            // These commands carry no parameters, so the hex generators must read address and
            // value from the command text. RawWriteRegister counts as a write, and decimal 255
            // becomes FF. The trailing "// reset" becomes "# reset".
            var macro = new RecordedMacro(
                new RecordedCommand("RawWriteRegister(0x10, 255); // reset", "RawWriteRegister", Chip),
                new RecordedCommand("WriteRegister(0x11, high);", "WriteRegister", Chip));

            // A value that is no number is dropped from the plain hex output, while the context
            // format writes it as a commented "# ERR:" line with Invalid(high).
            Assert.Equal(new[] { "W \t10\tFF\t# reset" }, Lines(Generate("Hex", macro)));
            Assert.Equal(new[]
            {
                "System.Subsystem_1.AD9081 Board.AD9081\tW\t10\tFF\t# reset",
                "# ERR: System.Subsystem_1.AD9081 Board.AD9081\tW\t11\tInvalid(high)\t",
            }, Lines(Generate("ACE Hex", macro)));
        }

        [Fact]
        public void HexGeneratorsWriteAReadInAnyCasingAsRead()
        {
            // The command text starts with a lower-case "readRegister", yet both formats must
            // still emit an R line.
            var macro = new RecordedMacro(new RecordedCommand("readRegister(0x20);", "ReadRegister", Chip));

            Assert.Equal(new[] { "R \t20\t" }, Lines(Generate("Hex", macro)));
            Assert.Equal(new[] { "System.Subsystem_1.AD9081 Board.AD9081\tR\t20\t" }, Lines(Generate("ACE Hex", macro)));
        }

        [Fact]
        public void PythonAndCSharpKeepTheBackslashesOfAnArrayValue()
        {
            // Array-valued parameter with one path; the Python line is handed to a real Python
            // parser, so the check is on the value Python would see, not on the escaping.
            var macro = new RecordedMacro(
                new RecordedCommand("SetFilePath(x);", "SetFilePath", "", new Parameter(0, "path", new[] { @"C:\temp\capture.csv" })));

            var call = Lines(Generate("Python", macro)).Single(l => l.Contains("client.SetFilePath("));
            Assert.Equal(@"C:\temp\capture.csv", PythonLiteral(call.Substring(call.IndexOf('(') + 1).TrimEnd(')')));
            Assert.Contains(@"client.SetFilePath(""C:\\temp\\capture.csv"");", Generate("C# Solution", macro));
        }

        [Fact]
        public void APythonScriptOfCommentsAloneCompiles()
        {
            // With only a comment and a non-call line, the function body holds nothing but
            // comments, which Python rejects unless the generator adds a statement; the test asks
            // python3 to compile the script.
            var macro = new RecordedMacro(new RecordedCommand { Comment = "Nothing yet", CommentIndicator = "#" }, new RecordedCommand("Wait 100", null, ""));
            var python = new System.Diagnostics.ProcessStartInfo("python3", "-c \"import sys; compile(sys.stdin.read(), 'macro.py', 'exec')\"")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true,
            };
            using (var process = System.Diagnostics.Process.Start(python))
            {
                process.StandardInput.Write(Generate("Python", macro));
                process.StandardInput.Close();
                // Standard error is read to the end before waiting, so a full pipe cannot block
                // the child while the test waits for it to exit.
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, error);
            }
        }

        [Fact]
        public void RemotingGeneratorsWriteContextOnlyWhenItChanges()
        {
            // The hardware command has an empty context and must not reset the remembered context,
            // so the second read of the chip writes no ContextPath. The switch to tx_dac writes
            // one.
            var macro = new RecordedMacro(
                new RecordedCommand("ReadRegister(0x20);", "ReadRegister", Chip, new Parameter(0, "address", "0x20")),
                new RecordedCommand("AddAttachedHardware(\"B\");", "AddAttachedHardware", "", new Parameter(0, "componentId", "B")),
                new RecordedCommand("ReadRegister(0x21);", "ReadRegister", Chip, new Parameter(0, "address", "0x21")),
                new RecordedCommand("ReadRegister(0x22);", "ReadRegister", @"\System\Subsystem_1\AD9081 Board\tx_dac", new Parameter(0, "address", "0x22")));

            // Keeps the function body only: the lines after the def line up to the first blank
            // line.
            var lines = Lines(Generate("Python", macro)).SkipWhile(l => l != "def execute_macro(client):").Skip(1).TakeWhile(l => l.Length > 0).ToArray();
            Assert.Equal(new[]
            {
                "    client.ContextPath = \"" + Chip.Replace("\\", "\\\\") + "\"",
                "    client.ReadRegister(\"0x20\")",
                "    client.AddByComponentId(\"B\")",
                "    client.ReadRegister(\"0x21\")",
                "    client.ContextPath = \"\\\\System\\\\Subsystem_1\\\\AD9081 Board\\\\tx_dac\"",
                "    client.ReadRegister(\"0x22\")",
            }, lines);
            // Python reads the context back as it was recorded: "\t" of "\tx_dac" stays two characters, no TAB.
            Assert.Equal(@"\System\Subsystem_1\AD9081 Board\tx_dac", PythonLiteral(lines[4].Split(new[] { '=' }, 2)[1]));
        }

        [Fact]
        public void RemotingGeneratorsTakeOneValueOfAnArrayParameterAndRefuseMore()
        {
            // A single-element array becomes one value, with its surrounding double quotes
            // removed: "\"C:\\capture.csv\"" turns into 'C:\capture.csv'.
            Func<object, IMacro> macro = values => new RecordedMacro(
                new RecordedCommand("SetFilePath(x);", "SetFilePath", "", new Parameter(0, "path", values)));

            Assert.Contains("client.SetFilePath('C:\\capture.csv');", Generate("MATLAB", macro(new[] { "\"C:\\capture.csv\"" })));
            // Two elements cannot become one argument, so generation throws.
            Assert.Throws<NotSupportedException>(() => Generate("MATLAB", macro(new[] { "a", "b" })));
        }

        [Fact]
        public void CSharpSolutionIsWrittenFromTheTemplatesAroundTheGeneratedCode()
        {
            var code = Generate("C# Solution");
            var folder = TempFolder();
            // The folder is new, so no replace question comes up; the only question recorded is
            // whether to open the solution, and Answers replies No.
            var answers = new Answers(replace: MessageBoxResult.No);

            // The path passed here ends in a separator; the next test passes one without, and both
            // must land in the same layout.
            CSharpSolutionGenerator.CreateCSharpSolution(code, folder + "\\", "RegisterMacro", answers);

            var solution = Path.Combine(folder, "RegisterMacro");
            var project = Path.Combine(solution, "RegisterMacro");
            Assert.Equal(code, File.ReadAllText(Path.Combine(project, "GeneratedMacroCommands.cs")));
            var csproj = XDocument.Load(Path.Combine(project, "RegisterMacro.csproj"));
            var projectGuid = csproj.Descendants("ProjectGuid").Single().Value;
            // The program compiles against the references the project names, from the program folder.
            var references = csproj.Descendants("HintPath").Select(h => h.Value).ToArray();
            // The project must name exactly one reference, the Csa library beside the assembly of
            // CodeGeneratorFactory.
            Assert.Equal(new[] { Path.Combine(Path.GetDirectoryName(typeof(CodeGeneratorFactory).Assembly.Location), "DortaTor.Csa.dll") }, references);
            // Compiling the generated file against the references the project names proves the
            // code and references fit together, without needing a build of the project file.
            var built = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromFile(
                new System.CodeDom.Compiler.CompilerParameters(references.Concat(new[] { "System.dll" }).ToArray(), Path.Combine(folder, "RegisterMacro.exe")) { GenerateExecutable = true },
                Path.Combine(project, "GeneratedMacroCommands.cs"));
            Assert.False(built.Errors.HasErrors, string.Join("\n", built.Errors.Cast<System.CodeDom.Compiler.CompilerError>()));
            var sln = File.ReadAllText(Path.Combine(solution, "RegisterMacro.sln"));
            // The solution must point at the project by the same GUID that the csproj declares.
            Assert.Contains("= \"RegisterMacro\", \"RegisterMacro\\RegisterMacro.csproj\", \"" + projectGuid + "\"", sln);
            Assert.Equal("configuration", XDocument.Load(Path.Combine(project, "App.config")).Root.Name);
            Assert.Contains("[assembly: AssemblyVersion(", File.ReadAllText(Path.Combine(project, "Properties", "AssemblyInfo.cs")));
            Assert.Equal(new[] { "Would you like to open the new solution?" }, answers.Questions);
        }

        [Fact]
        public void CSharpSolutionReplacesAnExistingFolderOnlyWhenTheUserAgrees()
        {
            var folder = TempFolder();
            var old = Path.Combine(folder, "RegisterMacro", "old.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(old));
            File.WriteAllText(old, "kept");

            // With No, the existing folder and its file stay and no project folder is created
            // inside it.
            CSharpSolutionGenerator.CreateCSharpSolution("// code", folder, "RegisterMacro", new Answers(replace: MessageBoxResult.No));
            Assert.True(File.Exists(old));
            Assert.False(Directory.Exists(Path.Combine(folder, "RegisterMacro", "RegisterMacro")));

            // With Yes, the old contents go and the full solution is written in their place.
            CSharpSolutionGenerator.CreateCSharpSolution("// code", folder, "RegisterMacro", new Answers(replace: MessageBoxResult.Yes));
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(Path.Combine(folder, "RegisterMacro", "RegisterMacro.sln")));
        }

        /// <summary>
        /// A new host per call keeps generators from sharing state. The CRLF replacement lets
        /// expectations use "\n" whatever the template files hold.
        /// </summary>
        private static string Generate(string displayName, IMacro macro = null)
        {
            Assert.True(Host.Create().Container.Resolve<ICodeGeneratorFactory>().TryGetCodeGenerator("BuiltIn." + displayName, out var generator));
            // The templates keep the line breaks of their source file; the written lines end in Environment.NewLine.
            return generator.Generate(macro ?? Recorded).Replace("\r\n", "\n");
        }

        /// <summary>
        /// The lines of an output, without the licence header lines and the last line break.
        /// </summary>
        private static string[] Lines(string text) => text.TrimEnd('\n').Split('\n').Where(l => !l.StartsWith("##")).ToArray();

        private static string TempFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so each test gets its own
            // folder; the folders are not removed afterwards.
            var folder = Path.Combine(Path.GetTempPath(), "codegen-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Returns the value of a Python literal as python3's ast.literal_eval reads it from
        /// standard input, so tests compare actual string contents rather than escape sequences.
        /// </summary>
        private static string PythonLiteral(string literal)
        {
            var python = new System.Diagnostics.ProcessStartInfo("python3", "-c \"import ast,sys; sys.stdout.write(ast.literal_eval(sys.stdin.read().strip()))\"")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
            };
            using (var process = System.Diagnostics.Process.Start(python))
            {
                process.StandardInput.Write(literal);
                process.StandardInput.Close();
                string value = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return value;
            }
        }
    }
}
