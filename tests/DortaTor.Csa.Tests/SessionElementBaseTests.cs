/*
 * Checks what StateChanged handlers of a session element see: HasChanged stays true after the
 * session is copied to a file and turns false after it is saved there. The notes element from the
 * session tests is used here.
 */
using System.Collections.Generic;
using System.IO;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Sessions;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public class SessionElementBaseTests
    {
        [Fact]
        public void SaveAndCopyTellListenersWhetherChangesRemain()
        {
            var notes = new NotesSessionElement();
            var manager = new SessionManager(new SessionRootElement(new[] { notes }));
            var file = Path.GetTempFileName();
            var seen = new List<bool>();
            notes.StateChanged += (s, e) => seen.Add(notes.HasChanged);
            try
            {
                manager.OpenSession();
                notes.Write("board settings");

                ((Session)manager.ActiveSession).Copy(file, new FileStreamProvider());
                // Copying writes the file without marking the session saved, so the last reported
                // state still shows changes.
                Assert.True(seen[seen.Count - 1]);

                manager.SaveActiveSessionAs(file);
                // Saving under a path clears the changes, and the last notification reports that.
                Assert.False(seen[seen.Count - 1]);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
