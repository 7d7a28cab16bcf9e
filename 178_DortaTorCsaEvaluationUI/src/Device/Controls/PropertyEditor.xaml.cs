/*
 * Edits a single value through a text box whose Text binding is built in code from the Path and
 * ValueConverter properties. A change to either property runs the shared callback, which replaces
 * the text box's Text binding with a fresh one on Path that validates data errors and uses the
 * converter when one is set. OnInitialized also runs that callback when the text box already has a
 * binding whose converter differs from ValueConverter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DortaTor.Csa.Evaluation.UI.Device.Controls
{
    /// <summary>
    /// Interaction logic for PropertyEditor.xaml
    /// </summary>
    public partial class PropertyEditor : UserControl
    {
        #region Dependency properties

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof (string), typeof (PropertyEditor));

        /// <summary>
        /// Path and ValueConverter share one change callback, and both rebuild the same binding.
        /// </summary>
        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof (string), typeof (PropertyEditor),
                new PropertyMetadata(null, PropertyChangedCallback));

        public static readonly DependencyProperty ValueConverterProperty =
            DependencyProperty.Register("ValueConverter", typeof (IValueConverter), typeof (PropertyEditor),
                new PropertyMetadata(null, PropertyChangedCallback));

        #endregion

        public PropertyEditor()
        {
            InitializeComponent();
        }

        [System.ComponentModel.Description("The label to display.")]
        public string Label
        {
            get { return GetValue(LabelProperty) as string; }
            set { SetValue(LabelProperty, value); }
        }

        [System.ComponentModel.Description("The property path.")]
        public string Path
        {
            get { return GetValue(PathProperty) as string; }
            set { SetValue(PathProperty, value); }
        }

        [System.ComponentModel.Description("The converter to use for the value.")]
        public IValueConverter ValueConverter
        {
            get { return GetValue(ValueConverterProperty) as IValueConverter; }
            set { SetValue(ValueConverterProperty, value); }
        }

        /// <summary>
        /// Applies ValueConverter to a Text binding that is already on the text box by rebuilding it; with no
        /// binding yet, nothing changes.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            var bindingExpression = ValueTextBox.GetBindingExpression(TextBox.TextProperty);
            var binding = bindingExpression == null ? null : bindingExpression.ParentBinding;
            // The converters are compared by reference, and a rebuild happens only when a binding
            // already exists.
            if (binding != null && binding.Converter != ValueConverter)
            {
                // Synthetic event arguments naming ValueConverterProperty let the callback's
                // property-name check pass; the old value given as null is never read.
                PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(ValueConverterProperty, null, ValueConverter));
            }
            base.OnInitialized(e);
        }

        private static void PropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var propertyEditor = obj as PropertyEditor;
            if (propertyEditor != null)
            {
                // Only the Path and ValueConverter properties trigger a rebuild; any other
                // property leaves the binding as it is.
                if (args.Property.Name.EqualsOrdinal("path", true) || args.Property.Name.EqualsOrdinal("valueconverter", true))
                {
                    var binding = new Binding(propertyEditor.Path)
                    {
                        UpdateSourceTrigger = UpdateSourceTrigger.Default,
                        ValidatesOnDataErrors = true
                    };
                    // When no converter is set, the binding gets none and values pass through
                    // unconverted.
                    if (propertyEditor.ValueConverter != null)
                    {
                        binding.Converter = propertyEditor.ValueConverter;
                    }
                    // SetBinding replaces the previous Text binding. Each change builds a new
                    // binding from scratch, so setting Path to "Name" and then a converter leaves
                    // only the second binding, which carries both.
                    propertyEditor.ValueTextBox.SetBinding(TextBox.TextProperty, binding);
                }
            }
        }
    }
}
