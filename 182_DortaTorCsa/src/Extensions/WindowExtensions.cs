namespace DortaTor.Csa.Extensions
{
    using System;
    using System.Linq;
    using System.Windows;

    using DortaTor.Csa.Extensions;

    /// <summary>Provides helper methods for the WPF Window.</summary>
    public static class WindowExtensions
    {
        /// <summary>Sets the <see cref="Window" /> to the default window position.</summary>
        /// <param name="window">The window to set.</param>
        public static void SetDefaultWindowPosition(this Window window)
        {
            window.AssertNotNull("window");
            SetDefaultWindowOwner(window);
            // The owner is assigned first so that CenterOwner has something to center on.
            window.WindowStartupLocation = window.Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
        }

        /// <summary>Sets the owner of the <see cref="Window" />.</summary>
        /// <param name="window">The window to set.</param>
        public static void SetDefaultWindowOwner(this Window window)
        {
            window.AssertNotNull("window");

            // An owner that is already set is kept. Without a running Application there is no
            // window list to search, so the window stays unowned and centers on the screen.
            if (window.Owner != null || Application.Current == null)
            {
                return;
            }

            // WPF accepts an owner only from the same dispatcher thread. Candidates are therefore
            // limited to windows on the thread that created this one.
            var currentWindowThreadId = window.Dispatcher.Thread.ManagedThreadId;
            try
            {
                // Prefers the one active window on this thread and otherwise falls back to
                // MainWindow. SingleOrDefault throws InvalidOperationException if more than one
                // window is active, and the catch below absorbs that.
                var owner = Application.Current?.Windows?.OfType<Window>()
                        .Where(w => w.Dispatcher.Thread.ManagedThreadId == currentWindowThreadId)
                        .SingleOrDefault(x => x.IsActive) ??
                    Application.Current?.MainWindow;
                // MainWindow may live on another thread or may be this window itself, and a window
                // cannot own itself.
                if (owner != null && owner != window && owner.Dispatcher.Thread.ManagedThreadId == currentWindowThreadId)
                {
                    window.Owner = owner;
                }
            }
            catch (InvalidOperationException)
            {
                // We're here as we have attempted to access the Application.Current.Windows from a different thread.
                // See http://msdn.microsoft.com/en-us/library/system.windows.application.windows.aspx
            }            
        }

        /// <summary>Closes the specified <see cref="Window" />.</summary>
        /// <param name="window">The window to close.</param>
        public static void CloseWindow(this Window window)
        {
            window.AssertNotNull("window");
            window.Close();
        }
    }
}
