using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.UI.Device.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DortaTor.Csa.Evaluation.UI.Device.Controls
{
    /// <summary>
    /// Interaction logic for DeviceParameterSelector.xaml.
    /// </summary>
    public partial class DeviceParameterSelector
    {
        /// <summary>
        /// This contains the view model for the control.
        /// </summary>
        private readonly DeviceParameterSelectorViewModel viewmodel = new DeviceParameterSelectorViewModel();

        /// <summary>
        /// The available device parameters that the user can select the source of data from this control.
        /// </summary>
        public static readonly DependencyProperty AvailableParametersProperty = DependencyProperty.Register(
            "AvailableParameters",
            typeof(IEnumerable<DeviceParameterKeyValuePair>),
            typeof(DeviceParameterSelector),
            new PropertyMetadata(null, PropertyChangedCallback));

        /// <summary>
        /// This contains the property key for the selected page of this control.
        /// </summary>
        public static readonly DependencyProperty SelectedPageIndexProperty = DependencyProperty.Register(
            "SelectedPageIndex",
            typeof(int),
            typeof(DeviceParameterSelector),
            new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PropertyChangedCallback));

        /// <summary>
        /// This contains the property key for the selected parameter id of this control.
        /// </summary>
        public static readonly DependencyProperty SelectedParameterIdProperty = DependencyProperty.Register(
            "SelectedParameterId",
            typeof(string),
            typeof(DeviceParameterSelector),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PropertyChangedCallback));

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceParameterSelector"/> class.
        /// </summary>
        public DeviceParameterSelector()
        {
            // InitializeComponent must run first, because SelectorGrid is only assigned once the
            // XAML has been loaded.
            this.InitializeComponent();

            // The view model is set on the inner grid rather than on the control itself. The
            // control keeps the DataContext it inherits from its parent, so bindings made on its
            // dependency properties still resolve against the outer screen.
            this.SelectorGrid.DataContext = this.viewmodel;
        }

        /// <summary>
        /// Gets or sets the available device parameters that the user can select the source of data from this control.
        /// </summary>
        [Description("The parameters that are available for the user to select.")]
        public IEnumerable<DeviceParameterKeyValuePair> AvailableParameters
        {
            get
            {
                // This returns null when nothing has been set, because the registered default is
                // null.
                return this.GetValue(AvailableParametersProperty) as IEnumerable<DeviceParameterKeyValuePair>;
            }

            set
            {
                // A null assignment made through this setter is stored as an empty sequence.
                // Bindings call SetValue directly and skip this substitution, so the callback can
                // still receive null from a binding.
                this.SetValue(AvailableParametersProperty, value ?? Enumerable.Empty<DeviceParameterKeyValuePair>());
            }
        }

        /// <summary>
        /// Gets or sets the selected parameter id.
        /// </summary>
        [Description("The selected device parameter key/value pair.")]
        public string SelectedParameterId
        {
            get
            {
                return this.GetValue(SelectedParameterIdProperty) as string;
            }

            set
            {
                this.SetValue(SelectedParameterIdProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected page index.
        /// </summary>
        [Description("The selected page index.")]
        public int SelectedPageIndex
        {
            get
            {
                // The registered default is -1, meaning no page is selected. The fallback keeps
                // that meaning if the stored value is not an int.
                return (this.GetValue(SelectedPageIndexProperty) as int?) ?? -1;
            }

            set
            {
                // This write also flows back through the two-way binding. SetCurrentParameterId
                // relies on that to put the page back after the view model changes the parameter.
                this.SetValue(SelectedPageIndexProperty, value);
            }
        }

        /// <summary>
        /// Takes action when a dependency property's value is changed.
        /// </summary>
        /// <param name="dependencyObject">The dependency object containing the changed property.</param>
        /// <param name="args"><see cref="DependencyPropertyChangedEventArgs"/></param>
        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            // Make sure the dependency object is the expected type.
            DeviceParameterSelector control = dependencyObject as DeviceParameterSelector;

            // The callback is shared by all three properties, so it only acts on instances of this
            // control.
            if (control == null)
            {
                return;
            }

            // Verify which property was changed
            if (args.Property == AvailableParametersProperty)
            {
                // Set the available parameters
                control.viewmodel.SetParameters(control.AvailableParameters);
            }
            else if (args.Property == SelectedParameterIdProperty || args.Property == SelectedParameterIdProperty)
            {
                // Call it after the framework is loaded.
                control.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => control.SetCurrentParameterId()));
            }
        }

        /// <summary>
        /// Set the currently selected parameter.
        /// </summary>
        private void SetCurrentParameterId()
        {
            // preserve the selected page
            int selectedPageIndex = this.SelectedPageIndex;

            // Select the parameter
            this.viewmodel.SetParameter(this.SelectedParameterId);

            // restore the selected page
            this.SelectedPageIndex = selectedPageIndex;
        }

        /// <summary>
        /// Occurs when a key is pressed on the device parameter source combo box.
        /// </summary>
        /// <param name="sender">The control that raised the event.</param>
        /// <param name="e">Key event data.</param>
        private void OnDeviceParameterComboKeyDown(object sender, KeyEventArgs e)
        {
            // Any key opens the list, so the typed input lands in the open drop-down instead of
            // changing the selection while the list is closed.
            this.DeviceParameterCombo.IsDropDownOpen = true;
        }
    }
}
