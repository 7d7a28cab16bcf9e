/*
 * View model for a warning dialog that the user must acknowledge before continuing.
 * ContinueCommand can run only while AcceptWarning is true; ExitCommand can always run. Both set
 * Continue and then invoke Finished. Closed passes Continue to the caller's handler, so it reports
 * true only when Continue was chosen and the warning is still accepted. WaitTime and WaitProgress
 * only store values and raise notification.
 */
using System;
using System.Windows.Input;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.UI.Controls;

namespace DortaTor.Csa.App.UI.ViewModels
{
    public class SigningWarningViewModel: ViewModelBase
    {
        public SigningWarningViewModel(Action<bool> handler)
        {
            this.ContinueCommand = new Command(
                o => this.AcceptWarning,
                o => this.CommandHandler(true));
            this.ExitCommand = new Command(o => true, o => this.CommandHandler(false));
            // The lambda reads Continue when Closed is invoked, not when the constructor runs.
            this.Closed = () => handler(this.Continue);
        }

        private bool acceptWarning;

        private bool canContinue;

        private TimeSpan wait;

        private int waitProgress;

        public bool AcceptWarning
        {
            get
            {
                return this.acceptWarning;
            }

            set
            {
                if (value != this.acceptWarning)
                {
                    this.acceptWarning = value;
                    this.OnPropertyChanged(nameof(this.AcceptWarning));
                    this.ContinueCommand.CanExecute(null);
                }
            }
        }

        public TimeSpan WaitTime
        {
            get
            {
                return this.wait;
            }

            set
            {
                if (value != this.wait)
                {
                    this.wait = value;
                    this.OnPropertyChanged(nameof(this.WaitTime));
                }
            }
        }

        public int WaitProgress
        {
            get
            {
                return this.waitProgress;
            }

            set
            {
                if (value != this.waitProgress)
                {
                    this.waitProgress = value;
                    this.OnPropertyChanged(nameof(this.WaitProgress));
                }
            }
        }

        public bool Continue
        {
            get
            {
                // Combines the stored choice with acceptance, e.g. canContinue true with
                // AcceptWarning later cleared yields false. The setter compares only canContinue,
                // so notification follows that flag alone.
                return this.canContinue && this.AcceptWarning;
            }

            set
            {
                if (value != this.canContinue)
                {
                    this.canContinue = value;
                    this.OnPropertyChanged(nameof(this.Continue));
                }
            }
        }

        public ICommand ContinueCommand { get; }

        public ICommand ExitCommand { get; }

        /// <summary>
        /// Set by the hosting view; the null-conditional call lets the commands run with no host
        /// attached.
        /// </summary>
        public Action Finished { get; set; }

        public Action Closed { get; }

        private void CommandHandler(bool @continue)
        {
            this.Continue = @continue;
            this.Finished?.Invoke();
        }
    }
}
