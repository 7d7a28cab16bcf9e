/*
 * Lets the user bind a block property to a device parameter, with an optional page selector, a
 * text box for an unbound value and a grid of extended properties. On load it installs a filter on
 * the BlockProperty data context that limits the offered parameters to the requested DataType and
 * ValidatorType, and it sets up or hides the extended-properties grid. When the selection changes,
 * the page selector appears for paged parameters, and the unbound-value label and text box are
 * hidden once a real parameter is chosen. Typing into the parameter combo box opens its drop-down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Validation;
using Telerik.Windows.Controls;

namespace DortaTor.Csa.Evaluation.UI.Device.Controls
{
    /// <summary>
    /// Interaction logic for DeviceParameterBindingSelector.xaml
    /// </summary>
    public partial class DeviceParameterBindingSelector : UserControl
    {
        #region Dependency properties

        /// <summary>
        /// A null DataType applies no type restriction to the parameter filter.
        /// </summary>
        public static readonly DependencyProperty DataTypeProperty =
            DependencyProperty.Register("DataType", typeof (Type), typeof (DeviceParameterBindingSelector));

        /// <summary>
        /// Null or None applies no validator restriction to the parameter filter.
        /// </summary>
        public static readonly DependencyProperty ValidatorTypeProperty =
            DependencyProperty.Register("ValidatorType", typeof(ValidatorType?), typeof(DeviceParameterBindingSelector));

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof (string), typeof (DeviceParameterBindingSelector));

        public static readonly DependencyProperty IsLabelHiddenProperty =
            DependencyProperty.Register("IsLabelHidden", typeof(bool), typeof(DeviceParameterBindingSelector));

        public static readonly DependencyProperty IsUnboundDataValueHiddenProperty =
            DependencyProperty.Register("IsUnboundDataValueHidden", typeof(bool), typeof(DeviceParameterBindingSelector));

        public static readonly DependencyProperty DefineExtendedPropertiesProperty =
            DependencyProperty.Register("DefineExtendedProperties", typeof (bool),
                typeof (DeviceParameterBindingSelector));

        public static readonly DependencyProperty ExtendedPropertyNameProperty =
            DependencyProperty.Register("ExtendedPropertyName", typeof (string), typeof (DeviceParameterBindingSelector));

        public static readonly DependencyProperty ExtendedPropertyInstructionsProperty =
            DependencyProperty.Register("ExtendedPropertyInstructions", typeof (string), typeof (DeviceParameterBindingSelector));

        #endregion

        public DeviceParameterBindingSelector()
        {
            InitializeComponent();

            DeviceParameterComboBox.KeyDown += DeviceParameterComboBox_KeyDown;
        }

        [System.ComponentModel.Description("The data type of the parameter to select.")]
        public Type DataType
        {
            get { return GetValue(DataTypeProperty) as Type; }
            set { SetValue(DataTypeProperty, value); }
        }

        [System.ComponentModel.Description("The type of validator the parameter needs to have.")]
        public ValidatorType? ValidatorType
        {
            get { return GetValue(ValidatorTypeProperty) as ValidatorType?; }
            set { SetValue(ValidatorTypeProperty, value); }
        }

        [System.ComponentModel.Description("The label to display.")]
        public string Label
        {
            get { return GetValue(LabelProperty) as string; }
            set { SetValue(LabelProperty, value); }
        }

        [System.ComponentModel.Description("Whether the label is hidden.")]
        public bool IsLabelHidden
        {
            get
            {
                var value = GetValue(IsLabelHiddenProperty);
                // A null stored value reads as hidden.
                return value == null || (bool)value;
            }
            set { SetValue(IsLabelHiddenProperty, value); }
        }

        [System.ComponentModel.Description("Whether the unbound data value is hidden.")]
        public bool IsUnboundDataValueHidden
        {
            get
            {
                var value = GetValue(IsUnboundDataValueHiddenProperty);
                // A null stored value reads as shown.
                return value != null && (bool)value;
            }
            set { SetValue(IsUnboundDataValueHiddenProperty, value); }
        }

        [System.ComponentModel.Description("Whether to allow the user to define extended properties.")]
        public bool DefineExtendedProperties
        {
            get
            {
                // Any value that is not a bool reads as false.
                bool? value = GetValue(DefineExtendedPropertiesProperty) as bool?;
                return value.HasValue && value.Value;
            }
            set { SetValue(DefineExtendedPropertiesProperty, value); }
        }

        [System.ComponentModel.Description("The name of the extended property.")]
        public string ExtendedPropertyName
        {
            get { return GetValue(ExtendedPropertyNameProperty) as string; }
            set { SetValue(ExtendedPropertyNameProperty, value); }
        }

        [System.ComponentModel.Description("The instructions for the extended property.")]
        public string ExtendedPropertyInstructions
        {
            get { return GetValue(ExtendedPropertyInstructionsProperty) as string; }
            set { SetValue(ExtendedPropertyInstructionsProperty, value); }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // When the data context is not a BlockProperty, no filter is set or cleared, but the
            // page selector and grid setup below still run.
            var blockProperty = DataContext as BlockProperty;
            if (blockProperty != null)
            {
                // The filter is installed only when at least one criterion is active; otherwise it
                // is set to null.
                if (DataType != null || (ValidatorType != null && ValidatorType.Value != Validation.ValidatorType.None))
                {
                    // The lambda reads DataType and ValidatorType each time it runs, not when it
                    // is created, so later changes to those properties affect the filtering.
                    blockProperty.AvailableParametersFilter = pair =>
                        {
                            // The "-none-" entry always passes, so unbinding stays possible
                            // whatever the criteria are.
                            if (pair.Value.Name == "-none-")
                            {
                                return true;
                            }
                            // Types must match exactly: with DataType int, a parameter whose
                            // DataType is long is rejected.
                            if (DataType != null && pair.Value.DataType != DataType)
                            {
                                return false;
                            }
                            // When a validator type is requested, the parameter's validator type
                            // must equal it.
                            if (ValidatorType != null && ValidatorType != Validation.ValidatorType.None &&
                                pair.Value.Validator.Type != ValidatorType)
                            {
                                return false;
                            }
                            return true;
                        };
                }
                else
                {
                    blockProperty.AvailableParametersFilter = null;
                }
            }
            // Sets the page selector for the selection that is already in place at load time.
            SetPageSelectorVisibility();

            if (DefineExtendedProperties)
            {
                // Replaces the header of the third column, so the grid must have at least three
                // columns.
                ExtendedPropertiesGrid.Columns[2].Header =
                    new TextBlock { Text = ExtendedPropertyName };
            }
            else
            {
                // Without extended properties, both the instructions and the grid are collapsed.
                ExtendedPropertyInstructionText.Visibility = Visibility.Collapsed;
                ExtendedPropertiesGrid.Visibility = Visibility.Collapsed;
            }
        }

        private void OnBindToDeviceParameterSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetPageSelectorVisibility();
            // Index 0, the first entry, counts as unbound. For example, index 0 shows the
            // unbound-value text box, while index 3 collapses it.
            var binding = DeviceParameterComboBox.SelectedIndex > 0;
            // The chained assignment gives the label and the text box the same visibility.
            UnboundDataLabel.Visibility = UnboundDataTextBox.Visibility = binding ? Visibility.Collapsed : Visibility.Visible;
        }

        private void SetPageSelectorVisibility()
        {
            // Only a selected value that implements IPagedDeviceParameter shows the selector. It
            // fills the label with the page group name and the page combo box with that group's
            // page names.
            var pagedParameter = DeviceParameterComboBox.SelectedValue as IPagedDeviceParameter;
            if (pagedParameter != null)
            {
                PageSelectorStackPanel.Visibility = Visibility.Visible;
                PageGroupLabel.Text = pagedParameter.PageGroupInfo.PageGroupName;
                PageCombo.ItemsSource = pagedParameter.PageGroupInfo.PageGroupPageNames;
            }
            else
            {
                PageSelectorStackPanel.Visibility = Visibility.Collapsed;
            }
        }

        private void DeviceParameterComboBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Used to force the combo box to be open when we start typing with the keyboard
            this.DeviceParameterComboBox.IsDropDownOpen = true;
        }
    }
}
