/*
 * A user control whose only code-side member is a Label string dependency property, exposed
 * through a CLR wrapper that uses GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace DortaTor.Csa.Evaluation.UI.Device.Controls
{
    /// <summary>
    /// Interaction logic for EnabledBlockPropertyBindingSelector.xaml
    /// </summary>
    public partial class EnabledBlockPropertyBindingSelector : UserControl
    {
        #region Dependency properties

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof (string), typeof (EnabledBlockPropertyBindingSelector));

        #endregion

        public EnabledBlockPropertyBindingSelector()
        {
            InitializeComponent();
        }

        [System.ComponentModel.Description("The label to display.")]
        public string Label
        {
            // Returns null while no label has been set.
            get { return GetValue(LabelProperty) as string; }
            set { SetValue(LabelProperty, value); }
        }
    }
}
