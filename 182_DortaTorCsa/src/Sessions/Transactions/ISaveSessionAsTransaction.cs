/*
 * Adds a settable file path to a transaction that saves a session under a new path.
 */
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Sessions.Transactions
{
    public interface ISaveSessionAsTransaction : ITransaction
    {
        string FilePath { get; set; }
    }
}
