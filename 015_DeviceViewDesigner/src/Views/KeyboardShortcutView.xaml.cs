/*
 * Shows a fixed list of keyboard shortcuts in a window owned by the application's main window.
 * Once the first layout pass has measured the text, the window grows to fit the whole list without
 * scrolling and moves to the bottom-right corner of the main window.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace DeviceViewDesigner.Views
{
    /// <summary>
    /// User control for displaying keyboard shortcuts
    /// </summary>
    public partial class KeyboardShortcutView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KeyboardShortcutView"/> class.
        /// </summary>
        public KeyboardShortcutView()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            var lines = new string[]
            {
                "Ctrl + N -- New diagram",
                "Ctrl + O -- Open",
                "Ctrl + S -- Save",
                "Ctrl + Shift + S -- Save As",                
                string.Empty,
                "Ctrl + C -- Copy selected items",
                "Ctrl + X -- Cut selected items",
                "Ctrl + V -- Paste",
                "Ctrl + D -- Duplicate selected stems",
                string.Empty,
                "Ctrl + Z -- Undo",
                "Ctrl + Y -- Redo",
                string.Empty,
                "Ctrl + A -- Select all",
                "Escape -- Select none",
                string.Empty,
                "Delete -- Delete selected items",
                string.Empty,
                "Arrows -- Nudge by 1 pixel",
                "Shift + Arrows -- Nudge to align ports",
                "Ctrl + Arrows -- Nudge by 1 grid unit",
                "Ctrl + Shift + Arrows -- Nudge by 10 grid units",
                string.Empty,
                "S -- Snap selected shapes to the grid",
                "P -- Align selected shapes according to port position",
                string.Empty,
                "Ctrl + G -- Group",
                "Ctrl + U -- Ungroup",
            };
            // The empty entries become blank lines that separate the groups of shortcuts.
            theScrollViewer.Content = string.Join("\n", lines);
            this.LayoutUpdated += SetSizeAndPositionOnFirstLayoutUpdate;
        }

        private void SetSizeAndPositionOnFirstLayoutUpdate(object sender, EventArgs e)
        {
            // Detaching first makes this run only once, as the resizing below triggers further
            // layout passes.
            LayoutUpdated -= SetSizeAndPositionOnFirstLayoutUpdate;
            var app = Application.Current;
            var mainWindow = app.MainWindow;
            // The window grows by the content that does not fit: Height 300, viewport 250 and
            // extent 400 give 450.
            Height = Height - theScrollViewer.ActualHeight + theScrollViewer.ExtentHeight;
            Width = Width - theScrollViewer.ActualWidth + theScrollViewer.ExtentWidth + 10;
            
            // A maximized main window's Top and Left do not give its on-screen position, so the
            // corner is derived from the size of its content.
            if(mainWindow.WindowState==WindowState.Maximized)
            {
                var mainWindowContent = mainWindow.Content as FrameworkElement;
                if(mainWindowContent!=null)
				{
					// Adding the caption height places the bottom edge below the title bar,
					// measured from the top of the screen.
					Top = mainWindowContent.ActualHeight + SystemParameters.WindowCaptionHeight - Height;
                    Left = mainWindowContent.ActualWidth - Width;
				}
            }
            else
            {
                // Aligns the bottom-right corner of this window with that of the main window.
                Top = mainWindow.Top + mainWindow.ActualHeight - Height;
                Left = mainWindow.Left + mainWindow.ActualWidth - Width;
            }
         }
    }
}
