/*
 * Hosts a device parameter view model as its content and passes a widget override down to that
 * view model. Setting ParameterViewModel places the view model in Content. Setting WidgetOverride
 * stores the override on the view model when it differs from the view model's own widget, then
 * reassigns Content so the view is rebuilt. The override is only applied while a view model is
 * present: an override set before the view model is not applied when the view model is set later.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Evaluation.UI.Device.Controls
{
    /// <summary>
    /// Device parameter control
    /// </summary>
    public partial class DeviceParameterControl : UserControl
    {
        /// <summary>
        /// Device parameter View model property
        /// </summary>
        public static readonly DependencyProperty ParameterViewModelProperty = DependencyProperty.Register("ParameterViewModel", typeof(DeviceParameterViewModel), typeof(DeviceParameterControl), new PropertyMetadata(ParameterViewModelChanged));
        /// <summary>
        /// Widget override property
        /// </summary>
        public static readonly DependencyProperty WidgetOverrideProperty = DependencyProperty.Register("WidgetOverride", typeof(Widgets), typeof(DeviceParameterControl), new PropertyMetadata(WidgetOverrideChanged));

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceParameterControl" /> class.
        /// </summary>
        public DeviceParameterControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the parameter view model.
        /// </summary>
        [Description("The device parameter view model.")]
        public DeviceParameterViewModel ParameterViewModel
        {
            get { return this.GetValue(ParameterViewModelProperty) as DeviceParameterViewModel; }
            set { this.SetValue(ParameterViewModelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the widget override.
        /// </summary>
        [Description("The widget override.")]
        public Widgets WidgetOverride
        {
            // Falls back to default(Widgets) whenever the stored value is not a Widgets instance.
            get { return (Widgets)(this.GetValue(WidgetOverrideProperty) is Widgets ? this.GetValue(WidgetOverrideProperty) : default(Widgets)); }
            set { this.SetValue(WidgetOverrideProperty, value); }
        }

        private static void ParameterViewModelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            DeviceParameterControl control = sender as DeviceParameterControl;
            if (control != null)
            {
                // The view model object itself becomes Content, so what appears is whatever WPF
                // resolves for that object.
                control.Content = control.ParameterViewModel;
            }
        }

        private static void WidgetOverrideChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            DeviceParameterControl control = sender as DeviceParameterControl;
            if (control != null && control.ParameterViewModel != null)
            {
                // If the override equals the view model's own ParameterWidget,
                // ParameterWidgetOverride is left as it was rather than set to the same value.
                if (control.ParameterViewModel.ParameterWidget != control.WidgetOverride)
                {
                    control.ParameterViewModel.ParameterWidgetOverride = control.WidgetOverride;
                }

                // Reassigning the same object would not count as a change, so clearing Content
                // first forces WPF to rebuild the presentation and pick up the new override.
                control.Content = null;
                control.Content = control.ParameterViewModel;
            }
        }
    }
}
