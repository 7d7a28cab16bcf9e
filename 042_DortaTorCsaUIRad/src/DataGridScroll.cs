namespace DortaTor.Csa.UI.Rad
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Attached behaviour for data grids: with EnableSmoothScrolling the grid scrolls by pixels instead of
    /// jumping a whole row per step, and keeps its row virtualization.
    /// </summary>
    public static class DataGridScroll
    {
        public static readonly DependencyProperty EnableSmoothScrollingProperty =
            DependencyProperty.RegisterAttached("EnableSmoothScrolling", typeof(bool), typeof(DataGridScroll),
                                                new PropertyMetadata(false, OnEnableSmoothScrollingChanged));

        public static bool GetEnableSmoothScrolling(DependencyObject element)
        {
            return (bool)element.GetValue(EnableSmoothScrollingProperty);
        }

        public static void SetEnableSmoothScrolling(DependencyObject element, bool value)
        {
            element.SetValue(EnableSmoothScrollingProperty, value);
        }

        private static void OnEnableSmoothScrollingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualizingPanel.SetScrollUnit(d, (bool)e.NewValue ? ScrollUnit.Pixel : ScrollUnit.Item);
        }
    }
}
