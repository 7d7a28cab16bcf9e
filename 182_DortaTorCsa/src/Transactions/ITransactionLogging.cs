/*
 * Lets a transaction log a success message with a time in milliseconds.
 */
namespace DortaTor.Csa.Transactions
{
    public interface ITransactionLogging
    {
        void LogSuccessMessage(double milliseconds);
    }
}
