using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace DortaTor.Csa.Evaluation.Data.UI.Wizard.ViewModels
{
    using Csa.UI.Controls;
    using Csa.UI.ViewModels;

    using Csa.Settings;

    // Summary:
    // A Settings ViewModel that is used in Analysis Settings window. By default,
    // it uses the std Settings ViewModel, unless the window is in Wizard mode. In
    // this case, the Close command becomes Apply, and the Cancel command becomes
    // Ok.
    public class AnalysisSettingsViewModel : SettingsViewModel
    {
        /// <summary>
        /// Invoked only after a save, once every provider has written its section.
        /// </summary>
        private readonly Action onSave = null;

        // Summary:
        //   Initializes a new instance of the Settings View Model.
        //
        // Parameters:
        //   providers:
        //     The settings providers.
        public AnalysisSettingsViewModel(IEnumerable<ISettingsProvider> providers, Action onSave)
            : base(providers) 
        {
            this.onSave = onSave;
        }

        // Summary:
        //   Gets the command to save the settings and close the dialog.
        public override ICommand SaveSettingsCommand
        {
            get
            {
                // A new command is built on every read of the property, so callers should not rely
                // on getting back the same instance.
                return new Command(this,
                    o => this.GetCanSave(),
                    o => SetEditComplete(true));
            }
        }

        // Summary:
        //   Gets the command to cancel modifications to the settings.
        public override ICommand CancelEditCommand
        {
            get
            {
                return new Command(this,
                    o => true,
                    o => SetEditComplete(false));
            }
        }

        private void SetEditComplete(bool saveSettings)
        {
            if (saveSettings)
            {
                // Every provider is saved before onSave runs, so the callback sees settings that
                // are already persisted.
                this.Providers.ForEach(p => p.Value.Save());
                // Throws if the view model was built with a null callback.
                this.onSave();
            }
            // Raised in both branches so the dialog closes on cancel as well; the flag tells
            // listeners whether anything was saved.
            this.RaiseEditComplete(saveSettings);
        }
    }
}
