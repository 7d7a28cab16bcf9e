using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.UI.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.Controls
{
    /// <summary>
    /// Interaction logic for ExpressionControl.xaml.
    /// </summary>
    public partial class ExpressionControl
    {
        private bool inEditMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionControl"/> class.
        /// </summary>
        public ExpressionControl()
        {
            // InitializeComponent must run first, since DisplayTextBox exists only after it; the
            // control then starts in display mode, showing the formatted value until the box gains
            // focus.
            this.InitializeComponent();
            this.SetEditMode(false);
        }

        private void TextBoxOnFocusChanged(object sender, RoutedEventArgs e)
        {
            // Handles both GotFocus and LostFocus, so the box's IsFocused decides the mode: focus
            // in edits the raw value, focus out goes back to display.
            this.SetEditMode(this.DisplayTextBox.IsFocused);
        }

        /// <summary>
        /// Sets the mode that this control is in. Since expressions are bound to VMs via the DataContext property we have to
        /// actually bind/unbind the textboxes depending on the desired state to avoid invalid VM operations.
        /// </summary>
        /// <param name="value">A value indicating if the control should be in the edit mode.</param>
        /// <remarks>
        /// When going from edit to display mode we do an update of the source as by default the binding is set to 'lost focus'
        /// as explained <a href="https://msdn.microsoft.com/en-us/library/ms752347(v=vs.110).aspx">here</a>.
        /// </remarks>
        private void SetEditMode(bool value)
        {
            this.inEditMode = value;
            if (value)
            {
                // The edit binding is TwoWay against the DataContext, so typed text reaches
                // ParameterValue.
                var parameterValueBinding = new Binding(nameof(DeviceParameterViewModel<string>.ParameterValue)) { Mode = BindingMode.TwoWay };
                this.DisplayTextBox.SetBinding(TextBox.TextProperty, parameterValueBinding);
            }
            else
            {
#pragma warning disable CA1502 // Avoid excessive complexity
                // SetBinding below replaces this expression, so any pending edit must be pushed to
                // the source before that happens. The TwoWay check skips the push when the box has
                // no binding or still holds the one-way display binding, as in the constructor.
                var bindingExpression = this.DisplayTextBox.GetBindingExpression(TextBox.TextProperty);
                if (bindingExpression?.ParentBinding?.Mode == BindingMode.TwoWay)
                {
                    // Source should be updated
                    bindingExpression.UpdateSource();
                }
#pragma warning restore CA1502 // Avoid excessive complexity

                // OneWay, so the formatted text is never written back to the view model.
                var parameterDisplayValueBinding = new Binding(nameof(DeviceParameterViewModel.ParameterDisplayValue)) { Mode = BindingMode.OneWay };
                this.DisplayTextBox.SetBinding(TextBox.TextProperty, parameterDisplayValueBinding);
            }
        }

        private void TextBoxOnKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Return) || (e.Key == Key.Return))
            {
                // Marking Return handled stops it going further; moving focus away raises
                // LostFocus, which commits the value through SetEditMode(false).
                e.Handled = true;
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
