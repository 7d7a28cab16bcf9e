namespace Hardware.IIOSupport.Transactions
{
    using DortaTor.Csa.Transactions;
    using Hardware.IIOSupport.InfoClasses;

    /// <summary>
    /// Transaction for creating an IIO Context.
    /// The transaction must have a valid Identifier (URI) for the context.
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Transactions.Transaction{Hardware.IIOSupport.InfoClasses.IIOContext}" />
    public class CreateIIOContextTransaction : Transaction<IIOContext>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CreateIIOContextTransaction"/> class.
        /// </summary>
        /// <param name="uri">The URI needed for connection.</param>
        public CreateIIOContextTransaction(string uri)
        {
            // Identifier is read only when the transaction is invoked, so it can still be changed
            // after construction.
            this.Identifier = uri;
        }

        /// <summary>
        /// Gets or sets the identifier (URI)
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Identifier { get; set; }

        /// <summary>
        /// Actual code that executes when the transaction is invoked.
        /// </summary>
        /// <returns>
        /// A <see cref="IIOContext" /> that has been created.
        /// </returns>
        protected override IIOContext DoInvokeForResult()
        {
            // The URI is normally one returned by FindContextUrisTransaction.
            return IIOContextScanner.CreateContext(Identifier);
        }
    }
}
