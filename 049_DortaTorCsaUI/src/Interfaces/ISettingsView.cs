namespace DortaTor.Csa.UI.Interfaces
{
    using DortaTor.Csa.UI.ViewModels;

    /// <summary>
    /// The settings dialog window.
    /// </summary>
    public interface ISettingsView
    {
        SettingsViewModel ViewModel { get; set; }

        bool? ShowDialog();
    }
}
