/*
 * Keeps the set of open work views in the session file. Saving writes the workspace manager's
 * paths as child elements and its active path as an attribute. Opening pushes both back into the
 * manager, which does the reopening. New and close add nothing, so the shared manager is the only
 * state that links these calls.
 */
namespace DortaTor.Csa.UI.Sessions
{
    using System.Linq;
    using System.Xml.Linq;
    using DortaTor.Csa.Sessions;

    /// <summary>
    /// Saves the object paths of the open work views with the session, and opens them again when the session opens.
    /// </summary>
    public class ViewSessionElement : SessionElementBase
    {
        private const string ViewName = "View";
        private const string PathName = "Path";
        private const string ActiveName = "Active";

        private readonly ISessionWorkspaceManager workspaceManager;

        public ViewSessionElement(ISessionWorkspaceManager workspaceManager, string uniqueId, int index)
            : base(uniqueId, index)
        {
            workspaceManager.AssertNotNull(nameof(workspaceManager));
            this.workspaceManager = workspaceManager;
        }

        protected override void DoClose()
        {
        }

        protected override void DoNew()
        {
        }

        protected override void DoOpen(XElement element)
        {
            // Each View child element contributes its Path attribute. Elements without one, or
            // with an empty one, are dropped, so a session whose View elements hold paths A and B
            // gives the list A, B.
            var paths = element.Elements(ViewName).Select(e => (string)e.Attribute(PathName)).Where(p => !string.IsNullOrEmpty(p)).ToList();
            this.workspaceManager.WorkspaceElements = paths;
            var active = (string)element.Attribute(ActiveName);
            // An absent or empty Active attribute leaves the manager's active element as it was.
            if (!string.IsNullOrEmpty(active))
            {
                this.workspaceManager.ActiveWorkspaceElement = active;
            }
        }

        protected override void DoSave(XElement element)
        {
            // Setting a null value removes the attribute, so a session with no active element
            // saves none.
            element.SetAttributeValue(ActiveName, this.workspaceManager.ActiveWorkspaceElement);
            element.Add(this.workspaceManager.WorkspaceElements.Select(p => new XElement(ViewName, new XAttribute(PathName, p))));
        }
    }
}
