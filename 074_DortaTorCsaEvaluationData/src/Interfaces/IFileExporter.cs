namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    /// <summary>
    /// An exporter is a data target: data to write is handed in through ProcessData.
    /// </summary>
    public interface IFileExporter : IDataTarget, IFileFormatter
    {
        IFileExporterSettings ExportSettings { get; }
    }
}
