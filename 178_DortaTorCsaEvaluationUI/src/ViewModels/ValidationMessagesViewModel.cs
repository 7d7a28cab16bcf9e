/*
 * Gathers the validation messages of every provider in ValidationMessageService.ProviderCollection
 * into one list that the view reads through Messages. Attaching a provider subscribes to its
 * message collection and copies its current messages in. Detaching unsubscribes and removes the
 * messages with that provider's Path. Message events then add or remove single messages, and a
 * reset rebuilds that provider's share. Every write to the list happens under messagesLock.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    /// <summary>
    /// View model of the validation messages tool view: the messages of every open validation provider,
    /// kept up to date as providers open and messages come and go, and which severities to show.
    /// </summary>
    public class ValidationMessagesViewModel : ViewModelBase
    {
        /// <summary>
        /// WPF takes this same lock when it reads messages for the view, so messages can be written
        /// from other threads.
        /// </summary>
        private readonly object messagesLock = new object();
        private readonly ObservableCollection<ValidationMessage> messages = new ObservableCollection<ValidationMessage>();
        private bool showErrors = true;
        private bool showWarnings = true;
        private bool showInfo = true;
        private bool autoscroll = true;

        public ValidationMessagesViewModel()
        {
            // Messages arrive from any thread.
            BindingOperations.EnableCollectionSynchronization(messages, messagesLock);
            Messages = new ReadOnlyObservableCollection<ValidationMessage>(messages);
            ((INotifyCollectionChanged)ValidationMessageService.ProviderCollection).CollectionChanged += OnProvidersChanged;
            // Providers that were already open raise no Add event, so they are attached here,
            // after the subscription above; ToList takes a snapshot so the loop does not walk the
            // live collection.
            ValidationMessageService.ProviderCollection.ToList().ForEach(Attach);
        }

        public ReadOnlyObservableCollection<ValidationMessage> Messages { get; }

        public bool ShowErrors
        {
            get => showErrors;
            set => SetPropertyValue(ref showErrors, value);
        }

        public bool ShowWarnings
        {
            get => showWarnings;
            set => SetPropertyValue(ref showWarnings, value);
        }

        public bool ShowInfo
        {
            get => showInfo;
            set => SetPropertyValue(ref showInfo, value);
        }

        /// <summary>
        /// Gets or sets whether the view scrolls to each new message.
        /// </summary>
        public bool Autoscroll
        {
            get => autoscroll;
            set => SetPropertyValue(ref autoscroll, value);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ((INotifyCollectionChanged)ValidationMessageService.ProviderCollection).CollectionChanged -= OnProvidersChanged;
                // Only the providers present now are unsubscribed; one removed earlier was already
                // unsubscribed in Detach.
                ValidationMessageService.ProviderCollection.ToList().ForEach(p => ((INotifyCollectionChanged)p.ValidationMessages).CollectionChanged -= OnMessagesChanged);
            }

            base.Dispose(disposing);
        }

        private void Attach(ValidationMessageProvider provider)
        {
            ((INotifyCollectionChanged)provider.ValidationMessages).CollectionChanged += OnMessagesChanged;
            lock (messagesLock)
            {
                provider.SafeValidationMessages.ToList().ForEach(messages.Add);
            }
        }

        private void Detach(ValidationMessageProvider provider)
        {
            ((INotifyCollectionChanged)provider.ValidationMessages).CollectionChanged -= OnMessagesChanged;
            lock (messagesLock)
            {
                // Matching is by Path alone: every message whose Path equals the provider's is
                // removed, whichever provider added it.
                messages.Where(m => m.Path == provider.Path).ToList().ForEach(m => messages.Remove(m));
            }
        }

        private void OnProvidersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Replace event carries both lists, so old providers are detached before new ones
            // are attached; a Reset carries neither and changes nothing here.
            e.OldItems?.OfType<ValidationMessageProvider>().ToList().ForEach(Detach);
            e.NewItems?.OfType<ValidationMessageProvider>().ToList().ForEach(Attach);
        }

        private void OnMessagesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            lock (messagesLock)
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    // A reset carries no items, so the provider is found by the collection that
                    // sent the event; if none matches, provider is null, the filter below removes
                    // every message and nothing is added back.
                    var provider = ValidationMessageService.ProviderCollection.FirstOrDefault(p => ReferenceEquals(p.ValidationMessages, sender));
                    messages.Where(m => provider == null || m.Path == provider.Path).ToList().ForEach(m => messages.Remove(m));
                    provider?.SafeValidationMessages.ToList().ForEach(messages.Add);
                    return;
                }

                e.OldItems?.OfType<ValidationMessage>().ToList().ForEach(m => messages.Remove(m));
                e.NewItems?.OfType<ValidationMessage>().ToList().ForEach(messages.Add);
            }
        }
    }
}
