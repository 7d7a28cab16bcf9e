using System.Diagnostics;
using Xunit;

namespace Board.LegacyQevModules.Tests
{
    public class QuikEvalFunctionalityTests
    {
        [Fact]
        public void ASiteVersionEqualToTheInstalledFourPartVersionIsNoUpdate()
        {
            // The installed module is a versioned file; the site lists exactly its four-part version.
            var module = typeof(QuikEvalFunctionality).Assembly.Location;
            var onFile = FileVersionInfo.GetVersionInfo(module);
            var version = string.Join(".", onFile.FileMajorPart, onFile.FileMinorPart, onFile.FileBuildPart, onFile.FilePrivatePart);

            Assert.False(new QuikEvalFunctionality().NewVersionAvailable(module, "002.0000.0000.013,http://127.0.0.1/ins2315.msi," + version));
        }
    }
}
