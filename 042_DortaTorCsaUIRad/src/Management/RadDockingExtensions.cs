/*
 * Recolours the header of a docked pane so it looks active, with one overload for a floating
 * ToolWindow and one for a tab hosted in a RadPaneGroup. Both walk the visual tree, find header
 * parts by their template names, and assign three brushes that are built once from the Fluent
 * palette and shared by every styled header. Parts that cannot be found are skipped, and nothing
 * throws for them.
 */
namespace DortaTor.Csa.UI.Rad.Management
{
    using System.Windows.Controls;
    using System.Windows.Media;
    using DortaTor.Csa.UI.Management;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Docking;

    /// <summary>
    /// <see cref="RadDocking"/> Extensions To Apply Focus States To Tabs
    /// </summary>
    public static class RadDockingExtensions
    {
        /// <summary>
        /// Main Color Brush
        /// </summary>
        internal static readonly SolidColorBrush MainBrush = new SolidColorBrush(FluentPalette.Palette.MainColor);

        /// <summary>
        /// Marker Brush
        /// </summary>
        internal static readonly SolidColorBrush MarkerBrush = new SolidColorBrush(FluentPalette.Palette.MarkerColor);

        /// <summary>
        /// Icon Brush
        /// </summary>
        internal static readonly SolidColorBrush IconBrush = new SolidColorBrush(FluentPalette.Palette.IconColor);

        /// <summary>
        /// Applies An Active Style To The Selected Tab
        /// </summary>
        /// <param name="toolWindow"><see cref="ToolWindow"/> Control</param>
        public static void ApplyActiveStyle(this ToolWindow toolWindow)
        {
            // A null toolWindow yields a null grid through the conditional access, so the call
            // does nothing.
            var grid = toolWindow?.FindChildByType<Grid>();
            if (grid is null)
            {
                return;
            }

            var headerVisual = grid.FindName("HeaderVisual") as Border;
            var headerElement = grid.FindName("HeaderElement") as Border;
            var closeButton = grid.FindName("CloseButton") as RadButton;

            // All three parts must be present before any brush is set, so a template missing any
            // one of them stays fully unstyled rather than half styled.
            if (headerVisual is null || headerElement is null || closeButton is null)
            {
                return;
            }

            headerVisual.Background = MainBrush;
            // The title is optional: the header and close button are still styled when no
            // TextBlock is found.
            var title = headerElement.FindChildByType<TextBlock>();
            if (title is not null)
            {
                title.Foreground = MarkerBrush;
            }

            closeButton.Background = MainBrush;
            closeButton.Foreground = IconBrush;
        }

        /// <summary>
        /// Applies An Active Style To The Selected Tab
        /// </summary>
        /// <param name="toolView"><see cref="RadTab{T}"/> Control</param>
        public static void ApplyActiveStyle(this RadTab<IToolView> toolView)
        {
            // toolView and its RadPane must be non-null; a pane whose parent is not a RadPaneGroup
            // is left unchanged.
            if (toolView.RadPane.Parent is RadPaneGroup group)
            {
                // If either lookup returns null, the header is not restyled.
                var header = group.FindChildByType<PaneHeader>()?.FindChildByType<Border>();
                if (header is not null)
                {
                    header.Background = MainBrush;
                    if (header.FindName("TitleElement") is ContentControl title)
                    {
                        title.Foreground = MarkerBrush;
                    }

                    // Unlike the ToolWindow overload, only the close button's foreground changes
                    // here, and its background is kept.
                    if (header.FindName("HeaderCloseButton") is RadButton closeButton)
                    {
                        closeButton.Foreground = IconBrush;
                    }
                }
            }
        }
    }
}
