/*
 * Builds device API client code in the languages the user ticks and opens each result as a new
 * unsaved script. The constructor turns the given names into unchecked LanguageExportItems.
 * GenerateCommand closes the window passed to it, then continues only if a language is checked and
 * both PlatformWrapper and Logger are set. GenerateScript builds shared naming providers and a
 * string discriminator, creates one generator per selected language, and hands them to
 * SaveGeneratedScript. That method writes each module to the temp folder, reads it back with the
 * entry call renamed to Main(), opens it as a script and deletes the file. Any failure along this
 * path ends in one error message box and a trace entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using DortaTor.Csa.DeviceApiSupport.Models;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Scripting.Transactions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Transactions;
using DortaTor.Csa.UI.ViewModels;
using DortaTor.EvalClient;
using DortaTor.Rosetta.Core;
using DortaTor.Rosetta.Grafoi;
using DortaTor.Rosetta.NamingConventions;
using DortaTor.Rosetta.StringDiscriminators;

namespace DortaTor.Csa.DeviceApiSupport.ViewModels
{
    public class DeviceApiExportViewModel : ViewModelBase
    {
        private readonly IMessageBoxService messageBox;
        /// <summary>
        /// Maps a module extension to the script type id used when opening its script; an extension
        /// with no entry leaves the previous id in place.
        /// </summary>
        private readonly StringKeyDictionary<string> scriptTypeIds = new StringKeyDictionary<string>();

        /// <summary>
        /// Written by SaveGeneratedScript and read by OpenNewScriptWithContent, so it must be set
        /// before each open; it is null until a match is found.
        /// </summary>
        private string scriptTypeId;

        public DeviceApiExportViewModel(List<string> stringLanguages,
                                        IMessageBoxService messageBox,
                                        IClientWrapper<BasePlatform> platformWrapper,
                                        Logger logger)
        {
            Languages = new List<LanguageExportItem>();
            // Items start unchecked, and only the names "Python", "C Code" and "MATLAB" produce a
            // generator in SetUpGrafeas.
            stringLanguages.ForEach(s => Languages.Add(new LanguageExportItem(s, false)));

            // The command can always run; Generate decides whether any code is produced.
            GenerateCommand = new Command(this, o => true, Generate);

            this.messageBox = messageBox;
            PlatformWrapper = platformWrapper;
            Logger = logger;

			scriptTypeIds.Add("m", "MATLAB");
			scriptTypeIds.Add("py", "Python3");
			scriptTypeIds.Add("c", "C");
		}

        public List<LanguageExportItem> Languages { get; set; }

        public Command GenerateCommand { get; }

        public IClientWrapper<BasePlatform> PlatformWrapper { get; set; }

        public Logger Logger { get; set; }

        private List<string> GetSelectedLanguages()
        {
            return Languages.Where(s => s.IsChecked).Select(s => s.Language).ToList();
        }

        private void Generate(object o)
        {
            // The window closes before any check, so it closes even when nothing is generated.
            if(o is System.Windows.Window window)
            {
                window.Close();
            }

            if(!Languages.Exists(s => s.IsChecked))
            {
                return;
            }

            // A missing platform wrapper or logger skips generation without telling the user.
            if(PlatformWrapper != null && Logger != null)
            {
                GenerateScript();
            }
        }

        private void GenerateScript()
        {
            IServerSideMethodNameProvider serverSideMethodNameProvider = new StripKayRaldarenIdServerSideMethodNameProvider(new NamespaceEnumerationProvider());
            IClientSideMethodNameProvider clientSideMethodNameProvider = new FlexClientSideMethodNameProvider(serverSideMethodNameProvider);
            IStringDiscriminator stringDiscriminator = new LengthBasedStringDiscriminator(256, 256);
            // With no platform properties, a default holding an empty ServerProperties is used, so
            // the connection code providers never get null.
            PlatformProperties platformProperties = PlatformWrapper.PlatformProperties ?? new PlatformProperties {
                Server = new ServerProperties()
            };

            List<IProceduralGrafeas> grafeas = SetUpGrafeas(platformProperties, clientSideMethodNameProvider, serverSideMethodNameProvider, stringDiscriminator);

            SaveGeneratedScript(grafeas);
        }

        private IProceduralGrafeas PythonGenerator(PlatformProperties platformProperties, IClientSideMethodNameProvider clientSideMethodNameProvider, IStringDiscriminator stringDiscriminator)
        {
            PythonGrafeas pythonGrafeas = new PythonGrafeas
            {
                ClientSideMethodNameProvider = clientSideMethodNameProvider,
                ConnectionCodeProvider = GetClientConnectionCodeProvider(".py",platformProperties),
                StringDiscriminator = stringDiscriminator
            };
            return pythonGrafeas;
        }

        private List<IProceduralGrafeas> SetUpGrafeas(PlatformProperties platformProperties, IClientSideMethodNameProvider clientSideMethodNameProvider, IServerSideMethodNameProvider serverSideMethodNameProvider, IStringDiscriminator stringDiscriminator)
        {
            List<IProceduralGrafeas> grafeas = new List<IProceduralGrafeas>();
            List<string> selectedLanguages = GetSelectedLanguages();

            // Matching is exact and case-sensitive, and the order Python, C, MATLAB here is the
            // order in which scripts are opened.
            if(selectedLanguages.Contains("Python"))
            {
                grafeas.Add(PythonGenerator(platformProperties, clientSideMethodNameProvider, stringDiscriminator));
            }

            if(selectedLanguages.Contains("C Code"))
            {
                // The C generator gets the server-side name provider but no connection code
                // provider or string discriminator.
                grafeas.Add(CGenerator(clientSideMethodNameProvider, serverSideMethodNameProvider));
            }

            if(selectedLanguages.Contains("MATLAB"))
            {
                grafeas.Add(MatlabGenerator(platformProperties, clientSideMethodNameProvider, stringDiscriminator));
            }

            return grafeas;
        }

        private IProceduralGrafeas MatlabGenerator(PlatformProperties platformProperties, IClientSideMethodNameProvider clientSideMethodNameProvider, IStringDiscriminator stringDiscriminator)
        {
            MatlabGrafeas matlabGrafeas = new MatlabGrafeas
            {
                ClientSideMethodNameProvider = clientSideMethodNameProvider,
                ConnectionCodeProvider = GetClientConnectionCodeProvider(".m", platformProperties),
                StringDiscriminator = stringDiscriminator
            };
            return matlabGrafeas;
        }

        private IProceduralGrafeas CGenerator(IClientSideMethodNameProvider clientSideMethodNameProvider, IServerSideMethodNameProvider serverSideMethodNameProvider)
        {
            CGrafeas cGrafeas = new CGrafeas
            {
                ClientSideMethodNameProvider = clientSideMethodNameProvider,
                ServerSideMethodNameProvider = serverSideMethodNameProvider
            };
            return cGrafeas;
        }

        private IClientConnectionCodeProvider GetClientConnectionCodeProvider(string fileExtension, PlatformProperties platformProperties)
        {
            // Each call asks the server resource provider for a new connection code provider for
            // one extension, such as ".py" for Python.
            return PlatformWrapper.ServerResourceProvider.CreateClientConnectionCodeProvider(fileExtension, platformProperties);
        }

        private void SaveGeneratedScript(List<IProceduralGrafeas> grafeas)
        {
            // A random name such as "abcd1234.xyz" becomes "abcd1234"; it serves both as the task
            // name and as the base file name in the temp folder.
            string fileName = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
            string path = Path.Combine(ApplicationDataPathSettings.TempDataFolder, fileName);
            try
            {
                // Because path joins the temp folder with a bare name, this is the temp folder
                // itself.
                string directoryPath = Path.GetDirectoryName(path);
 
                CodeTask task = new CodeTask(fileName, Logger.Log);

                foreach (IProceduralGrafeas grafea in grafeas)
                {
                    CodeModule module = grafea.BuildModule(task);
                    module.WriteToFile(directoryPath);
                    if (scriptTypeIds.TryGetValue(module.Extension, out string id))
                    {
                        scriptTypeId = id;
                    }

                    // ChangeExtension replaces the previous module's extension, so base.py becomes
                    // base.m on the next pass, matching the file just written.
                    path = Path.ChangeExtension(path, module.Extension);

                    // Calls to the function named after the random base name are renamed to
                    // Main(), and every line is read into a list before the file is deleted.
                    var content = File.ReadLines(path).Select(s => s.Replace(fileName + "()", "Main()")).ToList();

                    OpenNewScriptWithContent(content);

                    // If opening fails, this delete is skipped and the loop ends, so the file
                    // stays and later languages are not exported.
                    FileSystem.DeleteFile(path);
                }

            }
            catch (Exception ex)
            {
                // path holds the file being processed when the failure occurred, or the
                // extensionless temp path if the first module failed.
                string message = $"Error saving generated code to {path}: {ex.Message}";
                MessageBoxParameters messageBoxOptions = new MessageBoxParameters($"{message}\n\nCheck the log for more details or click Report Issue to report.", "Platform API Logger", MessageBoxButton.OK, MessageBoxImage.Error);
                messageBox.ShowMessageBox(messageBoxOptions);
                TraceLogger.WriteLine("{0}{1}{2}", message, Environment.NewLine, ex);
            }
        }

        private void OpenNewScriptWithContent(IEnumerable<string> content)
        {
            //First we have to create the transaction to open up the new (unsaved) file
            var resultPath = ExceptionExtensions.ThrowOnError<InvalidOperationException, string>(() =>
            {
                var transaction = TransactionManager.TransactionBroker.Create<OpenScriptTransaction>();
                transaction.AsNew = true;
                // This is the id set for the current module, or the last one matched if the
                // module's extension had no entry.
                transaction.ScriptTypeId = scriptTypeId;
                transaction.Encoding = "UTF8";
                TransactionManager.ExecuteTransaction(transaction);
                transaction.TryThrow();
                return transaction.Result;
            }, ex => new InvalidOperationException("Error Opening New Script", ex));
            // With no path there is no script to fill, so the content is dropped and the caller
            // still deletes the temp file.
            if (string.IsNullOrEmpty(resultPath))
            {
                return;
            }

            //And next we have to navigate to the file right off the bat and replace the content
            //with the content provided.
            ExceptionExtensions.ThrowOnError<InvalidOperationException, bool>(() =>
            {

                var transaction = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
                transaction.Path = resultPath;
                ((transaction.Context as ScriptNode))?.UpdateScriptLines(content);
                TransactionManager.ExecuteTransaction(transaction);
                transaction.TryThrow();
                return true;
            }, ex => new InvalidOperationException("Error Opening Recorded Script", ex));
        }
    }
}
