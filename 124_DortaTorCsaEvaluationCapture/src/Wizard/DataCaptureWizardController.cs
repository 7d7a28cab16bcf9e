/*
 * Drives data capture from a wizard. ExecuteWizardAction checks sample-count limits, subscribes to
 * the capture controller's status events and runs the device's asynchronous capture sequence while
 * device polling is suspended, using a generated tag. CaptureStatusChanged is handled on the UI
 * dispatcher: it pulls completed data into the wizard's store and, in continuous mode, uses a
 * DispatcherTimer so that captures start about one CaptureInterval apart. The run state
 * (isFirstCapture, currentTag, completedCaptureCount, the timer and the suspender) is shared
 * between these paths under lockObj, and CleanUp resets it when a run ends. Initialize must be
 * called before the other methods, and Dispose releases what it set up.
 */
using DortaTor.Csa.Evaluation.Capture.Enumerations;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using System;
using System.Diagnostics;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DortaTor.Csa.Evaluation.Capture.Wizard
{
    /// <summary>
    /// Handles data capture.
    /// </summary>
    public class DataCaptureWizardController : IWizardController, IHasCustomTag
    {
        #region Private Fields

        /// <summary>
        /// The namer
        /// </summary>
        private readonly UniqueNamer namer = new UniqueNamer();
        /// <summary>
        /// The lock object
        /// </summary>
        private readonly object lockObj = new object();
        /// <summary>
        /// The capture controller
        /// </summary>
        private IDataCaptureController captureController;
        /// <summary>
        /// used to suspend polling
        /// </summary>
        private IDisposable suspender;
        /// <summary>
        /// The retrieve data transaction
        /// </summary>
        private PullAllCaptureDataToStoreTransaction pullDataToStoreTransaction;
        /// <summary>
        /// The capture sequence
        /// </summary>
        private DeviceSequenceTransaction asyncCapture;
        /// <summary>
        /// The wizard
        /// </summary>
        private WizardViewModel wizard;
        /// <summary>
        /// The capture wizard view model
        /// </summary>
        private IDataCaptureWizardViewModel captureWizardVM;
        /// <summary>
        /// The stopwatch
        /// </summary>
        private Stopwatch stopwatch = new Stopwatch();
        /// <summary>
        /// The interval timer
        /// </summary>
        private DispatcherTimer intervalTimer;
        /// <summary>
        /// Define if the data set is being appended or detached
        /// </summary>
        private bool isAppending = false;
        /// <summary>
        /// The first capture flag
        /// </summary>
        private bool isFirstCapture = true;
        /// <summary>
        /// The result tag
        /// </summary>
        private string currentTag = string.Empty;

        /// <summary>
        /// The completed capture count, used for continuous captures only.
        /// </summary>
        private BigInteger completedCaptureCount = 0;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets or sets the custom tag.
        /// </summary>
        /// <value>
        /// The custom tag.
        /// </value>
        public string CustomTag { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is first capture.
        /// </summary>
        /// <value>
        /// 
        /// <c>true</c> if this instance is first capture; otherwise, <c>false</c>.
        /// </value>
        protected bool IsFirstCapture
        {
            // True until the first pull of a run finishes; TryProcessCaptureData clears it and
            // CleanUp sets it again, so it marks the start of each run.
            get { return isFirstCapture; }
            set { isFirstCapture = value; }
        }

        /// <summary>
        /// Gets the result tag.
        /// </summary>
        /// <value>
        /// The result tag.
        /// </value>
        protected string CurrentTag
        {
            // Holds the tag last produced by GenerateTag; CaptureStatusChanged ignores status
            // events carrying any other tag.
            get { return currentTag; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Initializes the specified wizard.
        /// </summary>
        /// <param name="wizard">The wizard.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public void Initialize(WizardViewModel wizard)
        {
            // Throws ArgumentNullException for a null wizard before any state is changed.
            wizard.AssertNotNull(nameof(wizard));

            lock (lockObj)
            {
                this.wizard = wizard;
                // A wizard that does not implement IDataCaptureWizardViewModel leaves this null.
                this.captureWizardVM = wizard as IDataCaptureWizardViewModel;
                // The direct cast throws InvalidCastException when the wizard's device is not an
                // IDataCaptureDevice.
                this.captureController = ((IDataCaptureDevice)this.wizard.Device).CaptureController;
                // The DispatcherTimer is bound to the calling thread's dispatcher, and its Tick
                // starts the next capture of a continuous run.
                intervalTimer = new DispatcherTimer();
                intervalTimer.Tick += IntervalControlledCapture;

                // A non-empty custom tag gets the global capture tag appended once here, e.g.
                // custom "Cal" with global "Run" becomes "CalRun", which GenerateTag later uses.
                if (!string.IsNullOrEmpty(this.CustomTag))
                {
                    this.CustomTag += captureController.Parent.GlobalCaptureSettings.Tag;
                }

                // Deferred mode is switched off on the wizard before the subclass hook
                // DoInitialize runs.
                wizard.ApplyDeferredMode(false);
                DoInitialize(wizard);
            }
        }

        /// <summary>
        /// Disposes the specified wizard.
        /// </summary>
        /// <param name="wizard">The wizard.</param>
        public virtual void Dispose(WizardViewModel wizard)
        {
            lock (lockObj)
            {
                // The try block unhooks the status handler, resets the stopwatch, ends the polling
                // suspension and unhooks the timer tick. The finally block drops the references
                // even if one of these steps throws, so later status events and ticks find a null
                // wizard and return.
                try
                {
                    if (captureController != null)
                    {
                        captureController.CaptureStatusChanged -= CaptureStatusChanged;
                    }

                    stopwatch.Stop();
                    stopwatch.Reset();
                    suspender.RunIfNotNull(s => s.Dispose());
                    intervalTimer.RunIfNotNull(t => t.Tick -= IntervalControlledCapture);
                }
                finally
                {
                    suspender = null;
                    intervalTimer = null;
                    this.wizard = null;
                    this.captureWizardVM = null;
                    this.captureController = null;
                    this.pullDataToStoreTransaction = null;
                    this.asyncCapture = null;
                }
            }
        }

        /// <summary>
        /// Called when [control changed] [the specified control changed].
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public virtual void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            /* NOP */
        }

        /// <summary>
        /// Validates the step.
        /// </summary>
        /// <param name="wizardStep">The wizard step.</param>
        /// <returns>True</returns>
        public virtual bool ValidateStep(WizardStepViewModel wizardStep)
        {
            return true;
        }

        /// <summary>
        /// Controls the step.
        /// </summary>
        /// <param name="wizardStep">The wizard step.</param>
        /// <returns>
        /// The <see cref="UIElement"/>.
        /// </returns>
        public virtual object StepControl(WizardStepViewModel wizardStep)
        {
            return null;
        }

        /// <summary>
        /// Executes the wizard action.
        /// </summary>
        /// <param name="wizard">The wizard.</param>
        /// <returns>True</returns>
        public virtual bool ExecuteWizardAction(WizardViewModel wizard)
        {
            lock (lockObj)
            {
                // When the view model's StopCapture flag is set, the action stops the capture with
                // the current tag instead of starting a new one.
                if (this.captureWizardVM.StopCapture)
                {
                    this.captureController.StopCapture(currentTag);
                    return true;
                }

                // An unsupported sample count throws InvalidOperationException here, before the
                // handler is subscribed or polling is suspended.
                AssertUICaptureLimits(captureController.Parent);

                // The handler is subscribed before the sequence starts, so no status change of
                // this capture is missed; CleanUp removes it when the run ends.
                captureController.CaptureStatusChanged += CaptureStatusChanged;
                // Returns false when the device has no asynchronous capture sequence.
                return StartAsyncCapture();
            }
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Does the initialize.
        /// </summary>
        /// <param name="wizard">The wizard.</param>
        protected virtual void DoInitialize(WizardViewModel wizard)
        {
            // NOP
        }

        /// <summary>
        /// Tries the process capture data.
        /// </summary>
        /// <returns>True</returns>
        protected virtual bool TryProcessCaptureData()
        {
            // The pull transaction is created once and then reused, with its settings rewritten on
            // every call.
            if (pullDataToStoreTransaction == null)
            {
                pullDataToStoreTransaction = TransactionManager.TransactionBroker.Create<PullAllCaptureDataToStoreTransaction>();
            }

            if (isFirstCapture)
            {
                // Decided once per run: data is appended only when streaming is off and at least
                // one enabled channel uses the Append update mode.
                isAppending =
                !captureController.Parent.ChannelConfiguration.UseStreaming &&
                captureController.Parent.Channels.Where(ch => ch.CaptureSettings.IsEnabled)
                                                    .Any(ch => ch.ActiveCaptureSettings.UpdateMode == CaptureUpdateMode.Append);
            }

            // The previous data set is replaced only on the second and later captures of a
            // continuous run that does not append.
            pullDataToStoreTransaction.ReplacePrevious = (!isFirstCapture && !isAppending && captureWizardVM.RunContinuous);

            // Only the first pull of a run waits on the capture.
            pullDataToStoreTransaction.UseWaitOnCapture = isFirstCapture;
            pullDataToStoreTransaction.DataSetName = currentTag;
            pullDataToStoreTransaction.TargetStore = captureWizardVM.Store;
            // Later captures of an appending run merge with Append. The first capture, and every
            // capture of a non-appending run, uses Force combined with Duplicate.
            pullDataToStoreTransaction.MergeMode = (isAppending && !IsFirstCapture) ? MergeOption.Append : MergeOption.Force | MergeOption.Duplicate;
            pullDataToStoreTransaction.Context = wizard.Device;
            TransactionManager.ExecuteTransaction(pullDataToStoreTransaction);
            // Cleared even when the pull fails, so the next call is treated as a repeat capture.
            isFirstCapture = false;

            if (!pullDataToStoreTransaction.HasException)
            {
                var dataSource = pullDataToStoreTransaction.Result;
                // Only a data source that the namer reports as unique is passed through
                // CheckAndRename.
                if (namer.IsUnique(dataSource))
                {
                    namer.CheckAndRename(dataSource);
                }
                return true;
            }
            // A failed pull returns false, and its exception stays on the transaction for
            // TryThrowProcessingErrors.
            return false;
        }

        /// <summary>
        /// Tries the throw processing errors.
        /// </summary>
        protected virtual void TryThrowProcessingErrors()
        {
            // Does nothing before the first pull, when no transaction exists yet.
            pullDataToStoreTransaction?.TryThrow();
        }

        /// <summary>
        /// Generates the result tag.
        /// </summary>
        /// <returns>String Value Tag.</returns>
        protected virtual string GenerateTag()
        {
            // Repeat captures of a continuous run keep the run's tag, so all of their status
            // events and data sets share one name.
            if (!isFirstCapture && captureWizardVM.RunContinuous)
            {
                return currentTag;
            }
            else
            {
                // The custom tag is used only when both it and the global tag are non-blank;
                // otherwise the global tag is taken, and it may itself be blank.
                if (String.IsNullOrWhiteSpace(this.CustomTag) || String.IsNullOrWhiteSpace(captureController.Parent.GlobalCaptureSettings.Tag))
                {
                    this.currentTag = captureController.Parent.GlobalCaptureSettings.Tag;
                }
                else
                {
                    this.currentTag = this.CustomTag;
                }

                // A blank choice falls back to the wizard title. Either way "_0" is appended and
                // the namer's CheckAndRename result becomes the tag, e.g. the title "Capture"
                // gives the candidate "Capture_0".
                if (String.IsNullOrWhiteSpace(this.currentTag))
                {
                    this.currentTag = namer.CheckAndRename(wizard.Title + "_0");
                }
                else
                {
                    this.currentTag = namer.CheckAndRename(this.currentTag + "_0");
                }

                return this.currentTag;
            }
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Starts the asynchronous capture.
        /// </summary>
        /// <returns></returns>
        private bool StartAsyncCapture()
        {
            // The sequence that is found is stored in asyncCapture; without one, nothing is
            // suspended and false is returned.
            if (wizard.Device.Sequences.TryGetSequence(StandardSequenceId.AsynchronousDataCapture, out asyncCapture))
            {
                // Device polling stays suspended for the whole run, until CleanUp or Dispose
                // disposes the suspender.
                suspender = wizard.Device.SuspendPolling();
                var tag = GenerateTag();
                // Only a StandardAsyncDataCaptureSequence receives the tag; any other sequence
                // type runs without it.
                asyncCapture.RunIfType<StandardAsyncDataCaptureSequence>(s => s.Tag = tag);
                // The cancel action captures this run's tag, so cancelling stops this capture even
                // if currentTag changes later.
                Action cancelAction = () => captureController.RunIfNotNull(c => c.StopCapture(tag));
                captureWizardVM.RunIfNotNull(w => w.UpdateCancelAction(cancelAction));

                TransactionManager.ExecuteTransaction(asyncCapture);
                // Failures from the start are thrown to the caller of ExecuteWizardAction. The
                // status handler and suspender are released before that.
                if (asyncCapture.HasException)
                {
                    CleanUp();
                }
                asyncCapture.TryThrow();

                // In continuous mode the stopwatch measures from the start of the capture, so
                // CaptureStatusChanged can subtract the capture time from the interval.
                if (captureWizardVM.RunContinuous)
                {
                    stopwatch.Start();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// If the capture size supported through the UI (as opposed to Remoting) will throw an exception if the capture
        /// configuration is not possible through the UI
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Captures greater than {0} are only supported through the remoting!
        /// </exception>
        private void AssertUICaptureLimits(IDataCaptureDevice parent)
        {
            // With global parameters only the global sample count is checked; otherwise every
            // channel whose active settings are enabled is checked, and one unsupported size is
            // enough to throw.
            bool shouldThrowUIExceedsError = false;

            //Is the global capture setting enabled
            if (parent.ChannelConfiguration.UseGlobalCaptureParameters)
            {
                // The sample count is cast to long for SampleData.IsSupportedSize, and any result
                // other than Success counts as unsupported.
                if (SampleData.IsSupportedSize((long)parent.GlobalCaptureSettings.SampleCount) != ValidationResult.Success)
                {
                    shouldThrowUIExceedsError = true;
                }
            }
            else
            {
                foreach (var ch in parent.Channels.Where(ch => ch.ActiveCaptureSettings.IsEnabled))
                {
                    if (SampleData.IsSupportedSize((long)ch.ActiveCaptureSettings.SampleCount) != ValidationResult.Success)
                    {
                        shouldThrowUIExceedsError = true;
                    }
                }
            }

            if (shouldThrowUIExceedsError)
            {
                // The message gives SampleData.RuntimeMaxSampleSetCount as the limit.
                throw new InvalidOperationException(string.Format("Captures greater than {0} are only supported through the remoting!", SampleData.RuntimeMaxSampleSetCount));
            }
        }

        /// <summary>
        /// Handles the CaptureStatusChanged event of the captureController control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DataCaptureEventArgs"/> instance containing the event data.</param>
        /// <exception cref="System.InvalidOperationException"></exception>
        /// <exception cref="System.TimeoutException"></exception>
        private void CaptureStatusChanged(object sender, DataCaptureEventArgs e)
        {
            lock (lockObj)
            {
                // Events with another tag, or arriving after Dispose has cleared the wizard, are
                // ignored; the tag comparison ignores case.
                if (!e.Tag.EqualsIgnoreCase(currentTag) || wizard == null)
                {
                    return;
                }

                // Events raised off the UI thread are posted to the application dispatcher and
                // handled again from the start there, where the timer, view model and stopwatch
                // are used.
                if(Application.Current.Dispatcher.Thread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action<object, DataCaptureEventArgs>(CaptureStatusChanged), sender, e);
                    return;
                }

                try
                {
                    if (e.UpdatedStatus == CaptureStatus.Completed)
                    {
                        // A continuous run that was stopped by the user or by the capture limit
                        // skips processing and falls through to the stop and cleanup steps below.
                        bool contCap = captureWizardVM.RunContinuous;

                        //If stopped by user, don't process data.
                        if (contCap && captureWizardVM.StopCapture)
                        {
                            // NOP 
                        }
                        else if (TryProcessCaptureData())
                        {
                            // On success a continuous run schedules the next capture and returns,
                            // which keeps the handler subscribed and polling suspended.
                            if (contCap)
                            {
                                var captureDevice = (IDataCaptureDevice)wizard.Device;
                                var elapsedMs = stopwatch.Elapsed.TotalMilliseconds;
                                // The remaining time is the interval minus the time since this
                                // capture started, e.g. an interval of 1000 ms after 320 ms
                                // elapsed leaves 680 ms.
                                var remaining = captureDevice.GlobalCaptureSettings.CaptureInterval - elapsedMs;
                                if (captureDevice.GlobalCaptureSettings.EnableContinuousCaptureLimit)
                                {
                                    // Reaching the limit resets the count and sets StopCapture, so
                                    // the next Completed event takes the stop branch above and
                                    // ends the run.
                                    if (++completedCaptureCount >= captureDevice.GlobalCaptureSettings.ContinuousCaptureLimit)
                                    {
                                        completedCaptureCount = 0;
                                        captureWizardVM.StopCapture = true;
                                    }
                                }

                                // A remaining time above 50 ms is waited out on the timer, rounded
                                // to whole milliseconds; otherwise the next capture starts at once
                                // on this thread.
                                if (remaining > 50)
                                {
                                    intervalTimer.Interval = TimeSpan.FromMilliseconds(Math.Round(remaining));
                                    intervalTimer.Start();
                                }
                                else
                                {
                                    // The lock is re-entrant on the same thread, so the tick
                                    // handler can be called directly while this lock is held.
                                    IntervalControlledCapture(null, null);
                                }
                                return;
                            }
                        }

                        // Reached when the capture is not continuous, when processing failed, or
                        // when a continuous run was stopped; a continuous run is also stopped on
                        // the controller before cleanup.
                        if (contCap)
                        {
                            captureWizardVM.StopCapture = true;
                            captureController.StopCapture(currentTag);
                        }

                        CleanUp();
                        // A stored pull error is thrown here and caught below, where it becomes a
                        // reported validation error.
                        TryThrowProcessingErrors();
                    }
                    else if (e.UpdatedStatus == CaptureStatus.Stopped)
                    {
                        // A stopped capture only releases resources; no data is pulled.
                        CleanUp();
                    }
                    else if (e.UpdatedStatus == CaptureStatus.Failed)
                    {
                        DeviceSequenceTransaction waitOnCapture;
                        // For a failed capture the wait sequence runs with a timeout of 100 and
                        // this run's tag, so any error it records is raised by TryThrow and
                        // reported by the catch blocks below.
                        if (wizard.Device.Sequences.TryGetSequence(StandardSequenceId.WaitForCaptureData, out waitOnCapture))
                        {
                            waitOnCapture.RunIfType<StandardWaitOnDataCaptureSequence>(w =>
                                {
                                    w.WaitTimeout = 100;
                                    w.Tag = currentTag;
                                });

                            TransactionManager.ExecuteTransaction(waitOnCapture);
                            waitOnCapture.TryThrow();
                        }
                        CleanUp();
                    }
                }
                catch (InvalidOperationException invException)
                {
                    // All three handlers log and report in the same way; only the message differs,
                    // and the last one uses the root exception message.
                    ReportError(invException, $"Invalid Operation Exception occurred during data capture: {invException.Message}");
                }
                catch (TimeoutException timeoutEx)
                {
                    ReportError(timeoutEx, $"Timeout Exception occurred during data capture: {timeoutEx.Message}");
                }
                catch (Exception ex)
                {
                    ReportError(ex, $"Exception occurred during data capture: {ex.RootExceptionMessage()}");
                }
            }
        }

        /// <summary>
        /// Intervals the controlled capture.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void IntervalControlledCapture(object sender, EventArgs args)
        {
            lock (lockObj)
            {
                // Restarting the stopwatch times the interval from the start of each new capture,
                // and stopping the timer makes every tick fire only once.
                stopwatch.Restart();
                intervalTimer.Stop();

                // A tick after Dispose finds no wizard and starts nothing.
                if (wizard == null)
                {
                    return;
                }

                if (wizard.Device.Sequences.TryGetSequence(StandardSequenceId.AsynchronousDataCapture, out asyncCapture))
                {
                    // GenerateTag returns the run's current tag here, because isFirstCapture is
                    // already false during a continuous run.
                    asyncCapture.RunIfType<StandardAsyncDataCaptureSequence>(s => s.Tag = GenerateTag());
                    TransactionManager.ExecuteTransaction(asyncCapture);

                    // Start failures are not thrown from a timer tick; reporting and cleanup are
                    // posted to the dispatcher and take the lock again when they run.
                    if (asyncCapture.HasException)
                    {
                        Action<Exception> handleError = ex =>
                        {
                            lock (lockObj)
                            {
                                ReportError(ex, ex.Message);
                                CleanUp();
                            }
                        };

                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, handleError, asyncCapture.ErrorCause);
                    }
                }
            }
        }

        /// <summary>
        /// Reports the error.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="msg">The MSG.</param>
        private void ReportError(Exception ex, string msg)
        {
            // Every error goes to the trace log; a validation error on the device is added only
            // while the wizard and the controller are still set.
            TraceLogger.WriteLine(msg + "\n\t" + ex.ToString());

            if (wizard == null || captureController == null)
            {
                return;
            }

            wizard.Validation.AddError(captureController.Parent, wizard.Title, ValidationMessageCode.Invalid, msg);
        }

        /// <summary>
        /// Cleans the up.
        /// </summary>
        private void CleanUp()
        {
            if (captureController != null)
            {
                // Unsubscribing stops further status events from this controller until
                // ExecuteWizardAction subscribes again.
                captureController.CaptureStatusChanged -= CaptureStatusChanged;
            }

            stopwatch.Stop();
            stopwatch.Reset();
            // Stops any pending interval tick, so no further capture is scheduled.
            intervalTimer.Stop();
            suspender.RunIfNotNull(s => s.Dispose());
            suspender = null;
            // FinishCapture is called on the view model only when it is set.
            captureWizardVM?.FinishCapture();
            // Resetting the first-capture flag and the count makes the next run generate a new
            // tag, wait on its first pull and decide the append mode again.
            isFirstCapture = true;
            completedCaptureCount = 0;
        }

        #endregion Private Methods
    }
}
