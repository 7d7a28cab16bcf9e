/*
 * Opens the usage-logging settings view as a modal dialog, creating it through the injected
 * factory each time the command runs.
 */
using DortaTor.Csa.App.UI.Views;
using DortaTor.Csa.Factories;
using DortaTor.Csa.UI.Commands;

namespace DortaTor.Csa.App.UI.Commands
{
    public sealed class UsageLoggingOptionsCommand : CommandBase
    {
        private IGenericFactory factory;

        public UsageLoggingOptionsCommand(IGenericFactory factory)
        {
            // A null factory fails at construction rather than on the first Execute.
            factory.AssertNotNull("factory");

            this.factory = factory;
        }

        public override void Execute(object parameter)
        {
            UsageLoggingSettingsView view = this.factory.Create<UsageLoggingSettingsView>();
            view.ShowDialog();
        }
    }
}
