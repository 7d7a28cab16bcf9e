/*
 * A Telerik RadDiagram that chooses shapes by view model type. Component view models get a
 * CustomShape. Subsystem view models get the default container shape, with its ItemsSource bound
 * to the subsystem's InternalItems so their contents render inside it.
 */
namespace DortaTor.Csa.Evaluation.UI
{
    using Evaluation.UI.ViewModels;
    using Telerik.Windows.Diagrams.Core;
    using Telerik.Windows.Controls;

    public class EvalSystemDiagram : RadDiagram
    {
        protected override IShape GetShapeContainerForItemOverride(object item)
        {
            if (item is EvalComponentViewModel)
            {
                return new CustomShape();
            }

            return base.GetShapeContainerForItemOverride(item);
        }

        protected override IContainerShape GetShapeContainerForItemOverride(IContainerItem item)
        {
            if (item is EvalSubsystemViewModel vm)
            {
                IContainerShape shape = base.GetShapeContainerForItemOverride(item);
                // Without this the container would stay empty and nested items would not be drawn.
                shape.ItemsSource = vm.InternalItems;
                return shape;
            }

            return base.GetShapeContainerForItemOverride(item);
        }

        protected override bool IsItemItsOwnShapeContainerOverride(object item)
        {
            // Returning false makes the diagram build shapes for these view models through the
            // overrides above.
            if ((item is EvalSubsystemViewModel) || (item is EvalComponentViewModel))
            {
                return false;
            }

            return base.IsItemItsOwnShapeContainerOverride(item);
        }
    }
}
