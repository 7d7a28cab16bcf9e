namespace Hardware.IIOSupport.Transactions
{
    using DortaTor.Csa.Dialogs;
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// Show Popup to user and get result
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Transactions.Transaction" />
    /// <seealso cref="DortaTor.Csa.Transactions.ITransactionResult{DortaTor.Csa.Dialogs.MessageBoxResult}" />
    [ContextName("ShowPopupForResultTransaction")]
    public class ShowPopupForResultTransaction : Transaction, ITransactionResult<MessageBoxResult>
    {
        /// <summary>
        /// This field backs the explicit ITransactionResult property. It keeps its default value
        /// until DoInvoke has run.
        /// </summary>
        private MessageBoxResult result;

        private IMessageBoxService messageBoxService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowPopupForResultTransaction"/> class.
        /// </summary>
        public ShowPopupForResultTransaction(IMessageBoxService messageBoxService)
        {
            this.messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        [TransactionProperties]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        [TransactionProperties]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the button.
        /// </summary>
        /// <value>
        /// The button.
        /// </value>
        [TransactionProperties]
        public MessageBoxButton Button { get; set; }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>
        /// The image.
        /// </value>
        [TransactionProperties]
        public MessageBoxImage Image { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [should force result].
        /// </summary>
        /// <value>
        /// <c>true</c> if [should force result]; otherwise, <c>false</c>.
        /// </value>
        [TransactionProperties]
        public bool ShouldForceResult { get; set; }

        /// <summary>
        /// Gets or sets the forced result.
        /// </summary>
        /// <value>
        /// The forced result.
        /// </value>
        [TransactionProperties]
        public MessageBoxResult ForcedResult { get; set; }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        MessageBoxResult ITransactionResult<MessageBoxResult>.Result
        {
            get
            {
                return this.result;
            }
        }

        /// <summary>
        /// Actual code that executes when the transaction is invoked.
        /// </summary>
        protected override void DoInvoke()
        {
            // When ShouldForceResult is set, no box is shown and ForcedResult is returned, so the
            // flow can run without a user. In that case Message, Title, Button and Image are
            // ignored.
            this.result = this.ShouldForceResult ? this.ForcedResult : this.messageBoxService.ShowMessageBox(new MessageBoxParameters(Message, Title, Button, Image));
        }
    }
}
