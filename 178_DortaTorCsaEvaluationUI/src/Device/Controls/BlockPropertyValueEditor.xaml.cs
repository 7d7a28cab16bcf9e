/*
 * Editor with a label and a value combo box whose display is set from dependency properties when
 * the control loads. ComboDisplayMember picks which member of each item the combo box shows, and
 * its enum name is used directly as the DisplayMemberPath. ComboDisplayFormat, when non-empty,
 * becomes the item string format. Both values are read in OnLoaded and copied onto the combo box
 * there.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DortaTor.Csa.Evaluation.UI.Device.Controls
{
    /// <summary>
    /// Interaction logic for BlockPropertyValueEditor.xaml
    /// </summary>
    public partial class BlockPropertyValueEditor : UserControl
    {
        /// <summary>
        /// Each member name doubles as a property path on the combo box items, so renaming a member
        /// changes which item property is displayed.
        /// </summary>
        public enum EnumerationDisplayEnum
        {
            DisplayName,
            LookupValue
        }

        #region Dependency properties

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof (string), typeof (BlockPropertyValueEditor));

        public static readonly DependencyProperty ComboDisplayMemberProperty =
            DependencyProperty.Register("ComboDisplayMember", typeof (EnumerationDisplayEnum),
                typeof (BlockPropertyValueEditor));

        public static readonly DependencyProperty ComboDisplayFormatProperty =
            DependencyProperty.Register("ComboDisplayFormat", typeof (string), typeof (BlockPropertyValueEditor));

        #endregion

        public BlockPropertyValueEditor()
        {
            InitializeComponent();
        }

        [System.ComponentModel.Description("The label to display.")]
        public string Label
        {
            get { return GetValue(LabelProperty) as string; }
            set { SetValue(LabelProperty, value); }
        }

        [System.ComponentModel.Description("The member to use for the ComboBox's DisplayMember.")]
        public EnumerationDisplayEnum ComboDisplayMember
        {
            get
            {
                var value = GetValue(ComboDisplayMemberProperty);
                EnumerationDisplayEnum result;
                // Falls back to DisplayName when the stored value is null or its text does not
                // parse as a member name.
                return value != null && Enum.TryParse(value.ToString(), out result) ? result : EnumerationDisplayEnum.DisplayName;
            }
            set { SetValue(ComboDisplayMemberProperty, value); }
        }

        [System.ComponentModel.Description("The display format used in the ComboBox.")]
        public string ComboDisplayFormat
        {
            get { return GetValue(ComboDisplayFormatProperty) as string; }
            set { SetValue(ComboDisplayFormatProperty, value); }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // For example, LookupValue gives a DisplayMemberPath of "LookupValue".
            ValueComboBox.DisplayMemberPath = ComboDisplayMember.ToString();
            // A null or empty format leaves the combo box's current ItemStringFormat untouched.
            if (!string.IsNullOrEmpty(ComboDisplayFormat))
            {
                ValueComboBox.ItemStringFormat = ComboDisplayFormat;
            }
        }
    }
}
