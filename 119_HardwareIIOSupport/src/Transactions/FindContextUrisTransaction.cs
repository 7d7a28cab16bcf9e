namespace Hardware.IIOSupport.Transactions
{
    using DortaTor.Csa.Transactions;
    using System.Collections.Generic;

    /// <summary>
    /// Transaction for finding available IIO Contexts.
    /// Any operations done in the App require a Context URI from this transaction.
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Transactions.Transaction{System.Collections.Generic.IEnumerable{System.String}}" />
    public class FindContextUrisTransaction : Transaction<IEnumerable<string>>
    {
        /// <summary>
        /// Gets or sets a value indicating whether [should get contexts from usb].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [should get usb contexts]; otherwise, <c>false</c>.
        /// </value>
        public bool IsGetUsbContext { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether [should get contexts from dns]
        /// </summary>
        /// <value>
        ///   <c>true</c> if get dns contexts; otherwise, <c>false</c>.
        /// </value>
        public bool IsGetDnsContext { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether [is get local context].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is get local context]; otherwise, <c>false</c>.
        /// </value>
        public bool IsGetLocalContext { get; set; }

        /// <summary>
        /// Actual code that executes when the transaction is invoked.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerable{String}" /> of the contexts detected.
        /// </returns>
        protected override IEnumerable<string> DoInvokeForResult()
        {
            // USB and DNS searches are on by default and the local search is off. The flags are
            // passed in that order. The URIs returned here are the identifiers that
            // CreateIIOContextTransaction expects.
            return IIOContextScanner.SearchForContexts(IsGetUsbContext, IsGetDnsContext, IsGetLocalContext);
        }
    }
}
