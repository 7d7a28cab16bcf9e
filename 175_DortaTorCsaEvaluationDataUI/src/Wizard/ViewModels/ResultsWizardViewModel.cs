using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Utility;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.Transactions;
using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.Loader;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Data.UI.Wizard.ViewModels
{
    /// <summary>
    /// ViewModel for the <see cref="ResultsWizard"/> object.
    /// </summary>
    /// <seealso cref="WizardViewModel" />
    public class ResultsWizardViewModel : WizardViewModel
    {
        #region Fields

        // Reference to our wizard class. This is what the ViewModel is for
        private readonly ResultsWizard wizard;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Reviewed, potentially used for dependency injection.")]
        private readonly IMessageBoxService messageBoxService;

        private bool isDisposed;

        /// <summary>
        /// Holds button labels from import, export and other wizard button clicks until they are
        /// dequeued.
        /// </summary>
        private readonly Queue<string> actionQueue = new Queue<string>();

        #endregion

        /// <summary>
        /// Gets a value indicating whether the graph is visible.
        /// </summary>
        public bool IsGraphVisible { get; private set; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultsWizardViewModel" /> class.
        /// </summary>
        /// <param name="parent">ViewModel representing the owner</param>
        /// <param name="device">Device the <see cref="ResultsWizard" /> is associated with</param>
        /// <param name="wizard">Wizard that the <see cref="ResultsWizardViewModel" /> refers to</param>
        /// <param name="messageBoxService">Service that determines how messages are displayed</param>
        /// <param name="fileDialogService">The file dialog service.</param>
        /// <param name="mediator"><see cref="EventMediator" /> to use with the <see cref="DeviceParameter" /></param>
        /// <param name="collection">Collection of <see cref="IDeviceParameter" /> to generate the <see cref="ResultsWizard" /> from</param>
        /// <param name="analysisId">Analysis id used for import/export menu item. Will only enable relevant id's based on exported analysisId</param>
        /// <exception cref="System.ArgumentNullException">parent</exception>
        public ResultsWizardViewModel(AnalysisViewModel parent, IDevice device, ResultsWizard wizard, IMessageBoxService messageBoxService, IFileDialogService fileDialogService, EventMediator mediator, IDeviceParameterCollection collection, string analysisId)
            : base(device, wizard, messageBoxService, mediator, false, collection)
        {
            parent.AssertNotNull(nameof(parent));
            device.AssertNotNull(nameof(device));
            wizard.AssertNotNull(nameof(wizard));
            mediator.AssertNotNull(nameof(mediator));
            // analysisId must be neither null nor empty. The message box and file dialog services
            // are stored without any check.
            analysisId.AssertNotNullOrEmpty(nameof(analysisId));

            Parent = parent;
            this.wizard = wizard;
            this.messageBoxService = messageBoxService;
            FileDialogService = fileDialogService;
            AnalysisId = analysisId;

            // Set up our wired commands
            ExportResultsButton = new WizardButtonViewModel(this, this.wizard.ExportResultsButton);
            ImportResultsButton = new WizardButtonViewModel(this, this.wizard.ImportResultsButton);
            ClearResultsButton = new WizardButtonViewModel(this, this.wizard.ClearResultsButton);
            NextResultsButton = new WizardButtonViewModel(this, this.wizard.NextResultsButton);
            PreviousResultsButton = new WizardButtonViewModel(this, this.wizard.PreviousResultsButton);

            Store = Parent.Analysis.Store;
            if (Store != null)
            {
                // A single mediator handler serves both store events. Dispose removes it by the
                // same HandleStoreChanged method and unsubscribes both events.
                var dataChangeHandler = Mediator.CreateHandler<DataChangeEventArgs>(HandleStoreChanged);
                Store.ActiveDataChanged += dataChangeHandler.CallBack;
                Store.HistoryChanged += dataChangeHandler.CallBack;
                // Sets the initial button state and graph visibility from the store's current
                // contents, because the events only report later changes.
                CheckHistoryButtonState();
                RefreshIsVisible();
            }
            else
            {
                // With no store there is no subscription, so these four buttons stay disabled for
                // the lifetime of the view model; import is left enabled.
                ExportResultsButton.IsEnabled = false;
                ClearResultsButton.IsEnabled = false;
                NextResultsButton.IsEnabled = false;
                PreviousResultsButton.IsEnabled = false;
            }

            WizardSecondaryActionButtons = new[] { PreviousResultsButton, NextResultsButton };
            WizardPrimaryActionButtons = new[] { ClearResultsButton, ImportResultsButton, ExportResultsButton };

            Parent.PropertyChanged += OnParentPropertyChanged;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultsWizardViewModel" /> class.
        /// </summary>
        /// <remarks>
        /// This version of the constructor uses the supplied <see cref="IDeviceParameterCollection" /> to generate the a <see cref="ResultsWizard" /> object.
        /// Only used in situation where there isn't a wizards.ace for this device.
        /// </remarks>
        /// <param name="parent">ViewModel representing the owner</param>
        /// <param name="device">Device the <see cref="ResultsWizard" /> is associated with</param>
        /// <param name="messageBoxService">Service that determines how messages are displayed</param>
        /// <param name="fileDialogService">The file dialog service.</param>
        /// <param name="mediator">Mediator service</param>
        /// <param name="collection">Collection of <see cref="IDeviceParameter" /> to generate the <see cref="ResultsWizard" /> from</param>
        /// <param name="analysisId">Analysis id used for import/export menu item. Will only enable relevant id's based on exported analysisId</param>
        /// <exception cref="System.ArgumentNullException">parent</exception>
        public ResultsWizardViewModel(AnalysisViewModel parent, IDevice device, IMessageBoxService messageBoxService, IFileDialogService fileDialogService, EventMediator mediator, IDeviceParameterCollection collection, string analysisId)
            : this(parent, device, GenerateResultsWizard(collection), messageBoxService, fileDialogService, mediator, collection, analysisId)
        {
        }

        /// <summary>
        /// Leaves Parent, Store, the buttons and the services null.
        /// </summary>
        internal ResultsWizardViewModel()
        {
        }

        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <value>The parent.</value>
        public AnalysisViewModel Parent { get; private set; }

        /// <summary>
        /// Gets the store.
        /// </summary>
        /// <value>The store.</value>
        public IDataStore Store { get; private set; }

        /// <summary>
        /// Gets the Analysis Id
        /// </summary>
        public string AnalysisId { get; }

        /// <summary>
        /// Gets the export results button.
        /// </summary>
        public WizardButtonViewModel ExportResultsButton { get; }

        /// <summary>
        /// Gets the clear results button.
        /// </summary>
        public WizardButtonViewModel ClearResultsButton { get; }

        /// <summary>
        /// Gets the next results button.
        /// </summary>
        public WizardButtonViewModel NextResultsButton { get; }

        /// <summary>
        /// Gets the previous results button.
        /// </summary>
        public WizardButtonViewModel PreviousResultsButton { get; }

        /// <summary>
        /// Gets the import results button.
        /// </summary>
        /// <value>The import results button.</value>
        public WizardButtonViewModel ImportResultsButton { get; }

        /// <summary>
        /// Gets the file dialog service.
        /// </summary>
        public IFileDialogService FileDialogService { get; }

        /// <summary>
        /// Returns labels in click order. Queue.Dequeue throws InvalidOperationException when
        /// nothing is queued.
        /// </summary>
        internal string GetQueuedAction()
        {
            return actionQueue.Dequeue();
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
            // Navigation is delegated to the parent by the command names "Next" and "Previous";
            // this view model does not change ActiveData itself.
            if (Equals(button, NextResultsButton))
            {
                Parent.DoProcessButtonClick("Next");
            }
            else if (Equals(button, PreviousResultsButton))
            {
                Parent.DoProcessButtonClick("Previous");
            }
            else if (Equals(button, ClearResultsButton))
            {
                // Do a clear transaction on the data store associated with our current
                // DataSet.
                var transaction = TransactionManager.TransactionBroker.Create<ClearStoreTransaction>();
                // The context is null when Store is null or does not implement IObjectNode.
                transaction.Context = Store as IObjectNode;
                TransactionManager.ExecuteTransaction(transaction);
                // The steps are cleared only if TryThrow returns without throwing.
                transaction.TryThrow();

                // Clear all widgets
                Steps.ForEach(s => s.ClearStep());
            }
            else
            {
                // Import, export and any other wizard button reach this branch. Without a submit
                // action nothing is queued and the click fails.
                if (!HasSubmitAction)
                {
                    throw new InvalidOperationException("Wizard has no submit action to invoke");
                }

                // The clicked button's label is queued before the controller runs, so the
                // requested action can be read back through GetQueuedAction.
                actionQueue.Enqueue(button.Label);
                Controller.ExecuteWizardAction(this);
            }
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
                    // The handler is removed before the finally block nulls Store, since Store is
                    // needed to unsubscribe.
                    if (Store != null)
                    {
                        var dataChangeHandler = Mediator.RemoveHandler<DataChangeEventArgs>(HandleStoreChanged);
                        Store.ActiveDataChanged -= dataChangeHandler.CallBack;
                        Store.HistoryChanged -= dataChangeHandler.CallBack;
                    }

                    ClearResultsButton?.Dispose();
                    ExportResultsButton?.Dispose();
                    ImportResultsButton?.Dispose();
                    NextResultsButton?.Dispose();
                    PreviousResultsButton?.Dispose();

                    // Unsubscribing lets the parent drop its reference to this view model.
                    if (Parent != null)
                    {
                        Parent.PropertyChanged -= OnParentPropertyChanged;
                    }
                }
                finally
                {
                    Parent = null;
                    Store = null;
                    isDisposed = true;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the default wizard controller.
        /// </summary>
        /// <returns>An instance of a default wizard controller.</returns>
        protected override IWizardController CreateDefaultWizardController()
        {
            return new ResultsWizardController();
        }

        private static ResultsWizard GenerateResultsWizard(IDeviceParameterCollection collection)
        {
            var parameters = new List<WizardStepParameter>();
            var steps = new List<WizardStep>();

            if (collection.Any())
            {
                foreach (var param in collection)
                {
                    // Ids containing "date" or "time" are left out of the Results step and passed
                    // to TryAddDateTimeStep instead. When a UniqueId repeats, only its first
                    // parameter is kept.
                    if (!IsDateTimeResult(param) && !parameters.Any(p => p.Id == param.UniqueId))
                    {
                        parameters.Add(new WizardStepParameter(param.UniqueId, -1, true, true, null, null, param.Widget.ToString(), "3"));
                    }
                }

                var step = new WizardStep("Results",
                    StepExpandedPreference.IsExpanded, null, parameters.ToArray());
                steps.Add(step);

                var results = new ResultsWizard(
                    "default-results",
                    "Results",
                    300,
                    WizardNavigationSequence.ReadThenClick,
                    steps.ToArray());

                results.TryAddDateTimeStep(collection);

                return results;
            }

            // An empty collection gives a wizard with no steps at all, not even the date/time
            // step.
            return new ResultsWizard("default-results",
                "Results",
                300,
                WizardNavigationSequence.ReadThenClick);
        }

        private static bool IsDateTimeResult(IDeviceParameter parameter)
        {
            return parameter.UniqueId.Contains("date", true) ||
                   parameter.UniqueId.Contains("time", true);
        }

        private void CheckHistoryButtonState()
        {
            if (Store == null)
            {
                return;
            }

            // An empty history disables the export, clear and navigation buttons. The import
            // button is never touched here, so importing stays possible with no data.
            if (Store.History.Count() <= 0)
            {
                ExportResultsButton.IsEnabled = false;
                ClearResultsButton.IsEnabled = false;
                PreviousResultsButton.IsEnabled = false;
                NextResultsButton.IsEnabled = false;
                return;
            }

            ExportResultsButton.IsEnabled = true;
            ClearResultsButton.IsEnabled = true;
            // Previous is enabled when some item follows ActiveData in History, and Next when some
            // item precedes it, with items compared by !=. For History [A, B, C] with B active,
            // both are enabled. With A active only Previous is enabled, and with C active only
            // Next. If ActiveData is not in History, only Next is enabled.
            PreviousResultsButton.IsEnabled = Store.History.SkipWhile(item => item != Store.ActiveData).Any(item => item != Store.ActiveData);
            NextResultsButton.IsEnabled = Store.History.TakeWhile(item => item != Store.ActiveData).Any();
        }

        /// <summary>
        /// Handles the history changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="DataChangeEventArgs"/> instance containing the event data.</param>
        private void HandleStoreChanged(object sender, DataChangeEventArgs args)
        {
            CheckHistoryButtonState();
            RefreshIsVisible();
        }

        /// <summary>
        /// Called when a property on the parent changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnParentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of SelectedView affects graph visibility; other parent properties are
            // ignored.
            if (sender is AnalysisViewModel && e.PropertyName == nameof(AnalysisViewModel.SelectedView))
            {
                RefreshIsVisible();
            }
        }

        private void RefreshIsVisible()
        {
            // The graph counts as visible unless the selected view explicitly reports false. A
            // missing parent or selected view also counts as visible.
            IsGraphVisible = Parent?.SelectedView?.IsGraphVisible != false;
            OnPropertyChanged(nameof(IsGraphVisible));
        }
    }
}
