using System;
using System.Windows;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using Telerik.Windows.Controls.Diagrams;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Simple
{
    /// <summary>
    /// A block that only draws a plain shape (circle, arrow...) with a label on a device diagram.
    /// </summary>
    public abstract class SimpleBlockShapeBase : Block
    {
        private readonly string shapeName;

        protected SimpleBlockShapeBase(CommonShapeType shapeType, string shapeName)
            : this((Enum)shapeType, shapeName)
        {
        }

        protected SimpleBlockShapeBase(ArrowShapeType shapeType, string shapeName)
            : this((Enum)shapeType, shapeName)
        {
        }

        private SimpleBlockShapeBase(Enum shapeType, string shapeName)
        {
            this.ShapeType = shapeType;
            this.shapeName = shapeName;
            this.DisplayName = shapeName;
            this.EnforceFrequencyRange = false;
        }

        /// <summary>
        /// Gets the shape that the block draws (a <see cref="CommonShapeType"/> or an <see cref="ArrowShapeType"/>).
        /// </summary>
        public Enum ShapeType { get; }

        public override string BlockCategory => "Simple Shapes";

        public override string Description => "A simple " + this.shapeName.ToLowerInvariant() + " shape";

        public override double DefaultHeight => (double)Application.Current.FindResource("mediumBlockHeight");

        public override double DefaultWidth => (double)Application.Current.FindResource("mediumBlockWidth");

        public override Type PropertiesEditorType => typeof(GenericWithLabelPropertiesEditor);

    }
}
