/*
 * Holds a session's workspace element names and the name of the active element; both are settable.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Sessions {
    public interface ISessionWorkspaceManager {
        string ActiveWorkspaceElement { get; set; }

        IEnumerable<string> WorkspaceElements { get; set; }
    }
}
