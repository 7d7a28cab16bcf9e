/*
 * Round-trips the open work views through ViewSessionElement. One element saves a workspace's
 * paths and its active path into an XElement, and a second element over an empty workspace
 * restores both from that XElement.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.UI.Sessions;
using Xunit;

namespace DortaTor.Csa.UI.Tests
{
    public class SessionTests
    {
        private sealed class Workspace : ISessionWorkspaceManager
        {
            public string ActiveWorkspaceElement { get; set; }

            public IEnumerable<string> WorkspaceElements { get; set; } = new string[0];
        }

        [Fact]
        public void TheOpenWorkViewsAreSavedWithTheSessionAndOpenedAgain()
        {
            var before = new Workspace { WorkspaceElements = new[] { "Root::System", "Root::System.Board" }, ActiveWorkspaceElement = "Root::System.Board" };
            // The saving and restoring elements are built with the same "Views" and 3 arguments,
            // and the saving element is opened before it saves.
            var saving = new ViewSessionElement(before, "Views", 3);
            saving.Open();
            var element = new XElement("Element");

            saving.Save(element);

            var after = new Workspace();
            // Opening with the saved element restores the paths in their order and the active
            // path.
            new ViewSessionElement(after, "Views", 3).Open(element);
            Assert.Equal(new[] { "Root::System", "Root::System.Board" }, after.WorkspaceElements);
            Assert.Equal("Root::System.Board", after.ActiveWorkspaceElement);
        }
    }
}
