using System.Windows.Controls;

namespace DortaTor.Csa.App.UI
{
    /// <summary>
    /// The page that <see cref="Splasher"/> shows in the splash screen; it binds to the shared
    /// <see cref="ViewModels.FluentSplashScreenDataContext"/>.
    /// </summary>
    public partial class FluentSplashPage : UserControl
    {
        public FluentSplashPage()
        {
            InitializeComponent();
        }
    }
}
