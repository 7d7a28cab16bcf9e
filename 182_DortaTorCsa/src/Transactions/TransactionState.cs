namespace DortaTor.Csa.Transactions
{
    /// <summary>
    /// Indicates the various states of the transaction.
    /// </summary>
    public enum TransactionState
    {
        /// <summary>
        /// The initialized.
        /// </summary>
        Initialized,
        /// <summary>
        /// The running.
        /// </summary>
        Running,
        /// <summary>
        /// The finished.
        /// </summary>
        Finished
    }
}
