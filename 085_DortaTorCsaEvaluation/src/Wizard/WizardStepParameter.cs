using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    /// An object used to mark a parameter for inclusion in a wizard step.
    /// </summary>
    public class WizardStepParameter
    {
        private bool isEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardStepParameter"/> class.
        /// </summary>
        /// <param name="id">Parameter's unique id.</param>
        /// <param name="pageIndex">Page index as defined in step.</param>
        /// <param name="isReadOnly">Defines if the widget of this parameter is to readonly.</param>
        /// <param name="isEnabled">Defines if the parameter shows up as enabled.</param>
        /// <param name="isVisibleParameterId">Defines the parameterid used to control visibility.</param>
        /// <param name="nameOverride">Gets or sets an alternate name/label to use on the Wizard UI.</param>
        /// <param name="widgetOverride">Gets or sets an alternate <see cref="Widgets"/> to use on the Wizard UI.</param>
        /// <param name="decimalPlaces">Defines the decimalplaces used for display.</param>
        public WizardStepParameter(string id, int pageIndex, bool isReadOnly, bool isEnabled, string isVisibleParameterId, string nameOverride, string widgetOverride, string decimalPlaces)
        {
            this.Id = id;
            this.PageIndex = pageIndex;
            this.IsReadOnly = isReadOnly;
            this.IsEnabled = isEnabled;
            this.IsVisibleParameterId = isVisibleParameterId;
            this.NameOverride = nameOverride;
            // Any override equal to default(Widgets) becomes null, so the default member cannot be
            // used as an explicit override. Null means no override.
            this.WidgetOverride = widgetOverride.SafeCast<Widgets>();

            if (this.WidgetOverride == default(Widgets))
            {
                this.WidgetOverride = null;
            }

            // DecimalPlaces stays null for a null, empty or non-integer string such as "abc".
            // int.TryParse accepts surrounding whitespace and a sign, so " 3" gives 3 and "-1"
            // gives -1.
            if (!string.IsNullOrEmpty(decimalPlaces) &&
                int.TryParse(decimalPlaces, out var places))
            {
                this.DecimalPlaces = places;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardStepParameter"/> class.
        /// </summary>
        /// <param name="id">Parameter's unique id.</param>
        /// <param name="pageIndex">Page index as defined in step.</param>
        /// <param name="isReadOnly">Defines if the widget of this parameter is to readonly.</param>
        /// <param name="isEnabled">Defines if the parameter shows up as enabled.</param>
        /// <param name="isVisibleParameterId">Defines the parameterid used to control visibility.</param>
        /// <param name="nameOverride">Gets or sets an alternate name/label to use on the Wizard UI.</param>
        /// <param name="widgetOverride">Gets or sets an alternate <see cref="Widgets"/> to use on the Wizard UI.</param>
        /// <param name="decimalPlaces">Defines the decimalplaces used for display.</param>
        /// <param name="unitsOverride">Defines the unit used for display.</param>
        /// <param name="prefixOverride">Defines the prefix used for display.</param>
        public WizardStepParameter(string id, int pageIndex, bool isReadOnly, bool isEnabled, string isVisibleParameterId, string nameOverride, string widgetOverride, string decimalPlaces, string unitsOverride, string prefixOverride)
            : this(id, pageIndex, isReadOnly, isEnabled, isVisibleParameterId, nameOverride, widgetOverride, decimalPlaces)
        {
            // As with the widget, a value equal to default(Units) is stored as null, meaning no
            // unit override.
            this.UnitsOverride = unitsOverride.SafeCast<Units>();

            if (this.UnitsOverride == default(Units))
            {
                this.UnitsOverride = null;
            }

            // A value equal to default(Prefixes) is stored as null, meaning no prefix override.
            this.PrefixOverride = prefixOverride.SafeCast<Prefixes>();

            if (this.PrefixOverride == default(Prefixes))
            {
                this.PrefixOverride = null;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardStepParameter"/> class.
        /// </summary>
        /// <param name="id">Parameter's unique id.</param>
        /// <param name="pageIndex">Page index as defined in step.</param>
        /// <param name="isReadOnly">Defines if the widget of this parameter is to readonly.</param>
        /// <param name="isEnabled">Defines if the parameter shows up as enabled.</param>
        /// <param name="isVisibleParameterId">Defines the parameterid used to control visibility.</param>
        /// <param name="nameOverride">Gets or sets an alternate name/label to use on the Wizard UI.</param>
        /// <param name="widgetOverride">Gets or sets an alternate <see cref="Widgets"/> to use on the Wizard UI.</param>
        /// <param name="decimalPlaces">Defines the decimalplaces used for display.</param>
        /// <param name="unitsOverride">Defines the unit used for display.</param>
        /// <param name="prefixOverride">Defines the prefix used for display.</param>
        /// <param name="showParameterLabel">Defines if the label of the parameter is to be displayed.</param>
        public WizardStepParameter(string id, int pageIndex, bool isReadOnly, bool isEnabled, string isVisibleParameterId, string nameOverride, string widgetOverride, string decimalPlaces, string unitsOverride, string prefixOverride, bool showParameterLabel)
            : this(id, pageIndex, isReadOnly, isEnabled, isVisibleParameterId, nameOverride, widgetOverride, decimalPlaces, unitsOverride, prefixOverride)
        {
            // Only this constructor and the two short ones set ShowParameterLabel. The eight- and
            // ten-argument constructors leave it false.
            this.ShowParameterLabel = showParameterLabel;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardStepParameter"/> class.
        /// </summary>
        /// <param name="id">Parameter's unique id.</param>
        /// <param name="nameOverride">Gets or sets an alternate name/label to use on the Wizard UI.</param>
        /// <param name="widgetOverride">Gets or sets an alternate <see cref="Widgets"/> to use on the Wizard UI.</param>
        /// <param name="isReadOnly">Defines if the widget of this parameter is to readonly.</param>
        /// <param name="decimalPlaces">Defines the decimalplaces used for display.</param>
        public WizardStepParameter(string id, string nameOverride, string widgetOverride, bool isReadOnly, string decimalPlaces)
            : this(id, pageIndex: 0, isReadOnly, true, null, nameOverride, widgetOverride, decimalPlaces)
        {
            // Defaults used here: page 0, enabled, no visibility parameter, label shown.
            this.ShowParameterLabel = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardStepParameter"/> class.
        /// </summary>
        /// <param name="parameter">Device parameter related to this step parameter.</param>
        /// <param name="decimalPlaces">Defines the decimalplaces used for display.</param>
        public WizardStepParameter(IDeviceParameter parameter, int decimalPlaces)
            : this(parameter.UniqueId, 0, parameter.IsReadOnly, true, null, parameter.Name, parameter.Widget.ToString(), decimalPlaces.ToString())
        {
            // The int is turned into a string and parsed back, so any value is kept, e.g. 2 gives
            // DecimalPlaces = 2. A null parameter throws before this body runs.
            this.ShowParameterLabel = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardStepParameter"/> class for a parameter of the
        /// wizard's own device, with the parameter's name, widget and access.
        /// </summary>
        /// <param name="parameter">Device parameter related to this step parameter.</param>
        /// <param name="context">Where the parameter is found.</param>
        public WizardStepParameter(IDeviceParameter parameter, WizardParameterContext context = WizardParameterContext.GeneralDevice)
            : this(parameter.UniqueId, 0, parameter.IsReadOnly, true, null, parameter.Name, parameter.Widget.ToString(), null)
        {
            this.ShowParameterLabel = true;
        }

        /// <summary>
        /// Gets or sets the parameter's unique id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the page index as defined in step.
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter shows up as enabled.
        /// </summary>
        public bool IsEnabled
        {
            // The read-only flag always wins: with IsReadOnly true this is false whatever was
            // stored. Clearing IsReadOnly makes the stored value visible again.
            get => this.isEnabled && !this.IsReadOnly;
            set => this.isEnabled = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the widget of this parameter is to readonly.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets or sets the parameter id used to control visibility.
        /// </summary>
        public string IsVisibleParameterId { get; set; }

        /// <summary>
        /// Gets or sets an alternate name/label to use on the Wizard UI.
        /// </summary>
        public string NameOverride { get; set; }

        /// <summary>
        /// Gets or sets an alternate <see cref="Widgets"/> to use on the Wizard UI.
        /// </summary>
        public Widgets? WidgetOverride { get; set; }

        /// <summary>
        /// Gets or sets an alternate <see cref="Units"/> to use on the Wizard UI.
        /// </summary>
        public Units? UnitsOverride { get; set; }

        /// <summary>
        /// Gets or sets an alternate <see cref="Prefixes"/> to use on the Wizard UI.
        /// </summary>
        public Prefixes? PrefixOverride { get; set; }

        /// <summary>
        /// Gets or sets a decimal places value to use when displaying numeric/textual parameters.
        /// </summary>
        public int? DecimalPlaces { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter label is to be displayed.
        /// </summary>
        public bool ShowParameterLabel { get; set; }
    }
}
