// Stands in for Telerik UI for WPF: the splash screen (a borderless window showing a page bound to a
// shared data context) and a text box with a watermark.
namespace Telerik.Windows.Controls.SplashScreen
{
    using System.ComponentModel;

    /// <summary>What the splash page shows: a message, a footer, an image and whether progress runs.</summary>
    public class SplashScreenDataContext : INotifyPropertyChanged
    {
        private object content;
        private string footer;
        private string imagePath;
        private bool isProgressBarVisible;

        public event PropertyChangedEventHandler PropertyChanged;

        public object Content
        {
            get => this.content;
            set
            {
                this.content = value;
                this.OnPropertyChanged(nameof(this.Content));
            }
        }

        public string Footer
        {
            get => this.footer;
            set
            {
                this.footer = value;
                this.OnPropertyChanged(nameof(this.Footer));
            }
        }

        public string ImagePath
        {
            get => this.imagePath;
            set
            {
                this.imagePath = value;
                this.OnPropertyChanged(nameof(this.ImagePath));
            }
        }

        public bool IsProgressBarVisible
        {
            get => this.isProgressBarVisible;
            set
            {
                this.isProgressBarVisible = value;
                this.OnPropertyChanged(nameof(this.IsProgressBarVisible));
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

namespace Telerik.Windows.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>Shows one splash page at a time in a borderless, centred window.</summary>
    public static class RadSplashScreenManager
    {
        private static Window splashWindow;

        /// <summary>The data context the shown page gets.</summary>
        public static object SplashScreenDataContext { get; set; }

        /// <summary>Closes any splash window, then shows a new page of type T bound to SplashScreenDataContext.</summary>
        public static void Show<T>()
            where T : FrameworkElement, new()
        {
            Close();
            splashWindow = new Window
            {
                Content = new T { DataContext = SplashScreenDataContext },
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ShowInTaskbar = false,
                Topmost = true,
            };
            splashWindow.Show();
        }

        public static void Close()
        {
            var window = splashWindow;
            splashWindow = null;
            window?.Close();
        }
    }

    /// <summary>A text box that shows a hint while it is empty.</summary>
    public class RadWatermarkTextBox : TextBox
    {
    }
}
