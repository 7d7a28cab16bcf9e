/*
 * Checks FileSystem helpers on unique temp paths. GrantRights creates a missing folder.
 * MoveDirectory merges a source tree into a destination that already has the same subfolder and
 * then removes the source. TryAccessFile creates both a missing folder and its file.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public class FileSystemTests
    {
        [Fact]
        public void GrantingRightsOnAMissingFolderCreatesIt()
        {
            var folder = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "grant-" + Guid.NewGuid().ToString("N")));

            // WorldSid is the well-known Everyone group.
            folder.GrantRights(FileSystemRights.FullControl, WellKnownSidType.WorldSid);

            Assert.True(Directory.Exists(folder.FullName));
            folder.Delete();
        }

        [Fact]
        public void MergingADirectoryIntoAnExistingOneLeavesNoSource()
        {
            var root = Path.Combine(Path.GetTempPath(), "move-" + Guid.NewGuid().ToString("N"));
            var source = Path.Combine(root, "source");
            var destination = Path.Combine(root, "destination");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            // The destination already holds 'sub', so the move must merge into it rather than
            // rename the source.
            Directory.CreateDirectory(Path.Combine(destination, "sub"));
            File.WriteAllText(Path.Combine(source, "sub", "a.txt"), "a");
            try
            {
                FileSystem.MoveDirectory(source, destination, ExceptionAction.Throw, true);

                Assert.False(Directory.Exists(source));
                // The file inside the shared subfolder arrives in the destination's existing
                // 'sub'.
                Assert.True(File.Exists(Path.Combine(destination, "sub", "a.txt")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void AccessToAFileInAMissingFolderCreatesTheFile()
        {
            var root = Path.Combine(Path.GetTempPath(), "access-" + Guid.NewGuid().ToString("N"));
            var file = new FileInfo(Path.Combine(root, "log.txt"));
            try
            {
                // Neither the folder nor the file exists before this call.
                Assert.True(file.TryAccessFile());
                Assert.True(File.Exists(file.FullName));
            }
            finally
            {
                // Deleting recursively removes the created folder and its file.
                Directory.Delete(root, true);
            }
        }
    }
}
