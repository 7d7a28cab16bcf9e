/*
 * Records a failed transaction's name, error message and local capture time, plus the path of an
 * optional context node, for one-line display.
 */
namespace DortaTor.Csa.Hardware.UI.Transactions
{
    using System;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Transactions;
    using System.Linq;

    public class TransactionError
    {
        private WeakReference weakContext = null;

        public TransactionError(Transaction transaction) : this(transaction, null) { }

        public TransactionError(Transaction transaction, IObjectNode context)
        {
            transaction.AssertNotNull(nameof(transaction));
            // Only failed transactions are accepted; one without an exception throws
            // ArgumentException.
            if (!transaction.HasException)
            {
                throw new ArgumentException("Transaction does not have exception", nameof(transaction));

            }

            TransactionName = transaction.Name;
            ErrorMessage = transaction.ErrorCause?.Message;
            LastOccuredAt = DateTime.Now;
            // The node is held weakly so this record does not keep it alive, while the path string
            // stays available.
            weakContext = (context != null) ? new WeakReference(context) : null;
            ContextPath = (context != null) ? context.GetPath() : null;
            // ContextName is the last dot-separated part of the path: "A.B.C" gives "C".
            ContextName = ContextPath?.Split('.')?.LastOrDefault();
        }

        public string TransactionName { get; }

        public IObjectNode WeakContext => this.weakContext?.Target as IObjectNode;

        public bool IsContextAware => !string.IsNullOrEmpty(this.ContextPath);

        public string ContextPath { get; }

        public string ContextName { get; }

        public string ErrorMessage { get; private set; }

        public DateTime LastOccuredAt { get; private set; }

        public bool Dismissed { get; internal set; }

        public string FormattedMessage { get { return "{0} - {1}, Failed at {2:H:mm:ss}".FormatCurrent(this.ContextName, this.TransactionName.TrimStart('@'), this.LastOccuredAt); } }
    }
}
