/*
 * Shows the settings dialog modally. The view comes from the factory and gets a view model over
 * the manager's providers, with the parameter as the first page's name. Once the dialog closes,
 * the view is handed back to the factory.
 */
namespace DortaTor.Csa.UI.Commands
{
    using DortaTor.Csa.Factories;
    using DortaTor.Csa.Settings;
    using DortaTor.Csa.UI.Interfaces;
    using DortaTor.Csa.UI.ViewModels;

    /// <summary>
    /// Shows the settings dialog over every settings provider ("UI.EditSettingsCommand"); the parameter names the page
    /// shown first, e.g. "Memory Map".
    /// </summary>
    public class EditSettingsCommand : CommandBase
    {
        private readonly ConfigurationSettingsManager settingsManager;
        private readonly IGenericFactory factory;

        public EditSettingsCommand(ConfigurationSettingsManager settingsManager, IGenericFactory factory)
        {
            settingsManager.AssertNotNull(nameof(settingsManager));
            factory.AssertNotNull(nameof(factory));
            this.settingsManager = settingsManager;
            this.factory = factory;
        }

        public override void Execute(object parameter)
        {
            var view = this.factory.Create<ISettingsView>();
            try
            {
                // A parameter that is not a string leaves SelectedSettingsName null.
                view.ViewModel = new SettingsViewModel(this.settingsManager.Providers) { SelectedSettingsName = parameter as string };
                view.ShowDialog();
            }
            finally
            {
                // Sits in finally so the view is released even when building the view model or
                // showing the dialog throws.
                this.factory.Release(view);
            }
        }
    }
}
