/*
 * Code-behind that loads the view's XAML and holds the displayed object node in a plain
 * field-backed property, with no change notification or other logic.
 */
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Management;

namespace Board.CsaControllers.Views
{
    /// <summary>
    /// Interaction logic for CsaControllerView.xaml
    /// </summary>
    public partial class CsaControllerView : IObjectNodeView
    {
        public CsaControllerView()
        {
            this.InitializeComponent();
        }

        #region Properties
        private DortaTor.Csa.Objects.IObjectNode objectNode;
        public DortaTor.Csa.Objects.IObjectNode ObjectNode
        {
            get { return this.objectNode; }
            set { this.objectNode = value; }
        }
        #endregion
    }
}
