using System.Windows;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    /// <summary>
    /// BindableMaxMinColumn class that derives from Source Telerik GridViewDataColumn class.
    /// </summary>
    public class BindableMaxMinColumn : Telerik.Windows.Controls.GridViewDataColumn
    {
        /// <summary>
        /// Defaults to an empty string, so ToString in the getter has a value to call on until null
        /// is assigned.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(
                                        "MaxValue",
                                        typeof(string),
                                        typeof(BindableMaxMinColumn),
                                        new UIPropertyMetadata(string.Empty));

        public string MaxValue
        {
            // Assigning null through SetValue makes ToString throw here.
            get { return this.GetValue(MaxValueProperty).ToString(); }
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
            get { return this.GetValue(MinValueProperty).ToString(); }
            set { this.SetValue(MinValueProperty, value); }
        }
    }
}
