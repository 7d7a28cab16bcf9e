/*
 * Tests PlatformApiLoggerViewModel over a TCP connection to StandInPlatformServer. Each test
 * instance gets its own server, Dialogs and temp folder, and Dispose shuts the server down and
 * deletes the folder with everything in it. Calls made while logging is on are exported to the
 * path that Dialogs.SavePath supplies, in the form that the file extension selects. The tests also
 * cover the PlatformId shown after the platform is disposed, an export with nothing recorded, and
 * a save path that cannot be written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DortaTor.Csa.Dialogs;
using DortaTor.EvalClient.EvalClientServerInterface;
using DortaTor.EvalClient.Tests;
using Xunit;

namespace DortaTor.Csa.DeviceApiSupport.UI.Tests
{
    /// <summary>
    /// The platform API logger: the calls made through the platform client while logging is on
    /// become a MATLAB or C module through Rosetta's writers.
    /// </summary>
    public class PlatformApiLoggerViewModelTests : IDisposable
    {
        /// <summary>
        /// The Guid keeps folders apart, and xUnit builds a new instance for each test, so every
        /// test starts with an empty folder.
        /// </summary>
        private readonly string directory = Path.Combine(Path.GetTempPath(), "apilogger-" + Guid.NewGuid());
        private readonly StandInPlatformServer server = new StandInPlatformServer();
        private readonly Dialogs dialogs = new Dialogs();

        public PlatformApiLoggerViewModelTests()
        {
            Directory.CreateDirectory(directory);
        }

        public void Dispose()
        {
            server.Dispose();
            // Passing true deletes recursively, including exported files and the folder that
            // AFileThatCannotBeWrittenIsReportedAsAnError creates at its save path.
            Directory.Delete(directory, true);
        }

        /// <summary>
        /// Each case pairs a file extension with the line expected for the same platform_identify
        /// call: .m as a call on the device object, and .c as a function call taking the device and
        /// the id by address.
        /// </summary>
        [Theory]
        [InlineData("session.m", "[error_code_0] = testDevice_0.Common.platform_identify(id_0);")]
        [InlineData("session.c", "error_code = raldaren_platform_identify(testDevice_0, &id_0);")]
        public void ExportsOnlyTheCallsLoggedThroughThePlatformClient(string fileName, string call)
        {
            var provider = ClientFactory.Connect(server);
            var device = ClientFactory.Device(provider);
            using (var logger = new PlatformApiLoggerViewModel(provider, dialogs, dialogs))
            {
                // The command toggles, so the first Execute turns logging on and the second turns
                // it off.
                logger.ToggleLoggingCommand.Execute(null);
                Assert.True(logger.IsLogging);
                device.Common.platform_identify(new platform_identity_t());
                logger.ToggleLoggingCommand.Execute(null);
                Assert.False(logger.IsLogging);
                // This call comes after logging has stopped, so the exported file must not contain
                // it.
                device.Common.board_identify(new board_identity_t());

                dialogs.SavePath = Path.Combine(directory, fileName);
                logger.ExportCodeCommand.Execute(null);

                // No message box means the export succeeded.
                Assert.Empty(dialogs.Messages);
                var code = File.ReadAllText(dialogs.SavePath);
                Assert.Contains(call, code);
                Assert.DoesNotContain("board_identify", code);
            }
        }

        [Fact]
        public void APlatformChangeIsShownAsTheNewPlatformId()
        {
            var provider = ClientFactory.Connect(server);
            using (var logger = new PlatformApiLoggerViewModel(provider, dialogs, dialogs))
            {
                var changed = new List<string>();
                logger.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

                // Disposing the provider's platform makes the view model raise PropertyChanged for
                // PlatformId and show the text checked below.
                provider.DisposePlatform();

                Assert.Equal("Platform not available", logger.PlatformId);
                Assert.Contains("PlatformId", changed);
            }
        }

        [Fact]
        public void ExportWithoutARecordingAsksForNoFile()
        {
            using (var logger = new PlatformApiLoggerViewModel(ClientFactory.Connect(server), dialogs, dialogs))
            {
                dialogs.SavePath = Path.Combine(directory, "session.m");
                logger.ExportCodeCommand.Execute(null);

                // With nothing logged, the export stops before any save dialog is shown, so the
                // counter stays at 0 and no file is written.
                Assert.Equal(0, dialogs.SaveDialogsShown);
                Assert.False(File.Exists(dialogs.SavePath));
            }
        }

        [Fact]
        public void AFileThatCannotBeWrittenIsReportedAsAnError()
        {
            var provider = ClientFactory.Connect(server);
            var device = ClientFactory.Device(provider);
            using (var logger = new PlatformApiLoggerViewModel(provider, dialogs, dialogs))
            {
                // The separate Start and Stop commands give the same result as toggling twice.
                logger.StartLoggingCommand.Execute(null);
                device.Common.platform_identify(new platform_identity_t());
                logger.StopLoggingCommand.Execute(null);

                dialogs.SavePath = Path.Combine(directory, "session.m");
                // A folder at the save path makes writing the file fail, and the view model
                // reports that in one error message box that names the path.
                Directory.CreateDirectory(dialogs.SavePath);
                logger.ExportCodeCommand.Execute(null);

                var message = Assert.Single(dialogs.Messages);
                Assert.Equal(MessageBoxImage.Error, message.Image);
                Assert.Contains(dialogs.SavePath, message.Text);
            }
        }
    }
}
