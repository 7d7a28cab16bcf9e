/*
 * Wraps one transaction as a command: CanExecute reports the IsEnabled flag, and Execute applies a
 * string parameter to the transaction's scriptable properties and then runs it through the static
 * TransactionManager.
 */
using System;

namespace DortaTor.Csa.Transactions
{
    public class TransactionCommand : ITransactionCommand
    {
        private readonly Transaction transaction;

        private bool isEnabled = true;

        public TransactionCommand(Transaction transaction)
        {
            this.transaction = transaction;
        }

        public Transaction Transaction
        {
            get { return this.transaction; }
        }

        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                // CanExecuteChanged fires only on an actual change, so setting the same value
                // again raises nothing.
                if (value != this.isEnabled)
                {
                    this.isEnabled = value;
                    this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            return this.IsEnabled;
        }

        public void Execute(object parameter)
        {
            // The parameter reaches SetScriptableProperties only through RunIfType<string>; the
            // transaction otherwise runs with its current properties.
            parameter.RunIfType<string>(p => { this.transaction.SetScriptableProperties(p.ToString()); });
            // Runs the same instance on each Execute, using the manager's default timeout.
            TransactionManager.ExecuteTransaction(this.transaction);
        }

        public event EventHandler CanExecuteChanged;
    }
}
