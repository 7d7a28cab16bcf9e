/*
 * Pentagon block: passes the pentagon shape type and label "Pentagon" to the shared base.
 */
using Telerik.Windows.Controls.Diagrams;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Simple
{
    public class SimplePentagonBlock : SimpleBlockShapeBase
    {
        public SimplePentagonBlock() : base(CommonShapeType.PentagonShape, "Pentagon")
        {
        }
    }
}
