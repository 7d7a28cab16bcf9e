/*
 * View model for the prompt shown when a session is closed, which can also collect a rating and
 * comments. Each of the three commands can always execute and routes to OnFinish. OnFinish stores
 * the chosen MessageBoxResult before raising Finished, so a handler can read either the event
 * argument or the property.
 */
using System;
using System.Windows;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.UI.Controls;

namespace DortaTor.Csa.App.UI.ViewModels
{
    public class CloseSessionViewModel : ViewModelBase
    {
        #region Constructor

        public CloseSessionViewModel(string sessionName)
        {
            // Wraps the name in double quotes for display, e.g. My Session becomes "My Session".
            SessionName = "\"" + sessionName + "\"";

            YesCommand = new Command(o => true, o => OnFinish(MessageBoxResult.Yes));
            NoCommand = new Command(o => true, o => OnFinish(MessageBoxResult.No));
            CancelCommand = new Command(o => true, o => OnFinish(MessageBoxResult.Cancel));
        }
        #endregion

        #region Public Members

        public string SessionName { get; }

        /// <summary>
        /// The rating section is shown only while usage logging is enabled. Rating and
        /// RatingComments raise no change notification; whoever handles Finished reads them.
        /// </summary>
        public bool DisplayRating
        {
            get
            {
                return UsageLogger.Enabled;
            }
        }

        public int Rating { get; set; }

        public string RatingComments { get; set; }

        public MessageBoxResult MessageBoxResult { get; private set; }

        public Command YesCommand { get; private set; }

        public Command NoCommand { get; private set; }

        public Command CancelCommand { get; private set; }

        #endregion

        #region Protected Members

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                YesCommand?.Dispose();
                // Each command is nulled after disposal so a second Dispose call skips it through
                // the null-conditional.
                YesCommand = null;

                NoCommand?.Dispose();
                NoCommand = null;

                CancelCommand?.Dispose();
                CancelCommand = null;
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Private Members

        private void OnFinish(MessageBoxResult result)
        {
            // Set before the event is raised so handlers that read the property see the result.
            this.MessageBoxResult = result;
            new EventArgs<MessageBoxResult>(result).Raise(this, ref Finished);
        }

        #endregion

        #region events

        /// <summary>
        /// Raised when we are done closing
        /// </summary>
        public event EventHandler<EventArgs<MessageBoxResult>> Finished;
        #endregion
    }
}
