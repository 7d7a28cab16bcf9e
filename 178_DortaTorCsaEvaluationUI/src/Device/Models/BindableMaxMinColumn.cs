using System.Windows;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    /// <summary>
    /// BindableMaxMinColumn class that derives from Source Telerik GridViewDataColumn class.
    /// </summary>
    public class BindableMaxMinColumn : Telerik.Windows.Controls.GridViewDataColumn
    {
        /// <summary>
        /// Defaults to an empty string; the getter returns null when null is assigned.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(
                                        "MaxValue",
                                        typeof(string),
                                        typeof(BindableMaxMinColumn),
                                        new UIPropertyMetadata(string.Empty));

        public string MaxValue
        {
            // Assigning null through SetValue makes this return null.
            get { return (string)this.GetValue(MaxValueProperty); }
            set { this.SetValue(MaxValueProperty, value); }
        }

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(
                                        "MinValue",
                                        typeof(string),
                                        typeof(BindableMaxMinColumn),
                                        new UIPropertyMetadata(string.Empty));

        public string MinValue
        {
            get { return (string)this.GetValue(MinValueProperty); }
            set { this.SetValue(MinValueProperty, value); }
        }
    }
}
