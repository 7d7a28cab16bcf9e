/*
 * Base for transactions that produce a typed value: a subclass implements DoInvokeForResult, the
 * sealed DoInvoke stores what it returns, and Result reads it under the base LockObject. Clones
 * start with the default result.
 */
namespace DortaTor.Csa.Transactions
{
    public abstract class Transaction<TResult> : Transaction, ITransactionResult<TResult>
    {
        private TResult result;

        protected Transaction()
        {
        }

        protected Transaction(bool isThreadSafe)
            : base(isThreadSafe)
        {
        }

        protected abstract TResult DoInvokeForResult();
        
        public TResult Result
        {
            get
            {
                lock (this.LockObject)
                {
                    return this.result;
                }
            }
        }
        
        /// <summary>
        /// Sealed so every subclass's invocation goes through the step that stores the result.
        /// </summary>
        protected sealed override void DoInvoke()
        {
            this.result = this.DoInvokeForResult();
        }
        
        /// <summary>
        /// The clone's result is reset to default so a clone of a finished transaction does not
        /// carry the old result.
        /// </summary>
        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            ((Transaction<TResult>)clone).result = default(TResult);
        }
    }
}
