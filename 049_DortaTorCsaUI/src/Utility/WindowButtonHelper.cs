/*
 * Changes a window's native caption through user32. It clears the minimize and maximize bits of
 * the window style and greys the Close item of the system menu.
 */
namespace DortaTor.Csa.UI.Utility
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;

    /// <summary>
    /// Hides or disables the caption buttons of a window once it has a handle (SourceInitialized).
    /// </summary>
    public class WindowButtonHelper
    {
        private const int GwlStyle = -16;
        private const int WsMaximizeBox = 0x10000;
        private const int WsMinimizeBox = 0x20000;
        private const uint ScClose = 0xF060;
        private const uint MfGrayed = 0x1;

        private readonly IntPtr handle;

        public WindowButtonHelper(Window window)
        {
            window.AssertNotNull(nameof(window));
            // The handle is read once, here. For a window that has no native window yet, it is
            // IntPtr.Zero.
            this.handle = new WindowInteropHelper(window).Handle;
        }

        public void HideMinMaxButtons()
        {
            // Both style bits are masked out of the current style, so every other style bit stays
            // as it was.
            SetWindowLong(this.handle, GwlStyle, GetWindowLong(this.handle, GwlStyle) & ~WsMaximizeBox & ~WsMinimizeBox);
        }

        public void DisableCloseButton()
        {
            // Greying the close item in the system menu also disables the caption's close button.
            EnableMenuItem(GetSystemMenu(this.handle, false), ScClose, MfGrayed);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int index, int value);

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool revert);

        [DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr menu, uint item, uint enable);
    }
}
