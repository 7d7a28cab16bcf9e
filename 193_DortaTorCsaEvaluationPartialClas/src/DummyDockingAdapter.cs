using System;
using System.Collections.Generic;

using DortaTor.Csa.Sessions;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.Evaluation.PartialClassGenerator
{
    public class DummyDockingAdapter : IDockingAdapter, ISessionWorkspaceManager
    {
        public object DataContent => null;

        /// <summary>
        /// Returns null rather than an empty sequence, so a caller that runs foreach on it throws
        /// NullReferenceException unless it checks first.
        /// </summary>
        public IEnumerable<ITab<IToolView>> ToolTabs
        {
            get { return null; }
        }

        public IEnumerable<ITab<IWorkView>> WorkspaceTabs
        {
            get { return null; }
        }

        /// <summary>
        /// The empty accessors never store a handler, so this event is never raised and
        /// unsubscribing does nothing.
        /// </summary>
        public event EventHandler<EventArgs> ActiveTabChanged
        {
            add { }
            remove { }
        }

        public event EventHandler<EventArgs<ITab<ITabView>>> TabAdded
        {
            add { }
            remove { }
        }

        public event EventHandler<TabClosedEventArgs> TabClosed
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Starts as null, and setting it does not raise ActiveTabChanged.
        /// </summary>
        public ITab<ITabView> ActiveTab { get; set; }

        public void AddToolTab(IToolView toolView, TabDockPosition position)
        {
            throw new NotSupportedException();
        }

        public void AddWorkspaceTab(TabState tabState, IWorkView workView)
        {
            throw new NotSupportedException();
        }

        public void AddWorkspaceSplitTab(TabState tabState, IWorkView workView)
        {
            throw new NotSupportedException();
        }

        public void AddFloatingWorkspaceTab(TabState tabState, IWorkView workView, bool openOnSecondScreen, bool maximizeTab)
        {
            throw new NotSupportedException();
        }

        public void RemoveTab(string viewId)
        {
            throw new NotSupportedException();
        }

        public void RemoveWorkspaceTab(IWorkView workView)
        {
            throw new NotSupportedException();
        }

        public void RemoveToolTab(IToolView toolView)
        {
            throw new NotSupportedException();
        }

        public void ReplaceWorkView(ITab<IWorkView> tab, IWorkView workView)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Layout cannot be saved or restored here, because GetLayout and SetLayout both throw.
        /// </summary>
        public string GetLayout()
        {
            throw new NotSupportedException();
        }

        public void SetLayout(string layoutXml)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// These values are stored exactly as given, with no validation.
        /// </summary>
        public string ActiveWorkspaceElement { get; set; }
        public IEnumerable<string> WorkspaceElements { get; set; }
    }
}
