/*
 * Exposes a read-only result of the generic type TResult.
 */
namespace DortaTor.Csa.Transactions
{
	public interface ITransactionResult<TResult>
	{
		TResult Result { get; }
	}
}
