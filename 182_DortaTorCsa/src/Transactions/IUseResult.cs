/*
 * Gives an object a settable reference to a previous transaction.
 */
namespace DortaTor.Csa.Transactions
{
	public interface IUseResult
	{
		Transaction Previous { get; set; }
	}
}
