/*
 * Settings provider for file export, holding a path, a file name override, a format name, a
 * compression mode and an export mode, all read-write.
 */
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Settings;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    public interface IFileExporterSettings : ISettingsProviderDetails, ISettingsProvider
    {
        string Path { get; set; }
        string FileNameOverride { get; set; }
        string Format { get; set; }
        CompressionMode Compress { get; set; }
        ExportMode Mode { get; set; }
    }
}
