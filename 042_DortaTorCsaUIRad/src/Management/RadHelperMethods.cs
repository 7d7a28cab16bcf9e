/*
 * Maps the application's TabDockPosition onto Telerik's DockPosition for docking calls.
 */
namespace DortaTor.Csa.UI.Rad.Management
{
    using DortaTor.Csa.UI.Management;
    using Telerik.Windows.Controls.Docking;

    internal static class RadHelperMethods
    {
        internal static DockPosition ConvertToRadDockPosition(TabDockPosition input)
        {
            switch (input)
            {
                case TabDockPosition.Bottom:
                    return DockPosition.Bottom;

                case TabDockPosition.Center:
                    return DockPosition.Center;

                case TabDockPosition.Left:
                    return DockPosition.Left;

                case TabDockPosition.Right:
                    return DockPosition.Right;
            }

            // Any value not matched above, including one outside the listed cases, falls through
            // to Top.
            return DockPosition.Top;
        }
    }
}
