/*
 * Arrow block: hands the arrow shape type and label "Arrow" to the shared base.
 */
using Telerik.Windows.Controls.Diagrams;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Simple
{
    public class SimpleArrowBlock : SimpleBlockShapeBase
    {
        public SimpleArrowBlock() : base(ArrowShapeType.Arrow, "Arrow")
        {
        }
    }
}
