/*
 * Double arrow block: passes the double-arrow shape type and label "Double Arrow" to the base.
 */
using Telerik.Windows.Controls.Diagrams;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Simple
{
    public class SimpleDoubleArrowBlock : SimpleBlockShapeBase
    {
        public SimpleDoubleArrowBlock() : base(ArrowShapeType.DoubleArrow, "Double Arrow")
        {
        }
    }
}
