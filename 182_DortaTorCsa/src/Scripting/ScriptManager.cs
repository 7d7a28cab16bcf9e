using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Scripting
{
    /// <summary>
    ///     Manages the engines used for scripts as well as management for scripts in different directories.
    /// </summary>
    public class ScriptManager : ObjectNode<IObjectNode, IScriptNode>, IScriptManager
    {
        private readonly ScriptRunnerExtensionPoint scriptRunnerExtensionPoint;
        private readonly ScriptRecorderExtensionPoint scriptRecorderExtensionPoint;
        private readonly ScriptGeneratorExtensionPoint scriptGeneratorExtensionPoint;

        private readonly ScriptingConfiguration configuration;
        private readonly IMessageBoxService messageBox;
        private readonly IFileDialogService fileDialog;

        private bool isEnabled;

        private readonly IFileStreamProvider fileStreamProvider = new FileStreamProvider();
        private readonly int recentScriptLimit = 15;

        private readonly SaveFileDialogParameters saveFileParams = new SaveFileDialogParameters
        {
            Title = "Save Script",
            FilterEntries = {FilterEntries.All},
            OverwritePrompt = true
        };

        private ObservableCollection<IScriptNode> recentScripts = new ObservableCollection<IScriptNode>();

        /// <summary>
        ///     Creates a new instance of the <see cref="ScriptManager"/> class.
        /// </summary>
        /// <param name="configuration">The application configuration.</param>
        /// <param name="scriptRunnerExtensionPoint">
        ///     The extension point used to retrieve and manage the <see cref="IScriptRunner"/> implementations.
        /// </param>
        public ScriptManager(ScriptingConfiguration configuration, ScriptRunnerExtensionPoint scriptRunnerExtensionPoint)
        {
            // The two shorter constructors leave the message box and file dialog null, so prompts
            // and saving with a dialog fail on instances built with them.
            SetName("Scripts");

            this.scriptRunnerExtensionPoint = scriptRunnerExtensionPoint;
            this.configuration = configuration;

            this.configuration.Settings.SettingsUpdated += OnScriptSettingsChanged;
            this.scriptRunnerExtensionPoint.ScriptTypeIdsChanged += OnScriptTypeIdsChanged;
        }

        /// <summary>
        ///     Creates a new instance of the <see cref="ScriptManager"/> class.
        /// </summary>
        /// <param name="configuration">The application configuration.</param>
        /// <param name="scriptRunnerExtensionPoint">
        ///     The extension point used to retrieve and manage the <see cref="IScriptRunner"/> implementations.
        /// </param>
        /// <param name="scriptRecorderExtensionPoint">
        /// The extension point used to retrieve and manage the <see cref="IScriptRecorder"/> implementations.
        /// </param>
        public ScriptManager(
            ScriptingConfiguration configuration,
            ScriptRunnerExtensionPoint scriptRunnerExtensionPoint,
            ScriptRecorderExtensionPoint scriptRecorderExtensionPoint)
            : this(configuration, scriptRunnerExtensionPoint)
        {
            this.scriptRecorderExtensionPoint = scriptRecorderExtensionPoint;
        }

        /// <summary>
        ///     Creates a new instance of the <see cref="ScriptManager"/> class.
        /// </summary>
        /// <param name="configuration">The application configuration.</param>
        /// <param name="scriptRunnerExtensionPoint">
        ///     The extension point used to retrieve and manage the <see cref="IScriptRunner"/> implementations.
        /// </param>
        /// <param name="scriptRecorderExtensionPoint">
        ///     The extension point used to retrieve and manage the <see cref="IScriptRecorder"/> implementations.
        /// </param>
        /// <param name="fileDialog">The <see cref="IFileDialogService"/> instance used to interact with the user.</param>
        /// <param name="messageBox">The <see cref="IMessageBoxService"/> instance used to interact with the user.</param>
        public ScriptManager(
            ScriptingConfiguration configuration,
            ScriptRunnerExtensionPoint scriptRunnerExtensionPoint,
            ScriptRecorderExtensionPoint scriptRecorderExtensionPoint,
            IFileDialogService fileDialog, 
            IMessageBoxService messageBox)
            : this(configuration, scriptRunnerExtensionPoint)
        {
            // Only the message box is checked for null. The file dialog may be null, and
            // SaveScriptAs would then fail.
            messageBox.AssertNotNull(nameof(messageBox));

            this.messageBox = messageBox;
            this.fileDialog = fileDialog;
            
            this.scriptRecorderExtensionPoint = scriptRecorderExtensionPoint;
        }

        /// <summary>
        ///     Creates a new instance of the <see cref="ScriptManager"/> class.
        /// </summary>
        /// <param name="configuration">The application configuration.</param>
        /// <param name="scriptRunnerExtensionPoint">
        ///     The extension point used to retrieve and manage the <see cref="IScriptRunner"/> implementations.
        /// </param>
        /// <param name="scriptRecorderExtensionPoint">
        ///     The extension point used to retrieve and manage the <see cref="IScriptRecorder"/> implementations.
        /// </param>
        /// <param name="fileDialog">The <see cref="IFileDialogService"/> instance used to interact with the user.</param>
        /// <param name="messageBox">The <see cref="IMessageBoxService"/> instance used to interact with the user.</param>
        /// <param name="scriptGeneratorExtensionPoint">
        ///     The extension point used to retrieve and manage the <see cref="IScriptGenerator"/> implementations.
        /// </param>
        public ScriptManager(
            ScriptingConfiguration configuration,
            ScriptRunnerExtensionPoint scriptRunnerExtensionPoint,
            ScriptRecorderExtensionPoint scriptRecorderExtensionPoint,
            IFileDialogService fileDialog, 
            IMessageBoxService messageBox,
            ScriptGeneratorExtensionPoint scriptGeneratorExtensionPoint)
            : this(configuration, scriptRunnerExtensionPoint)
        {
            messageBox.AssertNotNull(nameof(messageBox));

            this.messageBox = messageBox;
            this.fileDialog = fileDialog;

            this.scriptRecorderExtensionPoint = scriptRecorderExtensionPoint;
            this.scriptGeneratorExtensionPoint = scriptGeneratorExtensionPoint;
        }

        /// <summary>
        ///     Triggered when the <see cref="IsEnabled"/> state has changed.
        /// </summary>
        public event EventHandler IsEnabledChanged;

        /// <summary>
        ///     Triggered when the list of script type identifiers supported has changed.
        /// </summary>
        public event EventHandler ScriptTypeIdsChanged;

        /// <summary>
        ///     Gets or sets whether scripting is enabled.
        /// </summary>
        /// <remarks>
        ///     This currently has no affect, but could be extended in the future to prevent scripts from running
        ///     e.g., during basic manual operations.
        /// </remarks>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (value != isEnabled)
                {
                    isEnabled = value;
                    // The event fires only on an actual change, so setting the same value twice
                    // raises it once.
                    new EventArgs().Raise(this, ref IsEnabledChanged);
                }
            }
        }

        /// <summary>
        ///     Gets the enumeration of all scripts managed by this manager.
        /// </summary>
        /// <remarks>
        ///     This will include any scripts added using <see cref="AddScript(System.Uri,String)"/> as well
        ///     as any scripts added via the UI.
        /// </remarks>
        public IEnumerable<IScriptNode> Scripts
        {
            get { return Children; }
        }

        /// <summary>
        /// Object to test all of the tied-to script managers for validation
        /// </summary>
        public ValidationMessageProvider Validator { get; set; }

        /// <summary>
        /// A list of all tied-to scripts that have been opened and are now resting in the recent scripts menu
        /// </summary>
        public ReadOnlyObservableCollection<IScriptNode> RecentScripts
        {
            // A new read-only wrapper is made on each get. The view stays live, but each read
            // gives a different wrapper object.
            get { return new ReadOnlyObservableCollection<IScriptNode>(recentScripts); }
        }

        /// <summary>
        ///     Adds a script to the manager.
        /// </summary>
        /// <param name="filePath">The script file to add.</param>
        /// <param name="scriptTypeId">The script type identifier that will run this script.</param>
        /// <remarks>
        ///     This method does not check to see if the script has already been added to the manager.
        ///     As a result, it is possible to create duplicate script entries in the tree.
        /// </remarks>
        /// <returns>Returns the script node that got added. </returns>
        public IScriptNode AddScript(Uri filePath, string scriptTypeId)
        {
            return AddScript(filePath, scriptTypeId, string.Empty, Encoding.Default);
        }

        /// <summary>
        ///     Adds a script to the manager.
        /// </summary>
        /// <param name="filePath">The script file to add.</param>
        /// <param name="scriptTypeId">The script type identifier that will run this script.</param>
        /// <param name="scriptLanguage">The script language identifier that will run this script.</param>
        /// <remarks>
        ///     This method does not check to see if the script has already been added to the manager.
        ///     As a result, it is possible to create duplicate script entries in the tree.
        /// </remarks>
        /// <returns>Returns the script node that got added. </returns>
        public IScriptNode AddScript(Uri filePath, string scriptTypeId, string scriptLanguage)
        {
            return AddScript(filePath, scriptTypeId, scriptLanguage, Encoding.Default);
        }

        /// <summary>
        ///     Adds a script to the manager.
        /// </summary>
        /// <param name="filePath">The file path where the script can be found.</param>
        /// <param name="scriptTypeId">The script type identifier that will run this script.</param>
        /// <param name="scriptLanguage">The script language identifier that will run this script.</param>
        /// <param name="encoding">The <see cref="Encoding"/> of the script file</param>
        /// <remarks>
        ///     This method does not check to see if the script has already been added to the manager.
        ///     As a result, it is possible to create duplicate script entries in the tree.
        /// </remarks>
        /// <returns>Returns the script node that got added. </returns>
        public IScriptNode AddScript(Uri filePath, string scriptTypeId, string scriptLanguage, Encoding encoding)
        {
            filePath.AssertNotNull(nameof(filePath));

            // A missing file is rejected before a runner is created, so no runner is taken for a
            // path that cannot be opened.
            if (!System.IO.File.Exists(filePath.LocalPath))
            {
                throw new InvalidOperationException($"The specified file {filePath} does not exist");
            }

            var runner = Create(scriptTypeId, scriptLanguage);
            ScriptNode node;

            // An empty ScriptLanguage marks a runner the extension point could not supply. The
            // user is told and null is returned, so callers must handle a null node. The unused
            // runner is not released here.
            if (string.IsNullOrEmpty(runner.ScriptLanguage))
            {
                var parameters = new MessageBoxParameters("Script runner for script type ID " + scriptTypeId + " not found. " +
                    "Please update the Support.ScriptRunner Plugin to use this script type.", "Script Runner Not Found",
                    MessageBoxButton.Ok, MessageBoxImage.Information);
                messageBox.ShowMessageBox(parameters);
                return null;
            }

            // An empty argument array is passed, so the node starts with no arguments.
            node = new ScriptNode(runner, filePath, encoding, new string[0], this.fileStreamProvider);

            AddChild(node, node.Name);
            // Only file-based scripts go into the recent list; text scripts added by name never
            // do.
            AddRecentScript(node);

            // ActiveScriptEngines is recomputed from every script after each add or remove, so it
            // always lists each type ID in use exactly once.
            this.configuration.ActiveScriptEngines = this.Scripts.Select(s => s.ScriptTypeId).Distinct();
            return node;
        }

        /// <summary>
        ///     Adds a text-based script to the manager.
        /// </summary>
        /// <param name="name">The name of the script to add.</param>
        /// <param name="expression">The text expression of the code.</param>
        /// <param name="scriptTypeId">The script type identifier that will run this script.</param>
        /// <remarks>
        ///     This method does not check to see if the script has already been added to the manager.
        ///     As a result, it is possible to create duplicate script entries in the tree.
        /// </remarks>
        /// <returns>Returns the script node that got added. </returns>
        public IScriptNode AddScript(string name, string expression, string scriptTypeId)
        {
            return AddScript(name, expression, scriptTypeId, string.Empty);
        }

        /// <summary>
        ///     Adds a text-based script to the manager.
        /// </summary>
        /// <param name="name">The name of the script to add.</param>
        /// <param name="expression">The text expression of the code.</param>
        /// <param name="scriptTypeId">The script type identifier that will run this script.</param>
        /// <param name="scriptLanguage">The script language identifier that will run this script.</param>
        /// <remarks>
        ///     This method does not check to see if the script has already been added to the manager.
        ///     As a result, it is possible to create duplicate script entries in the tree.
        /// </remarks>
        /// <returns>Returns the script node that got added. </returns>
        public IScriptNode AddScript(string name, string expression, string scriptTypeId, string scriptLanguage)
        {
            name.AssertNotNullOrEmpty(nameof(name));
            expression.AssertNotNull(nameof(expression));

            var runner = Create(scriptTypeId, scriptLanguage);
            ScriptNode node;

            if (string.IsNullOrEmpty(runner.ScriptLanguage))
            {
                var parameters = new MessageBoxParameters("Script runner for script type ID " + scriptTypeId + " not found. " +
                    "Please update the Support.ScriptRunner Plugin to use this script type.", "Script Runner Not Found",
                    MessageBoxButton.Ok, MessageBoxImage.Information);
                messageBox.ShowMessageBox(parameters);
                return null;
            }

            node = new ScriptNode(runner, name, expression, new string[0], this.fileStreamProvider);

            AddChild(node, node.Name);

            this.configuration.ActiveScriptEngines = this.Scripts.Select(s => s.ScriptTypeId).Distinct();
            return node;
        }

        public bool TryAddScript(Uri filePath, string scriptTypeId, string scriptLanguage, out IScriptNode node)
        {
            // Paths are compared with Uri equality. A path already open is never added a second
            // time; it is only brought to the top of the recent list.
            var matchingNode = Scripts.FirstOrDefault(s => object.Equals(s.FilePath, filePath));

            if (matchingNode != null)
            {
                if (RecentScripts.Contains(matchingNode))
                {
                    MoveRecentScriptToTop(matchingNode);
                }
                else
                {
                    AddRecentScript(matchingNode);
                }

                // False with a null node means the script was already open. It does not mean the
                // add failed, and the existing node is not handed back.
                node = null;
                return false;
            }
            // This can still return true with a null node when no runner is found for the type.
            node = AddScript(filePath, scriptTypeId, scriptLanguage);
            return true;
        }

        /// <summary>
        /// Deletes the script from the application and physically from its files.
        /// </summary>
        /// <returns>True if able to delete it from the file system, False if not.</returns>
        public bool DeleteScript(IScriptNode node)
        {
            // The node leaves the tree and its runner is released before the file is touched. Text
            // scripts with no path stop here and report success.
            RemoveScript(node);

            if(node.FilePath == null)
            {
                return true;
            }

            RemoveFromList(node);
            // The result reflects only the file deletion. A failure returns false, but the node
            // has already been removed and cannot be put back.
            return ExceptionExtensions.TryExecute(() => { File.Delete(node.FilePath.LocalPath); });
        }

        /// <summary>
        ///     Removes a script from the manager.
        /// </summary>
        /// <param name="node">The node to remove.</param>
        public void RemoveScript(IScriptNode node)
        {
            RemoveChild(node);

            // The runner goes back to the extension point and the reference is dropped, so the
            // node cannot run again after removal.
            this.scriptRunnerExtensionPoint.Release(node.ScriptRunner);
            node.ScriptRunner = null;

            this.configuration.ActiveScriptEngines = this.Scripts.Select(s => s.ScriptTypeId).Distinct();
        }

        public void ClearRecentScripts()
        {
            recentScripts.Clear();
        }

        /// <summary>
        ///     Adds a script to the top of the list of recent scripts, trimming the list to its limit.
        /// </summary>
        /// <param name="node">The node to add.</param>
        public void AddRecentScript(IScriptNode node)
        {
            // Insertion does not check for duplicates; callers use MoveRecentScriptToTop when the
            // node is already listed.
            recentScripts.Insert(0, node);

            // The oldest entries are dropped from the end until the limit of 15 is met. For
            // example, a 16th insert removes what was at index 15.
            while (recentScripts.Count > recentScriptLimit)
            {
                recentScripts.RemoveAt(recentScripts.Count - 1);
            }
        }

        /// <summary>
        /// Shuffles the script that was just opened to the top of the list to indicate recency to the user.
        /// </summary>
        /// <param name="node">The node to move, expected to already be in the recent scripts list.</param>
        public void MoveRecentScriptToTop(IScriptNode node)
        {
            // If the node is not listed, IndexOf returns -1 and Move throws, so callers must check
            // Contains first.
            int index = recentScripts.IndexOf(node);
            recentScripts.Move(index, 0);
        }

        /// <summary>
        ///     Removes the script, removing it only if it is no longer a part of the MRU.
        /// </summary>
        ///
        /// <param name="node">The node to Remove.</param>
        public void CloseScriptTab(IScriptNode node)
        {
            // Scripts still in the recent list stay loaded so they can be reopened from it; only
            // the rest are released.
            if (!RecentScripts.Contains(node))
            {
                RemoveScript(node);
            }
        }

        /// <summary>
        /// Currently for use with scripts that close their window.
        /// This function checks the modified status and prompts the user to save/don't save/cancel.
        /// </summary>
        /// <param name="node">Script Node</param>
        public bool TryCloseScriptTab(IScriptNode node)
        {
            // A script with an empty name, or one that has not been modified, closes without
            // asking.
            if (!String.IsNullOrEmpty(node.Name) && node.IsModified)
            {
                string inquiry = $"Script \"{node.Name}\" has been modified.  Do you want to save the changes?";
                MessageBoxResult result = this.messageBox.Show(inquiry, "Save Script Changes?", MessageBoxButton.YesNoCancel);
                switch (result)
                {
                    case MessageBoxResult.Yes:
                        // Yes saves in place when the script has a path and opens the Save As
                        // dialog otherwise. If the save does not succeed, the tab stays open.
                        if (!(node.FilePath != null ? SaveScript(node) : SaveScriptAs(node))) return false;
                        break;

                    case MessageBoxResult.No:
                        // No throws away the edits by reloading from disk. A text script has
                        // nothing to reload and keeps its in-memory changes.
                        if(node.FilePath != null) node.Reload();
                        break;

                    case MessageBoxResult.Cancel:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Used to determine if an opened tab can be closed.  Inteded usage is with scripts that close their window.
        /// </summary>
        /// <param name="viewId">The script name.</param>
        public bool TryCloseScriptTab(string viewId)
        {
            //Check if the script exists, maybe the user already closed it.
            var node = Scripts.FirstOrDefault(s => s.Name == viewId);

            // When no script has this name there is nothing to keep open, so closing is allowed.
            return node == null 
                ? true //This actually indicates that no script was found and no need to close it.
                : TryCloseScriptTab(node);
        }

        public void RemoveFromList(IScriptNode node)
        {
            recentScripts.Remove(node);
        }

        /// <summary>
        /// Allows a user to choose a path for this file and saves the contents.
        /// </summary>
        /// <param name="node">Script Node to save.</param>
        public bool SaveScriptAs(IScriptNode node)
        {
            // The dialog opens in the default scripts folder each time, whatever the script's
            // current location.
            saveFileParams.InitialDirectory = ApplicationDataPathSettings.DefaultScriptsFolder;
            CheckFilterEntries(node);
            // A cancelled dialog returns false without writing anything. The chosen path is made
            // absolute before it becomes a Uri.
            return (fileDialog.ShowSaveFileDialog(saveFileParams)) ? (SaveScript(node, new Uri(System.IO.Path.GetFullPath(saveFileParams.FilePath)))) : false;
        }

        public bool SaveScript(IScriptNode node)
        {
            node.AssertNotNull(nameof(node));
            // For a script that has never been saved, FilePath is null, and the check in the next
            // overload rejects it.
            return SaveScript(node, node.FilePath);
        }

        /// <summary>
        ///     Saves a script to the specified path, modifying the underlying <see cref="IScriptNode"/> to reload as well.
        /// </summary>
        /// <param name="node">The script node to alter.</param>
        /// <param name="filePath">The new path to save to.</param>
        /// <returns>True if the save succeeded, false otherwise.</returns>
        public bool SaveScript(IScriptNode node, Uri filePath)
        {
            node.AssertNotNull(nameof(node));
            filePath.AssertNotNull(nameof(filePath));

            if (RecentScripts.Contains(node))
            {
                //Determine if this file path has already been saved to something else.
                if (!node.FilePath.Equals(filePath))
                {
                    //See if there's an old version cached.
                    var oldNode = RecentScripts.FirstOrDefault(s => s.FilePath == filePath);
                    if (oldNode != null)
                    {
                        // Another open entry for the target path is dropped from the list and the
                        // tree, so the path is not shown twice.
                        RemoveFromList(oldNode);
                        RemoveScript(oldNode);
                    }
                    var oldPath = node.FilePath;
                    // If the write fails, false is returned and the renaming and list changes
                    // below do not happen.
                    var result = ExceptionExtensions.TryExecute(() => { node.WriteScript(filePath); });
                    if (!result) return false;

                    // The node is renamed to the new file while still holding the old runner.
                    node.Name = Path.GetFileName(filePath.LocalPath);
                    // The file at the old path is opened again as a separate script, so both files
                    // stay open. This also puts the old file at the top of the recent list.
                    AddScript(oldPath, node.ScriptTypeId, node.ScriptLanguage);

                    //Bring order back to the MRU's list.
                    int index = RecentScripts.IndexOf(node);
                    // The reopened old file, which AddScript just put at index 0, is moved to the
                    // node's slot.
                    recentScripts.Move(0, index);

                    //Clear out the entry in the recent scripts list
                    RemoveFromList(node);
                    // The renamed node is removed and inserted again so it ends up first in the
                    // list.
                    AddRecentScript(node);
                    return result;
                }
            }
            else
            {
                //Check if this node exists when this script has been closed.
                if (Scripts.Any(s => s != node && filePath.Equals(s.FilePath)))
                {
                    var oldNode = Scripts.FirstOrDefault(s => s != node && object.Equals(s.FilePath, filePath));
                    if (oldNode != null)
                    {
                        RemoveScript(oldNode);
                        RemoveFromList(oldNode);
                    }
                    AddRecentScript(node);
                }
                else //Wasn't a part of the main script list and became new (Re-open a file and save it)
                {
                    AddRecentScript(node);
                }
                // The node is added to the recent list before the write, so it appears there even
                // if writing fails.
                return ExceptionExtensions.TryExecute(() => { node.WriteScript(filePath); });
            }
            return ExceptionExtensions.TryExecute(() => { node.WriteScript(filePath); });
        }

    /// <summary>
        ///     Lists all of the script engines managed by this manager.
        /// </summary>
        /// <returns>
        ///      Returns an enumeration of all of the script type identifiers registered with this script manager.
        /// </returns>
        /// <remarks>
        ///      This will only return script engines registered through extensions or custom registration;
        ///      it will not return a script engine simply because a script using the given script type identifier
        ///      is added to this manager.
        /// </remarks>
        public IEnumerable<string> ListScriptTypeIds()
        {
            return DoListScriptTypeIds();
        }

        /// <summary>
        ///     Lists all of the script engines managed by this manager.
        /// </summary>
        /// <param name="scriptLanguage">The script language to use as filter.</param>
        /// <returns>
        ///      Returns an enumeration of all of the script type identifiers registered with this script manager.
        /// </returns>
        /// <remarks>
        ///      This will only return script engines registered through extensions or custom registration;
        ///      it will not return a script engine simply because a script using the given script type identifier
        ///      is added to this manager.
        /// </remarks>
        public IEnumerable<string> ListScriptTypeIds(string scriptLanguage)
        {
            scriptLanguage.AssertNotNullOrEmpty(nameof(scriptLanguage));
            return DoListScriptTypeIds(scriptLanguage);
        }

        public IScriptRunner Create(string scriptTypeId, string scriptLanguage)
        {
            if (string.IsNullOrWhiteSpace(scriptTypeId))
            {
                if (string.IsNullOrWhiteSpace(scriptLanguage))
                {
                    throw new ArgumentException("A scriptTypeId  or scriptLanguage must be provided!");
                }
                else
                {
                    // With no type ID, the first type ID registered for the language is taken. If
                    // none exists an empty ID is used, so the lookup reports a missing runner.
                    scriptTypeId = ListScriptTypeIds(scriptLanguage).FirstOrDefault() ?? string.Empty;
                }
            }

            var runner = this.scriptRunnerExtensionPoint.GetById(scriptTypeId);
            // Earlier "ScriptRunner" messages are cleared first, so the validator only ever
            // reflects the most recent lookup.
            Validator?.ClearMessages(this, "ScriptRunner");
            // The missing-runner warning is raised only for IDs containing a dot or equal to
            // "IronPython", and only once a main window exists; other unknown IDs pass through
            // silently. A runner with an empty ScriptTypeId is how a missing registration shows up
            // here.
            if (scriptTypeId.Contains(".") || scriptTypeId.Equals("IronPython"))
            {
                if (Utilities.DispatcherUtility.ApplicationDispatcher != null && HasMainWindow() && string.IsNullOrEmpty(runner.ScriptTypeId))
                {
                    TraceLogger.WriteLine($"Script Runner with ID {scriptTypeId} could not be found.");
                    Validator?.AddMessage(this, "ScriptRunner", ValidationMessageType.Warning,
                        ValidationMessageCode.ValueInvalid, $"Script Runner with ID {scriptTypeId} could not be found.");
                }
            }
            // Configuration is applied before the language check, so a runner that is released
            // below may already have been initialised.
            configuration.TryInitFromConfig(runner, scriptTypeId);

            // The check only runs when both the requested and the runner's language are non-empty.
            // An empty language on either side is accepted, and the callers treat an empty runner
            // language as "runner not found".
            if (!string.IsNullOrWhiteSpace(scriptLanguage)
                && !string.IsNullOrWhiteSpace(runner.ScriptLanguage)
                && !runner.ScriptLanguage.EqualsIgnoreCase(scriptLanguage))
            {
                // The runner is returned to the extension point before throwing, so a rejected
                // combination does not keep an instance checked out.
                scriptRunnerExtensionPoint.Release(runner);

                throw new ArgumentException("Invalid scriptTypeId and scriptLanguage combination!");
            }

            return runner;
        }

        public IScriptRecorder GetScriptRecorder(string scriptTypeId)
        {
            return scriptRecorderExtensionPoint.GetById(scriptTypeId);
        }

        public void Release(IScriptRunner runner)
        {
            runner.AssertNotNull(nameof(runner));

            this.scriptRunnerExtensionPoint.Release(runner);
            this.configuration.ActiveScriptEngines = this.Scripts.Select(s => s.ScriptTypeId).Distinct();
        }

        public void Generate(IScriptNode script, string generateId)
        {
            var scriptGenerator = scriptGeneratorExtensionPoint.GetById(script.ScriptTypeId);

            scriptGenerator.GenerateLanguage = generateId;

            scriptGenerator.Generate(script);
        }

        public bool TryGetGenerator(string scriptTypeId, out IScriptGenerator generator)
        {
            generator = scriptGeneratorExtensionPoint.GetById(scriptTypeId);
            
            return generator != null;
        }

        public FilterEntry GetScriptFilterEntry(string scriptTypeId)
        {
            if (!this.scriptRunnerExtensionPoint.ListRegisteredScriptFilterEntries().TryGetValue(scriptTypeId, out FilterEntry entry))
            {
                // Types with no registered filter fall back to a Python filter for .py and .txt
                // files.
                return FilterEntry.Create("Python", "*.py", "*.txt");
            }

            return entry;
        }

        public IEnumerable<FilterEntry> GetAllFilterEntries()
        {
            List<FilterEntry> entryList = this.scriptRunnerExtensionPoint.ListRegisteredScriptFilterEntries().Select(fo => fo.Value).ToList();
            // The "All" entry gathers every registered extension, and duplicates are kept as they
            // are.
            string[] serializedExtensions = entryList.SelectMany(e => e.FileExtensions).ToArray();

            FilterEntry allEntries = FilterEntry.Create("All", serializedExtensions);
            // "All" is placed first so it is the leading choice in the list.
            entryList.Insert(0, allEntries);

            return entryList;
        }

        public IDictionary<string, string> GetScriptLanguageTypePairs()
        {
            return this.scriptRunnerExtensionPoint.ListLanguageScriptTypeIdPairs();
        }

        public IDictionary<string, string> GetScriptExtensionTypePairs()
        {
            return this.scriptRunnerExtensionPoint.ListExtensionScriptTypeIdPairs();
        }

        private IEnumerable<string> DoListScriptTypeIds(string scriptLanguage = null)
        {
            var registeredScriptTypeMap = this.scriptRunnerExtensionPoint.ListRegisteredScriptTypeIds();

            if (string.IsNullOrEmpty(scriptLanguage))
            {
                // Configured IDs come first and registered ones follow. Duplicates are removed
                // ignoring case, and the first spelling seen is kept.
                return this.configuration.ScriptTypeIds.Concat(registeredScriptTypeMap.Keys).Distinct(
                    StringComparer.OrdinalIgnoreCase);
            }
            else
            {
                return this.configuration.GetScriptTypeIds(scriptLanguage)
                    .Concat(
                        registeredScriptTypeMap.Where(kv => scriptLanguage.EqualsIgnoreCase(kv.Value))
                            .Select(kv => kv.Key))
                    .Distinct(StringComparer.OrdinalIgnoreCase);
            }
        }

        private void OnScriptSettingsChanged(object sender, EventArgs e)
        {
            // Configuration is reapplied to every open script's runner. A runner set to null by
            // RemoveScript would fail here if its node were still a child.
            foreach (var runner in this.Children.Select(c => c.ScriptRunner))
            {
                this.configuration.TryInitFromConfig(runner, runner.ScriptTypeId);
            }

            // A settings change can alter the configured type IDs, so listeners are told the ID
            // list may have changed.
            EventArgs.Empty.Raise(this, ref ScriptTypeIdsChanged);
        }

        private void OnScriptTypeIdsChanged(object sender, EventArgs e)
        {
            EventArgs.Empty.Raise(this, ref ScriptTypeIdsChanged);
        }

        /// <summary>
        /// Kept apart so that WPF loads only inside a WPF application (not under Mono).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool HasMainWindow() => System.Windows.Application.Current.MainWindow != null;

        private void CheckFilterEntries(IScriptNode node)
        {
            // Filters are rebuilt on each save, showing the runner's own filter first and then
            // All, without adding All twice.
            this.saveFileParams.FilterEntries.Clear();
            if (node.ScriptRunner.FileFilter != FilterEntries.All)
            {
                this.saveFileParams.FilterEntries.Add(node.ScriptRunner.FileFilter);
            }
            this.saveFileParams.FilterEntries.Add(FilterEntries.All);
        }
    }
}
