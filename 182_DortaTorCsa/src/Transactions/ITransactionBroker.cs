/*
 * Creates transactions by generic type, optionally with a name, or by StandardTransactionId, or as
 * a typed copy of an existing one.
 */
namespace DortaTor.Csa.Transactions
{
    public interface ITransactionBroker
    {
        T Create<T>() where T : Transaction;
        T Create<T>(string name) where T : Transaction;
        T Copy<T>(Transaction toCopy) where T : Transaction;
        Transaction Create(StandardTransactionId itemToCreate);
    }
}
