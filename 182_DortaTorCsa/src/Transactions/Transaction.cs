using System;
using System.Collections.Concurrent;
using DortaTor.Csa.Config;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Exceptions;
using System.Diagnostics;
using System.Threading;
using System.Windows;
#if DOTNET4X
using valuetype = System.UInt32;
#else
using valuetype = System.Int32;
#endif

namespace DortaTor.Csa.Transactions
{
    public static class PollableTransactionExtensions
    {
        #region Simple Polling Methods

        /// <summary>
        /// Starts polling at the default interval
        /// </summary>
        /// <param name="task">the task that needs to start polling</param>
        public static void StartPolling(this Transaction task)
        {
            TransactionManager.PollingManager.StartUISafePolling(task, false);
        }

        /// <summary>
        /// Stops polling if the task is polling.  Else no action occurs
        /// </summary>
        /// <param name="task">the tas that needs to stop polling</param>
        public static void StopPolling(this Transaction task)
        {
            TransactionManager.PollingManager.StopPolling(task);
        }

        /// <summary>
        /// true if the task is currently polling
        /// </summary>
        /// <param name="task">the task to check polling status of</param>
        /// <returns>true if the task is currently polling</returns>
        public static bool IsPolling(this Transaction task)
        {
            return TransactionManager.PollingManager.IsPolling(task);
        }

        /// <summary>
        /// Starts polling with a specific set of options
        /// </summary>
        /// <param name="task">the task that needs to start polling</param>
        /// <param name="interval">the time in milliseconds between polling iterations</param>
        public static void StartPolling(this Transaction task, int interval)
        {
            PollingTask pollingTask = new PollingTask(interval, 200, true, 0);
            pollingTask.WorkLoad = task;
            TransactionManager.PollingManager.StartPolling(pollingTask);
        }


        #endregion
    }

    /// <summary>
    /// All objects that need to use IThreadLocker must provide a method to update DefaultMilliTimeout.
    /// If the Thread for a non thread-safe transaction's Execute does not match the Thread for the
    /// Object that created it, an exception is thrown when TryInvoke is called.
    /// </summary>
    public abstract partial class Transaction : IResourceLocker, ITransaction, ITransactionLogging
    {
        private readonly string name;
        private readonly bool isThreadSafe;
        private ITransactionCommand command;
        private bool logSuccessMessage = false;

        //thread locking
        private object lockObject;

        //state of the transaction
        private TransactionState state;
        private DortaTor.Csa.Exceptions.Exception<TransactionExceptionArgs> exception;
        private bool isSilent;
        private bool expand;
        private int lockCount;
        private int creationThreadId;


        #region Public Constructors

        /// <summary>
        /// Empty transaction that does not need to be thread safe
        /// </summary>
        protected Transaction() : this(false) { }

        /// <summary>
        /// Transaction that may be executed by any thread if it is thread safe; otherwise only by the
        /// thread that created it
        /// </summary>
        /// <param name="isThreadSafe">true if any thread may execute this transaction</param>
        protected Transaction(bool isThreadSafe)
        {
            this.isThreadSafe = isThreadSafe;
            this.name = this.ComponentName();
            this.lockObject = new object();
            this.command = new TransactionCommand(this);
            this.creationThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        #endregion

        #region Event Handling

        public event EventHandler<TransactionEventArgs> Finished;

        public event EventHandler<TransactionEventArgs> Error;

        #endregion

        #region Public

        /// <summary>
        /// Gets the name of this transaction
        /// </summary>
        public virtual string Name => this.name;

        /// <summary>
        /// Get the command that will execute this Transaction
        /// </summary>
        public ITransactionCommand Command { get { lock (lockObject) return this.command; } }

        /// <summary>
        /// The current state of the transaction
        /// </summary>
        public TransactionState State { get { lock (lockObject) return this.state; } }

        /// <summary>
        /// True if the transaction has an exception
        /// </summary>
        public bool HasException { get { lock (lockObject) return this.exception != null; } }

        /// <summary>
        /// True if this Transaction should not be displayed in the UI
        /// </summary>
        [ConfigIgnore]
        [TransactionProperties(IsScriptable = false)]
        public bool IsSilent
        {
            get { lock (lockObject) return isSilent; }
            set { lock (lockObject) isSilent = value; }
        }

        [ConfigIgnore]
        [TransactionProperties(IsScriptable = false)]
        public bool Expand
        {
            get { lock (lockObject) return expand; }
            set { lock (lockObject) expand = value; }
        }

        /// <summary>
        /// Get the inner exception if this transaction has a specific execution error
        /// </summary>
        [ConfigIgnore]
        [TransactionProperties(IsScriptable = false)]
        public Exception ErrorCause { get { lock (lockObject) return this.exception == null ? null : exception.InnerException; } }

        /// <summary>
        /// true if an execution is allowed by a non-worker thread
        /// </summary>
        [TransactionProperties(IsScriptable = false)]
        public bool IsExecuteAllowed => this.isThreadSafe || this.creationThreadId == Thread.CurrentThread.ManagedThreadId;

        bool IResourceLocker.IsLocked { get { return this.lockCount > 0; } }

        int IResourceLocker.DefaultMilliTimeout { get; set; }

        #endregion

        #region Non-Public and Private Members

        internal virtual Transaction Clone()
        {
            Transaction theClone = null;

            lock (lockObject)
            {
                theClone = (Transaction)MemberwiseClone();
            }

            theClone.lockObject = new object();
            theClone.command = new TransactionCommand(theClone);
            theClone.creationThreadId = Thread.CurrentThread.ManagedThreadId;

            // make sure anything else needed when cloning gets done
            this.InitializeClone(theClone);

            return theClone;
        }

        /// <summary>
        /// Initialize a transaction clone
        /// </summary>
        /// <param name="clone">the clone</param>
        protected virtual void InitializeClone(Transaction clone)
        {
            //nothing to do
        }

        /// <summary>
        /// Do the actual work of this transaction
        /// </summary>
        /// <remarks>Subclasses should not throw exceptions directly, but use Csa defined exceptions
        /// so other parts of the system can handle them.</remarks>
        protected abstract void DoInvoke();
        
        internal bool TryInvoke()
        {
            lock (lockObject)
            {
                this.exception = null;
                try
                {
                    this.state = TransactionState.Running;
                    if (!this.IsExecuteAllowed)
                    {
                        throw new InvalidOperationException("Transaction " + Name + " is not executing on the Thread that created it.");
                    }
                    DoInvoke();
                }
                catch (System.Exception e)
                {
                    TransactionExceptionArgs args = new TransactionExceptionArgs();
                    this.exception = new DortaTor.Csa.Exceptions.Exception<TransactionExceptionArgs>(args, args.Details, e);
                    OnError(new TransactionEventArgs(this));
                }
                finally
                {
                    this.state = TransactionState.Finished;
                }
            }

            OnFinished(new TransactionEventArgs(this));
            return !this.HasException;
        }

        /// <summary>
        /// Handle the finished event
        /// </summary>
        /// <remarks>Thread safe</remarks>
        protected virtual void OnFinished(TransactionEventArgs e)
        {
            if(Finished!=null)
            {
                Finished(this, e);
            }
        }

        /// <summary>
        /// Handle the error event
        /// </summary>
        /// <remarks>Thread safe</remarks>
        protected virtual void OnError(TransactionEventArgs e)
        {
            if(Error!=null)
            {
                Error(this, e);
            }
        }

        /// <summary>
        /// Determine if this transaction has an error, AND throw that error if so
        /// </summary>
        public void TryThrow()
        {
            lock (lockObject)
            {
                if (this.HasException)
                {
                    throw this.exception;
                }
            }
        }

        /// <summary>
        /// Clear the error stack on this transaction and ready it for the next execution
        /// </summary>
        public void ClearError()
        {
            lock (lockObject)
            {
                this.exception = null;
            }
        }

        /// <summary>
        /// Gets the properties for a transaction based on the scriptable properties
        /// </summary>
        /// <returns>a set of properties in the form (property=value, property=value)</returns>
        public string GetScriptableProperties()
        {
            return GetScriptableProperties(ScriptOutputFormat.NamedProperties);
        }

        /// <summary>
        /// Gets the properties for a transaction based on the scriptable properties
        /// </summary>
        /// <param name="format">the output format</param>
        /// <returns>a set of properties in the form (property=value, property=value)</returns>
        public string GetScriptableProperties(ScriptOutputFormat format)
        {
            lock (lockObject)
            {
                return this.Parser.GetScriptableProperties(this, format);
            }
        }

        /// <summary>
        /// Sets the values of the properties of this transaction if they are attributed as scriptable
        /// </summary>
        /// <param name="props">a collection of property values</param>
        public void SetScriptableProperties(string props)
        {
            lock (lockObject)
            {
                Parser.SetScriptablePropertyValues(this, props);
            }
        }

        internal TransactionPropertyParserBase Parser { get; set; } = new TransactionPropertyParser();

        /// <summary>
        /// Allows a derived class to set properties that it provides via default attribute.
        /// </summary>
        /// <remarks>This method is useful for derived classes that override the Type of a base transaction class
        /// on the assumption that the derived class provides similar capability.  By Design, these properties are
        /// not inherited.</remarks>
        public void SetScriptableDefaults()
        {
            lock (lockObject)
            {
                Parser.SetScriptableDefaults(this);
            }
        }

        public virtual void LogSuccessMessage(double milliseconds)
        {
            Trace.WriteLine(string.Format("Transaction {0} took {1:F3}ms - {2}", Name, milliseconds, GetScriptableProperties(ScriptOutputFormat.NamedProperties)));
        }

        protected object LockObject { get { return lockObject; } }

        public enum ScriptOutputFormat
        {
            PositionalProperties = 0,
            NamedProperties = 1,
            Xml = 2,
        }

        void IResourceLocker.Lock()
        {
            ((IResourceLocker)this).Lock(((IResourceLocker)this).DefaultMilliTimeout);
        }

        void IResourceLocker.Lock(int milliTimeout)
        {
            if (!Monitor.TryEnter(lockObject, milliTimeout))
            {
                throw new TimeoutException("Timed out trying to lock transaction {0}".FormatCurrent(Name));
            }

            try
            {
                this.lockCount += 1;
                DoLock(milliTimeout);
            }
            catch
            {
                this.lockCount -= 1;
                Monitor.Exit(lockObject);
                throw;
            }
        }

        void IResourceLocker.Unlock()
        {
            try
            {
                DoUnlock();
            }
            finally
            {
                if (this.lockCount > 0) this.lockCount -= 1;
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Does the necessary actions to lock this resource
        /// </summary>
        /// <param name="milliTimeout"></param>
        protected virtual void DoLock(int milliTimeout)
        {
            //nothing to do
        }

        /// <summary>
        /// does the necessary actions to unlock this resource
        /// </summary>
        protected virtual void DoUnlock()
        {
            //nothing to do
        }

        #endregion
    }
}
