/*
 * Circle block: hands the ellipse shape type and label "Circle" to the shared base.
 */
using Telerik.Windows.Controls.Diagrams;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Simple
{
    public class SimpleCircleBlock : SimpleBlockShapeBase
    {
        public SimpleCircleBlock() : base(CommonShapeType.EllipseShape, "Circle")
        {
        }
    }
}
