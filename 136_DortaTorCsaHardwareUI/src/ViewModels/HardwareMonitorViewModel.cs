/*
 * Drives the hardware monitor display for the currently selected object node. Setting Context
 * walks up the node tree to hook the hardware state control under the evaluation subsystem,
 * resolve its controller and pick the nearest monitor command. Finished top-level transactions
 * arrive through TransactionFinished and are handled only when their context is related to the
 * current one. On the UI dispatcher they update the status text and a shared error list, and the
 * matching errors are then copied into the bound Errors collection. ErrorsShown drives the error
 * dialog and the Dismissed flag of the visible errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.Transactions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Controls;

namespace DortaTor.Csa.Hardware.UI.ViewModels
{
    /// <summary>
    /// Hardware monitor display model
    /// </summary>
    public class HardwareMonitorViewModel : ViewModelBase
    {
        /// <summary>
        /// At most five errors of the current context are shown at once.
        /// </summary>
        private const int MaxErrorsToShow = 5;
        /// <summary>
        /// Upper bound for errorList; entries beyond it are dropped by TrimErrorList.
        /// </summary>
        private const int MaxErrorListCount = 1000;

        /// <summary>
        /// Guards errorList and contextErrorCollection in UpdateTransactionMessage and
        /// PopulateContextErrors.
        /// </summary>
        private readonly object lockobject = new object();

        private TransactionManager manager;
        /// <summary>
        /// Weak, so the view model does not keep the selected node alive; Context reads return null
        /// after collection.
        /// </summary>
        private WeakReference context = new WeakReference(null);
        /// <summary>
        /// Errors from all contexts, appended at the end so the front holds the oldest.
        /// </summary>
        private readonly List<TransactionError> errorList = new List<TransactionError>();
        private readonly ObservableCollection<TransactionError> contextErrorCollection = new UISafeObservableCollection<TransactionError>();

        private IHardwareStateControllable stateControllable;
        private IController ctrl;
        private bool isBusy;
        private string statusMsgBase = "Ready";
        private bool? errorsShown;

        /// <summary>
        /// Initialize an instance for specified transaction manager
        /// </summary>
        public HardwareMonitorViewModel(TransactionManager manager)
        {
            manager.AssertNotNull(nameof(manager));

            this.manager = manager;
            this.manager.TransactionFinished += UpdateTransactionMessage;

            Errors = new ReadOnlyObservableCollection<TransactionError>(contextErrorCollection);
            // The command is enabled only while errors are visible, and each execute toggles
            // ErrorsShown.
            ShowErrorsCommand = new Command(this, o => HasErrors, (o => ErrorsShown = !ErrorsShown));
        }

        /// <summary>
        /// Leaves manager, Errors and ShowErrorsCommand unset, so no transaction events are
        /// received.
        /// </summary>
        internal HardwareMonitorViewModel()
        {
        }

        #region Properties

        public string StatusMessage
        {
            get
            {
                // When a state control is hooked, its current state is prefixed to the base text,
                // as in "State=..., Ready".
                return stateControllable != null
                    ? $"State={stateControllable.StateControl.CurrentState}, {statusMsgBase}"
                    : statusMsgBase;
            }
            private set
            {
                statusMsgBase = value;
                // Only the base text is stored; state changes reach the UI through UpdateState,
                // which raises this same property.
                OnPropertyChanged(nameof(StatusMessage));
            }
        }

        public Command OnClickCommand { get; set; }

        public System.Windows.Input.ICommand ShowErrorsCommand { get; }

        public bool HasErrors => Errors.Any();

        /// <summary>
        /// Determines whether the error dialog should appear in the hardware monitor
        /// </summary>
        /// <remarks>
        /// True if error are shown; otherwise, false. Specifying <value>null</value> affects nothing
        /// </remarks>
        public bool? ErrorsShown
        {
            // Null reads as false, so bindings and the command's toggle always see a plain bool.
            get { return errorsShown.HasValue ? errorsShown.Value : false; }
            set
            {
                if (errorsShown != value)
                {
                    errorsShown = value;
                    // Null changes only the stored value and leaves the Dismissed flags as they
                    // are, which lets callers reset the dialog without touching errors.
                    if (errorsShown.HasValue)
                    {
                        // Showing marks every visible error as not dismissed; hiding marks them
                        // all dismissed, so they do not reopen the dialog later.
                        bool dismissed = !errorsShown.GetValueOrDefault();
                        Errors.ForEach(x => x.Dismissed = dismissed);
                        OnPropertyChanged(nameof(HasErrors));
                    }
                    OnPropertyChanged(nameof(ErrorsShown));
                }
            }
        }

        public ReadOnlyObservableCollection<TransactionError> Errors { get; }

        public bool IsBusy
        {
            get { return isBusy; }
            private set
            {
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// Null unless the resolved controller also implements IControllerAcquirer.
        /// </summary>
        public IControllerAcquirer ContextAcquirer => ctrl as IControllerAcquirer;

        public IOperationMonitor ContextOperationMonitor => ctrl?.Status;

        public IObjectNode Context
        {
            get { return context.Target as IObjectNode; }
            set
            {
                // For the same node, return early so state hooks, polling and the dialog state are
                // not reset.
                if (ReferenceEquals(value, context.Target)) return;
                context.Target = value;

                // When the node sits under an evaluation subsystem with a state control, load its
                // errors; otherwise unhook and reset the status.
                if (FindHardwareStateContext(value))
                {
                    PopulateContextErrors();
                }
                else
                {
                    IsBusy = false;
                    ClearStateControllable();
                    ctrl = null;
                    StatusMessage = "Ready";
                }

                IHasHwMonitorCommand hwMonitorProvider = null;
                OnClickCommand = null;

                IObjectNode ctx = context.Target as IObjectNode;
                if (ctx != null)
                {
                    // Walks toward the root and takes the nearest node that provides a monitor
                    // command; the loop exits at the root node without testing it.
                    while (ctx.Parent != null)
                    {
                        hwMonitorProvider = ctx as IHasHwMonitorCommand;
                        if (hwMonitorProvider != null)
                        {
                            break;
                        }

                        ctx = ctx.Parent;
                    }
                }

                if (hwMonitorProvider != null)
                {
                    OnClickCommand = hwMonitorProvider.HwMonitorCommand;
                }

                ErrorsShown = null; // make the user manually show the dialog to verify error handled
                OnPropertyChanged(nameof(HasErrors));
                // OnClickCommand has a plain setter with no notification, so the change is
                // announced here.
                OnPropertyChanged(nameof(OnClickCommand));
            }
        }

        #endregion Properties

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (manager != null)
                    {
                        // Without this, the manager's event would keep holding a delegate to this
                        // instance.
                        manager.TransactionFinished -= UpdateTransactionMessage;
                    }

                    ClearStateControllable();
                }
                finally
                {
                    // Runs even if unhooking fails, dropping the references to the manager,
                    // controller, node and state control.
                    manager = null;
                    ctrl = null;
                    context.Target = null;
                    stateControllable = null;
                }
            }
            base.Dispose(disposing);
        }

        #region Private Members

        private void UpdateTransactionMessage(object sender, TransactionEventArgs e)
        {
            var errorContext = (e.Transaction as IContextAware)?.Context;

            // Only Level 0 transactions related to the current context are handled; all others are
            // ignored.
            if (e.Level != 0 || !IsContextMatch(errorContext))
            {
                return;
            }

            // List and property updates are queued on the application's dispatcher, whatever
            // thread raised the event.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (lockobject)
                {
                    // An earlier entry for the same context and transaction name is replaced, so
                    // each pair keeps at most one entry and moves to the end of the list.
                    var oldError = errorList.FirstOrDefault(x => (x.WeakContext == errorContext) && x.TransactionName == e.Transaction.Name);
                    if (oldError != null)
                    {
                        errorList.Remove(oldError);
                    }

                    if (e.Transaction.HasException)
                    {
                        // A repeat failure inherits the earlier Dismissed flag, so an error the
                        // user already dismissed does not reopen the dialog.
                        bool dismissed = oldError?.Dismissed ?? false;
                        TransactionError transError = new TransactionError(e.Transaction, errorContext);
                        transError.Dismissed = dismissed;

                        errorList.Add(transError);
                        StatusMessage = transError.FormattedMessage;

                        if (!transError.Dismissed)
                        {
                            ErrorsShown = true;
                        }
                    }
                    else
                    {
                        // Example output: "Node - Name, State at 14:05:09". H is the 24-hour hour
                        // without a leading zero, and leading '@' characters are stripped from the
                        // name.
                        string msg = "{0} - {1}, {2} at {3:H:mm:ss}";
                        StatusMessage = StringExtensions.FormatCurrent(msg, Context?.GetPathName(), e.Transaction.Name.TrimStart('@'), e.Transaction.State, DateTime.Now);
                    }
                }

                // Refreshes the visible errors after every handled transaction, whether it failed
                // or not.
                PopulateContextErrors();
                OnPropertyChanged(nameof(HasErrors));
            }));
        }

        private void PopulateContextErrors()
        {
            var errors = new List<TransactionError>(MaxErrorsToShow);

            lock (lockobject)
            {
                TrimErrorList();
                // Up to five entries that match the current context, taken in errorList order, so
                // the oldest come first.
                errors.AddRange(errorList.Where(x => IsContextMatch(x.WeakContext)).Take(MaxErrorsToShow));
            }

            // Any undismissed error opens the dialog; otherwise the value is null, which leaves
            // the Dismissed flags untouched.
            ErrorsShown = errors.Any(e => !e.Dismissed) ? true : null;

            lock (lockobject)
            {
                // Removes entries that are no longer selected before inserting new ones, so the
                // bound collection mirrors the selection without being rebuilt.
                contextErrorCollection.Where(e => !errors.Contains(e)).ToList().ForEach(e => contextErrorCollection.Remove(e));

                foreach (var error in errors)
                {
                    if (!contextErrorCollection.Contains(error))
                    {
                        // The comparer puts a later LastOccuredAt first, keeping the newest error
                        // at the top.
                        contextErrorCollection.InsertSorted(error, (a, b) => DateTime.Compare(b.LastOccuredAt, a.LastOccuredAt));
                    }
                }
            }
        }

        // Destroyed contexts can't be referenced.
        // Remove them from the list - otherwise, it may grow unboundedly.
        private void TrimErrorList()
        {
            // Drops context-aware entries whose weak context has been collected.
            errorList.RemoveAll(x => x.IsContextAware && x.WeakContext == null);

            if (errorList.Count > MaxErrorListCount)
            {
                // Example: with 1003 entries, the first three, which are the oldest, are removed,
                // leaving 1000.
                errorList.RemoveRange(0, errorList.Count - MaxErrorListCount);
            }
        }

        private void UpdateState(object sender, EventArgs e)
        {
            // Only re-announces StatusMessage, whose getter reads the current state each time; the
            // call is queued on the dispatcher.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                OnPropertyChanged(nameof(StatusMessage));
            }));
        }

        private bool FindHardwareStateContext(IObjectNode context)
        {
            // Climbs until it reaches the node whose parent is an EvalSubsystem; only that node is
            // tested as a state control.
            while (context != null)
            {
                IHardwareStateControllable current = context as IHardwareStateControllable;
                if (context.Parent is EvalSubsystem)
                {
                    // Rewiring happens only when a different state control is found; the same one
                    // keeps its subscription and polling.
                    if (!ReferenceEquals(stateControllable, current))
                    {
                        ClearStateControllable();
                        stateControllable = current;
                        if (stateControllable != null)
                        {
                            IEvalConnector connector;
                            // Resolves the controller for this node; the connector output is not
                            // used.
                            ctrl = context.ResolveController(null, out connector);
                            StatusMessage = Context?.GetPathName() + " - Ready";
                            stateControllable.StateControl.StateChanged += UpdateState;

                            // Start polling if the component is hooked up to hardware and allows it
                            IEvalComponent component = context as IEvalComponent;
                            // Polling starts only for hardware-compatible components whose state
                            // control allows it.
                            if ((component != null) && component.IsHardwareCompatible() &&
                                (stateControllable.StateControl.AllowStatePolling))
                            {
                                stateControllable.StateControl.StartPollingState();
                            }
                        }
                    }

                    // False when the node under the subsystem has no state control, which makes
                    // the Context setter clear ctrl and the status.
                    return (current != null);
                }

                context = context.Parent;
            }

            // No ancestor had an EvalSubsystem parent.
            return false;
        }

        private void ClearStateControllable()
        {
            if (stateControllable != null)
            {
                stateControllable.StateControl.StateChanged -= UpdateState;
                // Unsubscribes and stops polling before dropping the reference; does nothing when
                // no state control is hooked.
                stateControllable.StateControl.StopPollingState();

                stateControllable = null;
            }
        }

        private bool IsContextMatch(IObjectNode otherContext)
        {
            IObjectNode currentContext = Context;

            if (otherContext == null || currentContext == null)
            {
                return false;
            }

            // Related means identical, or one node appears among the other's sub-nodes, so errors
            // of child or parent nodes also show.
            return (otherContext == currentContext) ||
                otherContext.GetSubNodesOfType<IObjectNode>().Any(n => n == currentContext) ||
                currentContext.GetSubNodesOfType<IObjectNode>().Any(n => n == otherContext);
        }

        #endregion Private Members
    }
}
