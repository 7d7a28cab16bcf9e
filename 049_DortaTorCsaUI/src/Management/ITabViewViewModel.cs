namespace DortaTor.Csa.UI.Management
{
    using System.ComponentModel;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// The view model of a tab view that decorates its tab header with an icon and an alert.
    /// </summary>
    public interface ITabViewViewModel : INotifyPropertyChanged
    {
        bool HasAlert { get; }

        BitmapImage Icon { get; }
    }
}
