using System;
using System.Windows.Input;
using DortaTor.Csa.Transactions;
using Command = DortaTor.Csa.UI.Controls.Command;

namespace DortaTor.Csa.UI.ViewModels
{
    /// <summary>
    /// Binds a button to a command and keeps the error of its last run for an error indicator: the error of
    /// the transaction behind the command, of an action, or a fixed message.
    /// </summary>
    public class TransactionCommandViewModel : ViewModelBase
    {
        private readonly Transaction transaction;
        private string errorMessage;

        /// <summary>
        /// The button runs the transaction's own command.
        /// </summary>
        public TransactionCommandViewModel(Transaction transaction)
            : this(transaction, transaction?.Command)
        {
        }

        /// <summary>
        /// The button runs <paramref name="command"/>; the errors shown are those of <paramref name="transaction"/>.
        /// </summary>
        public TransactionCommandViewModel(Transaction transaction, ICommand command)
        {
            transaction.AssertNotNull(nameof(transaction));
            command.AssertNotNull(nameof(command));
            this.transaction = transaction;
            Command = command;
            transaction.Error += OnTransactionError;
            transaction.Finished += OnTransactionFinished;
        }

        /// <summary>
        /// The button runs the action; an exception it throws is shown.
        /// </summary>
        public TransactionCommandViewModel(Action action)
        {
            action.AssertNotNull(nameof(action));
            Command = new Command(this, o => true, o => Run(action));
        }

        /// <summary>
        /// The button runs <paramref name="command"/> and no error is tracked.
        /// </summary>
        public TransactionCommandViewModel(ICommand command)
        {
            command.AssertNotNull(nameof(command));
            Command = command;
        }

        /// <summary>
        /// Shows a fixed message.
        /// </summary>
        public TransactionCommandViewModel(string message)
        {
            Command = new Command(this, o => true, o => ClearErrorMessage());
            errorMessage = message;
        }

        /// <summary>
        /// Gets the command the button runs.
        /// </summary>
        public ICommand Command { get; }

        /// <summary>
        /// Gets the error of the last run (null when it passed).
        /// </summary>
        public string ErrorMessage
        {
            get => errorMessage;
            private set
            {
                if (SetPropertyValue(ref errorMessage, value))
                {
                    OnPropertyChanged(nameof(IsErrorVisible));
                }
            }
        }

        /// <summary>
        /// Gets whether there is an error to show.
        /// </summary>
        public bool IsErrorVisible => !string.IsNullOrEmpty(ErrorMessage);

        /// <summary>
        /// Hides the error.
        /// </summary>
        public void ClearErrorMessage()
        {
            ErrorMessage = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && transaction != null)
            {
                transaction.Error -= OnTransactionError;
                transaction.Finished -= OnTransactionFinished;
            }

            base.Dispose(disposing);
        }

        private void Run(Action action)
        {
            try
            {
                action();
                ErrorMessage = null;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.RootExceptionMessage();
            }
        }

        private void OnTransactionError(object sender, TransactionEventArgs e)
        {
            ErrorMessage = e.Transaction?.ErrorCause?.RootExceptionMessage() ?? $"{e.Transaction?.Name} failed";
        }

        private void OnTransactionFinished(object sender, TransactionEventArgs e)
        {
            if (e.Transaction == null || !e.Transaction.HasException)
            {
                ErrorMessage = null;
            }
        }
    }
}
