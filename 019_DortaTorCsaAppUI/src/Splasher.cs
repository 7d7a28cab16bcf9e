/*
 * Keeps one shared splash data context and hands it to RadSplashScreenManager. The Receive and
 * ShowProgressBar calls use it to update the text, image, title and progress bar of the
 * FluentSplashPage that ShowSplash opens. Every entry point except CloseSplash creates the context
 * first if it is missing, so these setters work before or after the splash is shown.
 */
using DortaTor.Csa.App.UI.ViewModels;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Controls;

namespace DortaTor.Csa.App.UI
{
    /// <summary>
    /// Global class for showing the modern splash screen.
    /// </summary>
    public static class Splasher
    {
        #region Fields
        /// <summary>
        /// Created on first use and never reset, so values set before CloseSplash are still there
        /// for a later ShowSplash.
        /// </summary>
        private static FluentSplashScreenDataContext dataContext;
        #endregion

        #region Methods
        public static void ShowSplash()
        {
            CheckForSplashContext();
            Telerik.Windows.Controls.RadSplashScreenManager.Show<FluentSplashPage>();
        }

        public static void CloseSplash()
        {
            Telerik.Windows.Controls.RadSplashScreenManager.Close();
        }

        public static void ReceiveMessage(string message)
        {
            CheckForSplashContext();
            dataContext.Content = message;
        }

        public static void ReceiveApplicationDetails(string appDetails, string copyright)
        {
            CheckForSplashContext();
            // The footer takes two lines; for example, "Tool 1.0" and "Rights reserved" show as
            // "Tool 1.0" with "Rights reserved" on the line below.
            dataContext.Footer = appDetails + "\n" + copyright;
        }

        public static void ReceiveApplicationImageUrl(string imagePath)
        {
            CheckForSplashContext();
            dataContext.ImagePath = imagePath;
        }

        public static void ReceiveApplicationTitle(string title)
        {
            CheckForSplashContext();
            dataContext.Title = title;
        }

        public static void ShowProgressBar(bool showProgressBar)
        {
            CheckForSplashContext();
            dataContext.IsProgressBarVisible = showProgressBar;
        }

        private static void CheckForSplashContext()
        {
            if (dataContext != null)
            {
                return;
            }

            dataContext = new FluentSplashScreenDataContext();
            Telerik.Windows.Controls.RadSplashScreenManager.SplashScreenDataContext = dataContext;
        }

        #endregion
    }
}
