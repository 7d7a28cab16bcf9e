/*
 * Triangle block: passes the triangle shape type and label "Triangle" to the shared base.
 */
using Telerik.Windows.Controls.Diagrams;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Simple
{
    public class SimpleTriangleBlock : SimpleBlockShapeBase
    {
        public SimpleTriangleBlock() : base(CommonShapeType.TriangleShape, "Triangle")
        {
        }
    }
}
