/*
 * Drives the signing warning view model through its callback: Continue is allowed only after the
 * warning is accepted, and each close calls Finished and passes on the last choice.
 */
using DortaTor.Csa.App.UI.ViewModels;
using Xunit;

namespace DortaTor.Csa.App.UI.Tests
{
    /// <summary>
    /// The signing warning of the start-up signature check: the user's choice goes back to the check.
    /// </summary>
    public sealed class SigningWarningTests
    {
        [Fact]
        public void SigningWarningContinuesOnlyWhenAcceptedAndExitStops()
        {
            bool? choice = null;
            var warning = new SigningWarningViewModel(c => choice = c);
            var finished = 0;
            warning.Finished = () => finished++;

            Assert.False(warning.ContinueCommand.CanExecute(null));
            // Setting Continue before the warning is accepted is refused and reads back false.
            warning.Continue = true;
            Assert.False(warning.Continue);

            warning.AcceptWarning = true;
            Assert.True(warning.ContinueCommand.CanExecute(null));
            warning.ContinueCommand.Execute(null);
            warning.Closed();
            Assert.Equal(1, finished);
            Assert.True(choice);

            // Exit after an accepted continue still reports false, and the close counts a second
            // finish.
            warning.ExitCommand.Execute(null);
            warning.Closed();
            Assert.Equal(2, finished);
            Assert.False(choice);
        }
    }
}
