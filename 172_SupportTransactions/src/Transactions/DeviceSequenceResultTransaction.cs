using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;
namespace Support.Transactions.Transactions
{
	/// <summary>
	///  Extends <see cref="DeviceSequenceTransaction"/> to return a value.
	/// </summary>
	/// <typeparam name="TResult">The return type.</typeparam>
	public abstract class DeviceSequenceResultTransaction<TResult> : DeviceSequenceTransaction, ITransactionResult<TResult>
	{
		/// <summary>
		/// Written by DoInvoke without taking LockObject; the Result getter only reads it under the
		/// lock.
		/// </summary>
		private TResult result;

		/// <summary>
		/// Initializes a new instance of the <see cref="DeviceSequenceResultTransaction{TResult}"/> class.
		/// </summary>
		protected DeviceSequenceResultTransaction()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DeviceSequenceResultTransaction{TResult}"/> class.
		/// </summary>
		/// <param name="isThreadSafe">Determines if the transaction is thread safe.</param>
		protected DeviceSequenceResultTransaction(bool isThreadSafe)
			: base(isThreadSafe)
		{
		}

		/// <summary>
		/// Gets the result for this transaction.
		/// </summary>
		public TResult Result
		{
			get
			{
				// Reads under the same lock the base class uses, so a caller on another thread
				// sees the value stored by the last invoke.
				lock (LockObject)
				{
					return result;
				}
			}
		}

		/// <summary>
		/// This method provides the core functionality of the transaction but stores the result instead of returning a value.
		/// </summary>
		protected override void DoInvoke()
		{
			// Each invoke overwrites the stored result, so Result always reflects the most recent
			// run, not the first.
			result = DoInvokeForResult();
		}

		/// <summary>
		/// This method provides the core functionality of the transaction.
		/// All Results must be returned from this method. 
		/// This method is intented for any derived classes to override and create unique behaviour.  As such, this moethod should not be
		/// directly called from any other class.
		/// </summary>
		protected abstract TResult DoInvokeForResult();
	}
}
