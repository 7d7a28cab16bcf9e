/*
 * Rectangle block: passes the rectangle shape type and label "Rectangle" to the shared base.
 */
using Telerik.Windows.Controls.Diagrams;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Simple
{
    public class SimpleRectangleBlock : SimpleBlockShapeBase
    {
        public SimpleRectangleBlock() : base(CommonShapeType.RectangleShape, "Rectangle")
        {     
        }
    }
}
