namespace DortaTor.Csa.UI.Rad.Management;

using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using Telerik.Windows.Controls.Navigation;

/// <summary>
/// Provides an implementation for ToolWindows that are non-transparent
/// see: https://docs.telerik.com/devtools/wpf/controls/raddocking/windowing/customizing-toolwindows#implementing-a-custom-generateditemsfactory
/// </summary>
[SuppressMessage(
    "Documentation Rules",
    "SA1636",
    Justification = "File belongs to Telerik")]
public class NonTransparentWindowsGeneratedItemsFactory : DefaultGeneratedItemsFactory
{
    /// <summary>
    /// Override the ToolWindow built with our custom one, which is not transparent.
    /// </summary>
    /// <returns>ToolWindow which is not transparent.</returns>
    public override ToolWindow CreateToolWindow()
    {
        // The base factory builds the window so it keeps the default docking setup; only its
        // windowing properties are changed before it is returned.
        ToolWindow toolWindow = base.CreateToolWindow();
        // With transparency turned off, the corner clip radius and the opaque background below
        // decide how the window's edge and backdrop are drawn.
        RadWindowInteropHelper.SetAllowTransparency(toolWindow, false);
        RadWindowInteropHelper.SetClipMaskCornerRadius(toolWindow, new CornerRadius(3));
        RadWindowInteropHelper.SetOpaqueWindowBackground(toolWindow, Brushes.LightGray);
        return toolWindow;
    }
}
