using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

using DortaTor.Csa;

namespace Support.BlockGallery.PropertyEditors;
public class PropertyEditor : UserControl, IComponentConnector {
    public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(PropertyEditor));

    public static readonly DependencyProperty PathProperty = DependencyProperty.Register("Path", typeof(string), typeof(PropertyEditor), new PropertyMetadata(null, PropertyChangedCallback));

    public static readonly DependencyProperty ValueConverterProperty = DependencyProperty.Register("ValueConverter", typeof(IValueConverter), typeof(PropertyEditor), new PropertyMetadata(null, PropertyChangedCallback));

    [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
    internal TextBox ValueTextBox;

    private bool _contentLoaded;

    public PropertyEditor() {
        InitializeComponent();
    }

    [Description("The label to display.")]
    public string Label {
        get => GetValue(LabelProperty) as string;
        set => SetValue(LabelProperty, value);
    }

    [Description("The property path.")]
    public string Path {
        get => GetValue(PathProperty) as string;
        set => SetValue(PathProperty, value);
    }

    [Description("The converter to use for the value.")]
    public IValueConverter ValueConverter {
        get => GetValue(ValueConverterProperty) as IValueConverter;
        set => SetValue(ValueConverterProperty, value);
    }

    protected override void OnInitialized(EventArgs e) {
        var bindingExpression = ValueTextBox.GetBindingExpression(TextBox.TextProperty);
        var binding = bindingExpression?.ParentBinding;
        if (binding != null && binding.Converter != ValueConverter) {
            PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(ValueConverterProperty, null, ValueConverter));
        }

        base.OnInitialized(e);
    }

    private static void PropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
        if (obj is PropertyEditor propertyEditor) {
            if (args.Property.Name.EqualsOrdinal("path", true) ||
                args.Property.Name.EqualsOrdinal("valueconverter", true)) {
                var binding = new Binding(propertyEditor.Path) {
                    UpdateSourceTrigger = UpdateSourceTrigger.Default,
                    ValidatesOnDataErrors = true
                };
                if (propertyEditor.ValueConverter != null) {
                    binding.Converter = propertyEditor.ValueConverter;
                }

                propertyEditor.ValueTextBox.SetBinding(TextBox.TextProperty, binding);
            }
        }
    }

    [DebuggerNonUserCode()]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent() {
        if (_contentLoaded) {
            return;
        }

        _contentLoaded = true;
        var resourceLocater = new Uri("/Support.BlockGallery;component/propertyeditors/propertyeditor.xaml", UriKind.Relative);
        Application.LoadComponent(this, resourceLocater);
    }

    [DebuggerNonUserCode()]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
    [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    void IComponentConnector.Connect(int connectionId, object target) {
        if (connectionId == 1) {
            ValueTextBox = (TextBox)target;
        } else {
            _contentLoaded = true;
        }
    }
}
