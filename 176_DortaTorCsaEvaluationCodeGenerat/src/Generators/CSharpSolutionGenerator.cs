using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Text;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Validation;


namespace DortaTor.Csa.Evaluation.CodeGeneration.Generators
{
    /// <summary>
    /// This static class lets you create new C# visual studio solution.
    /// </summary>
    public static class CSharpSolutionGenerator
    {
        /// <summary>
        /// Creates a new Macro solution
        /// </summary>
        /// <param name="generatedCode"></param>
        /// <param name="solutionDirectory"></param>
        /// <param name="solutionName"></param>
        /// <param name="messageBoxService"></param>
        public static void CreateCSharpSolution(string generatedCode, string solutionDirectory, string solutionName, IMessageBoxService messageBoxService)
        {
            // The one project id is shared by the .csproj and the .sln so the solution points to
            // the project it ships with.
            Guid projectGuid = Guid.NewGuid();
            solutionDirectory.AssertNotNullOrEmpty(nameof(solutionDirectory));
            solutionName.AssertNotNullOrEmpty(nameof(solutionName));
            // Trailing and leading backslashes are trimmed so the name cannot restart the path at
            // a root in Path.Combine.
            solutionDirectory = solutionDirectory.TrimEnd('\\');
            solutionName = solutionName.TrimStart('\\');

            string solutionPath = Path.Combine(solutionDirectory, solutionName);
            if (Directory.Exists(solutionPath))
            {
                var result = messageBoxService.Show("The solution directory already exists. Would you like to replace it?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result != MessageBoxResult.Yes)
                {
                    return;
                }
                // Replacing removes the whole existing tree, including files this method did not
                // write.
                Directory.Delete(solutionPath, true);
            }
            Directory.CreateDirectory(solutionPath);

            // Create the correct project directory under the solution
            var projectDirectory = Path.Combine(solutionPath, solutionName);
            Directory.CreateDirectory(projectDirectory);

            // Create the Generated test file.
            const string generatedTestFileName = "GeneratedMacroCommands.cs";
            using (FileStream fs = File.Create(Path.Combine(projectDirectory, generatedTestFileName)))
            {
                // Encoding with a byte order mark writes the generated code as UTF-8 with that
                // mark; only the bytes of the text are written, the preamble is not added by
                // GetBytes.
                byte[] header = new UTF8Encoding(true).GetBytes(generatedCode);
                fs.Write(header, 0, header.Length);
            }

            var executingAssembly = Assembly.GetExecutingAssembly();

            // Create the .cs project file
            var csprojResourceName = "DortaTor.Csa.Evaluation.CodeGeneration.FileData.Csproj.txt";
            CreateFile(projectDirectory, solutionName, csprojResourceName, executingAssembly, projectGuid, ".csproj");

            // Create the solution file
            var solutionResourceName = "DortaTor.Csa.Evaluation.CodeGeneration.FileData.Solution.txt";
            CreateFile(solutionPath, solutionName, solutionResourceName, executingAssembly, projectGuid, ".sln");

            // Create the app.config file
            var configResourceName = "DortaTor.Csa.Evaluation.CodeGeneration.FileData.AppConfig.txt";
            // The file name "App" with the ".config" extension produces App.config in the project
            // folder.
            CreateFile(projectDirectory, "App", configResourceName, executingAssembly, projectGuid, ".config");

            var propertiesPath = Path.Combine(projectDirectory, "Properties");
            Directory.CreateDirectory(propertiesPath);
            var assemblyInfoResourceName = "DortaTor.Csa.Evaluation.CodeGeneration.FileData.AssemblyInfo.txt";
            CreateFile(propertiesPath, "AssemblyInfo", assemblyInfoResourceName, executingAssembly, projectGuid, ".cs");

            // The prompt comes only after every file is written; declining leaves the solution on
            // disk.
            var solutionResult = messageBoxService.Show("Would you like to open the new solution?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (solutionResult == MessageBoxResult.Yes)
            {
                // Starting the folder path opens it with the shell's default handler for
                // directories.
                System.Diagnostics.Process.Start(solutionPath);
            }
        }

        /// <summary>
        /// Creates a file with the fileName and provided filePath and resourceName.
        /// The fileExtension can be specified or left null if not then it will automatically use .txt.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        /// <param name="resourceName"></param>
        /// <param name="assembly"></param>
        /// <param name="guid"></param>
        /// <param name="fileExtension"></param>
        private static void CreateFile(string filePath, string fileName, string resourceName, Assembly assembly, Guid guid, string fileExtension = "txt")
        {
            // Null or empty falls back to "txt", and a missing leading dot is added, so "csproj"
            // and ".csproj" give the same file.
            if (string.IsNullOrEmpty(fileExtension))
            {
                fileExtension = "txt";
            }

            if (fileExtension[0] != '.')
            {
                fileExtension = "." + fileExtension;
            }

            var localPath = Path.Combine(filePath, fileName + fileExtension);
            // The resource name must match an embedded resource exactly; otherwise no stream is
            // returned here.
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                var fileData = reader.ReadToEnd();
                if (fileExtension.Equals(".csproj", StringComparison.OrdinalIgnoreCase))
                {
                    // The client library path points to DortaTor.Csa.dll next to this assembly (it
                    // holds the clients and their contract), so the project references the
                    // installed library on this machine.
                    var nugetClientPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "DortaTor.Csa.dll");
                    // The .csproj template takes {0} the project id and {1} the client path.
                    fileData = fileData.FormatInvariant(guid.ToString(), nugetClientPath);
                    File.WriteAllText(localPath, fileData);
                }
                else if (fileExtension.Equals(".sln", StringComparison.OrdinalIgnoreCase))
                {
                    // The .sln template takes {0} the solution name, {1} the shared project id and
                    // {2} a fresh id generated for each call.
                    var projectGuid = Guid.NewGuid();
                    fileData = fileData.FormatInvariant(fileName, guid.ToString(), projectGuid.ToString());
                    File.WriteAllText(localPath, fileData);
                }
                else
                {
                    // Write any other .txt files unchanged
                    File.WriteAllText(localPath, fileData);
                }
            }
        }
    }
    
}
