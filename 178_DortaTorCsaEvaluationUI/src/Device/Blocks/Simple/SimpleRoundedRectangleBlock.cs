/*
 * Rounded rectangle block: passes the rounded rectangle shape type and label "Rounded Rectangle"
 * to the shared base class.
 */
using Telerik.Windows.Controls.Diagrams;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Simple
{
    public class SimpleRoundedRectangleBlock : SimpleBlockShapeBase
    {
        public SimpleRoundedRectangleBlock() : base(CommonShapeType.RoundedRectangleShape, "Rounded Rectangle")
        {        
        }
    }
}
