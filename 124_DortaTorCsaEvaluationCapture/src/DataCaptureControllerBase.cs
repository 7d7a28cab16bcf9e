using DortaTor.Csa.Evaluation.Capture.Enumerations;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using AccessLevel = DortaTor.Csa.ThreadSafe.AccessLevel;
using IRAC = DortaTor.Csa.ThreadSafe.IAccessControlledResource;
using static DortaTor.Csa.CommonExtensions;
using static DortaTor.Csa.Exceptions.ExceptionHelpers;
using static DortaTor.Csa.Logging.TraceLogger;

namespace DortaTor.Csa.Evaluation.Capture
{
    /// <summary>
    ///     Base implementation of a IDataCaptureController.
    ///     This class implements all needed non-device specific
    ///     methods of a IDataCaptureController
    /// </summary>
    public abstract class DataCaptureControllerBase : IDataCaptureController
    {
        /// <summary>
        ///     Generic synchronization lock object
        /// </summary>
        private readonly object lockObj = new object();

        /// <summary>
        ///     True if the device/controller supports streaming captures,
        ///     False otherwise
        /// </summary>
        private bool canStream = false;

        /// <summary>
        ///     Holds capture counter to auto generate a tag
        ///     if none is provided
        /// </summary>
        private uint captureCount = 0;

        /// <summary>
        ///     Holds dictionary of running tag-indexed capture tasks
        /// </summary>
        private readonly Dictionary<string, Task> captureTasks = new Dictionary<string, Task>();

        /// <summary>
        ///     Holds the cancellation source shared by the capture tasks
        /// </summary>
        private CancellationTokenSource cancelSource = new CancellationTokenSource();

        /// <summary>
        ///     Holds the current device access level
        /// </summary>
        private DeviceControllerAccess access;

        /// <summary>
        ///     Holds the parent device
        /// </summary>
        private readonly IDataCaptureDevice parent;

        /// <summary>
        ///     Holds the raw stream byte processor
        /// </summary>
        private IByteProcessor rawStreamProcessor;

        /// <summary>
        ///     Holds capture controller status property value
        /// </summary>
        private CaptureStatus status = CaptureStatus.Stopped;

        /// <summary>
        ///     Time in milliseconds to wait for a capture task that was
        ///     left running before starting a new capture
        /// </summary>
        public const int RogueTaskWaitTimeMS = 1000;

        /// <summary>
        ///     Default tag used when no capture tag is supplied
        /// </summary>
        public const string UntaggedTag = "untagged";

        /// <summary>
        ///     Constructs new base capture controller
        /// </summary>
        /// <param name="parent">Owning parent device</param>
        /// <param name="rawStreamProcessor">Raw stream byte processing unit</param>
        protected DataCaptureControllerBase(IDataCaptureDevice parent, IByteProcessor rawStreamProcessor)
        {
            Csa.Exceptions.ExceptionHelpers.AssertParameterNotNull(parent, nameof(parent));
            Csa.Exceptions.ExceptionHelpers.AssertParameterNotNull(rawStreamProcessor, nameof(rawStreamProcessor));

            this.parent = parent;
            // The aggregate must exist before RawStreamProcessor is assigned, since the setter
            // adds the processor to it.
            AggregateProcessor = new AggregateByteProcessor()
            {
                Parent = this.parent
            };
            // Goes through the setter so the processor is registered in the aggregate under the
            // "*" tag; the field is still null here, so nothing is removed.
            RawStreamProcessor = rawStreamProcessor;
        }

        /// <summary>
        ///     Defines a capture controller status changed event, which is
        ///     fired whenever the status property changes
        /// </summary>
        public event EventHandler<DataCaptureEventArgs> CaptureStatusChanged;

        /// <summary>
        ///     Defines a device access level updated event, which is fired
        ///     whenever the access level for this device updates
        /// </summary>
        public event EventHandler AccessChanged;

        /// <summary>
        ///     Returns a reference to the parent device
        /// </summary>
        public IDataCaptureDevice Parent {
            get {
                lock (lockObj) {
                    return parent;
                }
            }
        }

        /// <summary>
        ///     Returns the current active capture status (running or stopped)
        /// </summary>
        public CaptureStatus Status {
            get {
                lock (lockObj) {
                    return status; 
                }
            } protected set {
                // Always reports the change under the default tag, whatever capture is running.
                OnStatusChanged(value, UntaggedTag);
            }
        }

        /// <summary>
        ///     True if the device/controller supports streaming captures
        ///     False otherwise
        /// </summary>
        public bool CanStream {
            get {
                lock (lockObj) {
                    return canStream;
                }
            } protected set {
                lock (lockObj) {
                    canStream = value;
                }
            }
        }

        /// <summary>
        ///     Gets or sets the raw stream processor for this controller
        /// </summary>
        public IByteProcessor RawStreamProcessor {
            get {
                lock (lockObj) {
                    return rawStreamProcessor; 
                }
            } set {
                lock (lockObj) {
                    // Assigning the same instance again is a no-op, so it is never added to the
                    // aggregate twice.
                    if (!ReferenceEquals(rawStreamProcessor, value)) {
                        // Only the previous raw processor is removed; other processors in the
                        // aggregate stay in the chain.
                        rawStreamProcessor.RunIfNotNull(p => AggregateProcessor.Remove(p));
                        AggregateProcessor.Add(value, "*", false);
                        rawStreamProcessor = value;
                    }
                }
            }
        }

        /// <summary>
        ///     Returns or sets the current device access level
        /// </summary>
        public DeviceControllerAccess Access {
            get {
                lock (lockObj) {
                    return access;
                }
            } protected set {
                lock (lockObj) {
                    if (access == value) {
                        return;
                    }

                    access = value;
                }

                // Raised outside the lock so handlers that read Access or other locked members
                // cannot deadlock, and only when the value actually changed.
                new EventArgs().Raise(this, ref AccessChanged);
            }
        }

        /// <summary>
        ///     Aggregate byte processor; which enables cascaded processing of
        ///     captured data in the event a device exposes multiple tagged byte processors
        /// </summary>
        internal AggregateByteProcessor AggregateProcessor { get; }

        /// <summary>
        ///     Synchronously starts a new capture using the default tag
        /// </summary>
        public void StartCapture()
        {
            StartCapture(UntaggedTag);
        }

        /// <summary>
        ///     Synchronously starts a new capture task using the supplied tag
        /// </summary>
        /// <param name="tag">Desired capture tag - must be unique</param>
        public string StartCapture(string tag)
        {
            DataCaptureEventArgs args = null;
            Task toStart = null;

            // Unfinished tasks found under the lock are collected here and waited on outside it at
            // the top of the next pass, so a running task can still take the lock to report its
            // status.
            var taskToCleanup = new List<KeyValuePair<string, Task>>();
            do
            {
                // Each leftover task gets up to RogueTaskWaitTimeMS; one that does not finish
                // makes this call throw and no capture is started.
                taskToCleanup.ForEach(p => HandleTaskCleanup(p.Key, p.Value));
                taskToCleanup.Clear();

                lock (lockObj) {
                    // If we are entering this call, there should be no outstanding captures;
                    // Capture in progress, throw an exception
                    if (Status == CaptureStatus.InProgress || Status == CaptureStatus.Stopping) {
                        throw new InvalidOperationException($"Capture in progress, " +
                            $"Stop Capture or wait for completion");
                    }

                    // If there are (somehow) waiters or cleanup attempts, 
                    // trigger a full wait/cleanup cycle before preceding
                    if (CheckAndCleanupTasks(taskToCleanup)) {
                        // Jumps to the loop condition, which is true because the list is not
                        // empty, so the wait happens before re-checking.
                        continue;
                    }

                    // If the tag is not supplied or is empty, auto
                    // generate a capture tag
                    if (string.IsNullOrWhiteSpace(tag)) {
                        // Auto tags count up from 1 ("1", "2", ...); the counter is only touched
                        // under the lock.
                        tag = GenerateTag();
                    }

                    // Construct the capture task and add to the collection
                    // of tasks
                    var cToken = cancelSource.Token;
                    // The token is captured now; CheckAndCleanupTasks may replace cancelSource
                    // later, so this task keeps the source it started with.
                    toStart = new Task(() => RunCapture(cToken, tag), cToken);
                    // An existing entry with the same tag is overwritten; only finished tasks
                    // reach this point, so it is dropped without being disposed here.
                    captureTasks[tag] = toStart;

                    // Store the initial and final states for this update
                    args = new DataCaptureEventArgs(CaptureStatus.InProgress, status, tag);
                    // The field is set directly so the event is raised once, after the loop and
                    // outside the lock.
                    status = CaptureStatus.InProgress;
                }
            } while (taskToCleanup.Any());
            // Raised before the task starts, so InProgress always reaches handlers ahead of
            // Completed or Failed from the task.
            args?.Raise(this, ref CaptureStatusChanged);

            // Start the task outside the lock to prevent
            // possible deadlock if the task throws an early exception
            toStart?.Start();
            // Returns the tag actually used, which differs from the argument when it was null or
            // blank.
            return tag;
        }

        /// <summary>
        ///     Attempts to stop the capture task with a default tag
        /// </summary>
        public void StopCapture()
        {
            StopCapture(UntaggedTag);
        }

        /// <summary>
        ///     Attempts to stop the synchronous capture task with the supplied tag
        /// </summary>
        /// <param name="tag">Supplied task tag</param>
        public void StopCapture(string tag)
        {
            Task toAwaitStop;
            bool? bWaitForStop = null;

            lock (lockObj)
            {
                // If the supplied task tag is not valid, exit immediately
                if (!captureTasks.TryGetValue(tag, out toAwaitStop))
                {
                    // Unknown tags are ignored; a null tag makes TryGetValue throw.
                    return;
                }

                // If the capture task is completed, exit immediately
                if (toAwaitStop.IsFinished())
                {
                    // Already finished: report Stopped but leave the task in the table for
                    // WaitOnCapture or the next StartCapture to clean up.
                    OnStatusChanged(CaptureStatus.Stopped, tag);
                    return;
                }

                // If we haven't exited yet, cancel the operation
                cancelSource.Cancel();
            }

            try
            {
                // Might never complete for some reason
                bWaitForStop = toAwaitStop.Wait(-1);

                // Clean up completed task with the supplied tag, if valid
                OnStatusChanged(CaptureStatus.Stopped, tag);
            } catch (AggregateException ae) {
                // Eat cancelled exceptions, since we are fully expecting that from a cancel operation
                var allCancelled = ae.InnerExceptions.All(e => e is TaskCanceledException);
                // Any failure other than cancellation is reported as Failed; the exception itself
                // is not rethrown.
                OnStatusChanged(allCancelled ? CaptureStatus.Stopped : CaptureStatus.Failed, tag);
            } finally {
                if (!string.IsNullOrEmpty(tag)) {
                    // With an infinite wait the result is true or the wait threw, so the task is
                    // removed and disposed in every path that reaches here.
                    if (!bWaitForStop.HasValue || bWaitForStop.Value) {
                        lock (lockObj) {
                            captureTasks.Remove(tag);
                            toAwaitStop.RunIfNotNull(t => t.Dispose());
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Runs a full capture using the default tag, which blocks
        ///     until capture is complete
        /// </summary>
        public void CaptureImmediate()
        {
            CaptureImmediate(UntaggedTag);
        }

        /// <summary>
        ///     Runs a full capture using the supplied tag, which blocks
        ///     until capture is complete
        /// </summary>
        /// <param name="tag">Desired capture tag</param>
        public string CaptureImmediate(string tag)
        {
            Task toWaitFor;
            // StartCapture runs outside the lock so status handlers that take it cannot deadlock;
            // the entry may already be gone if the capture was stopped in between.
            tag = StartCapture(tag);
            lock (lockObj) {
                captureTasks.TryGetValue(tag, out toWaitFor);
            }
            // Waits outside the lock; a failed or cancelled capture surfaces here as an
            // AggregateException, and the entry stays until it is waited on or stopped.
            toWaitFor?.Wait();
            return tag;
        }

        /// <summary>
        ///     Waits for the default captured tag to become available
        /// </summary>
        /// <param name="waitTimeout">Desired timeout in which to wait</param>
        /// <returns>True on success waiting, false otherwise</returns>
        public bool WaitOnCapture(int waitTimeout)
        {
            return WaitOnCapture(waitTimeout, UntaggedTag);
        }

        /// <summary>
        ///     Waits for the supplied tagged capture to become available
        /// </summary>
        /// <param name="waitTimeout">Desired timeout in which to wait</param>
        /// <param name="tag">Tag of the desired capture</param>
        /// <returns>True on success waiting, false otherwise</returns>
        public bool WaitOnCapture(int waitTimeout, string tag)
        {
            // Get a reference to the task that corresponds to the tagged
            // capture
            Task toWaitFor;
            bool? bWaitRes = null;
            lock (lockObj)
            {
                captureTasks.TryGetValue(tag, out toWaitFor);
            }

            bool waitResult;
            try
            {
                // If not supplied a reference task, default to setting
                // wait IS completed
                bWaitRes = toWaitFor?.Wait(waitTimeout) ?? true;
                waitResult = bWaitRes.Value;
            }
            finally
            {
                // Unless the wait timed out, remove the task and
                // dispose of relevant resources
                if (tag != null)
                {
                    // A timed-out wait leaves the task in place so it can be waited on again; if
                    // Wait threw, bWaitRes is unset and the task is removed anyway.
                    if (!bWaitRes.HasValue || bWaitRes.Value)
                    {
                        lock (lockObj)
                        {
                            captureTasks.Remove(tag);
                            toWaitFor.RunIfNotNull(t => t.Dispose());
                        }
                    }
                }
            }
            return waitResult;
        }

        /// <summary>
        ///     Stops all tasks immediately
        /// </summary>
        internal void StopAll()
        {
            // Tags are copied under the lock first, because StopCapture removes entries from the
            // dictionary while this loop runs.
            foreach (var tag in captureTasks.AsLocked(lockObj).Select(item => item.Key).ToList())
            {
                StopCapture(tag);
            }
        }

        /// <summary>
        ///     Performs a device agnostic capture settings apply
        /// </summary>
        protected virtual void DoApplyCaptureSettings()
        {
            ConfigureChannels();
        }

        /// <summary>
        ///     Runs a capture (Non-Parallel)
        /// </summary>
        /// <param name="token">Propagated cancel token</param>
        /// <returns>Captured data or nothing</returns>
        protected abstract byte[] DoRunCapture(CancellationToken token);

        /// <summary>
        ///     Runs a direct on-device demux/process byte processor capture
        /// </summary>
        /// <param name="token">Propagated cancel token</param>
        /// <returns>Captured data length</returns>
        protected virtual long DoRunDirectCapture(CancellationToken token, IByteProcessor byteProcessor)
        {
            throw new NotSupportedException("Direct Capture is not supported!");
        }

        /// <summary>
        ///     Runs a streaming capture 
        /// </summary>
        /// <param name="target">Target streaming stream</param>
        /// <param name="token">Propagated cancel token</param>
        protected virtual void DoRunStreamingCapture(Stream target, CancellationToken token)
        {
            throw new NotSupportedException("Streaming Capture must be implemented to run streaming captures!");
        }

        /// <summary>
        ///     Runs a direct on-device demux/process byte processor streaming capture
        /// </summary>
        /// <param name="token">Propagated cancel token</param>
        /// <param name="byteProcessor"></param>
        /// <returns>Captured data length</returns>
        protected virtual long DoRunDirectStreamingCapture(CancellationToken token, IByteProcessor byteProcessor)
        {
            throw new NotSupportedException("Direct Capture is not supported!");
        }

        /// <summary>
        ///     Generates the next automatic tag
        /// </summary>
        /// <returns>Next capture tag in numeric sequence</returns>
        protected virtual string GenerateTag()
        {
            // Increment before use, so the first generated tag is "1"; callers hold lockObj.
            ++captureCount;
            return captureCount.ToString();
        }

        /// <summary>
        ///     Configures the device channels
        /// </summary>
        protected void ConfigureChannels()
        {
            DeviceSequenceTransaction configureChannelsSequence;
            if (!Parent.Sequences.TryGetSequence(DeviceSequenceId.ConfigureChannels, out configureChannelsSequence)) {
                throw new Exceptions.Exception<Csa.Transactions.ResolveExceptionArgs>(new Csa.Transactions.ResolveExceptionArgs(),
                    $"Could not resolve the configure channels sequence! It may not be a registered " +
                    $"sequence for the current device {Parent.Name}!");
            }

            // Marked silent before execution so the transaction does not report on its own; any
            // failure is then surfaced by TryThrow.
            configureChannelsSequence.IsSilent = true;
            Csa.Transactions.TransactionManager.ExecuteTransaction(configureChannelsSequence);
            configureChannelsSequence.TryThrow();
        }

        /// <summary>
        ///     Called whenever the current controller status is updated
        /// </summary>
        protected void OnStatusChanged(CaptureStatus updatedStatus, string tag)
        {
            DataCaptureEventArgs args;
            lock (lockObj)
            {
                // Old and new status are read and written together under the lock so the event
                // pair is consistent; the event is raised outside it.
                args = new DataCaptureEventArgs(updatedStatus, status, tag);
                status = updatedStatus;
            }

            args.Raise(this, ref CaptureStatusChanged);
        }

        /// <summary>
        ///     Handles a resource management and cleanup in the event a previous task
        ///     was not halted via a StopCapture call (and is in an incorrect state)
        ///     NOTE: We do this asynchronously because its not in the application's "best interest"
        ///         to attempt cleanup/wait on device; this should only occur if the user
        ///         does not obey the rules of the controller (calling stop)
        /// </summary>
        /// <param name="tag">Capture task index</param>
        /// <param name="toCleanup">Capture task to cleanup</param>
        private void HandleTaskCleanup(string tag, Task toCleanup)
        {
            try
            {
                // A task that faulted or was cancelled also makes Wait throw, and is reported the
                // same way as a timeout.
                if (!toCleanup.Wait(RogueTaskWaitTimeMS))
                {
                    throw new TimeoutException("Timed out waiting for capture task to complete!");
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException(
                    $"Capture Task {tag} is in an invalid state, {toCleanup.Status}, while the" +
                    $" CaptureController State is {Status}. Try calling StopCapture!", e);
            }
        }

        /// <summary>
        ///     Checks and cleans up remaining tasks
        /// </summary>
        /// <param name="unWaitedTasks">Holding list of uncompleted tasks - if any found, NO care is taken to clean up dangling tasks
        ///     if any uncompleted tasks are present</param>
        private bool CheckAndCleanupTasks(List<KeyValuePair<string, Task>> unWaitedTasks)
        {
            unWaitedTasks.Clear();
            // Any unfinished task stops the cleanup at once; the caller must wait on these and
            // call again.
            unWaitedTasks.AddRange(captureTasks.Where(p => !p.Value.IsFinished()));
            if (unWaitedTasks.Any())
            {
                return true;
            }

            // If everything is completed, still the task or resource array has
            // members, cleanup that part of the resources
            captureTasks.Where(p => p.Value.IsFinished() && p.Value.Exception == null).ToList().ForEach(p =>
            {
                captureTasks.Remove(p.Key);
                p.Value.Dispose();
            });

            // If we are in some weird state and the feeding results are complete,
            // something bad might have happened in the middle of execution/completion..cleanup the
            // cancel source, and start a new run
            if (cancelSource != null)
            {
                // Renewing the source after each full cleanup means a cancel from an earlier
                // StopCapture does not cancel the next capture.
                cancelSource.Dispose();
                cancelSource = new CancellationTokenSource();
            }

            // Exit, a nominal run is possible
            return false;
        }

        /// <summary>
        ///     Runs the associated capture task in a blocking manner
        /// </summary>
        /// <param name="token">Propagated operation cancel token</param>
        /// <param name="tag">Capture tag</param>
        private void RunCapture(CancellationToken token, string tag)
        {
            IDisposable resourceAccess = null;
            try
            {
                // Access is held only for devices that are access-controlled, for the whole run,
                // and released in the finally block.
                Parent.RunIfType<IRAC>(r => resourceAccess = r.AccessControl.GetAccess(AccessLevel.ReadWrite));
                Parent.GlobalCaptureSettings.CurrentTag = tag;
                var sw = Stopwatch.StartNew();

                // Check and run the capture:
                token.ThrowIfCancellationRequested();
                if (Parent.ChannelConfiguration.UseParallelCapture)
                {
                    CaptureParallel(token, tag);
                }
                else
                {
                    CaptureNonParallel(token, tag);
                }

                // After run, update the status, and raise the status update event
                OnStatusChanged(CaptureStatus.Completed, tag);
                
                WriteLine($"Time to run capture {sw.Elapsed.TotalMilliseconds}ms");
            }
            catch (Exception e)
            {
                // Set the capture error
                if (!(e is OperationCanceledException))
                {
                    Parent.CaptureError = e;
                    OnStatusChanged(CaptureStatus.Failed, tag);
                }
                // Rethrown so the task ends faulted or cancelled, which StopCapture and
                // WaitOnCapture depend on.
                throw;
            }
            finally
            {
                resourceAccess?.Dispose();
            }
        }

        /// <summary>
        ///     Runs a parallel capture
        /// </summary>
        /// <param name="token">Capture cancel token</param>
        /// <param name="tag">Capture tag</param>
        private void CaptureParallel(CancellationToken token, string tag)
        {
            var timer = Stopwatch.StartNew();
            double capMb = 0;

            // Apply the target capture settings before running the capture
            DoApplyCaptureSettings();

            // Verify the channel sequence has some channels for capture
            if (!Parent.ChannelConfiguration.ChannelSequence.Any()) {
                throw new InvalidOperationException("At least one channel" +
                    " must be in the channel sequence!");
            }

            // Determine the target capture type (streaming or non-streaming),
            // and determine the target capture size in MB
            if (!Parent.ChannelConfiguration.UseStreaming) {
                // In non-streaming mode this returns before the throughput line, so only streaming
                // captures log MB/s.
                if (Parent.ChannelConfiguration.BypassDemuxer) {
                    DoRunDirectCapture(token, AggregateProcessor);
                } else {
                    var captureData = DoRunCapture(token);
                    // Converts bytes to MiB, e.g. 3145728 bytes gives 3.0.
                    capMb = ((captureData?.Length ?? 0) / 1048576.0);

                    // Cancellation after the device read is checked before the data goes through
                    // the processor chain.
                    token.ThrowIfCancellationRequested();
                    AggregateProcessor.ProcessData(captureData);
                }
                return;

            } else {
                // Attempt to run a streaming capture only if the controller
                // supports it, an exception is thrown otherwise
                if (!CanStream) {
                    throw new InvalidOperationException("This capture controller " +
                        "does not support streaming!");
                }

                // Run the streaming capture process
                try {
                    // Reset in the finally block so a failed streaming run does not leave the
                    // aggregate in streaming mode.
                    AggregateProcessor.IsStreaming = true;
                    if (Parent.ChannelConfiguration.BypassDemuxer) { 
                        long byteLength = DoRunDirectStreamingCapture(token, AggregateProcessor);
                        capMb = (byteLength / 1048576.0);
                    } else {
                        using (ByteProcessorStream bpStream = new ByteProcessorStream(AggregateProcessor, () => token.IsCancellationRequested)) {
                            // The buffered stream is disposed first, flushing its remaining bytes
                            // into bpStream before Length is read.
                            using (var buffered = new BufferedStream(bpStream, Parent.ChannelConfiguration.StreamingBufferByteSize)) {
                                DoRunStreamingCapture(buffered, token);
                            }
                            capMb = (bpStream.Length / 1048576.0);
                        }
                    }
                } finally {
                    AggregateProcessor.IsStreaming = false;
                }
            }
            timer.Stop();
            WriteLine($"Capturing & Processing @ {capMb / timer.Elapsed.TotalSeconds}MB/s");
        }

        /// <summary>
        ///     Performs non-parallel channel sequencing capture
        /// </summary>
        /// <param name="token">Capture task cancel token</param>
        /// <param name="tag">Capture tag</param>
        private void CaptureNonParallel(CancellationToken token, string tag)
        {
            var autoSeqHolder = Parent.ChannelConfiguration.AutoSequence;
            var seqHolder = Parent.ChannelConfiguration.ChannelSequence.ToList();
            // With auto sequencing, every enabled channel is captured in device order; otherwise
            // the configured sequence is used.
            var holder = Parent.ChannelConfiguration.AutoSequence ?
                Parent.Channels.Where(ch => ch.CaptureSettings.IsEnabled).ToList() :
                Parent.ChannelConfiguration.ChannelSequence.ToList();

            // One single-element array is reused, so each pass configures and captures exactly one
            // channel.
            var tempArray = new DeviceDataSource[1];

            token.ThrowIfCancellationRequested();
            if (holder.Count == 0) {
                throw new InvalidOperationException("At least one channel must be in the channel sequence!");
            }

            try {
                // Set the channel auto sequencing off; there is nothing to auto sequence
                Parent.ChannelConfiguration.AutoSequence = false;
                foreach (var channel in holder) {
                    tempArray[0] = channel;
                    Parent.ChannelConfiguration.ChannelSequence = tempArray;
                    CaptureParallel(token, tag);
                }
            } finally {
                // The caller's auto-sequence flag and channel list are restored even if a pass
                // fails or is cancelled.
                Parent.ChannelConfiguration.AutoSequence = autoSeqHolder;
                Parent.ChannelConfiguration.ChannelSequence = seqHolder;
            }
        }
    }
}
