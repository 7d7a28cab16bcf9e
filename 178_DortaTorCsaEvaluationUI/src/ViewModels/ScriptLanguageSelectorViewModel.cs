using DortaTor.Csa.DeviceApiSupport;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.UI.Models;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Scripting.Transactions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Transactions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    /// <summary>
    /// View model for selection of scripting language(s) when creating new scripts
    /// </summary>
    public class ScriptLanguageSelectorViewModel : ViewModelBase
    {
        private readonly IScriptManager scriptManager;
        private readonly ICodeGeneratorFactory generatorFactory;
        private readonly StringKeyDictionary<string> scriptTypeDictionary = new StringKeyDictionary<string>();
        private IEnumerable<string> selectedLanguages;
        private PlatformControllerBoardBase platformBoard;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptLanguageSelectorViewModel"/> class.
        /// </summary>
        /// <param name="stringLanguages">The list of scripting languages.</param>
        /// <param name="platformBoard">The platform board as Scripting might need.</param>
        /// <param name="scriptManager">The script manager.</param>
        public ScriptLanguageSelectorViewModel(IEnumerable<string> stringLanguages, PlatformControllerBoardBase platformBoard, IScriptManager scriptManager)
        {
            Languages = new Collection<LanguageSelectorItem>();
            this.scriptManager = scriptManager;
            this.platformBoard = platformBoard;

            scriptTypeDictionary = (StringKeyDictionary<string>)this.scriptManager.GetScriptLanguageTypePairs();

            stringLanguages.ForEach(s => Languages.Add(new LanguageSelectorItem(s, false)));

            OkCommand = new Command(this, o => true, OkClick);
            CancelCommand = new Command(this, o => true, CancelClick);
        }

         /// <summary>
        /// Initializes a new instance of the <see cref="ScriptLanguageSelectorViewModel"/> class.
        /// </summary>
        /// <param name="stringLanguages">The list of scripting languages.</param>
        /// <param name="platformBoard">The platform board as Scripting might need.</param>
        /// <param name="scriptManager">The script manager.</param>
        /// <param name="generatorFactory">The code generator factory. <remarks>If this is not null, the generator factory is used rather than the script manager, except for retrieving the dictionary of script types.</remarks></param>
        public ScriptLanguageSelectorViewModel(IEnumerable<string> stringLanguages, PlatformControllerBoardBase platformBoard, IScriptManager scriptManager, ICodeGeneratorFactory generatorFactory)
            : this(stringLanguages, platformBoard, scriptManager)
        {
           this.generatorFactory = generatorFactory;
        }

        /// <summary>
        /// Gets the languages.
        /// </summary>
        /// <value>The languages.</value>
        public Collection<LanguageSelectorItem> Languages { get; set; }

        /// <summary>
        /// Gets the OK command.
        /// </summary>
        /// <value>The OK command.</value>
        public Command OkCommand { get; }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>The cancel command.</value>
        public Command CancelCommand { get; }

        /// <summary>
        /// Closes the UI without creating script(s).
        /// </summary>
        /// <param name="o">The UI object.</param>
        private void CancelClick(object o)
        {
            var window = o as Window;
            if (window != null)
            {
                window.Close();
            }
        }

        /// <summary>
        /// Closes the UI and attempts to create a script.
        /// </summary>
        /// <param name="o">The UI object.</param>
        private void OkClick(object o)
        {
            CreateNewScript();

            var window = o as Window;
            if (window != null)
            {
                window.Close();
            }
        }

        /// <summary>
        /// Creates the new script.
        /// </summary>
        private void CreateNewScript()
        {
            // Deferred query: it is re-evaluated on each enumeration, so it reflects the
            // IsSelected flags at the moment it is walked, not only when assigned here.
            selectedLanguages = Languages.Where(l => l.IsSelected).Select(l => l.Language);

            // Look for a specific command to create a platform/application specific script
            DeviceSequenceTransaction createNew = null;

            if (platformBoard != null)
            {

                // Searches every IDevice under the board's parent and stops at the first one that
                // defines a create-new-script sequence; later devices are not consulted. Without a
                // board, blank scripts are always used.
                foreach (var device in platformBoard.Parent.GetSubNodesOfType<IDevice>())
                {
                    if (device.Sequences.TryGetSequence(DeviceSequenceId.CreateNewScript, out createNew))
                    {
                        break;
                    }
                }
            }

            // A board-supplied sequence replaces blank script creation entirely; with no languages
            // selected, neither path creates anything.
            if (createNew != null)
            {
                RunPlatformSequence(createNew);
            }
            else
            {
                foreach (var stringLanguage in selectedLanguages)
                {
                    CreateNewBlankScript(stringLanguage);
                }
            }


        }

        /// <summary>
        /// Runs the platform sequence.
        /// </summary>
        /// <param name="createNew">The create new.</param>
        private void RunPlatformSequence(DeviceSequenceTransaction createNew)
        {
            foreach (var stringLanguage in selectedLanguages)
            {

                // The sequence is run once per selected language when it accepts a ScriptTypeId.
                // If it does not, it is run a single time and the method returns after the
                // fallback below.
                if (!createNew.TryConfigure("ScriptTypeId", stringLanguage))
                {
                    Trace.WriteLine(
                        "CreateNewScript - No ScriptTypeId property found for CreateNewScript transaction - Consider implementing base class CreateNewScriptBase");
                    TransactionManager.ExecuteTransaction(createNew);
                    createNew.TryThrow();

                    // Assumes the sequence appended exactly one script, so the last entry in the
                    // manager's list is taken as the one it created.
                    var newScript = scriptManager.Scripts.Last();

                    string languageToRemove = newScript.ScriptLanguage;

                    //If we created the new script plugin, remove that one now
                    if (!selectedLanguages.Contains(languageToRemove))
                    {
                        scriptManager.RemoveScript(newScript);
                    }

                    //Create the rest
                    foreach (var unexecutedLanguage in selectedLanguages.Where(l => !l.EqualsOrdinal(languageToRemove, true)))
                    {
                        CreateNewBlankScript(unexecutedLanguage);
                    }

                    return;
                }

                TransactionManager.ExecuteTransaction(createNew);
                createNew.TryThrow();
            }
        }

        /// <summary>
        /// Creates the new blank script.
        /// </summary>
        /// <param name="language">The language to use to create a new script.</param>
        private void CreateNewBlankScript(string language)
        {
            // When the language has no entry in the dictionary, selectedScriptType stays null and
            // the open transaction receives a null ScriptTypeId.
            string selectedScriptType;
            scriptTypeDictionary.TryGetValue(language, out selectedScriptType);

            // Failures from either transaction are rethrown as InvalidOperationException wrapping
            // the original, so the step that failed shows in the message.
            var resultPath = ExceptionExtensions.ThrowOnError<InvalidOperationException, string>(() =>
            {
                var cmd = TransactionManager.TransactionBroker.Create<OpenScriptTransaction>();
                cmd.ScriptTypeId = selectedScriptType;
                cmd.AsNew = true;
                cmd.Encoding = "UTF8";

                TransactionManager.ExecuteTransaction(cmd);
                cmd.TryThrow();
                return cmd.Result;
            }, ex => new InvalidOperationException("Error Creating New Script", ex));

            ExceptionExtensions.ThrowOnError<InvalidOperationException, bool>(() =>
            {
                var cmd = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
                cmd.Path = resultPath;
                (cmd.Context as ScriptNode)?.UpdateScriptLines(GetGeneratorLines(language));
                TransactionManager.ExecuteTransaction(cmd); cmd.TryThrow(); return true;
            }, ex => new InvalidOperationException("Error Navigating to New Script", ex));
        }

        /// <summary>
        /// Called whenever a blank script is created, including from the three-argument
        /// constructor, where generatorFactory is never assigned.
        /// </summary>
        private IEnumerable<string> GetGeneratorLines(string language)
        {
            var lines = new List<string>();
            ICodeGenerator generator;
            // Generator keys take the form "BuiltIn.<language>", except that "C#" (any case) maps
            // to "BuiltIn.C# Solution". Example: "Python" becomes "BuiltIn.Python".
            if (generatorFactory != null && generatorFactory.TryGetCodeGenerator($"BuiltIn.{ (language.EqualsOrdinal("C#", true) ? "C# Solution" : language) }", out generator))
            {
                var newScriptGenerator = generator as INewScriptGenerator;
                if (newScriptGenerator != null)
                {
                    var newScript = newScriptGenerator.GenerateNewScript();
                    lines.Add(newScript);
                }
            }
            // Empty when no generator matches or the generator cannot produce new scripts, so the
            // script is left with no generated lines.
            return lines;
        }
    }
}
