// Stands in for Telerik UI for WPF: the ribbon (view, tabs, groups and their buttons) as plain item
// containers and buttons.
namespace Telerik.Windows.Controls
{
    using System.Windows.Controls;

    public class RadRibbonView : ItemsControl
    {
    }
}

namespace Telerik.Windows.Controls.RibbonView
{
    using System.Windows.Controls;

    public class RadRibbonTab : HeaderedItemsControl
    {
    }

    public class RadRibbonGroup : HeaderedItemsControl
    {
    }

    public class RadRibbonButton : RadButton
    {
    }

    public class RadRibbonDropDownButton : RadDropDownButton
    {
    }
}
