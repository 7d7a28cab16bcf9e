/*
 * The dialog writes a settings file, and a statement file sits in the program folder. Settings
 * objects created later read what was saved, which shows that the choice, the user id and the
 * statement hash persist. Rewriting the statement makes a new settings object report it as new
 * until the dialog is closed again.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.App.UI.Models;
using DortaTor.Csa.App.UI.ViewModels;
using DortaTor.Csa.Evaluation.Usage;
using Xunit;

namespace DortaTor.Csa.App.UI.Tests
{
    /// <summary>
    /// The usage-logging opt-in dialog and the settings it keeps: the choice, the user id and the hash of the
    /// privacy statement the user agreed to.
    /// </summary>
    public sealed class UsageLoggingTests : IDisposable
    {
        private readonly string statement;
        private readonly UsageRecorder usage = new UsageRecorder();
        private readonly UsageLogger usageLogger;

        public UsageLoggingTests()
        {
            // Written before any settings object is made, so it is the statement the first opt-in
            // agrees to.
            this.statement = Path.Combine(TestFolders.ProgramFolder, "ApplicationProfilingPrivacyStatement.rtf");
            File.WriteAllText(this.statement, "Privacy statement, first version");
            this.usageLogger = new UsageLogger(this.usage);
        }

        public void Dispose()
        {
            this.usageLogger.Dispose();
            File.Delete(this.statement);
            // Removes the stored settings so the next run starts as a first use.
            File.Delete(Path.Combine(ApplicationDataPathSettings.UsageProfilingFolder, "UsageLoggingSettings.xml"));
        }

        [Fact]
        public void OptInIsKeptWithTheStatementAgreedToAndANewStatementIsNoticed()
        {
            var firstUse = new UsageLoggingSettings();
            var dialog = new UsageLoggingSettingsViewModel(firstUse);
            var finished = 0;
            dialog.Finished += (s, e) => finished++;
            Assert.True(firstUse.IsFirstUse);
            Assert.False(dialog.UserOptedIn);

            dialog.UserOptedIn = true;
            // OK saves the choice, raises Finished once and logs one opt-in metric.
            dialog.OkCommand.Execute(null);

            Assert.Equal(1, finished);
            var optIn = Assert.IsType<UserOptInMetric>(Assert.Single(this.usage.Metrics));
            Assert.Equal("True", optIn.Data.Single(d => d.Name == "OptIn").Value);

            var restarted = new UsageLoggingSettings();
            Assert.False(restarted.IsFirstUse);
            Assert.True(restarted.UserOptedIn);
            Assert.Equal(firstUse.UserId, restarted.UserId);
            Assert.False(restarted.IsPrivacyStatementNew);

            File.WriteAllText(this.statement, "Privacy statement, second version");
            var changed = new UsageLoggingSettings();
            Assert.True(changed.IsPrivacyStatementNew);

            // Closing the window keeps the stored choice, whatever the box shows, and records the statement seen.
            var reopened = new UsageLoggingSettingsViewModel(changed) { UserOptedIn = false };
            reopened.OkCommand.Execute(true);

            Assert.True(changed.UserOptedIn);
            // A new settings object reads the file again, so the statement now seen was saved, not
            // only held in memory.
            Assert.False(new UsageLoggingSettings().IsPrivacyStatementNew);
            // Still the one metric from the first OK, so this close logged no opt-in.
            Assert.Single(this.usage.Metrics);
        }
    }
}
