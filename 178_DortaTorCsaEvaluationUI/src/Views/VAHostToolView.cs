using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.Evaluation.UI.Views
{
    /// <summary>
    /// Interaction logic for tool views which host other windows (Ex: VisualAnalog)
    /// </summary>
    public partial class VAHostToolView : UserControl, IToolView
    {
        #region "DLL Imports"

        /// <summary>
        /// SetParent function imported from user32.dll
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SetParent(IntPtr handleWndChild, IntPtr handleWndNewParent);

        /// <summary>
        /// MoveWindow function imported from user32.dll
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool MoveWindow(IntPtr handleWnd, int x, int y, int width, int height, bool repaint);

        /// <summary>
        /// ShowWindow function imported from user32.dll
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int ShowWindow(IntPtr handleWnd, uint msg);

        /// <summary>
        /// SetWindowLong function imported from user32.dll
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr handleWnd, int index, int newLong);

        /// <summary>
        /// GetWindowLong function imported from user32.dll
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr handleWnd, int index);

        /// <summary>
        /// Get the client rectangle of the specified window.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetClientRect(IntPtr handleWnd, out CltRect rec);

        /// <summary>
        /// Field order must match the native RECT layout, four 32-bit ints, because GetClientRect
        /// writes straight into it.
        /// </summary>
        private struct CltRect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        #endregion

        public const String ViewName = "Data Analysis";
        public const String ViewIdentifier = "tool.vahost";
        private const uint SWSHOWNOACTIVATE = 4;
        private const uint SWSHOWNORMAL = 1;
        private const uint SWSHOW = 5;
        private const int GWLSTYLE = -16;
        private const int WSCHILD = 0x40000000;
        private const int WSBORDER = 0x00800000;
        private const int WSDLGFRAME = 0x00400000;
        private const int WSCAPTION = WSBORDER | WSDLGFRAME;
        private const int WSTHICKFRAME = 0x00040000;

        private VAHostViewModel processHostVM;

        public VAHostToolView(VAHostViewModel processVM)
        {
            this.InitializeComponent();

            // Create a blank Panel inside the form to link to the VA window
            this.DockGrid.Child = new System.Windows.Forms.Panel { BackColor = Color.White };

            // Begin Linking Process Window to Container inside GUI

            this.processHostVM = processVM;
            // A change to the window handle re-runs docking, so a process that creates its window
            // after this view is built still gets parented into the panel.
            this.processHostVM.PropertyChanged += ProcessHostVM_PropertyChanged;

            // Link the position of the window to the dockgrid panel changes

            this.Loaded += ProcessHostToolView_Loaded;
            // LayoutUpdated fires on any layout pass, not only on resize, so the hosted window is
            // moved again each time the panel's size changes.
            this.DockGrid.LayoutUpdated += this.DockGrid_LayoutUpdated;
        }

        public string Header => ViewName;
        
        public string ViewId => ViewIdentifier;

        public void Open()
        {
            // Open only starts the process when none is running, so reopening the view never
            // launches a second copy.
            if (!this.processHostVM.IsRunning)
            {
                this.processHostVM.StartProcess();
            }
        }

        /// <summary>
        /// Close only ends a process that is running, so closing twice is harmless.
        /// </summary>
        public void Close()
        {
            if (this.processHostVM.IsRunning)
            {
                this.processHostVM.EndProcess();
            }
        }

        private void ProcessHostToolView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.processHostVM.ProcessWindowHandle != IntPtr.Zero)
            {
                this.DockWindow();
            }
        }

        /// <summary>
        /// The size comes from WPF ActualWidth and ActualHeight, cast down to whole units, and is
        /// always placed at 0,0 in the panel.
        /// </summary>
        private void DockGrid_LayoutUpdated(object sender, EventArgs e)
        {
            // Track and reposition the hosted window on any changes to the Panel
            if (this.processHostVM.ProcessWindowHandle != IntPtr.Zero && this.IsLoaded)
            {
                // Position

                MoveWindow(
                    this.processHostVM.ProcessWindowHandle,
                    0,
                    0,
                    (int)this.DockGrid.ActualWidth,
                    (int)this.DockGrid.ActualHeight, true);
            }
        }

        private void ProcessHostVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Docking waits for Loaded. Before then the Loaded handler docks and shows the window
            // itself.
            if (e.PropertyName == nameof(this.processHostVM.ProcessWindowHandle) && this.IsLoaded)
            {
                this.DockWindow();
            }
        }

        private void DockWindow()
        {
            // Dock the application window inside the GUI
            // Verify the Handle is populated
            // If not, stop this operation
            if (this.processHostVM.ProcessWindowHandle == IntPtr.Zero)
            {
                // A zero handle means there is no window yet. Docking is retried when the handle
                // property changes.
                return;
            }

            //  Links the window to the Panel inside the Form
            SetParent(this.processHostVM.ProcessWindowHandle, this.DockGrid.Child.Handle);

            // SetParent runs even before the view is loaded. Showing the window and stripping its
            // frame wait until Loaded.
            if (this.IsLoaded)
            {
                this.ShowDockedWindow();
            }
        }

        private void ShowDockedWindow()
        {
            // The handle is read once so every call below acts on the same window.
            IntPtr winHandle = this.processHostVM.ProcessWindowHandle;
            int value = 0;

            // Display the Window SWSHOWNORMAL
            ShowWindow(winHandle, SWSHOWNORMAL);
            
            // Modify the window style
            value = GetWindowLong(winHandle, GWLSTYLE);
            // Clearing the caption and thick-frame bits removes the title bar and the sizing
            // border so the window sits flush in the panel. WSCHILD is declared but never set
            // here, so the window keeps its other style bits.
            value = value & ~(WSCAPTION | WSTHICKFRAME);
            SetWindowLong(winHandle, GWLSTYLE, value);

            // Reposition the window to the dock
            DockGrid_LayoutUpdated(null, null);
        }
    }
}
