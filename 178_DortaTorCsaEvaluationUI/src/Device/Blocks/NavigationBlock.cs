namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml.Linq;

    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.Evaluation.UI.Device.Editors;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.UI.Controls;
    using DortaTor.Csa.UI.Management;
    using DortaTor.Csa.UI.Navigation;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// Represents a <see cref="Block" /> that navigates to a view of a device.
    /// </summary>
    public class NavigationBlock : Block
    {
        private readonly NavigationService navigationService;
        private readonly ICommand navigateToCommand;
        private TabDockPosition dockPosition;
        private string label = "Navigate";
        private string viewName = string.Empty;

        /// <summary>
        ///     Initializes a new instance of the <see cref="NavigationBlock" /> class.
        /// </summary>
        /// <param name="navigationService">
        ///     The navigation service.
        /// </param>
        public NavigationBlock(NavigationService navigationService)
        {
            this.navigationService = navigationService;
            this.DisplayName = "Navigation Block";
            // The base block does not enforce a frequency range here, because this block has no
            // signal ports.
            this.EnforceFrequencyRange = false;
            // The command can always execute, so the button is never disabled. Problems are
            // reported through validation errors instead.
            this.navigateToCommand = new Command(o => { return true; }, o =>
            {
                      this.NavigateToView();
            });
        }

        internal NavigationBlock()
        {
        }

        /// <summary>
        ///     Gets the the command used to takes the action on a button click.
        /// </summary>
        public ICommand NavigateToCommand
        {
            get { return this.navigateToCommand; }
        }

        /// <summary>
        /// Gets the block category.
        /// </summary>
        /// <value>The block category.</value>
        public override string BlockCategory
        {
            get { return "Sequence Blocks"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public override string Description
        {
            get { return "Allows execution of a naviagtion device sequence that will open the designated view."; }
        }

        /// <summary>
        /// Gets the default height.
        /// </summary>
        /// <value>The default height.</value>
        public override double DefaultHeight
        {
            get { return (double)Application.Current.FindResource("mediumBlockHeight"); }
        }

        /// <summary>
        /// Gets the default width.
        /// </summary>
        /// <value>The default width.</value>
        public override double DefaultWidth
        {
            get { return (double)Application.Current.FindResource("wideBlockHeight"); }
        }

        /// <summary>
        /// Gets the properties editor type.
        /// </summary>
        /// <value>The properties editor type.</value>
        public override Type PropertiesEditorType
        {
            get { return typeof(NavigationBlockPropertiesEditor); }
        }

        /// <summary>
        /// Gets the runtime editor type.
        /// </summary>
        /// <value>The runtime editor type.</value>
        public override Type RuntimeEditorType
        {
            get { return null; }
        }

        /// <summary>
        ///     Gets or sets the label.
        /// </summary>
        public string Label
        {
            get
            {
                return this.label;
            }

            set
            {
                this.label = value;
                this.OnPropertyChanged("Label");
            }
        }

        /// <summary>
        ///     Gets or sets the name of the view.
        /// </summary>
        public string ViewName
        {
            get
            {
                return this.viewName;
            }

            set
            {
                this.viewName = value;
                this.OnPropertyChanged("ViewName");
            }
        }

        /// <summary>
        /// Gets or sets the dock position.
        /// </summary>
        /// <value>The dock position.</value>
        public TabDockPosition DockPosition
        {
            get
            {
                return this.dockPosition;
            }

            set
            {
                this.dockPosition = value;
                this.OnPropertyChanged("DockPosition");
            }
        }

        /// <summary>
        /// Gets the valid view nodes.
        /// </summary>
        /// <value>The valid view nodes.</value>
        public IEnumerable<string> AvailableViews
        {
            // Only children that are object nodes are listed. The query is lazy, so each
            // enumeration reflects the device's current children. With no device it yields an
            // empty sequence.
            get
            {
                if (this.Device != null)
                {
                    return this.Device.Children.OfType<IObjectNode>().Select(o => o.Name);
                }

                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        ///     Serializes block information.
        /// </summary>
        /// <param name="info">
        ///     The information.
        /// </param>
        protected override void SerializeBlockInformation(XElement info)
        {
            // A null element is ignored. ViewName and DockPosition are written as attributes and
            // Label as a child element; DeserializeBlockInformation reads these same names.
            if (info != null)
            {
                info.SetAttributeValue("ViewName", this.ViewName);
                info.SetAttributeValue("DockPosition", this.DockPosition.ToString());
                info.Add(new XElement("Label", this.Label));
            }
        }

        /// <summary>
        ///     Deserializes block information.
        /// </summary>
        /// <param name="info">
        ///     The information.
        /// </param>
        protected override void DeserializeBlockInformation(XElement info)
        {
            if (info != null)
            {
                this.Label = info.Descendants("Label").First().Value;
                this.ViewName = info.AttributeValue("ViewName", string.Empty);
                // The stored text is the enum name written by ToString, so the two must stay in
                // step.
                this.DockPosition = (TabDockPosition)Enum.Parse(typeof(TabDockPosition), info.AttributeValue("DockPosition", string.Empty));
            }
        }

        /// <summary>Occurs when a property changes.</summary>
        /// <param name="propertyName">Name of the property that has changed.</param>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Only Device and ViewName affect the view errors, so changes to Label or DockPosition
            // skip revalidation.
            if (propertyName == "Device" || propertyName == "ViewName")
            {
                this.ValidateView();
            }
        }

        private void ValidateView()
        {
            // Errors are cleared first so errors from a previous device or view name do not pile
            // up.
            this.Validation.ClearErrors(() => this.ViewName);

            if (this.Device == null)
            {
                this.Validation.AddError(() => this.ViewName, ValidationMessageCode.NoDevice, "Device has not been resolved.");
            }
            else if (string.IsNullOrEmpty(this.ViewName))
            {
                this.Validation.AddError(() => this.ViewName, ValidationMessageCode.NoDevice, "View name has not been specified.");
            }

            var device = this.Device;
            // This check is a case-insensitive exact match against all children, the same match
            // that navigation below uses to resolve the view.
            if (device != null && !device.Children.Any(c => c.Name.EqualsOrdinal(this.ViewName, true)))
            {
                this.Validation.AddError(
                    () => this.ViewName,
                    ValidationMessageCode.NonMatchingDevice,
                    "View name {0} is not valid for the device.".FormatInvariant(this.ViewName));
            }
        }

        private void NavigateToView()
        {
            // With no view name, a single error replaces any earlier ones and nothing is
            // navigated.
            if (string.IsNullOrEmpty(this.ViewName))
            {
                this.Validation.ClearErrors(() => this.ViewName);
                this.Validation.AddError(
                    () => this.ViewName,
                    ValidationMessageCode.NonMatchingDevice,
                    "Invalid value, view name has not been specified for navigation block.");
                return;
            }

            var device = this.Device;
            
            // For any other dock position, the device itself is opened in the document host first.
            // The chosen view then opens in the requested position.
            if (this.DockPosition != TabDockPosition.DocumentHost && device != null)
            {
                navigationService.NavigateTo(device.GetPath(), TabDockPosition.DocumentHost);
            }

            // Only the first child whose name matches exactly, ignoring case, is used. Duplicate
            // names resolve to the earliest child.
            var viewNodePath = device == null ? null : device.Children.FirstOrDefault(c => c.Name.EqualsOrdinal(this.ViewName, true))?.GetPath();

            // On success, errors are cleared. On failure below, they are replaced by one "no path"
            // error.
            if (!string.IsNullOrEmpty(viewNodePath))
            {
                this.Validation.ClearErrors(() => this.ViewName);
                this.navigationService.NavigateTo(viewNodePath, this.DockPosition);
                return;
            }

            this.Validation.ClearErrors(() => this.ViewName);
            this.Validation.AddError(
                () => this.ViewName,
                ValidationMessageCode.NonMatchingDevice,
                "Invalid value, no path could be resolved for view called: " + this.ViewName + ".");
        }
    }
}
