/*
 * Exposes a settings control and applies settings read back from one.
 */
namespace DortaTor.Csa.Analysis.Interfaces
{
    public interface ISettingsControlProvider
    {
        ISettingsControlBase SettingsControl { get; }

        void ApplySettings(ISettingsControlBase settingsControl);
    }
}
