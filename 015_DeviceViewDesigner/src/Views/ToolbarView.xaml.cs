using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using DortaTor.Csa;

namespace DeviceViewDesigner.Views
{
    /// <summary>
    /// View for command toolbar
    /// </summary>
    public partial class ToolbarView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolbarView"/> class.
        /// </summary>
        /// <param name="viewmodel">Backing view model</param>
        public ToolbarView(ViewModels.DeviceViewDesignerViewModel viewmodel)
        {
            // Checks for a null view model before anything is built, because it becomes the
            // DataContext for the grid size bindings.
            viewmodel.AssertNotNull(nameof(viewmodel));
            this.InitializeComponent();
            this.DataContext = viewmodel;
        }
    }
}
