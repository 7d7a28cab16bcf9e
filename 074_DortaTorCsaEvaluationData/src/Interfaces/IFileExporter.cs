namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    /// <summary>
    /// An exporter is a data target: data to write is handed in through ProcessData.
    /// </summary>
    public interface IFileExporter : IDataTarget, IFileFormatter
    {
        IFileExporterSettings ExportSettings { get; }
    }

    /// <summary>
    /// Typed exporter: the data it writes is handed in as T.
    /// </summary>
    public interface IFileExporter<T> : IFileExporter, IDataTarget<T>
    {
    }

    /// <summary>
    /// Typed exporter that also writes several items into one file.
    /// </summary>
    public interface IAggregateFileExporter<T> : IFileExporter<T>, IMultiDataTarget<T>
    {
    }
}
