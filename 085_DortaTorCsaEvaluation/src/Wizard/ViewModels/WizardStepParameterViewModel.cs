/*
 * Joins a wizard step's definition of a parameter to the view model of the device parameter it
 * names. The short constructor finds that parameter with FindParameter; the long one asks the
 * wizard for the parameter's view model, raises its property changes again here, and applies the
 * step's display options. Most properties read the definition first and fall back to the device
 * parameter, or to the definition's id when no parameter was found. Dispose gives the view model
 * back to the wizard through ReleaseParameterViewModel.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Wizard.ViewModels
{
    /// <summary>
    /// A parameter shown in a wizard step: the step's definition of it (<see cref="WizardStepParameter"/>) joined to
    /// the view model of the device parameter it names.
    /// </summary>
    public class WizardStepParameterViewModel : ViewModelBase
    {
        private readonly WizardStepParameter definition;
        private bool isHidden;
        private bool isExpanded;
        private bool isNameLabelVisible = true;

        public WizardStepParameterViewModel(WizardStepViewModel step, WizardStepParameter definition)
            : this(step, definition, FindParameter(step, definition))
        {
        }

        public WizardStepParameterViewModel(WizardStepViewModel step, WizardStepParameter definition, IDeviceParameter parameter)
        {
            step.AssertNotNull(nameof(step));
            definition.AssertNotNull(nameof(definition));
            this.Step = step;
            this.definition = definition;
            // With no parameter, ParameterViewModel stays null, so IsReadOnly reads true,
            // IsEnabled false, Widget None and Name the definition's id.
            if (parameter != null)
            {
                this.ParameterViewModel = step.Wizard.GetParameterViewModel(step.Wizard.Device, parameter);
                // Changes on the device parameter's view model are raised again here under the
                // same property names, so bindings to this object follow them.
                this.ParameterViewModel.PropertyChanged += (s, e) => this.OnPropertyChanged(e.PropertyName);
                // The step's display options, where it gives them, are what the parameter's widget shows.
                this.ParameterViewModel.DecimalPlaces = definition.DecimalPlaces ?? this.ParameterViewModel.DecimalPlaces;
                this.ParameterViewModel.ParameterPrefixOverride = definition.PrefixOverride ?? this.ParameterViewModel.ParameterPrefixOverride;
                this.ParameterViewModel.ParameterUnitsOverride = definition.UnitsOverride ?? this.ParameterViewModel.ParameterUnitsOverride;
            }
        }

        public event EventHandler WizardStepParameterUpdated;

        public WizardStepViewModel Step { get; }

        public WizardStepParameter Definition => this.definition;

        public DeviceParameterViewModel ParameterViewModel { get; }

        public IDeviceParameter Parameter => this.ParameterViewModel?.Parameter;

        public string Id => this.definition.Id;

        /// <summary>
        /// The parameter's unique id is used when one was found; otherwise the step's own id stands
        /// in.
        /// </summary>
        public string UniqueId => this.Parameter?.UniqueId ?? this.definition.Id;

        /// <summary>
        /// A null or empty NameOverride counts as none: with override "" and a parameter named
        /// "Gain" the name is "Gain", and with no parameter it is the definition's id.
        /// </summary>
        public string Name => string.IsNullOrEmpty(this.definition.NameOverride) ? this.Parameter?.Name ?? this.definition.Id : this.definition.NameOverride;

        public string NameOverride => this.definition.NameOverride;

        public int PageIndex => this.definition.PageIndex;

        /// <summary>
        /// Read-only when either the definition or the parameter says so.
        /// </summary>
        public bool IsReadOnly => this.definition.IsReadOnly || (this.ParameterViewModel?.ParameterIsReadOnly ?? true);

        /// <summary>
        /// Enabled only when the definition and the parameter are both enabled.
        /// </summary>
        public bool IsEnabled => this.definition.IsEnabled && (this.ParameterViewModel?.ParameterIsEnabled ?? false);

        public string IsVisibleParameterId => this.definition.IsVisibleParameterId;

        /// <summary>
        /// The definition's widget wins, then the parameter's, then None.
        /// </summary>
        public Widgets Widget => this.definition.WidgetOverride ?? this.Parameter?.Widget ?? Widgets.None;

        public Widgets? WidgetOverride => this.definition.WidgetOverride;

        public Units? UnitsOverride => this.definition.UnitsOverride;

        public Prefixes? PrefixOverride => this.definition.PrefixOverride;

        public int? DecimalPlaces => this.definition.DecimalPlaces;

        public bool ShowParameterLabel => this.definition.ShowParameterLabel;

        public IValidator Validator => this.Parameter?.Validator;

        public object CustomControl { get; set; }

        public bool IsHidden
        {
            get => this.isHidden;
            set => this.SetPropertyValue(ref this.isHidden, value, nameof(this.IsHidden));
        }

        public bool IsExpanded
        {
            get => this.isExpanded;
            set => this.SetPropertyValue(ref this.isExpanded, value, nameof(this.IsExpanded));
        }

        public bool IsNameLabelVisible
        {
            get => this.isNameLabelVisible;
            set => this.SetPropertyValue(ref this.isNameLabelVisible, value, nameof(this.IsNameLabelVisible));
        }

        /// <summary>
        /// Tells the view that the parameter's validation messages changed.
        /// </summary>
        public void OnErrorChanged()
        {
            // The device parameter's view model is told first, then HasError is raised, then
            // listeners of WizardStepParameterUpdated.
            this.ParameterViewModel?.OnErrorChanged();
            this.OnPropertyChanged(nameof(this.HasError));
            EventArgs.Empty.Raise(this, ref this.WizardStepParameterUpdated);
        }

        protected override void Dispose(bool disposing)
        {
            // The view model is given back only on the disposing path and only when the
            // constructor took one.
            if (disposing && this.ParameterViewModel != null)
            {
                this.Step.Wizard.ReleaseParameterViewModel(this.ParameterViewModel);
            }

            base.Dispose(disposing);
        }

        private static IDeviceParameter FindParameter(WizardStepViewModel step, WizardStepParameter definition)
        {
            var wizard = step?.Wizard;
            // A missing step, wizard, device or id gives no parameter, and the constructor then
            // leaves ParameterViewModel null.
            if (wizard?.Device == null || definition?.Id == null)
            {
                return null;
            }

            // A virtual parameter is named by its id without the "virtual-parameter-" prefix, as in the step's
            // collection lookup. A board's wizard also names the parameters of its chips: the wizard's device is
            // searched first, then the devices below it, as for the step's visibility parameter.
            IDeviceParameter parameter = null;
            // When Devices is empty, DefaultIfEmpty makes the loop search the wizard's own device
            // alone; each device is tried with the plain id and then with VirtualPrefix added, and
            // the first hit ends the search.
            foreach (var device in wizard.Devices.DefaultIfEmpty(wizard.Device))
            {
                var parameters = device.Parameters;
                if (parameters != null
                    && (parameters.TryGetParameter(definition.Id, true, out parameter)
                        || parameters.TryGetParameter(DeviceParameterExtensions.VirtualPrefix + definition.Id, true, out parameter)))
                {
                    break;
                }

                // The out value is cleared after a miss so that the loop ends with null when no
                // device holds the id.
                parameter = null;
            }

            if (parameter == null)
            {
                return null;
            }

            // A paged parameter is shown by the page that the definition names.
            if (parameter is IPagedDeviceParameter paged && definition.PageIndex >= 0)
            {
                // A negative PageIndex keeps the paged parameter itself; PageIndex 2 returns its
                // third wrapper.
                return paged.Wrappers[definition.PageIndex];
            }

            return parameter;
        }
    }
}
