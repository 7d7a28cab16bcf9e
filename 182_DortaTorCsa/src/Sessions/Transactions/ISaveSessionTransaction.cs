using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Sessions.Transactions
{
    /// <summary>
    /// A transaction that saves the active session to its current file.
    /// </summary>
    public interface ISaveSessionTransaction : ITransaction
    {
    }
}
