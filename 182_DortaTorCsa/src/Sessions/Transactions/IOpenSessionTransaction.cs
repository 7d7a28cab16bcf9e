using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Sessions.Transactions
{
    /// <summary>
    /// A transaction that opens the session file at <see cref="FilePath"/>.
    /// </summary>
    public interface IOpenSessionTransaction : ITransaction
    {
        /// <summary>
        /// Gets or sets the session file path.
        /// </summary>
        string FilePath { get; set; }
    }
}
