/*
 * Wraps two ways of ending a WPF application: shutting it down directly, or closing its main
 * window.
 */
using System.Windows;

namespace DortaTor.Csa.Extensions
{
    public static class ApplicationExtensions
    {
        public static void CloseApplication(this Application app)
        {
            app.Shutdown();
        }

        public static void CloseApplicationMainWindow(this Application app)
        {
            app.MainWindow.CloseWindow();
        }
    }
}
