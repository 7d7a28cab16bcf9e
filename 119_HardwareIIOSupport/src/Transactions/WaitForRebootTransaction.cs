namespace Hardware.IIOSupport.Transactions
{
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Transactions;
    using Hardware.IIOSupport.Linux;
    using Renci.SshNet;
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Wait for a reboot of a linux-running piece of hardware
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Transactions.Transaction" />
    /// <seealso cref="DortaTor.Csa.Transactions.ITransactionResult{System.String}" />
    /// <seealso cref="DortaTor.Csa.Transactions.ITransactionResult{System.Boolean}" />
    [ContextName("WaitForRebootTransaction")]
    public class WaitForRebootTransaction : Transaction, ITransactionResult<string>, ITransactionResult<bool>
    {
        private bool success;
        private string newUri;

        /// <summary>
        /// Gets or sets the ssh client.
        /// </summary>
        /// <value>
        /// The ssh client.
        /// </value>
        [TransactionProperties]
        public SshClient Client { get; set; }

        /// <summary>
        /// Gets or sets the timeout ms.
        /// </summary>
        /// <value>
        /// The timeout ms.
        /// </value>
        [TransactionProperties]
        public int TimeoutMs { get; set; }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        string ITransactionResult<string>.Result
        {
            get
            {
                return this.newUri;
            }
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        bool ITransactionResult<bool>.Result
        {
            get
            {
                return this.success;
            }
        }

        /// <summary>
        /// Code to execute when the transaction is invoked.
        /// </summary>
        protected override void DoInvoke()
        {
            // The reboot is sent first. WriteRead logs errors instead of throwing, so a connection
            // dropped by the reboot does not stop the wait.
            LinuxHelpers.WriteRead(Client, "reboot");

            // This snapshot of DNS contexts is taken after the reboot command. The board counts as
            // found again only under a URI that is not in this snapshot.
            var originalContexts = IIOContextScanner.SearchForContexts(false, true, false);

            // The poll interval is a tenth of the timeout. For example, 30000 ms gives a 3000 ms
            // sleep, so roughly ten searches.
            int timeout = TimeoutMs / 10;
            bool foundController = false;
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // wait for reboot
            while (stopwatch.ElapsedMilliseconds < TimeoutMs)
            {
                Thread.Sleep(timeout);

                string newUri = null;
                try
                {
                    // An exception from one search is logged and polling carries on until the
                    // timeout.
                    newUri = IIOContextScanner.SearchForContexts(false, true, false).Except(originalContexts).FirstOrDefault();
                    if (newUri != null)
                    {
                        foundController = true;
                        this.newUri = newUri;
                        TraceLogger.WriteLine("Reacquired board after reboot!");
                        break;
                    }
                }
                catch (Exception ex)
                {
                    TraceLogger.WriteLine($"Exception when searching for contexts: {ex}");
                }
            }

            stopwatch.Stop();
            // On timeout, success stays false and newUri stays null. The transaction does not
            // throw.
            this.success = foundController;

            if (!foundController)
            {
                TraceLogger.WriteLine("Failed to reaquire controller after reboot. Continuing operation...");
            }
        }
    }
}
