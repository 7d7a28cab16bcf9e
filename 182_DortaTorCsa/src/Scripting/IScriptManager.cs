/*
 * Defines the service that holds the open script nodes and a recent-scripts list, and connects
 * them to runners, recorders and generators chosen by script type id. It is an object node that
 * raises collection-change notifications, and it has events for changes to its enabled state and
 * to the set of script type ids. Scripts are added from a file URI, optionally with language and
 * encoding, or from a name and an expression. The same manager saves, closes, removes and deletes
 * them, and it reports script languages, extensions and file filters.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Validation;
using System;
using System.Text;

namespace DortaTor.Csa.Scripting {
    //------------------------------------------------------------------
    public interface IScriptManager : IObjectNode, INotifyCollectionChanged {

        event EventHandler IsEnabledChanged;
        event EventHandler ScriptTypeIdsChanged;

        bool IsEnabled { get; set; }
        IEnumerable<IScriptNode> Scripts { get; }

        ValidationMessageProvider Validator { get; set; }
        ReadOnlyObservableCollection<IScriptNode> RecentScripts { get; }

        IScriptNode AddScript(Uri filePath, string scriptTypeId);
        IScriptNode AddScript(Uri filePath, string scriptTypeId, string scriptLanguage);
        IScriptNode AddScript(Uri filePath, string scriptTypeId, string scriptLanguage, Encoding encoding);
        IScriptNode AddScript(string name, string expression, string scriptTypeId);
        IScriptNode AddScript(string name, string expression, string scriptTypeId, string scriptLanguage);
        /// <summary>
        /// Unlike the AddScript overloads, which return the node, this one reports the outcome as a
        /// bool and hands the node back through the out parameter.
        /// </summary>
        bool TryAddScript(Uri filePath, string scriptTypeId, string scriptLanguage, out IScriptNode node);
        void RemoveScript(IScriptNode node);
        void CloseScriptTab(IScriptNode node);

        /// <summary>
        /// A tab can be closed by its node or by a view id; the bool says whether it was closed.
        /// </summary>
        bool TryCloseScriptTab(IScriptNode node);
        bool TryCloseScriptTab(string viewId);
        void RemoveFromList(IScriptNode node);
        void ClearRecentScripts();
        void AddRecentScript(IScriptNode node);
        void MoveRecentScriptToTop(IScriptNode node);
        bool DeleteScript(IScriptNode node);
        bool SaveScript(IScriptNode node);
        bool SaveScript(IScriptNode node, Uri filePath);

        /// <returns>A list of available plug-ins for running scripts.</returns>
        IEnumerable<string> ListScriptTypeIds();
        IEnumerable<string> ListScriptTypeIds(string scriptLanguage);
        IScriptRunner Create(string scriptTypeId, string scriptLanguage);
        IScriptRecorder GetScriptRecorder(string scriptTypeId);
        /// <summary>
        /// Pairs with Create: a runner obtained from Create for a type id and language is handed
        /// back here.
        /// </summary>
        void Release(IScriptRunner runner);
        void Generate(IScriptNode node, string scriptTypeId);
        bool TryGetGenerator(string scriptTypeId, out IScriptGenerator generator);
        FilterEntry GetScriptFilterEntry(string scriptTypeId);
        IEnumerable<FilterEntry> GetAllFilterEntries();

        /// <summary>
        /// Gives the list of available script languages as extensions and the equivalent script language
        /// Key: Script Language => Value: Script Extension  
        /// </summary>
        IDictionary<string, string> GetScriptLanguageTypePairs();
        IDictionary<string, string> GetScriptExtensionTypePairs();
    }
}
