namespace DortaTor.Csa.Transactions
{
    public enum PollingStatus
    {
        /// <summary>
        /// Enqueued when a task starts polling and Dequeued when it stops; DequeuedWithError when
        /// it stopped on an error.
        /// </summary>
        Enqueued, 
        Dequeued, 
        DequeuedWithError,

        // The names the polling manager raises for the same changes.
        Added = Enqueued,
        Removed = Dequeued,
        RemovedWithError = DequeuedWithError
    }
}
