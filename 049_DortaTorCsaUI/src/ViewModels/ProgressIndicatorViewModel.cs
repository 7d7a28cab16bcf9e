/*
 * Exposes the progress indicator service's current provider as bindable properties for progress,
 * label, message text and the updating flag. When no provider is set, these fall back to 0 or
 * empty text. Each provider update event re-raises change notifications. When the event's flag is
 * true, provider presence is re-checked, and the UI is blocked while a provider exists and
 * unblocked otherwise.
 */
using System;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Services;

namespace DortaTor.Csa.UI.ViewModels
{
    public class ProgressIndicatorViewModel : ViewModelBase
    {
        private readonly IProgressIndicatorService progressIndicatorService;
        private readonly IUiBlockService uiBlocker;

        public ProgressIndicatorViewModel(IProgressIndicatorService progressIndicatorService, IUiBlockService uiBlocker)
        {
            this.progressIndicatorService = progressIndicatorService;
            this.uiBlocker = uiBlocker;
            this.progressIndicatorService.CurrentProviderUpdated += OnCurrentProgressIndicatorUpdated;
        }

        public bool IsNotUpdatingIndicator
        {
            get { return !HasIndicator || !this.progressIndicatorService.CurrentProvider.IsUpdatingIndicator; }
        }

        public bool HasIndicator
        {
            get { return this.progressIndicatorService.CurrentProvider != null; }
        }

        public int Progress
        {
            get { return HasIndicator ? this.progressIndicatorService.CurrentProvider.PercentProgress : 0; }
        }
        public string ProgressMessage
        {
            // Example: a PercentProgress of 40 gives "40% Complete".
            get { return HasIndicator ? $"{this.progressIndicatorService.CurrentProvider.PercentProgress}% Complete" : string.Empty; }
        }

        public string Label
        {
            get { return HasIndicator ? this.progressIndicatorService.CurrentProvider.Label : string.Empty; }
        }


        private void OnCurrentProgressIndicatorUpdated(object sender, EventArgs<bool> e)
        {
            OnPropertyChanged("Progress");
            OnPropertyChanged("Label");
            OnPropertyChanged("IsNotUpdatingIndicator");
            OnPropertyChanged("ProgressMessage");

            // When the flag is false, only the value notifications above are raised, and
            // HasIndicator and the UI block state are left untouched.
            if (!e.Data)
            {
                return;
            }

            OnPropertyChanged("HasIndicator");

            if (HasIndicator)
            {
                this.uiBlocker.BlockUi();
            }
            else
            {
                this.uiBlocker.UnblockUi();
            }
        }
    }
}
