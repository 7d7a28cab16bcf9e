using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Capture
{
    /// <summary>
    /// Base transaction class to iunclude standard paramters and result as string and properties
    /// </summary>
    public abstract class DataCaptureTransactionBase : Transaction<string>,
                                                       IContextAware, ISerializableResultTransaction
    {
        #region Fields

        /// <summary>
        /// Holds the string from the last PullCapture call; GetResult reads it under LockObject.
        /// </summary>
        private string result;

        #endregion Fields

        #region Abstract Methods

        /// <summary>
        /// Fetches the captured data after the capture sequence has finished and returns it as the
        /// transaction result string.
        /// </summary>
        protected abstract string PullCapture();

        #endregion Abstract Methods

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCaptureTransactionBase"/> class.
        /// </summary>
        protected DataCaptureTransactionBase()
        {
            // -1 is the default sample limit; the shown code gives it no other meaning.
            MaxSamples = -1;
            // Milliseconds to wait for data to become available before pulling.
            WaitTimeout = 3000;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets maximum number of samples
        /// </summary>
        [TransactionProperties(IsScriptable = true,
                               ScriptOrder = 0,
                               HelpText = @"The maximum number of samples to pull to the file.")]
        public int MaxSamples { get; set; }

        /// <summary>
        /// Gets or sets interval in miliseconds to wait for capture to happen
        /// </summary>
        [TransactionProperties(IsScriptable = true,
                               ScriptOrder = 1,
                               HelpText = @"The length of time to wait for data to become available to pull.")]
        public int WaitTimeout { get; set; }

        /// <summary>
        /// <para>Gets or sets tag if presents in tranaction</para>
        /// <para>Tag : This tag is used to later identify any data produced as a result of this capture.</para>
        /// </summary>
        [TransactionProperties(IsScriptable = true,
                               ScriptOrder = 4,
                               DefaultValue = "untagged",
                               HelpText = @"This tag is used to later identify any data produced as a result of this capture.")]
        public string Tag { get; set; } = "untagged";

        /// <summary>
        /// Gets or sets the operating context.
        /// </summary>
        public IObjectNode Context { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the single value result item from result string
        /// </summary>
        /// <returns></returns>
        public IResponseItem GetResult()
        {
            // Taken so the result is read under LockObject; the assignment in DoInvokeForResult
            // does not take the lock.
            lock (LockObject)
            {
                return new SingleValueResultItem(this.result);
            }
        }

        protected override string DoInvokeForResult()
        {
            // The capture sequence is created through the broker and given this transaction's
            // context and tag, so data it produces can be identified by Tag later.
            StandardAsyncDataCaptureSequence seq =
                TransactionManager.TransactionBroker.Create<StandardAsyncDataCaptureSequence>();
            seq.Context = this.Context;
            seq.Tag = this.Tag;
            TransactionManager.ExecuteTransaction(seq);
            // Rethrows any failure from the sequence, so PullCapture never runs after a failed
            // capture and the previous result is kept.
            seq.TryThrow();

            // Runs only after the capture sequence has completed without throwing.
            this.result = this.PullCapture();

            return this.result;
        }

        #endregion Methods
    }
}
