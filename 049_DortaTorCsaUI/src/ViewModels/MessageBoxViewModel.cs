using System;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.UI.Controls;

namespace DortaTor.Csa.UI.ViewModels
{
    /// <summary>
    /// A ViewModel for a message box.
    /// </summary>
    public class MessageBoxViewModel : ViewModelBase
    {
        private readonly MessageBoxParameters parameters;

        #region Public Interface

        /// <summary>
        /// Occurs when a button on the message box is clicked.
        /// </summary>
        public event EventHandler<EventArgs<MessageBoxResult>> Finished;

        /// <summary>
        /// Gets the image to display on the message box.
        /// </summary>
        public MessageBoxImage Image => parameters.Image;

        /// <summary>
        /// Gest the title of the message box.
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Gets the text displayed on the message box.
        /// </summary>
        public string Text => parameters.Text;

        /// <summary>
        /// Gets the result of the dialog (valid once the user has finished interacting with the dialog).
        /// </summary>
        public MessageBoxResult MessageBoxResult { get; private set; }

        /// <summary>
        /// Gets a command for the Yes button.
        /// </summary>
        public Command YesCommand { get; private set; }

        /// <summary>
        /// Gets a command for the No button.
        /// </summary>
        public Command NoCommand { get; private set; }

        /// <summary>
        /// Gets a command for the Ok button.
        /// </summary>
        public Command OkCommand { get; private set; }

        /// <summary>
        /// Gets a command for the Cancel button.
        /// </summary>
        public Command CancelCommand { get; private set; }

        /// <summary>
        /// Gets a command for the Save button.
        /// </summary>
        public Command SaveCommand { get; private set; }

        /// <summary>
        /// Gets a command for the Don't Save button.
        /// </summary>
        public Command DontSaveCommand { get; private set; }

        #endregion

        /// <summary>
        /// Creates a new view model.
        /// </summary>
        /// <param name="parameters">An object containing the dialog parameters</param>
        public MessageBoxViewModel(MessageBoxParameters parameters)
        {
            parameters.AssertNotNull(nameof(parameters));

            this.parameters = parameters;

            // The title is prefixed with the product name, e.g. a parameter title "Save changes?"
            // becomes "<product> - Save changes?".
            Title = $"{RuntimeEnvironment.ApplicationProductName} - {parameters.Title}";

            // YesNo buttons
            if (this.parameters.Buttons == MessageBoxButton.YesNo || this.parameters.Buttons == MessageBoxButton.YesNoCancel)
            {
                // A command is only created for buttons in the chosen set; the others stay null.
                YesCommand = new Command(o => true, o => OnFinish(MessageBoxResult.Yes));
                NoCommand = new Command(o => true, o => OnFinish(MessageBoxResult.No));
            }

            // OkCancel buttons
            if (this.parameters.Buttons == MessageBoxButton.OkCancel || this.parameters.Buttons == MessageBoxButton.Ok)
            {
                OkCommand = new Command(o => true, o => OnFinish(MessageBoxResult.Ok));
            }

            // Cancel belongs to three button sets, so it gets its own check rather than sitting
            // inside the Yes/No or Ok block. A plain Ok box gets no Cancel.
            if (this.parameters.Buttons == MessageBoxButton.YesNoCancel ||
                this.parameters.Buttons == MessageBoxButton.OkCancel ||
                this.parameters.Buttons == MessageBoxButton.SaveDontSaveCancel)
            {
                CancelCommand = new Command(o => true, o => OnFinish(MessageBoxResult.Cancel));
            }

            // SaveDontSaveCancel buttons
            if (this.parameters.Buttons == MessageBoxButton.SaveDontSaveCancel)
            {
                SaveCommand = new Command(o => true, o => OnFinish(MessageBoxResult.Save));
                DontSaveCommand = new Command(o => true, o => OnFinish(MessageBoxResult.DontSave));
            }
        }

        /// <summary>
        /// Handles behavior when our commands get executed
        /// </summary>
        /// <param name="result">The result</param>
        private void OnFinish(MessageBoxResult result)
        {
            // The result is stored before the event is raised, so handlers that read
            // MessageBoxResult see the clicked button.
            MessageBoxResult = result;
            new EventArgs<MessageBoxResult>(result).Raise(this, ref Finished);
        }

        /// <summary>
        /// Disposes of the command instances.
        /// </summary>
        /// <param name="disposing">A value indicating whether or not we're disposing</param>
        protected override void Dispose(bool disposing)
        {
            // Commands are nulled after disposal so that nothing left on this instance refers to a
            // disposed command.
            if (disposing)
            {
                YesCommand?.Dispose();
                YesCommand = null;
                NoCommand?.Dispose();
                NoCommand = null;
                OkCommand?.Dispose();
                OkCommand = null;
                CancelCommand?.Dispose();
                CancelCommand = null;
                SaveCommand?.Dispose();
                SaveCommand = null;
                DontSaveCommand?.Dispose();
                DontSaveCommand = null;
            }

            base.Dispose(disposing);
        }
    }
}
