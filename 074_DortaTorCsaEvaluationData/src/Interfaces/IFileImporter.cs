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
}
