/*
 * Octagon block: passes the octagon shape type and label "Octagon" to the shared base.
 */
using Telerik.Windows.Controls.Diagrams;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Simple
{
    public class SimpleOctagonBlock : SimpleBlockShapeBase
    {
        public SimpleOctagonBlock() : base(CommonShapeType.OctagonShape, "Octagon")
        {
        }
    }
}
