using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;
using System.Windows;

namespace DortaTor.Csa.Evaluation.UI
{
    /// <summary>
    /// Class that is attempt to override Telerik defaults and remove connectors.
    /// </summary>
    /// <seealso cref="Telerik.Windows.Controls.RadDiagramShape" />
    public class CustomShape : RadDiagramShape
    {
        static CustomShape()
        {
            // Turns off the default connectors for this type only, so that only the four added in
            // SetupUiConnectors appear.
            RadDiagramShapeBase.UseDefaultConnectorsProperty.OverrideMetadata(typeof(CustomShape), new PropertyMetadata(false));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomShape"/> class.
        /// </summary>
        public CustomShape()
        {
            SetupUiConnectors();
        }



        /// <summary>
        /// Creates this shape's user interface connectors.
        /// </summary>
        private void SetupUiConnectors()
        {
            // Offsets are fractions of the shape's size. For example, (0.9, 0.5) places the
            // connector at 90% of the width and half the height, just inside the right edge.
            this.Connectors.Add(new RadDiagramConnector { Name = "Right", Offset = new Point(0.9, 0.5) });
            this.Connectors.Add(new RadDiagramConnector { Name = "Bottom", Offset = new Point(0.5, 0.9) });
            this.Connectors.Add(new RadDiagramConnector { Name = "Left", Offset = new Point(0.1, 0.5) });
            this.Connectors.Add(new RadDiagramConnector { Name = "Top", Offset = new Point(0.5, 0.1) });
        }
    }
}
