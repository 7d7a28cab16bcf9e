/*
 * Checks that generating a script node as a C# solution places the project under the folder of the
 * chosen project file path. For FilePath folder/Demo.csproj, the project appears at
 * folder/Demo/Demo/Demo.csproj. Each test instance works in its own temporary folder named by a
 * new GUID, which Dispose deletes recursively.
 */
using System;
using System.IO;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.CodeGeneration;
using DortaTor.Csa.Evaluation.CodeGeneration.Generators;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Evaluation.UI.Models;
using DortaTor.Csa.Evaluation.UI.Services;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Scripting;
using Xunit;

namespace DortaTor.Csa.Evaluation.UI.Tests
{
    public class AceMacroScriptGeneratorTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(this.folder, true);

        [Fact]
        public void ACSharpSolutionGoesToTheFolderOfTheChosenProjectFile()
        {
            Directory.CreateDirectory(this.folder);
            // Only the C# generator is registered, so the "C# Solution" language chosen below has
            // a single generator to use.
            var exporter = new SourceCodeExporterService(new CodeGeneratorFactory(new TypeFactory(), new ICodeGenerator[] { new CSharpGenerator(new SinglePortRemotingServerConfiguration(2357)) }));
            // DeclineToOpen answers No when asked whether to open the result, so the test ends
            // without opening the new solution.
            var generator = new AceMacroScriptGenerator(exporter, new FileStreamProvider(), new DeclineToOpen())
            {
                GenerateLanguage = "C# Solution",
                FilePath = Path.Combine(this.folder, "Demo.csproj"),
            };

            generator.Generate(new ScriptNode(new StandardScriptRunner(), "Setup", string.Empty, new string[0], new FileStreamProvider()));

            Assert.True(File.Exists(Path.Combine(this.folder, "Demo", "Demo", "Demo.csproj")));
        }

        /// <summary>
        /// The user answers No when asked to open the new solution.
        /// </summary>
        private sealed class DeclineToOpen : IMessageBoxService
        {
            public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => MessageBoxResult.No;
        }
    }
}
