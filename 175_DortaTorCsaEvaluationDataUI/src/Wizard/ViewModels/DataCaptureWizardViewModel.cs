using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Timers;
using System.Windows;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Capture.Wizard;
using DortaTor.Csa.Evaluation.Data.Analysis.Utility;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.UI.Services;
using Action = System.Action;
using MessageBoxButton = DortaTor.Csa.Dialogs.MessageBoxButton;

namespace DortaTor.Csa.Evaluation.Data.UI.Wizard.ViewModels
{
    /// <summary>
    /// ViewModel for the <see cref="DataCaptureWizard"/> object.
    /// </summary>
    /// <seealso cref="WizardViewModel" />
    /// <seealso cref="IDataCaptureWizardViewModel" />
    public class DataCaptureWizardViewModel : WizardViewModel, IDataCaptureWizardViewModel
    {
        #region Fields

        // Reference to our wizard class. This is what the ViewModel is for
        private readonly DataCaptureWizard wizard;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Reviewed, potentially used for dependency injection.")]
        private readonly IMessageBoxService messageBoxService;

        // Flags track at what time during a bit we stop.
        private bool stopCapture;
        private bool runContinuous;

        // Cursors for the waiting state post run
        private WaitCursor waiter;

        /// <summary>
        /// Set through UpdateCancelAction and cleared by FinishCapture and Dispose.
        /// </summary>
        private Action cancelAction;

        /// <summary>
        /// True from the moment the stop timer is armed until its tick runs the cancel or
        /// FinishCapture resets it.
        /// </summary>
        private bool isCancelling;

        private Timer captureStoppingTimer;

        private bool isDefaultCaptureWizard;
        private bool isCaptureInProgress;

        private bool isDisposed;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCaptureWizardViewModel"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="device">The device.</param>
        /// <param name="store">The store.</param>
        /// <param name="wizard">The wizard.</param>
        /// <param name="messageBoxService">Service that determines how messages are displayed</param>
        /// <param name="mediator"><see cref="EventMediator" /> to use with the <see cref="DeviceParameter" /></param>
        /// <exception cref="System.ArgumentNullException">
        /// device
        /// or
        /// store
        /// or
        /// wizard
        /// or
        /// mediator
        /// </exception>
        public DataCaptureWizardViewModel(AnalysisViewModel parent, IDevice device, IDataStore store, DataCaptureWizard wizard, IMessageBoxService messageBoxService, EventMediator mediator)
            : base(device, wizard, messageBoxService, mediator)
        {
            device.AssertNotNull(nameof(device));
            store.AssertNotNull(nameof(store));
            wizard.AssertNotNull(nameof(wizard));
            mediator.AssertNotNull(nameof(mediator));
            // A message box service is required only outside popups.
            if (!IsPopup)
            {
                messageBoxService.AssertNotNull(nameof(messageBoxService));
            }

            Store = store;
            Parent = parent;

            // Store away a reference to our wizard
            this.wizard = wizard;

            this.messageBoxService = messageBoxService;

            // Set up our wired commands
            RunOnceButton = new WizardButtonViewModel(this, this.wizard.RunOnceButton)
            {
                Label = wizard.RunOnceDefaultLabel,
                DefaultLabel = wizard.RunOnceDefaultLabel,
                IsVisible = !IsPopup && Parent.SelectedView?.IsAppendModeEnabled != true && this.wizard.ShowRunOnceButton
            };
            ContinuousRunButton = new WizardButtonViewModel(this, this.wizard.ContinuousRunButton)
            {
                Label = wizard.RunContinuousDefaultLabel,
                DefaultLabel = wizard.RunContinuousDefaultLabel,
                IsVisible = !IsPopup && wizard.ShowRunContinuousButton
            };

            // Set the primary commands for the disptaly
            WizardPrimaryActionButtons = new [] { RunOnceButton, ContinuousRunButton };

            // Set the secondary commands for the display
            WizardSecondaryActionButtons = new []{ ApplyDefaultsButton };

            // List to our wizard's property changes
            this.wizard.PropertyChanged += WizardPropertyChanged;
        }

        /// <summary>
        /// Leaves the wizard, buttons, Parent and Store null.
        /// </summary>
        internal DataCaptureWizardViewModel()
        {
        }

        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <value>The parent.</value>
        public AnalysisViewModel Parent { get; private set; }

        /// <summary>
        /// Gets or sets the value indiciating whether the view model represents the default device's Capture workspace.
        /// </summary>
        /// <value>
        /// <c>True</c> if view model represents the default Capture workspace, otherwise <c>false</c>.
        /// </value>
        public bool IsDefaultCaptureWizard
        {
            get { return isDefaultCaptureWizard; }
            set
            {
                if (isDefaultCaptureWizard != value)
                {
                    isDefaultCaptureWizard = value;
                    OnPropertyChanged(nameof(IsDefaultCaptureWizard));
                }
            }
        }

        /// <summary>
        /// Gets the run once button.
        /// </summary>
        /// <value>The run once button.</value>
        public WizardButtonViewModel RunOnceButton { get; private set; }

        /// <summary>
        /// Gets the continuous run button.
        /// </summary>
        /// <value>The run continuous button.</value>
        public WizardButtonViewModel ContinuousRunButton { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the capture should stop.
        /// </summary>
        public bool StopCapture
        {
            get
            {
                return stopCapture;
            }
            set
            {
                // Raises PropertyChanged on every set, even when the value is unchanged.
                stopCapture = value;
                OnPropertyChanged(nameof(StopCapture));
            }
        }

        /// <summary>
        /// A flag that sets this wizard to run until a stop bit is placed
        /// </summary>
        public bool RunContinuous
        {
            get
            {
                return runContinuous;
            }
            set
            {
                runContinuous = value;
                OnPropertyChanged(nameof(RunContinuous));
            }
        }

        public IDataStore Store { get; protected set; }

        /// <summary>
        /// Gets or sets a value indiciating whether a data capture is in progress.
        /// </summary>
        /// <value><c>True</c> if a data capture is in progress, otherwise <c>false</c>.</value>
        public bool IsCaptureInProgress 
        {
            get { return isCaptureInProgress; }
            set
            {
                if (isCaptureInProgress != value)
                {
                    isCaptureInProgress = value;
                    OnPropertyChanged(nameof(IsCaptureInProgress));

                    // Parent is null after Dispose and with the internal constructor, so the value
                    // is mirrored only when a parent exists.
                    if (Parent != null)
                    {
                        Parent.IsCaptureInProgress = isCaptureInProgress;
                    }
                }
            }
        }

        /// <summary>
        /// Seals out the capture.
        /// </summary>
        public void FinishCapture()
        {
            // Returns every run flag and both buttons to their idle state. IsCaptureInProgress is
            // cleared last, so Parent is told only after the buttons are restored.
            waiter?.Dispose();
            waiter = null;
            RunContinuous = false;
            StopCapture = false;
            cancelAction = null;
            isCancelling = false;

            ContinuousRunButton.Label = ContinuousRunButton.DefaultLabel;
            ContinuousRunButton.ImageSource = "e103";
            ContinuousRunButton.IsEnabled = true;

            RunOnceButton.Label = RunOnceButton.DefaultLabel;
            RunOnceButton.ImageSource = "e200";
            RunOnceButton.IsEnabled = true;

            IsCaptureInProgress = false;
        }

        /// <summary>
        /// Updates the cancel action.
        /// </summary>
        /// <param name="cancel">The cancel.</param>
        public void UpdateCancelAction(Action cancel)
        {
            cancelAction = cancel;
        }

        /// <summary>
        /// Performs the click of an action button
        /// </summary>
        /// <param name="button">Button that was clicked</param>
        /// <remarks>
        /// The button that was clicked has already had its <see cref="WizardAction" /> called, and the parameter values
        /// have been updated on the device if appropriate. The parent has also raised the <see cref="WizardViewModel.SubmitEvent" />
        /// if the wizard </remarks>
        /// <exception cref="System.ArgumentNullException"><paramref name="button" /> must be a valid instance</exception>
        /// <exception cref="System.InvalidOperationException">Error during click</exception>
        protected override void DoProcessButtonClick(WizardButtonViewModel button)
        {
            // With no capture hardware, every click is answered only by resetting both labels and
            // showing the message. This includes stop clicks, so run state, StopCapture and
            // cancelAction are left untouched.
            if (!Parent.CanCapture)
            {
                ContinuousRunButton.Label = ContinuousRunButton.DefaultLabel;
                RunOnceButton.Label = RunOnceButton.DefaultLabel;
                messageBoxService.Show("ACE currently requires Hardware for Data Capture!", "Data Capture Unavailable", MessageBoxButton.OK);
            }
            else if (!IsCaptureInProgress && (Equals(button, RunOnceButton) || Equals(button, ContinuousRunButton)))
            {
                // Queue up submit event.
                IsCaptureInProgress = true;
                // During a continuous run only the continuous button stays enabled, so it can
                // serve as the stop button. During a single run only the run-once button stays
                // enabled.
                RunContinuous = Equals(button, ContinuousRunButton);
                RunOnceButton.IsEnabled = !RunContinuous;
                ContinuousRunButton.IsEnabled = RunContinuous;
                // If the deferred parameters cannot be committed, the run is rolled back to idle
                // before any wait cursor or submit action is started.
                if (!CommitDeferredParameters())
                {
                    FinishCapture();
                    return;
                }

                try
                {
                    // The wait cursor outlives this method and is released only by FinishCapture
                    // or Dispose.
                    waiter = new WaitCursor(true);

                    RunSubmitAction();

                    // The stop branch cancels only through cancelAction. When RunSubmitAction has
                    // not registered one by this point, the run-once button is disabled.
                    if (cancelAction == null)
                    {
                        RunOnceButton.IsEnabled = false;
                    }

                    button.Label = button.AfterClickLabel;
                    button.ImageSource = "e202";
                }
                catch (Exception ex)
                {
                    // Idle state and both buttons are restored before rethrowing, so a failed
                    // start never leaves the view stuck in a run.
                    FinishCapture();
                    throw new InvalidOperationException("Error starting capture:\r\n" + ex.RootExceptionMessage(), ex);
                }
            }
            else
            {
                // Reached for any click while a run is in progress, and for clicks on buttons
                // other than the two run buttons while idle. It always raises StopCapture and
                // disables the clicked button, even when no cancel action is registered.
                StopCapture = true;
                button.Label = "Stopping...";
                button.IsEnabled = false;

                if (cancelAction != null)
                {
                    // In continuous mode the first stop click does not cancel at once. It sets
                    // isCancelling and arms a one-shot one-second timer whose tick runs
                    // cancelAction. A stop in single-run mode, or a second stop click while
                    // isCancelling is still true, calls cancelAction directly.
                    if (RunContinuous && !isCancelling)
                    {
                        isCancelling = true;
                        // AutoReset false makes the timer fire once, so the cancel runs at most
                        // once per armed stop.
                        captureStoppingTimer?.Dispose();
                        captureStoppingTimer = new Timer { Interval = 1000, AutoReset = false };
                        captureStoppingTimer.Elapsed += OnTimerElapsed;
                        captureStoppingTimer.Enabled = true;
                    }
                    else
                    {
                        cancelAction();
                    }
                }
            }
        }

        // Creates the default wizard controller
        protected override IWizardController CreateDefaultWizardController()
        {
            return new DataCaptureWizardController();
        }

        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                try
                {
                    // Disposal signals a stop and runs any registered cancel before the buttons
                    // are released. The timer handler is detached so that a tick still pending
                    // cannot invoke the cancel.
                    StopCapture = true;
                    cancelAction?.Invoke();
                    ContinuousRunButton?.Dispose();
                    RunOnceButton?.Dispose();

                    if (captureStoppingTimer != null)
                    {
                        captureStoppingTimer.Elapsed -= OnTimerElapsed;
                        captureStoppingTimer.Dispose();
                    }
                }
                finally
                {
                    // This runs in finally so the wizard subscription is dropped even if a cancel
                    // or button disposal throws. Otherwise the wizard would keep this view model
                    // referenced.
                    if (wizard != null)
                    {
                        wizard.PropertyChanged -= WizardPropertyChanged;
                    }
                    waiter?.Dispose();
                    waiter = null;
                    ContinuousRunButton = null;
                    RunOnceButton = null;
                    Parent = null;
                    Store = null;
                    cancelAction = null;
                    isCancelling = false;
                    isDisposed = true;
                }
            }

            base.Dispose(disposing);
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the cancel is posted
            // back to the UI dispatcher. The isCancelling and null checks make the tick do nothing
            // if FinishCapture has already reset both before it runs.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (isCancelling && cancelAction != null)
                {
                    cancelAction.Invoke();
                    isCancelling = false;
                }
            }));
        }

        // Respond to property change on our Wizard
        private void WizardPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(wizard.ShowRunOnceButton):
                    // This repeats the constructor's rule: the run-once button is hidden in popups
                    // and when the selected view has append mode enabled.
                    RunOnceButton.IsVisible = !IsPopup && Parent.SelectedView?.IsAppendModeEnabled != true && wizard.ShowRunOnceButton;
                    break;
                case nameof(wizard.ShowRunContinuousButton):
                    ContinuousRunButton.IsVisible = !IsPopup && wizard.ShowRunContinuousButton;
                    break;
                case nameof(wizard.RunOnceDefaultLabel):
                    RunOnceButton.DefaultLabel = wizard.RunOnceDefaultLabel;
                    break;
                case nameof(wizard.RunContinuousDefaultLabel):
                    ContinuousRunButton.DefaultLabel = wizard.RunContinuousDefaultLabel;
                    break;
                default:
                    break;
            }
        }
    }
}
