using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI.Controls;

namespace DortaTor.Csa.UI.ViewModels
{
    /// <summary>
    /// The settings dialog: one page per settings provider, saved together with OK or left unchanged with Cancel.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        private readonly List<KeyValuePair<string, ConfigurationSettingsViewModel>> providers;

        public SettingsViewModel(IEnumerable<ISettingsProvider> providers)
        {
            providers.AssertNotNull(nameof(providers));
            this.providers = providers.Select(p => new KeyValuePair<string, ConfigurationSettingsViewModel>(p.SettingsName, new ConfigurationSettingsViewModel(p))).ToList();
            this.EndEditCommand = new Command(this, o => this.SaveSettingsCommand.CanExecute(o), o => this.SaveSettingsCommand.Execute(o));
        }

        /// <summary>
        /// Raised when editing ends: true when the settings were saved.
        /// </summary>
        public event EventHandler<EventArgs<bool>> EditComplete;

        /// <summary>
        /// Gets the pages by settings name.
        /// </summary>
        public IEnumerable<KeyValuePair<string, ConfigurationSettingsViewModel>> Providers => this.providers;

        /// <summary>
        /// Gets or sets the name of the page shown first.
        /// </summary>
        public string SelectedSettingsName { get; set; }

        public virtual ICommand SaveSettingsCommand => new Command(this, o => this.GetCanSave(), o =>
        {
            this.providers.ForEach(p => p.Value.Save());
            this.RaiseEditComplete(true);
        });

        public virtual ICommand CancelEditCommand => new Command(this, o => true, o => this.RaiseEditComplete(false));

        /// <summary>
        /// Gets the OK command: it saves through <see cref="SaveSettingsCommand"/>.
        /// </summary>
        public ICommand EndEditCommand { get; }

        protected bool GetCanSave()
        {
            return this.providers.All(p => !p.Value.HasItemError);
        }

        protected void RaiseEditComplete(bool saved)
        {
            new EventArgs<bool>(saved).Raise(this, ref this.EditComplete);
        }
    }
}
