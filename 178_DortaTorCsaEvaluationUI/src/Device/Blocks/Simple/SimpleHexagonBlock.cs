/*
 * Hexagon block: passes the hexagon shape type and label "Hexagon" to the shared base.
 */
using Telerik.Windows.Controls.Diagrams;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Simple
{
    public class SimpleHexagonBlock : SimpleBlockShapeBase
    {
        public SimpleHexagonBlock() : base(CommonShapeType.HexagonShape, "Hexagon")
        {  
        }
    }
}
