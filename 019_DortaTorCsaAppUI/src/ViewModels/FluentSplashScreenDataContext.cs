/*
 * Splash screen data context with a Title property that starts as an empty string and raises
 * change notification only when an ordinal comparison finds the new value different.
 */
using System.Windows;
using Telerik.Windows.Controls.SplashScreen;

namespace DortaTor.Csa.App.UI.ViewModels
{
    public class FluentSplashScreenDataContext : SplashScreenDataContext
    {
        private string title;

        public string Title
        {
            get { return this.title; }
            set
            {
                if (StringExtensions.EqualsOrdinal(this.title, value))
                {
                    return;
                }
                this.title = value;
                this.OnPropertyChanged("Title");
            }
        }

        public FluentSplashScreenDataContext() : base()
        {
            this.title = string.Empty;
        }
    }
}
