using System.Windows.Input;

namespace DortaTor.Csa.Transactions {
    /// <summary>
    /// ICommand transactions have a reference to the current transaction
    /// </summary>
    public interface ITransactionCommand : ICommand {
        /// <summary>
        /// Gives the command access to the transaction it runs.
        /// </summary>
        Transaction Transaction { get; }
        bool IsEnabled { get; set; }
    }
}
