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

            folder.GrantRights(FileSystemRights.FullControl, WellKnownSidType.WorldSid);

            Assert.True(Directory.Exists(folder.FullName));
            folder.Delete();
        }
    }
}
