/*
 * A user control that shows a caption and a combo box; the combo box's items, selected item and
 * enabled state are all bound to a ShapeVisibilityBindingSelectorViewModel built on the given
 * diagram and set as the data context.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Evaluation.UI.Device.ViewModels;

namespace DeviceViewDesigner.Views
{
    /// <summary>
    /// Binds the visibility of the selected shapes to a boolean parameter of the diagram's device (the evaluation
    /// UI's <see cref="ShapeVisibilityBindingSelectorViewModel"/>).
    /// </summary>
    public class ShapeVisibilityBindingSelector : UserControl
    {
        public ShapeVisibilityBindingSelector(DeviceDiagram diagram)
        {
            DataContext = new ShapeVisibilityBindingSelectorViewModel(diagram);
            // DisplayMemberPath shows each available binding by its Key; the string-path bindings
            // below resolve against the DataContext set above.
            var bindings = new ComboBox { DisplayMemberPath = "Key" };
            bindings.SetBinding(ItemsControl.ItemsSourceProperty, nameof(ShapeVisibilityBindingSelectorViewModel.AvailableBindings));
            bindings.SetBinding(Selector.SelectedItemProperty, nameof(ShapeVisibilityBindingSelectorViewModel.SelectedBinding));
            bindings.SetBinding(IsEnabledProperty, nameof(ShapeVisibilityBindingSelectorViewModel.HasAvailableBindings));
            Content = new StackPanel { Children = { new TextBlock { Text = "Visible when" }, bindings } };
        }
    }
}
