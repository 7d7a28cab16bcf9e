/*
 * Runs each progress action on a background task with its own ProgressIndicator, kept in a list
 * whose newest entry alone forwards its updates. Adding or removing an entry raises
 * CurrentProviderUpdated with true, and forwarded percentage changes raise it with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DortaTor.Csa;

namespace DortaTor.Csa.UI.Services
{
    public class ProgressIndicatorService : IProgressIndicatorService
    {
        private readonly List<ProgressIndicator> providers = new List<ProgressIndicator>();

        /// <summary>
        /// Newest indicator, or null when no action is running.
        /// </summary>
        public ProgressIndicator CurrentProvider => providers.LastOrDefault();

        public void StartProgressAction(Action<ProgressIndicator> progressAction)
        {
            var action = new Action(() =>
            {
                ProgressIndicator provider = new ProgressIndicator();
                // Moving the forwarding subscription and adding the entry under one lock keeps the
                // newest indicator as the one subscribed.
                lock (providers)
                {
                    if (CurrentProvider != null)
                        CurrentProvider.Updated -= CurrentProviderOnUpdated;
                    providers.Add(provider);
                    provider.Updated += CurrentProviderOnUpdated;
                    RaiseUpdatedEvent(true);
                }                

                try
                {
                    // Runs outside the lock, so other actions can push newer indicators meanwhile.
                    progressAction(provider);
                }
                finally
                {
                    lock (providers)
                    {
                        // Checked before removal: if an older action ends first, nothing is
                        // reattached; if the newest ends, the next-newest takes over forwarding.
                        bool wasNewest = CurrentProvider == provider;
                        provider.Updated -= CurrentProviderOnUpdated;
                        providers.Remove(provider);
                        if (wasNewest && CurrentProvider != null)
                            CurrentProvider.Updated += CurrentProviderOnUpdated;
                        RaiseUpdatedEvent(true);
                    }
                }
            });
            // Returns at once; the finally block still removes the indicator if progressAction
            // throws.
            Task.Factory.StartNew(action);
        }

        private void CurrentProviderOnUpdated(object sender, EventArgs e)
        {
            this.RaiseUpdatedEvent(false);
        }

        public event EventHandler<EventArgs<Boolean>> CurrentProviderUpdated;

        private void RaiseUpdatedEvent(Boolean newProgressBar)
        {
            if (this.CurrentProviderUpdated != null)
                EventArgsExtensions.Raise(new EventArgs<Boolean>(newProgressBar), this, ref this.CurrentProviderUpdated);
        }        
    }
}
