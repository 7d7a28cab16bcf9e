namespace DortaTor.Csa.UI
{
    using DortaTor.Csa.UI.Binders;
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A class to enable additional properties to be set on a WPF ListBox control.
    /// </summary>
    /// <seealso cref="DependencyObject" />
    public static class ListBoxPropertyExtensions
    {
        /// <summary>
        /// This is a set-only property made available in all <see cref="ListBox" /> controls.
        /// This allows the view model to make its property which is "bound" to the view's <see cref="ListBox.SelectedItems" />
        /// property to reflect current values.
        /// </summary>
        public static readonly DependencyProperty SelectedValuesProperty = DependencyProperty.RegisterAttached(
            "SelectedValues",
            typeof(IList),
            typeof(ListBoxPropertyExtensions),
            new FrameworkPropertyMetadata(
                null,
                OnSelectedValuesChanged));

        /// <summary>
        /// Holds the binder created for each list box, so a later change of SelectedValues can
        /// dispose the binder it replaces.
        /// </summary>
        private static readonly DependencyProperty BinderProperty = DependencyProperty.RegisterAttached(
            "Binder",
            typeof(ListBoxSelectedItemsBinder),
            typeof(ListBoxPropertyExtensions));

        /// <summary>
        /// Sets the selected values associated with the given <see cref="ListBox" />.
        /// </summary>
        /// <param name="element">The control to set.</param>
        /// <param name="value">The value.</param>
        public static void SetSelectedValues(ListBox element, IEnumerable value)
        {
            // The value is stored as typed here; the change handler later casts it to IList, so it
            // must implement IList as well as IEnumerable.
            element.SetValue(SelectedValuesProperty, value);
        }

        /// <summary>
        /// Gets the selected values associated with the given <see cref="ListBox" />.
        /// </summary>
        /// <param name="element">The control to get.</param>
        /// <returns>The set of view models bound to the control.</returns>
        public static IEnumerable GetSelectedValues(ListBox element)
        {
            return (IEnumerable)element.GetValue(SelectedValuesProperty);
        }

        /// <summary>
        /// Runs on every assignment of SelectedValues, including the first one and an assignment of
        /// null, so a fresh binder always takes the place of the old one.
        /// </summary>
        private static void OnSelectedValuesChanged(DependencyObject o, DependencyPropertyChangedEventArgs value)
        {
            (o.GetValue(BinderProperty) as ListBoxSelectedItemsBinder)?.Dispose();

            // The new value is passed through as it stands, so a null list still gets a binder for
            // that null list; whether the binder accepts null depends on its own code.
            o.SetValue(BinderProperty, new ListBoxSelectedItemsBinder((ListBox)o, (IList)value.NewValue));
        }
    }
}
