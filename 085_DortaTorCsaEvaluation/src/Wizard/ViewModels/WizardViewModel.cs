/*
 * Presents a Wizard definition for one device as a step-by-step data entry panel, with a summary
 * view and a submit action. The constructor wraps the wizard's controller in a
 * WizardControllerAccessProxy unless the controller opts out. It also builds one
 * WizardStepViewModel per defined step, creates the fixed navigation and action buttons, and
 * resolves a submit sequence from the device when the submit button names one; a failure at any
 * point is recorded as a load error instead of being thrown. Button clicks go through
 * ProcessButtonClick, which lets the controller's click processor go first and then moves
 * CurrentStepIndex, switches DisplayMode, or commits deferred parameter writes and runs
 * RunSubmitAction. Width, IsExpanded, IsWizardCollapsed and DisplayMode share the width and
 * preCollapseWidth fields and set one another, so the order in which they are assigned matters.
 * EnableDisableButtons recomputes button state whenever steps, parameters or validation messages
 * change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Wizard.ViewModels
{
    /// <summary>
    /// Also serves as the IEventMediatorProvider for its parameter view models:
    /// GetParameterViewModel passes Mediator to every view model it creates.
    /// </summary>
    public class WizardViewModel : ViewModelBase, IEventMediatorProvider
    {
        /// <summary>
        /// Width applied when IsWizardCollapsed becomes true.
        /// </summary>
        private const int CollapsedWidth = 50;
        /// <summary>
        /// Lower bound for the expanded width; a wizard defining a narrower Width is widened to
        /// this value.
        /// </summary>
        private const int ExpandedWidth = 300;
        /// <summary>
        /// Width restored when IsWizardCollapsed goes back to false, fixed once in the constructor.
        /// </summary>
        private readonly int expandedWidth;
        /// <summary>
        /// Visibility chosen at construction from the Init or Popup flags of the wizard;
        /// DisplayMode reapplies it to the submit button when it leaves summary-only mode.
        /// </summary>
        private bool summaryButtonIsVisible;
        private bool submitButtonIsVisible;

        private Wizard wizard;
        private WizardStepViewModel currentStep;
        private List<WizardStepViewModel> steps = new List<WizardStepViewModel>();
        private bool isExpanded;
        private Action submitAction;
        private IDeviceParameterCollection collection;
        private Dictionary<IDeviceParameter, DeviceParameterViewModel> parameterViewModels = new Dictionary<IDeviceParameter, DeviceParameterViewModel>();
        private IEnumerable<WizardButtonViewModel> wizardPrimaryActionButtons;
        private IEnumerable<WizardButtonViewModel> wizardSecondaryActionButtons;
        private IEnumerable<WizardButtonViewModel> wizardSummaryActionButtons;
        private bool isEnabled = true;
        private bool isWizardCollapsed;
        private bool isWizardHidden;
        /// <summary>
        /// NaN means no explicit width, so the Width getter falls back to the wizard definition's
        /// Width.
        /// </summary>
        private double width = Double.NaN;
        /// <summary>
        /// Width saved by IsExpanded when it collapses, and put back when it expands again.
        /// </summary>
        private double preCollapseWidth = Double.NaN;
        private bool showWizardExpander;
        /// <summary>
        /// Starts as Unknown so that the constructor's first assignment of DataEntry differs from
        /// it and runs the whole DisplayMode setter.
        /// </summary>
        private DisplayModeEnum displayMode = DisplayModeEnum.Unknown;
        private bool isDisposed;

        public WizardViewModel()
        {
        }

        /// <summary>
        /// Full constructor; the shorter overloads chain here. A popup wizard may pass a null
        /// message box service, but a non-popup one must not.
        /// </summary>
        public WizardViewModel(
            IDevice device,
            Wizard wizard, 
            IMessageBoxService messageBoxService,
            EventMediator mediator, 
            bool isPopup,
            IDeviceParameterCollection collection)
        {
            // These assertions run before the try block, so a missing device, wizard or mediator
            // throws to the caller instead of being recorded as a load error.
            device.AssertNotNull(nameof(device));
            wizard.AssertNotNull(nameof(wizard));
            mediator.AssertNotNull(nameof(mediator));
            Mediator = mediator;

            IsPopup = isPopup;
            
            ShowWizardExpander = true;
            if (!IsPopup)
            {
                messageBoxService.AssertNotNull(nameof(messageBoxService));
            }

            // Every later failure, including the NotSupportedException and ArgumentException
            // thrown below, is caught at the end of the constructor and turned into a validation
            // message plus HasLoadErrors, leaving a partly built instance.
            try
            {
                // Assigning the property also asks each step to reload from the collection, but
                // the step list is still empty at this point.
                DeviceParameterCollection = collection;
                Device = device;
                this.wizard = wizard;
                // Example: a wizard Width of 200 gives 300, and a Width of 450 stays 450.
                expandedWidth = (this.wizard.Width < ExpandedWidth) ? ExpandedWidth : this.wizard.Width;
                // Traced with a wizard Width of 200: width is NaN and isExpanded is false, so the
                // Width setter stores 300 and sets IsExpanded true. That setter restores the NaN
                // preCollapseWidth, and the Width setter then writes 300 back. With a wizard Width
                // of 450 the getter already returns 450, so the setter returns at once and width
                // stays NaN.
                Width = expandedWidth;
                IsWizardHidden = false;
                if (this.wizard.Controller == null)
                {
                    this.wizard.Controller = CreateDefaultWizardController();
                }
                // A controller that does not implement INonProxiedWizardController is wrapped in a
                // WizardControllerAccessProxy bound to the device, unless it is already such a
                // proxy.
                if (!(this.wizard.Controller is INonProxiedWizardController))
                {
                    var proxy = this.wizard.Controller as WizardControllerAccessProxy;
                    if (proxy == null)
                    {
                        proxy = new WizardControllerAccessProxy(this.wizard.Controller ?? CreateDefaultWizardController(), Device);
                        this.wizard.Controller = proxy;
                    }
                }
                // Null when the controller does not implement IWizardClickProcessor;
                // ProcessButtonClick then handles every click itself.
                ClickProcessor = this.wizard.Controller as IWizardClickProcessor;

                MessageBox = messageBoxService;

                if (Device.DeviceBlock != null)
                {
                    // The trailing space separates the component from the title appended below,
                    // e.g. "Pump " + "Setup" gives "Pump Setup". Without a device block
                    // DisplayName stays null, and appending gives just the title.
                    DisplayName = $"{Device.DeviceBlock.Component} ";
                }

                var wizardSubmitButton = this.wizard.SubmitButton;
                // A submit button with no image gets UseGlyph and a fixed ImageSource instead.
                if (wizardSubmitButton.ImageSource == null)
                {
                    wizardSubmitButton.UseGlyph = true;
                    wizardSubmitButton.ImageSource = "e11A";
                }

                // A popup wizard takes its submit and summary visibility from the ShowPopup flags;
                // every other wizard uses the ShowInit flags.
                submitButtonIsVisible = !IsPopup ? this.wizard.ShowInitSubmitButton : this.wizard.ShowPopupSubmitButton;
                summaryButtonIsVisible = !IsPopup ? this.wizard.ShowInitSummaryButton : this.wizard.ShowPopupSummaryButton;

                DisplayName += Title;

                // Every button is bound to this view model so its clicks come back to
                // ProcessButtonClick. Clear and Modify start hidden, and Modify is shown only in
                // SummaryOnly mode.
                ClearButton = new WizardButtonViewModel(this, new WizardButton("Clear All Inputs", "e10C")) { IsVisible = false, UseGlyph = true };
                ApplyDefaultsButton = new WizardButtonViewModel(this, new WizardButton("Restore Software Defaults", "e102")) { UseGlyph = true };
                SummaryButton = new WizardButtonViewModel(this, new WizardButton("Summary", "e908")) { IsVisible = summaryButtonIsVisible, UseGlyph = true };
                SubmitButton = new WizardButtonViewModel(this, wizardSubmitButton) { IsVisible = submitButtonIsVisible, UseGlyph = true };
                PreviousButton = new WizardButtonViewModel(this, new WizardButton("Previous", "e00B")) { UseGlyph = true };
                NextButton = new WizardButtonViewModel(this, new WizardButton("Next", "e009")) { UseGlyph = true };
                CancelSummaryButton = new WizardButtonViewModel(this, new WizardButton("Cancel", "e115")) { UseGlyph = true };
                ModifyButton = new WizardButtonViewModel(this, new WizardButton("Modify", "e10B")) { IsVisible = false, UseGlyph = true };
                // The explicit cast throws InvalidCastException for a device that is not an
                // IObjectNode; the null-conditional only guards a null device. Dispose closes the
                // validation provider registered under this path.
                ValidationPath = ((IObjectNode)device)?.GetPath();

                steps.AddRange(this.wizard.Steps.Select(s => new WizardStepViewModel(this, s)));

                // The controller supplies each step's custom control, so it must already be set
                // (or proxied) before the steps are built.
                steps.ForEach(s => s.CustomControl = wizard.Controller.StepControl(s));
                steps.ForEach(s => s.PropertyChanged += OnStepPropertyChanged);

                // Outside a popup, parameter reads and writes are held back until
                // CommitDeferredParameters. Each parameter's change notification refreshes the
                // buttons.
                steps.SelectMany(s => s.Parameters).ForEach(p =>
                {
                    p.ParameterViewModel.DeferredRead = !IsPopup;
                    p.ParameterViewModel.DeferredWrite = !IsPopup;
                    p.PropertyChanged += StepParameterOnPropertyChanged;
                });

                IsDeferred = !IsPopup;

                // Both start hidden; EnableDisableButtons at the end of the constructor shows them
                // for Ordered navigation only.
                PreviousButton.IsVisible = NextButton.IsVisible = false;

                // When the submit button names an action sequence, it must exist on the device;
                // the sequence is looked up once and captured by the submit closure.
                if (!string.IsNullOrEmpty(SubmitButton.ActionSequenceName))
                {
                    DeviceSequenceTransaction sequence;
                    var name = SubmitButton.ActionSequenceName;
                    if (this.Device.Sequences == null || !this.Device.Sequences.TryGetSequence(name, out sequence))
                    {
                        throw new ArgumentException("Sequence {0} not found for submit button action".FormatCurrent(name));
                    }

                    // Runs the captured sequence through TransactionManager, then calls its
                    // TryThrow, so whatever that raises surfaces through RunSubmitAction.
                    submitAction = () =>
                    {
                        TransactionManager.ExecuteTransaction(sequence);
                        sequence.TryThrow();
                    };
                }

                // A non-popup wizard must be able to submit, either through a named sequence or
                // through a controller other than DefaultWizardController.
                if (!IsPopup && !HasSubmitAction)
                {
                    throw new NotSupportedException(
                        "A wizard without a ControllerTypeName or SubmitButton.ActionSequenceName cannot be executed");
                }

                // Only plain wizards get the default button groups and controller initialization
                // here; for a CustomizableWizard or an EditableWizardViewModel, the three button
                // collections stay null at this point.
                if (!(wizard is CustomizableWizard) && !(this is EditableWizardViewModel))
                {
                    WizardSummaryActionButtons = new[] { CancelSummaryButton, SubmitButton, ModifyButton };
                    WizardPrimaryActionButtons = new[] { SummaryButton, SubmitButton };
                    WizardSecondaryActionButtons = new[] { ClearButton, ApplyDefaultsButton };
                    this.wizard.Controller.Initialize(this);
                }

                // Must come after the buttons exist, because DisplayMode and EnableDisableButtons
                // set properties on them.
                IsExpanded = true;
                DisplayMode = DisplayModeEnum.DataEntry;
                // In Ordered navigation the first step is selected. Otherwise the current index
                // (-1, since no step is current yet) is reassigned, which the CurrentStepIndex
                // setter ignores, so no step is selected.
                CurrentStepIndex = NavigationSequence == WizardNavigationSequence.Ordered ? 0 : CurrentStepIndex;
                ((System.Collections.Specialized.INotifyCollectionChanged)Validation.ValidationMessages).CollectionChanged += OnValidationMessagesChanged;
                EnableDisableButtons();
            }
            catch (Exception error)
            {
#pragma warning disable CSE0003 // Use expression-bodied members
                // Records the failure under the device's plugin id with the DisplayName built so
                // far, then marks the instance as failed to load.
                LoadPluginValidationProvider.AddMessage(Device.GetPluginId(), ValidationMessageType.Error, ValidationMessageCode.WizardLoad, "Error loading wizard " + DisplayName, error);
#pragma warning restore CSE0003 // Use expression-bodied members
                HasLoadErrors = true;
            }
        }

        /// <summary>
        /// Passes no parameter collection.
        /// </summary>
        public WizardViewModel(
            IDevice device,
            Wizard wizard, 
            IMessageBoxService messageBoxService,
            EventMediator mediator,
            bool isPopup)
            : this(device, wizard, messageBoxService, mediator, isPopup, null)
        {
        }

        /// <summary>
        /// Non-popup overload; a message box service is required.
        /// </summary>
        public WizardViewModel(
            IDevice device,
            Wizard wizard,
            IMessageBoxService messageBoxService,
            EventMediator mediator)
            : this(device, wizard, messageBoxService, mediator, false)
        {
        }

        /// <summary>
        /// Popup overload; no message box service is needed, so null is passed.
        /// </summary>
        public WizardViewModel(
            IDevice device,
            Wizard wizard,
            EventMediator mediator)
            : this(device, wizard, null, mediator, true)
        {
        }

        /// <summary>
        /// Fires when the wizard definition is updated for Edit wizards
        /// </summary>
        public event EventHandler WizardUpdated;

        /// <summary>
        /// Gets or sets the <see cref="Wizard"/>
        /// </summary>
        public Wizard Wizard
        {
            get => wizard;

            set
            {
                // Replaces the definition without rebuilding the steps; only dependent
                // notifications and submit/summary visibility are refreshed.
                wizard = value;
                OnPropertyChanged(nameof(Wizard));
                OnPropertyChanged(nameof(EnabledSteps));
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(Width));
                UpdateSubmitSummaryButtonVisibility();
            }
        }

        /// <summary>
        /// Gets or sets the collection in which to get the inital values from
        /// </summary>
        public IDeviceParameterCollection DeviceParameterCollection
        {
            get => collection;

            set
            {
                collection = value;
                // Each existing step reloads its parameter values from the new collection; Steps
                // is a snapshot copy, so steps added later do not reload here.
                Steps?.ForEach(step => step?.LoadParametersFromCollection());
                OnPropertyChanged(nameof(DeviceParameterCollection));
            }
        }

        /// <summary>
        /// Gets the wizards name/title
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// True if load errors occured creating this wizard.
        /// Primarily used for InitWizard instances.
        /// </summary>
        public bool HasLoadErrors { get; private set; }

        /// <summary>
        /// True if thes wizard is a popup wizard.
        /// </summary>
        public bool IsPopup { get; private set; }

        /// <summary>
        /// True if the wizard has a valid Submit properly executable
        /// </summary>
        public bool HasSubmitAction =>
            ((submitAction != null) || !(wizard.Controller is DefaultWizardController));

        /// <summary>
        /// Gets or sets the state for data entry only versus showing steps or summary parameters 
        /// </summary>
        public bool IsDataEntryMode => displayMode == DisplayModeEnum.DataEntry;

        /// <summary>
        /// Gets or sets the state for showing step or summary data versus data entry 
        /// </summary>
        public bool IsSummaryMode =>
            (displayMode == DisplayModeEnum.Summary) || (displayMode == DisplayModeEnum.SummaryOnly);

        /// <summary>
        /// Gets or sets the state for showing prompts versus summary
        /// </summary>
        public bool IsSummaryOnlyMode => displayMode == DisplayModeEnum.SummaryOnly;

        public IDevice Device { get; private set; }

        /// <summary>
        /// Lazily walks the object tree under Device depth-first with an explicit stack, yielding
        /// only nodes that are IDevice while still descending through nodes that are not. Children
        /// are pushed in order, so the last child is visited first. The sequence is empty when
        /// Device is not an IObjectNode.
        /// </summary>
        public IEnumerable<IDevice> Devices
        {
            get
            {
                var root = Device as IObjectNode;
                if (root != null)
                {
                    var stack = new Stack<IObjectNode>();
                    stack.Push(root);
                    while (stack.Count != 0)
                    {
                        var iNode = stack.Pop();
                        var device = iNode as IDevice;
                        if (device != null)
                        {
                            yield return device;
                        }
                        iNode.Children.ForEach(c => stack.Push(c));
                    }
                }
            }
        }

        /// <summary>
        /// Gets the collection of <see cref="WizardButtonViewModel">actions</see> to perform the main wizard actions
        /// </summary>
        public IEnumerable<WizardButtonViewModel> WizardPrimaryActionButtons
        {
            get => wizardPrimaryActionButtons;

            protected set
            {
                wizardPrimaryActionButtons = value;
                OnPropertyChanged(nameof(WizardPrimaryActionButtons));
            }
        }

        /// <summary>
        /// Gets the collection of <see cref="WizardButtonViewModel">actions</see> to execute the wizard display summary actions
        /// </summary>
        public IEnumerable<WizardButtonViewModel> WizardSummaryActionButtons
        {
            get => wizardSummaryActionButtons;

            protected set
            {
                wizardSummaryActionButtons = value;
                OnPropertyChanged(nameof(WizardSummaryActionButtons));
            }
        }

        /// <summary>
        /// Gets the collection of <see cref="WizardButtonViewModel">actions</see> to perform the wizard secondary actions
        /// </summary>
        public IEnumerable<WizardButtonViewModel> WizardSecondaryActionButtons
        {
            get => wizardSecondaryActionButtons;
            protected set
            {
                wizardSecondaryActionButtons = value;
                OnPropertyChanged(nameof(WizardSecondaryActionButtons));
            }
        }

        /// <summary>
        /// Gets the unique wizard Id
        /// </summary>
        public string Id => wizard.Id;

        /// <summary>
        /// Gets or sets the wizard title
        /// </summary>
        public string Title
        {
            get => wizard.Title;

            set
            {
                // An ordinal match means no change, so no notification or WizardUpdated event is
                // raised.
                if (wizard.Title.EqualsOrdinal(value)) return;
                wizard.Title = value;
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged("Title");
                OnWizardUpdated();
            }
        }

        /// <summary>
        /// Gets or sets the flag to indicate this is an InitWizard
        /// </summary>
        public bool IsInitializationWizard
        {
            get => wizard.IsInitializationWizard;

            set
            {
                // Writes through to the wizard definition and raises WizardUpdated only when the
                // value actually changes.
                if (wizard.IsInitializationWizard == value) return;
                wizard.IsInitializationWizard = value;
                OnPropertyChanged(nameof(IsInitializationWizard));
                OnPropertyChanged("IsInitializationWizard");
                OnWizardUpdated();
            }
        }


        /// <summary>
        /// After construction this may be the WizardControllerAccessProxy wrapping the configured
        /// controller.
        /// </summary>
        public IWizardController Controller =>
            wizard.Controller;

        /// <summary>
        /// Gets or sets the flag to indicate wheather this wizard is the currently active one
        /// </summary>
        public bool IsEnabled
        {
            get => isEnabled;

            set
            {
                isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// Gets or sets settings flag to show wizard expander control
        /// </summary>
        public bool ShowWizardExpander
        {
            get => showWizardExpander;
            set
            {
                if (showWizardExpander == value) return;
                showWizardExpander = value;
                OnPropertyChanged(nameof(ShowWizardExpander));
            }
        }

        /// <summary>
        /// Collapsing saves the current width in preCollapseWidth and sets it to 0, and expanding
        /// restores the saved value. Example: width 300, collapse gives width 0 and
        /// preCollapseWidth 300, expand gives width 300 again.
        /// </summary>
        public bool IsExpanded
        {
            get => isExpanded;

            set
            {
                if (isExpanded == value) return;

                if (!value)
                {
                    preCollapseWidth = width;
                    width = 0;
                }
                else
                {
                    width = preCollapseWidth;
                }

                isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
                OnPropertyChanged(nameof(Width));
            }
        }

        public double Width
        {
            // Returns the wizard definition's Width while width is NaN, which is how DisplayMode
            // returns the summary view to the defined width.
            get => double.IsNaN(width) ? wizard.Width : width;
            set
            {
                // object.Equals treats two NaN values as equal, unlike ==. The comparison uses the
                // getter, so a value equal to the fallback wizard Width is ignored while width is
                // still NaN.
                if (Equals(Width, value)) return;

                width = value;

                // A positive width expands the wizard and zero collapses it. Expanding makes
                // IsExpanded restore preCollapseWidth into width, so the requested value is
                // written again afterwards. Example: collapsed, then Width = 400 gives IsExpanded
                // true, width briefly preCollapseWidth, then 400.
                IsExpanded = Width > 0;
                if (isExpanded) width = value;
                OnPropertyChanged(nameof(Width));
                OnWizardUpdated();
            }
        }

        /// <summary>
        /// Each access returns a new read-only copy, so a caller's list does not follow later
        /// AddStep or ClearSteps calls.
        /// </summary>
        public ReadOnlyCollection<WizardStepViewModel> Steps => steps?.ToList().AsReadOnly();

        /// <summary>
        /// Snapshot of the steps whose IsEnabled is true, in definition order.
        /// </summary>
        public ReadOnlyCollection<WizardStepViewModel> EnabledSteps => steps?.Where(s => s.IsEnabled).ToList().AsReadOnly();

        public WizardStepViewModel CurrentStep
        {
            get => currentStep;

            // Setting only this property raises CurrentStep but leaves step expansion,
            // MaxVisitedStepIndex and button state unchanged; CurrentStepIndex updates all of
            // these.
            protected set
            {
                currentStep = value;
                OnPropertyChanged(nameof(CurrentStep));
            }
        }

        public int CurrentStepIndex
        {
            // -1 when no step is current or the current step is no longer in the list.
            get => steps.IndexOf(currentStep);

            set
            {
                // Out-of-range values, including the -1 produced by IndexOf for a missing step,
                // and the current index are ignored. The upper bound comes from the wizard
                // definition's step count, not from the step view model list.
                if (value < 0 || value >= wizard.Steps.Count || value == CurrentStepIndex)
                {
                    //Silently allow inappropriate index changes.
                    return;
                }

                currentStep = steps.ElementAt(value);
                // Tracks the furthest step reached; ApplyDefaults resets it to 0 in Ordered
                // navigation.
                MaxVisitedStepIndex = Math.Max(MaxVisitedStepIndex, value);
                // Only the newly current step stays expanded.
                Steps.ToList().ForEach(s => s.IsExpanded = s.Equals(CurrentStep));
                EnableDisableButtons();
                OnPropertyChanged(nameof(CurrentStep));
                OnPropertyChanged(nameof(CurrentStepIndex));
            }
        }

        public WizardNavigationSequence NavigationSequence
        {
            get => wizard.NavigationSequence;

            set
            {
                if (wizard.NavigationSequence.Equals(value))
                {
                    return;
                }

                wizard.NavigationSequence = value;
                OnPropertyChanged(nameof(NavigationSequence));
                OnPropertyChanged("NavigationSequence");
                OnWizardUpdated();
            }
        }

        public WizardButtonViewModel ClearButton { get; private set; }

        public WizardButtonViewModel ApplyDefaultsButton { get; private set; }

        public WizardButtonViewModel SummaryButton { get; private set; }

        public WizardButtonViewModel SubmitButton { get; private set; }

        public WizardButtonViewModel PreviousButton { get; private set; }

        public WizardButtonViewModel NextButton { get; private set; }

        public WizardButtonViewModel CancelSummaryButton { get; private set; }

        public WizardButtonViewModel ModifyButton { get; private set; }

        public IMessageBoxService MessageBox { get; private set; }

        public DisplayModeEnum DisplayMode
        {
            get => displayMode;
            set
            {
                if (displayMode != value)
                {
                    displayMode = value;
                    // Entering a summary mode resets width to NaN so the wizard definition's Width
                    // applies; in DataEntry, assigning Width to itself changes nothing.
                    Width = IsSummaryMode ? Double.NaN : Width;
                    // Entering a summary mode clears the collapsed state; DataEntry keeps it.
                    IsWizardCollapsed = !IsSummaryMode && IsWizardCollapsed;
                    // SummaryOnly (after a non-popup submit) hides Submit and Cancel and shows
                    // Modify. Summary shows Cancel and shows Submit if configured, and DataEntry
                    // does the same.
                    SubmitButton.IsVisible = !IsSummaryOnlyMode && submitButtonIsVisible;
                    CancelSummaryButton.IsVisible = !IsSummaryOnlyMode;
                    ModifyButton.IsVisible = IsSummaryOnlyMode;
                    OnPropertyChanged(nameof(IsDataEntryMode));
                    OnPropertyChanged(nameof(IsSummaryMode));
                    OnPropertyChanged(nameof(IsSummaryOnlyMode));
                    OnPropertyChanged(nameof(DisplayMode));
                }
            }
        }

        public EventMediator Mediator { get; private set; }

        public bool IsWizardCollapsed
        {
            get => isWizardCollapsed;
            set
            {
                if (isWizardCollapsed != value)
                {
                    isWizardCollapsed = value;
                    // Collapsing applies the fixed 50 width and expanding applies the
                    // expandedWidth computed at construction, both through the Width setter, so
                    // IsExpanded and WizardUpdated follow.
                    Width = IsWizardCollapsed ? CollapsedWidth : expandedWidth;
                    OnPropertyChanged(nameof(IsWizardCollapsed));
                }
            }
        }

        public bool IsWizardHidden
        {
            get => isWizardHidden;
            set
            {
                if (isWizardHidden != value)
                {
                    isWizardHidden = value;
                    OnPropertyChanged(nameof(IsWizardHidden));
                }
            }
        }

        /// <summary>
        /// Defaults to true, but the constructor sets it to the opposite of IsPopup, and only
        /// ApplyDeferredMode changes it afterwards.
        /// </summary>
        public bool IsDeferred { get; private set; } = true;

        /// <summary>
        /// Highest step index reached through CurrentStepIndex.
        /// </summary>
        internal int MaxVisitedStepIndex { get; private set; }

        protected IWizardClickProcessor ClickProcessor { get; private set; }

        /// <summary>
        /// Run the submit action for the wizard based on the <see cref="Evaluation.Wizard.Wizard.ControllerTypeName"/> and
        /// <see cref="WizardButton.ActionSequenceName"/>
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if there is no submit action</exception>
        public void RunSubmitAction()
        {
            // HasSubmitAction is checked first, so a wizard with neither a named sequence nor a
            // non-default controller throws before anything runs.
            if (!HasSubmitAction)
            {
                throw new InvalidOperationException("Wizard has no submit action to invoke");
            }

            // Collects the controller failure and the sequence failure. The controller runs first,
            // and a false result counts as a failure just like an exception.
            var exceptions = new List<InvalidOperationException>(2);
            try
            {
                if (!Controller.ExecuteWizardAction(this))
                {
                    exceptions.Add(WrapExecuteException(null));
                }
            }
            catch (Exception executeException)
            {
                exceptions.Add(WrapExecuteException(executeException));
            }

            // The captured sequence action runs after the controller. If it throws while a
            // controller failure was already recorded, both are thrown together as an
            // AggregateException.
            if (submitAction != null)
            {
                //If we're still here run the "legacy" method and concat any exceptions
                try
                    { submitAction.RunIfType<Action>(submit => submit()); }
                catch (Exception se)
                {
                    exceptions.Add(WrapExecuteException(se));
                    if (exceptions.Count == 2) {throw new AggregateException(exceptions);}
                }
            }
            else if (exceptions.Count != 0)
            {
                // Without a sequence action, the first controller failure is thrown as the wrapped
                // InvalidOperationException.
                throw exceptions.First();
            }
        }

        public bool CommitDeferredParameters()
        {
            // A visible, enabled parameter with an error blocks the commit; its step becomes
            // CurrentStep so the user is taken to it, and false is returned.
            var stepParameterWithError = FirstStepParameterWithError();
            if (stepParameterWithError != null)
            {
                CurrentStep = stepParameterWithError.Step;
                return false;
            }

            // Only visible, writable and enabled parameters of enabled steps are written; any
            // exception during the writes is handed to ThrowOnError with a factory for an
            // InvalidOperationException that wraps it.
            if (IsDeferred)
            {
                ExceptionExtensions.ThrowOnError(
                    () => EnabledSteps.SelectMany(s => s.Parameters).Where(p => !p.IsHidden && !p.ParameterViewModel.ParameterIsReadOnly && p.ParameterViewModel.ParameterIsEnabled).ForEach(p => p.ParameterViewModel.CommitDeferredWrite()),
                    e => new InvalidOperationException("Error occured while committing deferred parameters!", e));
            }

            return true;
        }

        /// <summary>
        /// Switches every parameter's deferred read and write together. Switching deferral off
        /// commits each parameter's pending write right away, including hidden and disabled ones,
        /// unlike CommitDeferredParameters.
        /// </summary>
        public void ApplyDeferredMode(bool isDeferred)
        {
            if (IsDeferred != isDeferred)
            {
                // Popup wizards cannot be switched into deferred mode.
                if (IsPopup && isDeferred)
                {
                    throw new InvalidOperationException("A popup type wizard may not use deferred parameters!");
                }

                IsDeferred = isDeferred;
                var parameterViewModels = Steps.SelectMany(s => s.Parameters).ToList();
                if (IsDeferred)
                {
                    parameterViewModels.ForEach(p =>
                    {
                        p.ParameterViewModel.DeferredRead = true;
                        p.ParameterViewModel.DeferredWrite = true;
                    });
                }
                else
                {
                    parameterViewModels.ForEach(p =>
                    {
                        p.ParameterViewModel.DeferredRead = false;
                        p.ParameterViewModel.DeferredWrite = false;
                        p.ParameterViewModel.CommitDeferredWrite();
                    });
                }

                OnPropertyChanged(nameof(IsDeferred));
            }
        }

        /// <summary>
        /// Raises the <see cref="WizardUpdated"/> event
        /// </summary>
        public void OnWizardUpdated()
        {
            // Raises WizardUpdated with this instance as the sender.
            var args = new EventArgs();
            args.Raise(this, ref WizardUpdated);
        }

        /// <summary>
        /// Used to rebuild the step list; the handlers the constructor attached stay attached to
        /// whatever steps were removed.
        /// </summary>
        internal void ClearSteps()
        {
            steps.Clear();
            OnPropertyChanged(nameof(Steps));
        }

        internal void AddStep(WizardStepViewModel step)
        {
            // The added step gets no step or parameter change handlers here, so its changes do not
            // refresh the buttons.
            steps.Add(step);
            OnPropertyChanged(nameof(Steps));
        }

        /// <summary>
        /// Mark the wizard as failed to load completely
        /// </summary>
        internal void SetHasLoadErrors()
        {
            HasLoadErrors = true;
        }

        internal virtual void ProcessButtonClick(WizardButtonViewModel button)
        {
            // A click processor that returns true has fully handled the click; false or no
            // processor falls through to the built-in buttons, matched by Equals against each
            // button property.
            if (ClickProcessor?.ProcessButtonClick(this, button) ?? false)
            {
                return;
            }

            if (Equals(button, ApplyDefaultsButton))
            {
                //Loop and apply defaults
                foreach (var s in steps)
                {
                    if (s.IsEnabled)
                    {
                        // Defaults are applied to every parameter of each enabled step, hidden or
                        // not.
                        s.Parameters.Select(p => p.ParameterViewModel).ForEach(v => v.SetParameterValueToDefault());
                    }
                }
            
                // In Ordered navigation the wizard restarts at the first enabled step. Clearing
                // currentStep first makes the current index -1, so the CurrentStepIndex setter
                // runs even if that step was already current. At least one enabled step is
                // required, or First throws.
                if (NavigationSequence == WizardNavigationSequence.Ordered)
                {
                    MaxVisitedStepIndex = 0;
                    steps.ForEach(s => s.IsExpanded = false);
                    currentStep = null;
                    CurrentStepIndex = steps.IndexOf(EnabledSteps.First());
                }
            }
            else if (Equals(button, PreviousButton))
            {
                if (currentStep != null)
                {
                    // The controller can veto leaving the current step; nothing changes if
                    // validation fails.
                    if (!wizard.Controller.ValidateStep(CurrentStep))
                    {
                        return;
                    }
                }

                // The nearest earlier enabled step. When there is none, IndexOf(null) gives -1,
                // which CurrentStepIndex ignores.
                var previousStep = PriorEnabledSteps().LastOrDefault();
                CurrentStepIndex = steps.IndexOf(previousStep);
            }
            else if (Equals(button, NextButton))
            {
                if (currentStep != null)
                {
                    if (!wizard.Controller.ValidateStep(CurrentStep))
                    {
                        return;
                    }
                }

                // With no later enabled step, Next acts as the Summary button, matching the
                // "Summary" label EnableDisableButtons gives it.
                var nextSteps = NextEnabledSteps();
                if (nextSteps.Any())
                {
                    var nextStep = NextEnabledSteps().FirstOrDefault();
                    CurrentStepIndex = steps.IndexOf(nextStep);
                }
                else
                {
                    DisplayMode = DisplayModeEnum.Summary;
                }
            }
            else if (Equals(button, SummaryButton))
            {
                DisplayMode = DisplayModeEnum.Summary;
            }
            else if (Equals(button, CancelSummaryButton))
            {
                DoCancelSummary();
                DisplayMode = DisplayModeEnum.DataEntry;
            }
            else if (Equals(button, SubmitButton))
            {
                // Validation errors stop the submit before any action runs, and deferred values
                // are written before the submit action uses them.
                if (!CommitDeferredParameters())
                {
                    return;
                }

                try
                {
                    RunSubmitAction();

                    // A popup returns to data entry for the next use; other wizards stay in
                    // summary-only mode, where Modify leads back to data entry.
                    DisplayMode = IsPopup ? DisplayModeEnum.DataEntry : DisplayModeEnum.SummaryOnly;
                    // Keeps the current label unless an after-click label is configured.
                    SubmitButton.Label = string.IsNullOrEmpty(SubmitButton.AfterClickLabel)
                        ? SubmitButton.Label
                        : SubmitButton.AfterClickLabel;
                }
                catch (Exception error)
                {
                    // An AggregateException from RunSubmitAction contributes one root message per
                    // inner exception, one per line; every failure is rethrown as
                    // InvalidOperationException with the original as its inner exception.
                    var allExceptions = error as AggregateException;
                    string message;
                    if (allExceptions != null)
                    {
                        message = string.Join(Environment.NewLine, allExceptions.InnerExceptions.Select(ie => ie.RootExceptionMessage()));
                    }
                    else
                    {
                        message = error.RootExceptionMessage();
                    }
#pragma warning disable CSE0003 // Use expression-bodied members
                    throw new InvalidOperationException("Error applying values:\r\n" + message, error);
#pragma warning restore CSE0003 // Use expression-bodied members
                }
            }
            else if (Equals(button, ModifyButton))
            {
                DisplayMode = DisplayModeEnum.DataEntry;
            }
            else
            {
                // Any other button, such as Clear or a button from a custom group, is passed to
                // the overridable hook.
                DoProcessButtonClick(button);
            }
        }

        internal DeviceParameterViewModel GetParameterViewModel(IDevice device, IDeviceParameter parameter)
        {
            // A new view model is created on every call. The first one for a parameter is
            // registered, and later ones are linked to the registered one instead of replacing it.
            var parameterVM = DeviceParameterVmFactory.CreateDeviceParameterViewModel(device, parameter, Mediator);
            if (parameterViewModels.TryGetValue(parameter, out var existingLink))
            {
                existingLink.LinkTo(parameterVM);
            }
            else
            {
                parameterViewModels[parameter] = parameterVM;
            }

            return parameterVM;
        }

        internal void ReleaseParameterViewModel(DeviceParameterViewModel parameterVM)
        {
            // First removes the released view model from the links of any registered view model.
            parameterViewModels.Values.Where(x => x.Linked.Contains(parameterVM)).ForEach(t => t.Unlink(parameterVM));
            // If the released view model has linked view models with a parameter, the first of
            // them takes over the registration and links to the rest. Example: A is registered for
            // P, with B and C linked to it; releasing A registers B for P and links C to B.
            var externalLinks = parameterVM.Linked.Where(vm => vm.Parameter != null).ToList();
            if (externalLinks.Any())
            {
                var masterParameter = externalLinks.First();
                parameterViewModels[masterParameter.Parameter] = masterParameter;

                foreach (var link in externalLinks.Skip(1))
                {
                    masterParameter.LinkTo(link);
                }
            }

            // The registration is removed only while it still points at the released view model;
            // after a hand-over it points at the new master and stays.
            if (parameterViewModels.TryGetValue(parameterVM.Parameter, out var existing))
            {
                if (existing.Equals(parameterVM))
                {
                    parameterViewModels.Remove(parameterVM.Parameter);
                }
            }

            // Disposed in every case, after its links are moved.
            parameterVM.Dispose();
        }

        /// <summary>
        /// Separate method for implementations to override processing
        /// of other button clicks.
        /// </summary>
        protected virtual void DoProcessButtonClick(WizardButtonViewModel button)
        {
        }

        /// <summary>
        /// Separate method to be overriden when needing to intervene when the wizard's SummaryCancel button is clicked.
        /// </summary>
        protected virtual void DoCancelSummary()
        {
            
        }

        /// <summary>
        /// Used when the wizard has no controller; derived view models can supply a different
        /// default.
        /// </summary>
        protected virtual IWizardController CreateDefaultWizardController()
        {
            return new DefaultWizardController();
        }
        protected override void Dispose(bool disposing)
        {
            // Repeated calls return at once, so cleanup runs only once.
            if (isDisposed)
            {
                return;
            }

            try
            {
                if (disposing)
                {
                    ((System.Collections.Specialized.INotifyCollectionChanged)Validation.ValidationMessages).CollectionChanged -= OnValidationMessagesChanged;
                    // Closes the validation provider registered under the device path set in the
                    // constructor, then lets the controller release what it holds for this view
                    // model.
                    ValidationMessageService.CloseProviderByPath(ValidationPath);
                    wizard?.Controller?.Dispose(this);
                    if (steps != null)
                    {
                        // Detaches the constructor's handlers before disposing the steps so a
                        // disposing step does not call back into this view model.
                        steps.SelectMany(s => s.Parameters).ForEach(p => p.PropertyChanged -= StepParameterOnPropertyChanged);
                        steps.ForEach(s =>
                        {
                            s.PropertyChanged -= OnStepPropertyChanged;
                            s.Dispose();
                        });
                    }

                    parameterViewModels?.Clear();
                    // Buttons in the primary, secondary and summary groups are disposed here, and
                    // the individual button properties are disposed again below.
                    wizardPrimaryActionButtons?.ToList().ForEach(x => x.Dispose());
                    wizardSecondaryActionButtons?.ToList().ForEach(x => x.Dispose());
                    wizardSummaryActionButtons?.ToList().ForEach(x => x.Dispose());
                    wizardPrimaryActionButtons?.ToList().Clear();
                    wizardSecondaryActionButtons?.ToList().Clear();
                    wizardSummaryActionButtons?.ToList().Clear();

                    ApplyDefaultsButton?.Dispose();
                    CancelSummaryButton?.Dispose();
                    ClearButton?.Dispose();
                    ModifyButton?.Dispose();
                    PreviousButton?.Dispose();
                    NextButton?.Dispose();
                    SubmitButton?.Dispose();
                    SummaryButton?.Dispose();
                }
            }
            finally
            {
                submitAction = null;
                parameterViewModels = null;
                steps = null;
                Device = null;
                wizard = null;
                MessageBox = null;
                Mediator = null;
                collection = null;
                ApplyDefaultsButton = null;
                CancelSummaryButton = null;
                ClearButton = null;
                ModifyButton = null;
                PreviousButton = null;
                NextButton = null;
                SubmitButton = null;
                SummaryButton = null;
                WizardPrimaryActionButtons = null;
                WizardSecondaryActionButtons = null;
                WizardSummaryActionButtons = null;
                isDisposed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Event handler for validation collection's event; refreshes the button states.
        /// </summary>
        protected void OnValidationMessagesChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            EnableDisableButtons();
        }

        /// <summary>
        /// Enable/disable wizard buttons based on the wizard state
        /// </summary>
        protected void EnableDisableButtons()
        {
            // Previous and Next visibility is managed only in Ordered navigation; in Random
            // navigation they stay hidden as the constructor left them.
            if (NavigationSequence == WizardNavigationSequence.Ordered)
            {
                PreviousButton.IsVisible = PriorEnabledSteps().Any();
                NextButton.IsVisible = true;
            }

            // Example with three enabled steps at indexes 0 to 2: at step 1, Previous is visible,
            // Next reads "Next" and Submit is disabled in Ordered navigation. At step 2, Next
            // reads "Summary" and Submit is enabled if no parameter has an error.
            NextButton.Label = (NextEnabledSteps().Any()) ? "Next" : "Summary";
            SubmitButton.IsEnabled = NavigationSequence == WizardNavigationSequence.Random || !NextEnabledSteps().Any();
            SubmitButton.IsEnabled = SubmitButton.IsEnabled && FirstStepParameterWithError() == null;
        }

        protected IEnumerable<WizardStepViewModel> PriorEnabledSteps()
        {
            // Compares positions in the full step list with CurrentStepIndex. When no step is
            // current (-1), no step is prior, and every enabled step is counted as next.
            return EnabledSteps.Where(s => steps.IndexOf(s) < CurrentStepIndex);
        }

        protected IEnumerable<WizardStepViewModel> NextEnabledSteps()
        {
            return EnabledSteps.Where(s => steps.IndexOf(s) > CurrentStepIndex);
        }

        protected WizardStepParameterViewModel FirstStepParameterWithError()
        {
            // Looks at every step, enabled or not, but only at visible, enabled parameters; the
            // first match both blocks Submit and tells CommitDeferredParameters which step to
            // show.
            return Steps.SelectMany(s => s.Parameters).FirstOrDefault(p => p.ParameterViewModel.ParameterIsEnabled && p.ParameterViewModel.HasError && !p.IsHidden);
        }

        private void OnStepPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // A change to a step's Parameters collection is ignored; any other step change, such
            // as enablement, may change navigation, so buttons and EnabledSteps are refreshed.
            if (propertyChangedEventArgs.PropertyName != nameof(WizardStepViewModel.Parameters))
            {
                EnableDisableButtons();
                OnPropertyChanged(nameof(EnabledSteps));
            }
        }

        /// <summary>
        /// A parameter change may add or clear an error, so Submit's enabled state is recomputed.
        /// </summary>
        private void StepParameterOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            EnableDisableButtons();
            OnPropertyChanged(nameof(EnabledSteps));
        }

        private InvalidOperationException WrapExecuteException(Exception inner, string error = null)
        {
            error = error ?? "Failed executing wizard action";
            // Logs the message with the inner exception appended, e.g. "Failed executing wizard
            // action: <inner>." or "Failed executing wizard action.", and records a warning under
            // "WizardController".
            TraceLogger.WriteLine(error + "{0}", inner != null ? $": {inner}." : ".");
            LoadPluginValidationProvider.AddMessage("WizardController", ValidationMessageType.Warning, ValidationMessageCode.DeviceOperation, error);

            return new InvalidOperationException($"{error}.", inner);
        }

        private void UpdateSubmitSummaryButtonVisibility()
        {
            // Same Init-versus-Popup rule as the constructor, reapplied when the wizard definition
            // is replaced.
            if (!IsPopup)
            {
                SubmitButton.IsVisible = wizard.ShowInitSubmitButton;
                SummaryButton.IsVisible = wizard.ShowInitSummaryButton;
            }
            else
            {
                SubmitButton.IsVisible = wizard.ShowPopupSubmitButton;
                SummaryButton.IsVisible = wizard.ShowPopupSummaryButton;
            }
        }

        /// <summary>
        /// DataEntry shows input prompts; Summary and SummaryOnly both count as summary modes, and
        /// SummaryOnly additionally hides Submit and Cancel and shows Modify.
        /// </summary>
        public enum DisplayModeEnum
        {
            DataEntry,
            Summary,
            SummaryOnly,
            /// <summary>
            /// Initial value before the constructor sets DataEntry.
            /// </summary>
            Unknown,

            // After the Modify button the wizard is back in data entry.
            Modify = DataEntry,
        }
    }
}
