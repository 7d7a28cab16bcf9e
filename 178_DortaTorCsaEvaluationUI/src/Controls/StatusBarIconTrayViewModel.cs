/*
 * Gathers the status bar icons into a fixed list and subscribes to each icon's message and error
 * events. It republishes them as one Message, which is the last one reported and never null, and
 * one HasError, which is true while any icon has an error. Dispose removes the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DortaTor.Csa.Interfaces;


namespace DortaTor.Csa.Evaluation.UI.Controls
{
    /// <summary>
    /// The icons of the status bar (every registered <see cref="IStatusBarIcon"/>: plug-in updates, application
    /// updates ...), the message that one of them reported last, and whether any of them reports an error.
    /// </summary>
    public sealed class StatusBarIconTrayViewModel : ViewModelBase
    {
        private string message = string.Empty;

        public StatusBarIconTrayViewModel(IStatusBarIcon[] icons)
        {
            icons.AssertNotNull(nameof(icons));
            // ToList copies the array, so later changes to the passed array do not alter Icons.
            this.Icons = new ReadOnlyCollection<IStatusBarIcon>(icons.ToList());
            foreach (var icon in this.Icons)
            {
                icon.MessageChanged += this.OnIconMessageChanged;
                icon.HasErrorChanged += this.OnIconHasErrorChanged;
            }

            // The starting message is the last non-empty one in icon order: for messages null,
            // "a", "" it is "a".
            this.message = this.Icons.Select(i => i.Message).LastOrDefault(m => !string.IsNullOrEmpty(m)) ?? string.Empty;
        }

        public IReadOnlyList<IStatusBarIcon> Icons { get; }

        public string Message
        {
            get => this.message;
            private set
            {
                // Null is stored as an empty string, so Message never returns null.
                this.message = value ?? string.Empty;
                this.OnPropertyChanged(nameof(this.Message));
            }
        }

        public bool HasError => this.Icons.Any(i => i.HasError);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var icon in this.Icons)
                {
                    // Unsubscribing keeps icons that outlive the tray from calling into it.
                    icon.MessageChanged -= this.OnIconMessageChanged;
                    icon.HasErrorChanged -= this.OnIconHasErrorChanged;
                }
            }

            base.Dispose(disposing);
        }

        private void OnIconMessageChanged(object sender, EventArgs<string> e)
        {
            // Whichever icon reported last wins, even when it reports an empty message.
            this.Message = e.Data;
        }

        private void OnIconHasErrorChanged(object sender, EventArgs<bool> e)
        {
            // HasError is computed on each read, so only the change notification is needed here.
            this.OnPropertyChanged(nameof(this.HasError));
        }
    }
}
