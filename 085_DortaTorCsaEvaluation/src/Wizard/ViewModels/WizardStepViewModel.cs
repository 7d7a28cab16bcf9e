namespace DortaTor.Csa.Evaluation.Wizard.ViewModels
{
    using DortaTor.Csa.Enumerations;
    using DortaTor.Csa.Events;
    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.Evaluation.Devices.Interfaces;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Evaluation.Devices.ViewModels;
    using DortaTor.Csa.Evaluation.Extensions;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Plugins;
    using DortaTor.Csa.UI.Controls;
    using WidgetType = DortaTor.Csa.UI.Widgets;
    using DortaTor.Csa.Validation;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Represents the view model for a wizard step.
    /// </summary>
    public class WizardStepViewModel : ViewModelBase, IEventMediatorProvider
    {
        private WizardViewModel wizard;
        private WizardStep step;
        private DeviceParameterViewModel<bool> isVisibleParameterViewModel;
        private bool isExpanded;
        private List<WizardStepParameterViewModel> parameters = new List<WizardStepParameterViewModel>();
        private bool isEnabled = true;
        private int parameterCount = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardStepViewModel"/> class.
        /// </summary>
        /// <param name="wizard">The parent <see cref="WizardViewModel"/>.</param>
        /// <param name="step">The associated <see cref="WizardStep"/>.</param>
        public WizardStepViewModel(WizardViewModel wizard, WizardStep step)
        {
            ExceptionHelpers.AssertParameterNotNull(wizard, nameof(wizard));
            ExceptionHelpers.AssertParameterNotNull(step, nameof(step));

            this.ValidationPath = wizard.ValidationPath;
            this.wizard = wizard;
            this.step = step;

            // Every command can execute only while the step belongs to a wizard. Dispose clears
            // the wizard, which disables them.
            this.RemoveStepCommand = new Command(
                this,
                o => { return this.Wizard != null; },
                o => { this.RemoveWizardStep(); });

            this.AddWizardStepParameterCommand = new Command(
               this,
               o => { return this.Wizard != null; },
               o => { this.AddWizardStepParameter(); });

            // The command parameter, not this instance, is the step that moves. Nothing happens
            // unless the wizard is editable.
            this.MoveWizardStepUpCommand = new Command(
                this,
                o => { return this.Wizard != null; },
                o => { (this.Wizard as EditableWizardViewModel)?.MoveWizardStep(o as WizardStepViewModel, true); });

            this.MoveWizardStepDownCommand = new Command(
                this,
                o => { return this.Wizard != null; },
                o => { (this.Wizard as EditableWizardViewModel)?.MoveWizardStep(o as WizardStepViewModel, false); });

            // Preferred expansion is applied only in free navigation. In ordered navigation
            // expansion is driven by the current step.
            if (this.wizard.NavigationSequence == WizardNavigationSequence.Random)
            {
                if (this.step.PreferExpanded)
                {
                    this.IsExpanded = true;
                }
            }

            // When the wizard has a device parameter collection, parameters come from it.
            // Otherwise they are built from the step definition alone.
            if (this.Wizard.DeviceParameterCollection != null)
            {
                this.LoadParametersFromCollection();
            }
            else
            {
                // Add each parameter from the the wizard step definition.
                foreach (WizardStepParameter stepParam in this.step.Parameters)
                {
                    WizardStepParameterViewModel parameter = new WizardStepParameterViewModel(this, stepParam);
                    if (parameter.ParameterViewModel != null)
                    {
                        parameter.PropertyChanged += this.ParameterOnPropertyChanged;
                        parameter.WizardStepParameterUpdated += this.OnWizardStepParameterUpdated;
                        this.parameters.Add(parameter);
                    }
                    else
                    {
                        // A definition whose parameter view model cannot be created is kept as a
                        // visible placeholder with a validation error instead of being dropped.
                        this.AddInvalidWizardParameter(stepParam);
                    }
                }
            }
        }

        /// <summary>
        /// Event raised when the wizard step has been updated.
        /// </summary>
        public event EventHandler WizardStepUpdated;

        /// <summary>
        /// Gets the parent <see cref="WizardViewModel"/> for this view model.
        /// </summary>
        public WizardViewModel Wizard
        {
            get { return this.wizard; }
        }

        /// <summary>
        /// Gets the <see cref="WizardStep"/> for this view model.
        /// </summary>
        public WizardStep Step
        {
            get { return this.step; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the step should be expanded by default.
        /// </summary>
        /// <remarks>
        /// This is generally only applicable to <see cref="WizardNavigationSequence.Random"/> wizards.
        /// </remarks>
        public bool PreferExpanded
        {
            get
            {
                return this.Step.PreferExpanded;
            }

            set
            {
                // Raises WizardStepUpdated on every assignment, even when the value is unchanged,
                // and raises no PropertyChanged.
                this.Step.PreferExpanded = value;
                EventArgs eventArgs = new EventArgs();
                eventArgs.Raise(this, ref this.WizardStepUpdated);
            }
        }

        /// <summary>
        /// Gets or sets the identifier of the boolean-type device parameter used to evaluate whether the
        /// wizard step is visible in the UI.
        /// </summary>
        public string IsVisibleParameterId
        {
            get
            {
                return this.Step.IsVisibleParameterId;
            }

            set
            {
                this.Step.IsVisibleParameterId = value;
                EventArgs eventArgs = new EventArgs();
                eventArgs.Raise(this, ref this.WizardStepUpdated);
            }
        }

        /// <summary>
        /// Gets or sets the name of the wizard step.
        /// </summary>
        public string Name
        {
            get
            {
                return this.step.Name;
            }

            set
            {
                // Only a real change is written and announced.
                if (this.step.Name != value)
                {
                    this.step.Name = value;
                    this.OnPropertyChanged(nameof(this.Name));

                    EventArgs eventArgs = new EventArgs();
                    eventArgs.Raise(this, ref this.WizardStepUpdated);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this step should be visible in the UI.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                // The visibility parameter is resolved lazily on first access and then cached.
                // Resolving also subscribes to its value changes, so it must happen only once per
                // instance.
                this.isVisibleParameterViewModel = this.isVisibleParameterViewModel ?? this.ResolveVisibilityParameter();
                return this.isVisibleParameterViewModel.ParameterValue;
            }

            private set
            {
                this.isVisibleParameterViewModel = this.isVisibleParameterViewModel ?? this.ResolveVisibilityParameter();

                if (this.isVisibleParameterViewModel.ParameterValue != value)
                {
                    this.isVisibleParameterViewModel.ParameterValue = value;
                    this.OnPropertyChanged(nameof(this.IsVisible));
                    // IsEnabled depends on IsVisible, so it is re-announced whenever visibility
                    // changes.
                    this.OnPropertyChanged(nameof(this.IsEnabled));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this wizard step is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // A hidden step is never enabled, whatever isEnabled holds.
                return this.IsVisible && this.isEnabled;
            }

            set
            {
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    this.OnPropertyChanged(nameof(this.IsEnabled));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the wizard step is expanded in the UI.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }

            set
            {
                WizardViewModel wizardVM = Wizard;
                // In ordered navigation the requested value is clamped. A step may only expand if
                // it is enabled, already visited and not past the current step, and expanding it
                // makes it the current step. For example, with CurrentStepIndex 2 and
                // MaxVisitedStepIndex 3, expanding step 1 moves the current step back to 1, while
                // expanding step 3 is refused.
                if (wizardVM.NavigationSequence == WizardNavigationSequence.Ordered)
                {
                    int stepIndex = wizardVM.Steps.IndexOf(this);

                    // You cannot expand steps that are disabled
                    // You cannot expand steps that are ahead of the max visited step index
                    // You cannot expand steps that are past your current step
                    value = value && this.IsEnabled &&
                        stepIndex <= wizardVM.MaxVisitedStepIndex &&
                        !(stepIndex > wizardVM.CurrentStepIndex);

                    if (value)
                    {
                        wizardVM.CurrentStepIndex = stepIndex;
                    }
                    else
                    {
                        // Don't allow collapse of a step unless it is the active (current step)
                        value = wizardVM.CurrentStepIndex == stepIndex;
                    }
                }

                this.isExpanded = value;
                this.OnPropertyChanged(nameof(this.IsExpanded));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this wizard step is expandable.
        /// </summary>
        public bool IsExpandable
        {
            get
            {
                bool expandable = true;
                if (this.Wizard.NavigationSequence == WizardNavigationSequence.Ordered)
                {
                    // In ordered navigation, only steps up to and including the current one are
                    // expandable.
                    if (this.Wizard.Steps.IndexOf(this) <= this.Wizard.CurrentStepIndex)
                    {
                        expandable = true;
                    }
                    else
                    {
                        expandable = false;
                    }
                }

                return expandable;
            }
        }

        /// <summary>
        /// Gets the custom control for this step, if available.
        /// </summary>
        public object CustomControl { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this step has a custom control.
        /// </summary>
        public bool HasCustomControl
        {
            get
            {
                return this.CustomControl != null;
            }
        }

        /// <summary>
        /// Gets the collection of parameters shown on the wizard step.
        /// </summary>
        public IEnumerable<WizardStepParameterViewModel> Parameters
        {
            get
            {
                return this.parameters.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets a value indicating whether there are any visible parameters in this wizard step.
        /// </summary>
        public bool HasVisibleParameters
        {
            get
            {
                return this.parameters.Any(x => !x.IsHidden);
            }
        }

        /// <summary>
        /// Gets the <see cref="EventMediator"/> for this view model.
        /// </summary>
        public EventMediator Mediator { get; private set; }

        /// <summary>
        /// Gets an enumeration of <see cref="DeviceParameterKeyValuePair"/> for parameters available to be added to the wizard.
        /// </summary>
        public IEnumerable<DeviceParameterKeyValuePair> AvailableDeviceParameters
        {
            get
            {
                return this.Wizard.Device.GetDeviceParameters(true);
            }
        }

        /// <summary>
        /// Gets or sets the position index of the wizard step.
        /// </summary>
        public int StepPositionIndex
        {
            get
            {
                // Reads as 0 when the wizard is not editable.
                return (this.Wizard as EditableWizardViewModel)?.GetWizardStepPositionIndex(this) ?? 0;
            }

            set
            {
                (this.Wizard as EditableWizardViewModel)?.SetWizardStepPositionIndex(this, value);
                this.OnPropertyChanged(nameof(this.StepPositionIndex));
            }
        }

        /// <summary>
        /// Gets the command used to remove this wizard step.
        /// </summary>
        public Command RemoveStepCommand { get; }

        /// <summary>
        /// Gets the command used to add a wizard step parameter.
        /// </summary>
        public Command AddWizardStepParameterCommand { get; }

        /// <summary>
        /// Gets the command used to move a wizard step up.
        /// </summary>
        public Command MoveWizardStepUpCommand { get; }

        /// <summary>
        /// Gets the command used to move a wizard step down.
        /// </summary>
        public Command MoveWizardStepDownCommand { get; }

        /// <summary>
        /// Loads the definition of a <see cref="WizardStep"/>.
        /// </summary>
        public void LoadParametersFromCollection()
        {
            IDeviceParameterCollection paramColl = this.Wizard.DeviceParameterCollection;
            // A full rebuild happens when nothing is loaded yet or when the collection size
            // differs from the last rebuild. Otherwise the existing view models are updated in
            // place.
            if (this.parameters.Count == 0 || this.parameterCount != paramColl.Count())
            {
                this.LoadNewCollection();
            }
            else
            {
                this.RefreshCollection(paramColl);
            }
        }

        /// <summary>
        /// Hides a wizard step parameter from view.
        /// </summary>
        /// <param name="parameter">The parameter including its definition that needs to be hidden.</param>
        public void HideParameter(WizardStepParameterViewModel parameter)
        {
            if (this.parameters.Contains(parameter))
            {
                // Matches with Equals, the same test Contains uses above.
                this.parameters.First(p => p.Equals(parameter)).IsHidden = true;
            }
        }

        /// <summary>
        /// Clears a wizard step and hides it from view as it has no visible parameters.
        /// </summary>
        public void ClearStep()
        {
            // The step stays visible if it has any parameters, hidden ones included.
            this.IsVisible = this.Parameters.Any();
        }

        /// <summary>
        /// Unhides a wizard step parameter revealing its data in view.
        /// </summary>
        /// <param name="parameter">The parameter including its definition that needs to be unhidden.</param>
        public void UnhideParameter(WizardStepParameterViewModel parameter)
        {
            if (this.parameters.Contains(parameter))
            {
                this.parameters.First(p => p.Equals(parameter)).IsHidden = false;
            }
        }

        /// <summary>
        /// Removes a wizard step parameter.
        /// </summary>
        /// <param name="parameterViewModel">The wizard step parameter to remove.</param>
        public void RemoveWizardStepParameter(WizardStepParameterViewModel parameterViewModel)
        {
            this.parameters.Remove(parameterViewModel);
            parameterViewModel.WizardStepParameterUpdated -= this.OnWizardStepParameterUpdated;

            this.OnPropertyChanged(nameof(this.Parameters));

            var eventArgs = new EventArgs();
            eventArgs.Raise(this, ref this.WizardStepUpdated);
        }

        /// <summary>
        /// Moves a wizard step parameter.
        /// </summary>
        /// <param name="parameterViewModel">The wizard step parameter to move.</param>
        /// <param name="direction">The direction in which to move the parameter.</param>
        public void MoveWizardStepParameter(WizardStepParameterViewModel parameterViewModel, bool direction)
        {
            this.parameters.MoveItemInList(parameterViewModel, direction);

            this.OnPropertyChanged(nameof(this.Parameters));

            var eventArgs = new EventArgs();
            eventArgs.Raise(this, ref this.WizardStepUpdated);
        }

        /// <summary>
        /// Gets the position index of a wizard step parameter.
        /// </summary>
        /// <param name="parameterViewModel">The wizard step parameter to compare against the rest.</param>
        /// <returns>The position index of parameterViewModel within the list.</returns>
        public int GetWizardStepParameterPositionIndex(WizardStepParameterViewModel parameterViewModel)
        {
            return this.parameters.IndexOf(parameterViewModel);
        }

        /// <summary>
        /// Sets the position index of the a wizard step parameter.
        /// </summary>
        /// <param name="parameterViewModel">The wizard step parameter to set position index for.</param>
        /// <param name="newIndex">The new position index to set for parameterViewModel.</param>
        public void SetWizardStepParameterPositionIndex(WizardStepParameterViewModel parameterViewModel, int newIndex)
        {
            this.parameters.SetItemPositionIndex(parameterViewModel, newIndex);
            this.OnPropertyChanged(nameof(this.Parameters));
        }

        /// <summary>
        /// Notifies the wizard step parameter of the change to the position index.
        /// </summary>
        public void UpdateWizardStepParameterPositionIndex()
        {
            this.OnPropertyChanged(nameof(this.StepPositionIndex));
        }

        /// <summary>
        /// Releases the resources used by the object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.isVisibleParameterViewModel != null)
                {
                    this.isVisibleParameterViewModel.ParameterValueChanged -= this.OnIsVisibleParameterValueChanged;
                    // The visibility view model was obtained from the wizard, so it is handed back
                    // to the wizard on dispose.
                    this.Wizard.ReleaseParameterViewModel(this.isVisibleParameterViewModel);
                }

                if (this.parameters != null)
                {
                    this.parameters.ForEach(x => x.PropertyChanged -= this.ParameterOnPropertyChanged);
                    this.parameters.ForEach(x => x.WizardStepParameterUpdated -= this.OnWizardStepParameterUpdated);
                    this.parameters.ForEach(p => p.Dispose());
                    this.parameters.Clear();
                }

                // Clearing the wizard reference makes every command's can-execute check false
                // after disposal.
                this.parameters = null;
                this.wizard = null;
                this.step = null;
                this.isVisibleParameterViewModel = null;
            }

            base.Dispose(disposing);
        }

        private DeviceParameterViewModel<bool> ResolveVisibilityParameter()
        {
            if (!string.IsNullOrEmpty(this.step.IsVisibleParameterId))
            {
                IDeviceParameter parameter = null;
                foreach (IDevice device in this.Wizard.Devices)
                {
                    parameter = device.Parameters.FindParameter(this.step.IsVisibleParameterId, false);
                    // Only a bool-typed parameter qualifies, and the first device that has one
                    // wins.
                    if (parameter != null && parameter.DataType == typeof(bool))
                    {
                        this.isVisibleParameterViewModel = this.Wizard.GetParameterViewModel(device, parameter) as DeviceParameterViewModel<bool>;
                        break;
                    }
                }

                if (this.isVisibleParameterViewModel == null)
                {
                    // A missing or non-bool visibility parameter is reported as a plugin warning,
                    // not an error. The step then falls back to the virtual parameter below.
                    LoadPluginValidationProvider.AddMessage(
                            this.Wizard.Device.GetPluginId(),
                            ValidationMessageType.Warning,
                            ValidationMessageCode.PluginResultsXmlLoad,
                            $"Boolean visibility parameter {this.step.IsVisibleParameterId} not found for {this.Wizard.DisplayName}.{this.step.Name}");
                }
            }

            if (this.isVisibleParameterViewModel == null)
            {
                // When no usable visibility parameter exists, a per-step virtual bool is created
                // that starts true, so the step is shown by default. For example, the step at
                // index 2 gets "WizardStep2IsEnabledParameter".
                string stepVisibleParameterName = $"WizardStep{this.wizard.Steps.IndexOf(this)}IsEnabledParameter";
                this.isVisibleParameterViewModel = this.Wizard.GetParameterViewModel(
                    this.wizard.Device,
                    new VirtualParameter<bool>(
                        name: stepVisibleParameterName,
                        uniqueId: stepVisibleParameterName,
                        defaultData: true)) as DeviceParameterViewModel<bool>;
            }

            // Lets changes made to the shared parameter by anyone else reach IsVisible bindings
            // and WizardStepUpdated listeners.
            this.isVisibleParameterViewModel.ParameterValueChanged += this.OnIsVisibleParameterValueChanged;
            return this.isVisibleParameterViewModel;
        }

        private void OnIsVisibleParameterValueChanged(object sender, EventArgs eventArgs)
        {
            this.OnPropertyChanged(nameof(this.IsVisible));

            EventArgs evArgs = new EventArgs();
            evArgs.Raise(this, ref this.WizardStepUpdated);
        }

        private void ParameterOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(WizardStepParameterViewModel.IsHidden))
            {
                // Relays a parameter's IsHidden change as a HasVisibleParameters change for
                // bindings on the step.
                this.OnPropertyChanged(nameof(this.HasVisibleParameters));
            }
        }

        private void RefreshCollection(IDeviceParameterCollection paramColl)
        {
            foreach (WizardStepParameterViewModel param in this.Parameters)
            {
                // If any parameter cannot take the new data, the whole list is rebuilt. The loop
                // must stop there, because the rebuild disposes the view models being enumerated.
                if (!param.UpdateParameterData(paramColl))
                {
                    this.LoadNewCollection();
                    return;
                }
            }
        }

        private void LoadNewCollection()
        {
            // Visibility is reset to shown before every rebuild, so a step hidden by ClearStep
            // reappears when new data arrives.
            this.IsVisible = true;
            List<WizardStepParameterViewModel> oldParams = this.parameters;
            List<WizardStepParameterViewModel> paramVMs = new List<WizardStepParameterViewModel>();

            // Records the size this rebuild was made from. LoadParametersFromCollection compares
            // it to decide between refresh and rebuild.
            this.parameterCount = this.Wizard.DeviceParameterCollection.Count();
            foreach (WizardStepParameter wizStepParam in this.step.Parameters)
            {
                int index = 0;
                var parameters = this.Wizard.DeviceParameterCollection
                    .Where(p => p.UniqueId.EqualsOrdinal(wizStepParam.Id, true));

                // Resolve any virtual device parameters.
                if (!parameters.Any())
                {
                    // Virtual parameters are looked up under the "virtual-parameter-" prefix, and
                    // only when the plain id has no match.
                    string virtualId = "virtual-parameter-" + wizStepParam.Id;
                    parameters = this.Wizard.DeviceParameterCollection
                        .Where(p => p.UniqueId.EqualsOrdinal(virtualId, true));
                }

                // Keeps one parameter per index, the first one found, and sorts them by index.
                // Parameters that are not indexed share the key -1, so only one of them survives
                // and it sorts first. For example, indices 2, 0, 2 become 0, 2.
                parameters = parameters.GroupBy(p => (p as IIndexedDeviceParameter)?.Index ?? -1)
                    .Select(gp => gp.First())
                    .OrderBy(p => (p as IIndexedDeviceParameter)?.Index ?? -1);

                foreach (IDeviceParameter param in parameters)
                {
                    WizardStepParameterViewModel viewModel = new WizardStepParameterViewModel(this, wizStepParam, param)
                    {
                        IsNameLabelVisible = index == 0
                    };

                    viewModel.PropertyChanged += this.ParameterOnPropertyChanged;

                    paramVMs.Add(viewModel);
                    index++;
                }
            }

            // Show Captured Data in General Capture
            if (this.Wizard.Id == "default-results" && this.Name != "General Capture Results")
            {
                int index = 0;
                var parameterIds = this.step.Parameters.Select(sp => sp.Id);
                var captureData = this.Wizard.DeviceParameterCollection
                    .Where(p => !parameterIds.Contains(p.UniqueId) && !this.IsDateTimeResult(p))
                    .GroupBy(p => p.UniqueId);

                if (captureData.Count() != 0)
                {
                    foreach (IGrouping<string, IDeviceParameter> param in captureData)
                    {
                        index = 0;
                        foreach (var captured in param)
                        {
                            var wizPara = new WizardStepParameter(captured.UniqueId, -1, true, true, null, captured.Name, captured.Widget.ToString(), 3.ToString());
                            WizardStepParameterViewModel viewModel = new WizardStepParameterViewModel(this, wizPara, captured)
                            {
                                IsNameLabelVisible = index == 0
                            };

                            viewModel.PropertyChanged += this.ParameterOnPropertyChanged;

                            paramVMs.Add(viewModel);
                            index++;
                        }
                    }
                }
            }

            // The new list is published and announced before the old view models are unhooked and
            // disposed. Bindings therefore switch to live objects first.
            this.parameters = paramVMs;
            this.OnPropertyChanged(nameof(this.Parameters));
            this.OnPropertyChanged(nameof(this.HasVisibleParameters));

            // Unhook and cleanup old parameter view models.
            foreach (WizardStepParameterViewModel paramVM in oldParams)
            {
                paramVM.PropertyChanged -= this.ParameterOnPropertyChanged;
                paramVM.Dispose();
            }
        }

        private bool IsDateTimeResult(IDeviceParameter parameter)
        { 
            // This is a plain substring test on the id, so any id containing "date" or "time"
            // anywhere is excluded from captured data.
            return parameter.UniqueId.Contains("date", true) || parameter.UniqueId.Contains("time", true);
        }

        private void AddInvalidWizardParameter(WizardStepParameter parm)
        {
            // The placeholder shows the unresolved id as read-only label text. The null id becomes
            // an empty string so the placeholder can still be built.
            var virtualParm = new VirtualParameter<string>("Invalid Parameter ID", "invalid-parameter-id", parm.Id ?? string.Empty, WidgetType.TextBlock);
            WizardStepParameterViewModel invalidParm = new WizardStepParameterViewModel(this, new WizardStepParameter("Invalid Parameter ID", -1, true, false, string.Empty, "Invalid Parameter", "TextBox", string.Empty), virtualParm);
            invalidParm.AddValidationError(ValidationMessageCode.MissingParameter, $"Parameter {parm.Id} not found!");
            this.parameters.Add(invalidParm);
        }

        private void RemoveWizardStep()
        {
            (this.Wizard as EditableWizardViewModel)?.RemoveWizardStepCommand.Execute(this);
            // WizardStepUpdated is raised even when the wizard is not editable and nothing was
            // removed.
            EventArgs eventArgs = new EventArgs();
            eventArgs.Raise(this, ref this.WizardStepUpdated);
        }

        private void AddWizardStepParameter()
        {
            // There must exist at least one device parameter in the device.
            IDeviceParameter parameter = this.Wizard.Device.Parameters.FirstOrDefault();
            if (parameter == null)
            {
                return;
            }

            // Create new device parameter and viewmodel.
            WizardStepParameter wizStepParam = new WizardStepParameter(parameter.UniqueId, parameter.Name, "None", false, 3.ToString());
            WizardStepParameterViewModel newParameterViewModel = new WizardStepParameterViewModel(this, wizStepParam);
            newParameterViewModel.WizardStepParameterUpdated += this.OnWizardStepParameterUpdated;

            // Add to list and notify any listeners.
            this.parameters.Add(newParameterViewModel);
            this.OnPropertyChanged(nameof(this.Parameters));
            this.OnPropertyChanged(nameof(this.HasVisibleParameters));
            EventArgs eventArgs = new EventArgs();
            eventArgs.Raise(this, ref this.WizardStepUpdated);
        }

        private void OnWizardStepParameterUpdated(object sender, EventArgs e)
        {
            EventArgs eventArgs = new EventArgs();
            eventArgs.Raise(this, ref this.WizardStepUpdated);
        }
    }
}
