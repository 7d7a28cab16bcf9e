using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.UI.Services
{
    /// <summary>
    /// Rather simple (as in limited) implementation for the polling engine. Polling tasks are either queued and run
    /// periodically on the UI dispatcher in the background, or driven by their own timers.
    /// </summary>
    public class SimplePollingManager : IPollingManager
    {
        // ---------------------------- Fields
        /// <summary>
        /// the infamous invalid id that is returned from staring a polling task that is invalid
        /// </summary>
        public const int InvalidTaskId = -1;

        /// <summary>
        /// Passed to every queued UI task created in StartPollingTask; tasks from StartPolling
        /// bring their own settings.
        /// </summary>
        private const int MaxUITaskDuration = 200;
        private readonly Timer pollingTimer;
        private readonly Stopwatch watch = new Stopwatch();
        private readonly object lockObject = new object();
        /// <summary>
        /// Queued UI tasks waiting for the next tick of pollingTimer; DoPollWork puts each back
        /// here after a successful run.
        /// </summary>
        private readonly List<PollingTask> tasks = new List<PollingTask>();
        /// <summary>
        /// Tasks handed to the dispatcher and not yet finished. Stop removes a task from here to
        /// keep DoPollWork from requeuing it.
        /// </summary>
        private readonly List<PollingTask> pendingTasks = new List<PollingTask>();
        /// <summary>
        /// One event per running task that a Stop call is blocked on; it is removed once set, so a
        /// later Stop gets a fresh one.
        /// </summary>
        private readonly Dictionary<PollingTask, ManualResetEventSlim> registeredWaits = new Dictionary<PollingTask, ManualResetEventSlim>(); 
        /// <summary>
        /// Tasks started through StartPolling, each run by its own timer rather than by the shared
        /// queue.
        /// </summary>
        private readonly Dictionary<PollingTask, Timer> pollingTimers = new Dictionary<PollingTask, Timer>();
        private int uiMilliInterval = 1000;
        private bool enabled = true;
        /// <summary>
        /// A task is requeued while LimitViolationCount is at most this value, so with 5 it is
        /// dropped once the count reaches 6.
        /// </summary>
        private int maxLimitViolations = 5;
        /// <summary>
        /// Starts at 1 so a generated id never equals InvalidTaskId.
        /// </summary>
        private int nextTaskId = 1;

        // ---------------- Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SimplePollingManager"/> class.
        /// Note the polling timer runs every 1 second by default.
        /// </summary>
        public SimplePollingManager()
        {
            // Needs a running WPF application, since Application.Current is dereferenced here and
            // throughout. The Exit handler disposes the timers and disables polling.
            Application.Current.Exit += OnApplicationExit;
            // Due time equals the period, so the first tick comes one interval after construction.
            pollingTimer = new Timer(RunPollTasks, null, uiMilliInterval, uiMilliInterval);
        }

        // ---------------------------- Events
        /// <summary>
        /// is raised as a result of a status change in a task.
        /// The event is raised when
        /// <para/> 1. The task is added to the queue
        /// <para/> 2. The task is removed from polling
        /// <para/> 3. The task is removed because of an error
        /// </summary>
        public event EventHandler<PollingEventArgs> PollingStatusChanged;

        // ---------------------------- Properties
        /// <summary>
        /// Gets or sets the interval in ms at which the queued UI polling tasks are run.
        /// Default value is set to 1sec, this is just some reasonable value, not based on any other criteria such as read/write speed or response time.
        /// </summary>
        public int UIMilliInterval
        {
            get
            {
                lock(lockObject)
                    return uiMilliInterval;
            }

            set
            {
                lock (lockObject)
                {
                    uiMilliInterval = value;
                    // A due time of 0 fires a tick at once. Queued tasks already created keep the
                    // interval they were built with; only later ones take the new value.
                    pollingTimer.Change(0, uiMilliInterval);
                }
            }
        }

        /// <summary>
        /// Gets the total ms used for UI readings.
        /// </summary>
        public int UILoadMillis
        {
            get
            {
                // Union drops duplicates, so a task found in both lists counts once. Example:
                // averages of 40, 25 and 10 ms give 75. Timer-driven tasks are not counted.
                lock (lockObject)
                    return tasks.Union(pendingTasks).Aggregate(0, (load, t) => load + t.AvgMilliDuration);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SimplePollingManager"/> is enabled.
        /// </summary>
        public bool Enabled 
        { 
            get
            {
                lock (lockObject)
                    return enabled;
            } 

            set
            {
                lock (lockObject)
                    enabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the max limit violation.
        /// </summary>
        public int MaxLimitViolation
        {
            get
            {
                lock (lockObject)
                    return maxLimitViolations;
            }

            set 
            {
                lock (lockObject)
                    maxLimitViolations = value;
            }
        }

        // ---------------------------- Methods
        /// <summary>
        /// Starts the UI polling task.
        /// </summary>
        /// <param name="task">The transaction to poll in the background.</param>
        /// <param name="immediate">When true the transaction is also run right away.</param>
        /// <returns>The pending task id</returns>
        public int StartUISafePolling(Transaction task, bool immediate)
        {
            return StartPollingTask(task, immediate);
        }

        /// <summary>
        /// Starts the polling.
        /// </summary>
        /// <param name="pollTask">The polling task.</param>
        /// <returns>The pending task id</returns>
        public int StartPolling(IPollingTask pollTask)
        {
            // Only a PollingTask receives a fresh id here. If its workload is already polled, the
            // existing task's id is returned instead and this number goes unused.
            if (pollTask as PollingTask is PollingTask ptask) ptask.TaskId = nextTaskId++;
            return StartPollingTask(pollTask.WorkLoad, false, pollTask);
        }

        /// <summary>
        /// Stops the polling.
        /// </summary>
        /// <param name="task">The task.</param>
        public void StopPolling(Transaction task) 
        {
            Stop(InvalidTaskId, task);
        }

        /// <summary>
        /// Stops the polling.
        /// </summary>
        /// <param name="taskId">The pending task id.</param>
        public void StopPolling(int taskId)
        {
            Stop(taskId, null);
        }

        /// <summary>
        /// Determines whether the specified task is polling.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <returns>
        ///   <c>true</c> if the specified task is polling; otherwise, <c>false</c>.
        /// </returns>
        public bool IsPolling(Transaction task)
        {
            if (task is null)
                return false;

            lock (lockObject)
                return tasks.Union(pendingTasks).Any(pollTask => pollTask.WorkLoad == task) ||
                       pollingTimers.Keys.Any(t => t.WorkLoad == task);
        }

        /// <summary>
        /// Determines whether the specified task is polling.
        /// </summary>
        /// <param name="taskId">The pending task id.</param>
        /// <returns>
        ///   <c>true</c> if the specified task is polling; otherwise, <c>false</c>.
        /// </returns>
        public bool IsPolling(int taskId)
        {
            if (taskId == InvalidTaskId)
                return false;

            lock (lockObject)
                return tasks.Union(pendingTasks).Any(pollTask => pollTask.TaskId == taskId) || 
                       pollingTimers.Keys.Any(t => t.TaskId == taskId);
        }

        /// <summary>
        /// UIs the safe wait.
        /// </summary>
        /// <param name="waitOnTask">The wait on task.</param>
        private static void UISafeWait(ManualResetEventSlim waitOnTask)
        {
            // Off the UI thread a plain blocking wait is enough.
            if (Application.Current.Dispatcher.Thread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId)
            {
                waitOnTask.Wait();
                return;
            }

            // On the UI thread a blocking wait would never end, because the run that sets the
            // event is itself queued on this dispatcher. Invoking at ApplicationIdle lets
            // higher-priority items, including Background-priority DoPollWork, run first. Each
            // pass waits at most 50 ms.
            Action dummyAction = () => waitOnTask.Wait(50);
            while (!waitOnTask.IsSet)
                Application.Current?.Dispatcher?.Invoke(DispatcherPriority.ApplicationIdle, dummyAction);
        }

        /// <summary>
        /// Called when [task added].
        /// </summary>
        /// <param name="pollTask">The poll task.</param>
        private void OnTaskAdded(PollingTask pollTask)
        {
            new PollingEventArgs(pollTask, PollingStatus.Added).Raise(this, ref PollingStatusChanged);
        }

        /// <summary>
        /// Called when [task removed].
        /// </summary>
        /// <param name="pollTask">The poll task.</param>
        /// <param name="error">if set to <c>true</c> [error].</param>
        private void OnTaskRemoved(PollingTask pollTask, bool error)
        {
            new PollingEventArgs(pollTask, error ? PollingStatus.RemovedWithError : PollingStatus.Removed).Raise(this, ref PollingStatusChanged);
        }

        /// <summary>
        /// Runs the poll tasks.
        /// </summary>
        /// <param name="arg">The argument.</param>
        private void RunPollTasks(object arg)
        {
            // Timer callback on a thread-pool thread. The Enabled getter takes lockObject again,
            // which works because Monitor locks are reentrant.
            lock (lockObject)
            {
                // A tick is skipped while any earlier run is still pending, including timer-driven
                // ones, so batches never overlap.
                if (!Enabled || pendingTasks.Any())
                    return;
                // Every queued task moves to pendingTasks before dispatch. Background priority
                // lets input and rendering go first.
                while (tasks.Any())
                {
                    var task = tasks[0];
                    tasks.RemoveAt(0);
                    pendingTasks.Add(task);
                    Application.Current.Dispatcher.BeginInvoke(new Action<PollingTask>(DoPollWork), DispatcherPriority.Background, task);
                }
            }
        }

        /// <summary>
        /// Callback of a per-task timer from StartPolling. After a run, DoPollWork does not requeue
        /// a task that has its own timer.
        /// </summary>
        private void RunPollTask(object arg)
        {
            lock (lockObject)
            {
                if (!Enabled)
                    return;

                var task = arg as PollingTask;
                pendingTasks.Add(task);
                Application.Current.Dispatcher.BeginInvoke(new Action<PollingTask>(DoPollWork), DispatcherPriority.Background, task);
            }
        }

        /// <summary>
        /// Does the poll work.
        /// </summary>
        /// <param name="task">The task.</param>
        private void DoPollWork(PollingTask task)
        {
            Transaction transaction = null;
            var isRemoved = false;

            task.AssertNotNull(nameof(task));

            lock (lockObject)
            {
                // A task missing from pendingTasks was stopped after dispatch. While disabled, a
                // pending task goes back into the queue so it runs again once polling is
                // re-enabled. Either way a blocked Stop is released.
                var taskPending = pendingTasks.Contains(task);
                if (!Enabled || !taskPending)
                {
                    pendingTasks.Remove(task);
                    SignalRegisteredWait(task);

                    if (taskPending) 
                        tasks.Add(task);

                    return;
                }

                transaction = task.WorkLoad;
                // A task with no workload is dropped and reported as removed with an error.
                if (transaction is null)
                {
                    pendingTasks.Remove(task);
                    SignalRegisteredWait(task);
                    // Broadcast removing the task from the queue
                    isRemoved = true;
                }
                else
                    watch.Restart();
            }

            // Events are raised after the lock is released, so handlers never run while it is
            // held.
            if (isRemoved)
            {
                OnTaskRemoved(task, true);
                return;
            }

            // Silent only for this background run; cleared after ExecuteTransaction returns or
            // times out.
            transaction.IsSilent = true;

            try
            {
                TransactionManager.ExecuteTransaction(transaction);
            }
            // Failed to get resource, let the loop next time around handle the task's execution
            catch (TimeoutException ex)
            {
                Trace.WriteLine($"Task {transaction.Name} was blocked waiting for resources.\n\t{ex.ToString()}");
            }

            transaction.IsSilent = false;

            lock (lockObject)
            {
                // Signalled first so a Stop waiting on this run is released whatever the outcome
                // below.
                SignalRegisteredWait(task);

                watch.Stop();
                // The duration is logged even when the run timed out waiting for resources.
                task.LogDuration((int)watch.ElapsedMilliseconds);

                // Requeued only when the run raised no exception, the violation limit is not
                // exceeded, Stop has not removed it from pendingTasks, and it has no timer of its
                // own.
                if (transaction != null && !transaction.HasException && task.LimitViolationCount <= MaxLimitViolation && pendingTasks.Contains(task))
                {
                    if (!pollingTimers.ContainsKey(task))
                        tasks.Add(task);
                }
                else
                {
                    isRemoved = true;
                    if (task.LimitViolationCount > MaxLimitViolation)
                        Trace.WriteLine($"Task {transaction.Name} was dequeued, took too long to execute {watch.ElapsedMilliseconds}ms");
                    else if (transaction != null && transaction.HasException)
                        Trace.WriteLine($"Task {transaction.Name} was dequeued, it ran with an error:\n\t{transaction.ErrorCause.ToString()}");
                }

                // Removed only after the check above, which reads pendingTasks.
                pendingTasks.Remove(task);
            }

            if (isRemoved)
                OnTaskRemoved(task, transaction.HasException || task.LimitViolationCount > MaxLimitViolation);
        }

        private ManualResetEventSlim RegisterWait(PollingTask pollTask)
        {
            // Caller holds lockObject. Several Stop calls on the same running task share one
            // event.
            if (!registeredWaits.TryGetValue(pollTask, out var waitOnTask))
            {
                waitOnTask = new ManualResetEventSlim(false);
                registeredWaits[pollTask] = waitOnTask;
            }

            return waitOnTask;
        }

        private void SignalRegisteredWait(PollingTask pollTask)
        {
            if (registeredWaits.TryGetValue(pollTask, out var waitOnTask))
            {
                waitOnTask.Set();
                registeredWaits.Remove(pollTask);
            }
        }

        /// <summary>
        /// Called when [application exit].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExitEventArgs" /> instance containing the event data.</param>
        private void OnApplicationExit(object sender, ExitEventArgs e)
        {
            lock (lockObject)
            {
                pollingTimer.Dispose();
                pollingTimers.ForEach(pair => pair.Value.Dispose());

                // A timer callback already in flight blocks on lockObject and then finds Enabled
                // false, so it dispatches nothing. DoPollWork items already queued return early
                // for the same reason.
                Enabled = false;

                // Just to be safe unhook this event
                Application.Current.Exit -= OnApplicationExit;
            }
        }

        private int StartPollingTask(Transaction task, bool immediate, IPollingTask newPollTask = null)
        {
            // A null transaction is never polled.
            if (task is null)
                return InvalidTaskId;

            PollingTask found;
            var addedTask = false;
            lock (lockObject)
            {
                // Find the polling task for the transaction
                found = tasks.Union(pendingTasks).FirstOrDefault(t => t.WorkLoad == task);
                // A transaction is polled at most once. When it is already present, its existing
                // task id is returned and no Added event is raised.
                if (found is null)
                    found = pollingTimers.FirstOrDefault(pair => pair.Key.WorkLoad == task).Key;

                if (found is null)
                {
                    // Create a UI polling task in the background queue if one doesn't exist already
                    if (newPollTask is null)
                    {
                        // Queued UI tasks take the current UIMilliInterval and the fixed duration
                        // limit.
                        found = new PollingTask(UIMilliInterval, MaxUITaskDuration, true, nextTaskId++);
                        found.WorkLoad = task;
                        tasks.Add(found);
                    }
                    else
                    {
                        found = (PollingTask)newPollTask;
                        // The task's timer first fires after one full interval.
                        pollingTimers.Add(found, new Timer(RunPollTask, found, found.MilliInterval, found.MilliInterval));
                    }

                    if (immediate)
                    {
                        tasks.Remove(found);
                        pendingTasks.Add(found);
                        Application.Current.Dispatcher.BeginInvoke(new Action<PollingTask>(DoPollWork), DispatcherPriority.Background, found);
                    }
                    addedTask = true;
                }
            }
            // Raised outside the lock, like the removal events.
            if (addedTask)
                OnTaskAdded(found);

            return found.TaskId;
        }

        private void Stop(int taskId, Transaction task)
        {
            bool stopped = false;
            ManualResetEventSlim waitOnTask = null;

            // With neither an id nor a transaction there is nothing to search for.
            if (taskId == InvalidTaskId && task is null)
                return;
            PollingTask found;
            lock (lockObject)
            {
                // Find in The queue
                found = (task is null) ? tasks.FirstOrDefault(t => t.TaskId == taskId) : tasks.FirstOrDefault(t => t.WorkLoad == task);
                // Lookup order is queue, then running, then timer; the first match wins.
                if (found != null)
                {
                    tasks.Remove(found);
                    stopped = true;
                }
                else
                {
                    // It's running, populate the wait handle and make sure it gets set when the processing finishes.
                    found = (task is null) ? pendingTasks.FirstOrDefault(t => t.TaskId == taskId) : pendingTasks.FirstOrDefault(t => t.WorkLoad == task);
                    if (found != null)
                    {
                        // Removing a running task from pendingTasks keeps DoPollWork from
                        // requeuing it; the caller then blocks until that run ends.
                        pendingTasks.Remove(found);
                        if (pollingTimers.TryGetValue(found, out var runTimer))
                        {
                            runTimer.Dispose();
                            pollingTimers.Remove(found);
                        }
                        waitOnTask = RegisterWait(found);
                    }
                    else
                    {
                        // It's a timer
                        found = (task is null) ? pollingTimers.FirstOrDefault(pair => pair.Key.TaskId == taskId).Key : pollingTimers.FirstOrDefault(pair => pair.Key.WorkLoad == task).Key;
                        if (found != null)
                        {
                            // Disposing ends further ticks for this task.
                            pollingTimers[found].Dispose();
                            pollingTimers.Remove(found);
                        }
                    }
                }
            }

            // The wait happens outside the lock because DoPollWork needs lockObject to set the
            // event; waiting inside it would deadlock.
            if (waitOnTask != null)
                UISafeWait(waitOnTask);
            // Only a task taken from the queue is reported here.
            if (stopped)
                OnTaskRemoved(found, false);
        }
    }
}
