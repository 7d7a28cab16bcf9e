/*
 * Read-write import settings, giving a path, a file name and a format name, as a settings
 * provider.
 */
using DortaTor.Csa.Settings;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    public interface IFileImporterSettings : ISettingsProviderDetails, ISettingsProvider
    {
        string Path { get; set; }
        string FileName { get; set; }
        string Format { get; set; }
    }
}
