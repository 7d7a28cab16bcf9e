/*
 * Checks how the program turns /alienAssemblyFolder arguments into folders and loads assemblies
 * from them. The constructor gives each test its own temporary folder. Tests compile small
 * assemblies into it with the CodeDOM C# compiler. Dispose deletes the folder and ignores IO and
 * access errors, since a loaded assembly can keep its file open.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.PluginFinder;
using Microsoft.CSharp;
using Xunit;

namespace IXNEBEXDownloader.Tests
{
    /// <summary>
    /// The arguments that the StartIxnebex sequence passes: the host's folders, whose assemblies
    /// then resolve in this program.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so separate runs never share a
        /// folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ixnebex-alien-" + Guid.NewGuid().ToString("N"));

        public ProgramTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // These two exceptions are swallowed because a loaded assembly may still hold its
            // file.
            try { Directory.Delete(folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        [Fact]
        public void AlienAssemblyFoldersAreReadFromTheArguments()
        {
            // The cases are a Windows path, a quoted path whose quotes must be stripped, an
            // unrelated switch, an upper-case switch name that still matches, and an empty value
            // that is dropped.
            string[] args =
            {
                @"/alienAssemblyFolder=C:\Program Files\Csa",
                "/alienAssemblyFolder=\"/opt/csa/plugins\"",
                "/ForceDetect=AD9208",
                "/ALIENASSEMBLYFOLDER=/tmp/x",
                "/alienAssemblyFolder="
            };

            // The folders come back in argument order.
            Assert.Equal(new[] { @"C:\Program Files\Csa", "/opt/csa/plugins", "/tmp/x" }, Program.ParseAlienAssemblyFolders(args));
        }

        [Fact]
        public void AssembliesInAlienFoldersResolveAndOtherFilesAreSkipped()
        {
            // The assembly is compiled to disk so the resolver finds a real managed assembly file
            // in the folder.
            CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters { OutputAssembly = Path.Combine(folder, "IxnebexAlien.dll") },
                "namespace IxnebexAlien { public class Probe { } }");
            Assert.False(built.Errors.HasErrors);
            // This .dll is no managed assembly, so resolving must skip it rather than fail.
            File.WriteAllBytes(Path.Combine(folder, "native.dll"), new byte[] { 0x4D, 0x5A, 1, 2, 3 });

            // The folder that does not exist must not make resolving throw.
            var references = Program.ResolveAlienAssemblies(new[] { folder, Path.Combine(folder, "missing") });

            Assert.Equal("IxnebexAlien", Assert.Single(references).Name);
            // Loading by simple name works even though the assembly is not in the test's own
            // folder.
            Assert.NotNull(Assembly.Load("IxnebexAlien").GetType("IxnebexAlien.Probe"));
        }

        [Fact]
        public void EvalBoardPluginsInAlienFoldersAreFoundForTheUnitPanels()
        {
            string[] references = { typeof(IEvalBoardInterface).Assembly.Location, typeof(System.Windows.Forms.UserControl).Assembly.Location, "System.dll" };
            // The file name prefix matters, because the plug-in finder below searches for
            // "DortaTor.IXNEBEX.EvalBoard." assemblies.
            CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters(references, Path.Combine(folder, "DortaTor.IXNEBEX.EvalBoard.AlienProbe.dll")),
                @"using DortaTor.IXNEBEX.Interfaces; using DortaTor.IXNEBEX.UI;
                  namespace AlienProbe { public class Board : IEvalBoardInterface {
                      public Board(IControllerDevice device) { }
                      public string FriendlyName { get { return ""Alien probe board""; } }
                      public string[] CompatiblePatternGenerators { get { return new string[0]; } }
                      public EvalBoardRef UnconnectedEvalBoard { get { return null; } }
                      public EvalBoardRef[] GetAttachedEvalBoards(string[] paths) { return new EvalBoardRef[0]; }
                      public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef board, IndividualUnitControl parent) { return null; } } }");
            Assert.False(built.Errors.HasErrors, string.Join("\n", built.Errors.Cast<CompilerError>()));

            Program.ResolveAlienAssemblies(new[] { folder });

            // The single null constructor argument fits Board(IControllerDevice device).
            var boards = new PluginFinder<IEvalBoardInterface>("DortaTor.IXNEBEX.EvalBoard.", new object[] { null }).Plugins;
            Assert.Contains("Alien probe board", boards.Select(b => b.FriendlyName));
        }
    }
}
