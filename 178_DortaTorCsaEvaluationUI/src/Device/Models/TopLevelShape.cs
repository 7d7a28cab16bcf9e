using System;
using Telerik.Windows.Controls.Diagrams;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    /// <summary>
    /// A dummy shape used to label a board or chip
    /// </summary>
    public sealed class TopLevelShape : DeviceDiagramShape
    {
        private const string SerializationNodeName = "TopLevelShape";

        /// <summary>The backing DisplayName field</summary>
        private string displayName = "Top Level Shape";

        /// <summary>
        /// Initializes a new instance of the TopLevelShape class
        /// </summary>
        public TopLevelShape()
        {
            // A very low z-index keeps the label shape behind every other shape on the diagram.
            this.ZIndex = -99999;
            this.Height = 300;
            this.Width = 300;
            // The label cannot be rotated, copied, cut, deleted or pasted, so each board or chip
            // keeps exactly one.
            this.IsRotationEnabled = false;
            this.AllowCopy = false;
            this.AllowCut = false;
            this.AllowDelete = false;
            this.AllowPaste = false;
            // The template binds to the shape's own properties.
            this.DataContext = this;
            // Null when the resource cannot be found, which leaves the shape without a template.
            this.Template = this.TryFindResource("TopLevelShapeControl") as System.Windows.Controls.ControlTemplate;
        }

        #region Properties
        /// <summary>Type of XAML file for editing properties</summary>
        public override Type PropertiesEditorType => null;

        /// <summary>
        /// Gets or sets the display name for this shape
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return this.displayName;
            }

            set
            {
                this.displayName = value;
                this.OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Gets a description of this shape
        /// </summary>
        public override string Description => "A top level representation of a borad or chip";
        #endregion
    }
}
