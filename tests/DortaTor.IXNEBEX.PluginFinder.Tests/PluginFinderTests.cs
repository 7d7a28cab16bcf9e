/*
 * Compiles plug-in DLLs that implement IBoard into a temp folder, registers folders through
 * PluginFinderBase.AddPluginRepositories and checks what PluginFinder<IBoard> creates. The tests
 * cover a DLL in a subfolder of a repository, constructor arguments handed to the plug-in, the
 * skipping of types, DLLs and files that do not fit, and the choice between two repositories
 * holding an assembly of the same name.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using Xunit;

namespace DortaTor.IXNEBEX.PluginFinder.Tests
{
    /// <summary>The plug-in interface that the compiled test plug-ins implement.</summary>
    public interface IBoard
    {
        /// <summary>
        /// The compiled boards return the constructor argument here, or a fixed string.
        /// </summary>
        string Device { get; }
    }

    /// <summary>
    /// Builds plug-in DLLs into a fresh folder, registers the folder and lets PluginFinder find and
    /// create the plug-ins. Repositories are shared by the whole process, so each test uses its own
    /// folder and DLL name prefix.
    /// </summary>
    public class PluginFinderTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "pf-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every DLL name starts with this prefix, so each test finds only its own plug-ins.
        /// </summary>
        private readonly string prefix = "Test" + Guid.NewGuid().ToString("N") + ".Board.";

        private const string Boards = @"
            namespace Plugins {
                public class GoodBoard : DortaTor.IXNEBEX.PluginFinder.Tests.IBoard {
                    public GoodBoard(string device) { Device = device; }
                    public string Device { get; private set; }
                }
            }";

        public PluginFinderTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string Compile(string relativePath, string source)
        {
            var path = Path.Combine(folder, relativePath);
            // Creates the subfolders that a relative path such as boards\... names.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Referencing this test assembly lets the compiled types implement IBoard.
            var parameters = new CompilerParameters(new[] { "System.dll", typeof(IBoard).Assembly.Location }, path);
            using (var compiler = new CSharpCodeProvider())
            {
                var results = compiler.CompileAssemblyFromSource(parameters, source);
                Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            }
            return path;
        }

        [Fact]
        public void FindsPluginInNestedFolderAndPassesTheConstructorArguments()
        {
            // The DLL sits in the "boards" subfolder while only the root folder is registered, so
            // finding it shows that subfolders are searched.
            Compile(Path.Combine("boards", prefix + "Good.dll"), Boards);
            PluginFinderBase.AddPluginRepositories(new[] { folder });

            // The one string argument selects a constructor taking a string, which GoodBoard has.
            var plugins = new PluginFinder<IBoard>(prefix, new object[] { "device-1" }).Plugins.ToList();

            var plugin = Assert.Single(plugins);
            Assert.Equal("Plugins.GoodBoard", plugin.GetType().FullName);
            Assert.Equal("device-1", plugin.Device);
        }

        [Fact]
        public void SkipsWhatDoesNotFit()
        {
            // NeedsNumber wants an int instead of the string given, AbstractBoard cannot be
            // created, and NotABoard does not implement IBoard, so only GoodBoard is expected to
            // come out.
            Compile(prefix + "Mixed.dll", Boards + @"
                namespace Plugins {
                    public class NeedsNumber : DortaTor.IXNEBEX.PluginFinder.Tests.IBoard {
                        public NeedsNumber(int number) { }
                        public string Device { get { return null; } }
                    }
                    public abstract class AbstractBoard : DortaTor.IXNEBEX.PluginFinder.Tests.IBoard {
                        public AbstractBoard(string device) { }
                        public string Device { get { return null; } }
                    }
                    public class NotABoard {
                        public NotABoard(string device) { }
                    }
                }");
            // A board in a DLL outside the prefix, and a file with the prefix that is no .NET assembly.
            Compile("Other" + prefix + "Good.dll", Boards);
            // A file with the prefix that is not an assembly must be skipped without throwing.
            File.WriteAllText(Path.Combine(folder, prefix + "Native.dll"), "not an assembly");
            PluginFinderBase.AddPluginRepositories(new[] { folder });

            var plugins = new PluginFinder<IBoard>(prefix, new object[] { "device-2" }).Plugins.ToList();

            // The "Other" DLL adds nothing, so its name, which only contains the prefix and does
            // not start with it, does not match.
            Assert.Equal(new[] { "Plugins.GoodBoard" }, plugins.Select(p => p.GetType().FullName));
        }

        [Fact]
        public void FirstRegisteredAssemblyOfANameWins()
        {
            // Doubled braces survive string.Format as single ones, and {0} fills both the assembly
            // version and the Device value.
            var versioned = @"[assembly: System.Reflection.AssemblyVersion(""{0}"")]
                namespace Plugins {{
                    public class VersionBoard : DortaTor.IXNEBEX.PluginFinder.Tests.IBoard {{
                        public string Device {{ get {{ return ""{0}""; }} }}
                    }}
                }}";
            Compile(Path.Combine("first", prefix + "Versioned.dll"), string.Format(versioned, "1.0.0.0"));
            Compile(Path.Combine("second", prefix + "Versioned.dll"), string.Format(versioned, "2.0.0.0"));
            PluginFinderBase.AddPluginRepositories(new[] { Path.Combine(folder, "first") });
            PluginFinderBase.AddPluginRepositories(new[] { Path.Combine(folder, "second") });

            // No constructor arguments are given, so the implicit parameterless constructor of
            // VersionBoard is used.
            var plugins = new PluginFinder<IBoard>(prefix).Plugins.ToList();

            Assert.Equal("1.0.0.0", Assert.Single(plugins).Device);
        }
    }
}
