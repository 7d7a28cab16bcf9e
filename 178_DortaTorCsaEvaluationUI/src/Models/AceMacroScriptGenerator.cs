/*
 * Turns a script node into a macro, exports it as source code in the chosen target language, and
 * saves the result. Generate builds a Macro from the node and asks the exporter service for code
 * in GenerateLanguage. For "C# Solution" the path is cut down to its folder and a solution is
 * created there. For any other language the code is written to FilePath and then opened in the
 * application: an open-script transaction runs first, then, if it returned a path, a
 * navigate-to-path transaction. GenerateLanguage and FilePath must be set before Generate is
 * called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.CodeGeneration;
using DortaTor.Csa.Evaluation.CodeGeneration.Generators;
using DortaTor.Csa.Evaluation.UI.Services;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Scripting.Transactions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Transactions;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.UI.Models
{
    /// <summary>
    /// AceMacroScriptGenerator can generate code for an .acem script.
    /// </summary>
    public class AceMacroScriptGenerator : IScriptGenerator
    {
        private readonly ISourceCodeExporterService sourceCodeExporterService;
        private readonly IFileStreamProvider fileStreamProvider;
        private readonly IMessageBoxService messageBoxService;
        /// <summary>
        /// Maps a generate-language name to the script type id set on the open-script transaction;
        /// a language with no entry is opened without a type id.
        /// </summary>
        private readonly StringKeyDictionary<string> generateTypeIds;

        /// <summary>
        /// Initializes a new instance of the <see cref="AceMacroScriptGenerator"/> class
        /// </summary>
        /// <param name="sourceCodeExporterService">The source code exporter service.</param>
        /// <param name="fileStreamProvider">The file stream provider.</param>
        /// <param name="messageBoxService">The message box service.</param>
        public AceMacroScriptGenerator(ISourceCodeExporterService sourceCodeExporterService, IFileStreamProvider fileStreamProvider, IMessageBoxService messageBoxService)
        {
            this.sourceCodeExporterService = sourceCodeExporterService;
            this.ScriptLanguage = "ACE Macro";
            this.ScriptTypeId = "ACE Macro";
            this.fileStreamProvider = fileStreamProvider;
            this.messageBoxService = messageBoxService;
            // Entry names are the same strings that Generate compares against and that
            // generateTypeIds uses as keys.
            this.FilterEntries = new List<FilterEntry>
                                    {
                                        FilterEntry.Create("C# Solution", "*.csproj"),
                                        FilterEntry.Create("MATLAB", "*.m"),
                                        FilterEntry.Create("ACE Hex", "*.acehex"),
                                        FilterEntry.Create("Python", "*.py")
                                    };
            this.generateTypeIds = new StringKeyDictionary<string>
            {
                { "ACE Hex", "ACEHex" },
                { "MATLAB", "MATLAB" },
                { "Python", "Python3" }
            };
        }

        /// <inheritdoc/>
        public string ScriptTypeId { get; }

        /// <inheritdoc/>
        public string ScriptLanguage { get; }

        /// <inheritdoc/>
        public string GenerateLanguage { get; set; }

        /// <inheritdoc/>
        public string FilePath { get; set; }

        /// <inheritdoc/>
        public List<FilterEntry> FilterEntries { get; set; }

        /// <inheritdoc/>
        public ValidationMessageProvider ValidationMessage { get; set; }

        /// <inheritdoc/>
        public void Generate(IScriptNode node)
        {
            var macro = new Macro(node);
            // Code is exported before the language check, so both the solution branch and the
            // plain-file branch use the same generated text.
            var code = this.sourceCodeExporterService.GenerateLanguage(macro, this.GenerateLanguage, false);
            if (this.GenerateLanguage.EqualsIgnoreCase("C# Solution"))
            {
                // Taken before FilePath is overwritten below, e.g. "C:\out\Demo.csproj" gives the
                // solution name "Demo".
                var solutionName = Path.GetFileNameWithoutExtension(this.FilePath);
                // Keeps only the folder part, including the trailing separator, e.g.
                // "C:\out\Demo.csproj" becomes "C:\out\"; FilePath itself is changed, so it holds
                // the folder after this call.
                this.FilePath = this.FilePath?.Substring(0, this.FilePath.Length - Path.GetFileName(this.FilePath).Length);
                // A generated solution is not opened as a script, so the open step below is
                // bypassed.
                CSharpSolutionGenerator.CreateCSharpSolution(code, this.FilePath, solutionName, this.messageBoxService);
                return;
            }

            // Overwrites any existing file; File.WriteAllText writes UTF-8, which matches the
            // "UTF8" encoding given when the file is reopened.
            File.WriteAllText(this.FilePath, code);
            this.OpenSavedScript(this.FilePath);
        }

        private void OpenSavedScript(string filePath)
        {
            // The delegate's return value, the opened script's path, becomes resultPath; the
            // second lambda builds the exception that reports a failure.
            var resultPath = ExceptionExtensions.ThrowOnError(
                            () =>
                            {
                                var openScriptTransaction = TransactionManager.TransactionBroker.Create<OpenScriptTransaction>();
                                // Opens the file just written rather than creating a new script.
                                openScriptTransaction.AsNew = false;
                                openScriptTransaction.FilePath = filePath;
                                if (this.generateTypeIds.TryGetValue(this.GenerateLanguage, out string value))
                                {
                                    openScriptTransaction.ScriptTypeId = value;
                                }

                                openScriptTransaction.ScriptLanguage = this.GenerateLanguage;
                                openScriptTransaction.Encoding = "UTF8";
                                TransactionManager.ExecuteTransaction(openScriptTransaction);
                                // Raises any error recorded by the transaction, so a failed open
                                // reaches the wrapping exception instead of returning a result.
                                openScriptTransaction.TryThrow();
                                return openScriptTransaction.Result;
                            },
                            ex => new InvalidOperationException("Error Opening New Script", ex));
            // No path means nothing was opened, so there is nothing to navigate to.
            if (string.IsNullOrEmpty(resultPath))
            {
                return;
            }

            ExceptionExtensions.ThrowOnError(
                            () =>
                            {
                                var ntpTransaction = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
                                ntpTransaction.Path = resultPath;
                                TransactionManager.ExecuteTransaction(ntpTransaction);
                                ntpTransaction.TryThrow();
                                // The value only satisfies the delegate's return type and is
                                // discarded.
                                return true;
                            },
                            ex => new InvalidOperationException("Error Opening Generated Script", ex));
        }
    }
}
