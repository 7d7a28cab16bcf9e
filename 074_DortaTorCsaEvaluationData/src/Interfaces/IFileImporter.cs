namespace DortaTor.Csa.Evaluation.Data.Interfaces
{

    /// <summary>
    /// An importer is a data source; Load reads the file named by ImportSettings.
    /// </summary>
    public interface IFileImporter : IDataSource, IFileFormatter
    {
        IFileImporterSettings ImportSettings { get; }

        void Load();

    }

    /// <summary>
    /// Typed importer: the loaded data is pulled as T.
    /// </summary>
    public interface IFileImporter<T> : IFileImporter, IDataSource<T>
    {
    }
}
