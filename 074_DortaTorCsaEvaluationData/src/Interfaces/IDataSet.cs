using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Interfaces;
using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    /// <summary>
    /// Stores multiple instances of sample data with a single set of capture paramters
    /// </summary>
    public interface IDataSet
    {
        /// <summary>
        /// Raised when Name changes.
        /// </summary>
        event EventHandler NameChanged;

        string Name { get; set; }

        string UniqueId { get; }

        /// <summary>
        /// Series are keyed by a source path plus a series type id; the methods below take that
        /// pair.
        /// </summary>
        IEnumerable<string> SeriesSources { get; }

        [Obsolete("This property is obsolete. Filtered series sources are now supported per analysis. Use GetFilteredSeriesTypeSources(string seriesTypeId) instead!")]
        IEnumerable<string> FilteredSeriesSources { get; }



        /// <summary>
        /// The series type ids present in this set, usable as the seriesTypeId argument of the
        /// methods below.
        /// </summary>
        IEnumerable<string> SeriesTypeIds { get; }

        event EventHandler<SeriesItemChangeEventArgs> SeriesItemsChanged;
        /// <summary>
        /// The overloads without a seriesTypeId search across all series types.
        /// </summary>
        IEnumerable<T> GetAllSeries<T>();
        IEnumerable<T> GetAllSeries<T>(string seriesTypeId);
        T GetSeries<T>(string sourcePath);
        T GetSeries<T>(string sourcePath, string seriesTypeId);
        void LoadConfiguration(IXElementSerializable target);
        void StoreConfiguration(IXElementSerializable config);

        /// <summary>
        /// Applies a special filename to one or multiple <see cref="ISampleData"/> series for exporting purposes.
        /// The path may contain <see cref="ValueReplacementTokens"/> for automatic replacements during the export
        /// process.
        /// </summary>
        /// <param name="sourcePath">The source path of the series to modify</param>
        /// <param name="seriesTypeId">The type ide of the series to modify. If <c>null</c> removes the filter path from all analyses.</param>
        /// <param name="exportPath">The export path</param>
        void SetExportPath(string sourcePath, string seriesTypeId, string exportPath);
        /// <summary>
        /// Returns a user provided export file name/path if one has been defined for the series at hand; <c>NULL</c> if no
        /// such path has been set.
        /// </summary>
        string GetExportPath(string sourcePath, string seriesTypeId);


        /// <summary>
        /// The overloads without a seriesTypeId are obsolete; filtering is now held per series
        /// type.
        /// </summary>
        [Obsolete("This property is obsolete. Filtering series sources are now supported per analysis. Use IsFiltered(string sourcePath, string seriesTypeId) instead!")]
        bool IsFiltered(string sourcePath);

        bool IsFiltered(string sourcePath, string seriesTypeId);

        [Obsolete("This property is obsolete. Filtering series sources are now supported per analysis. Use SetFilter(string sourcePath, string seriesTypeId, bool filterOut) instead!")]
        void SetFilter(string sourcePath, bool filterOut);

        void SetFilter(string sourcePath, string seriesTypeId, bool filterOut);

        /// <summary>
        /// Results are stored under the same source path and series type id pair that GetResults
        /// looks up.
        /// </summary>
        void StoreResults(string sourcePath, string seriesTypeId, IDeviceParameterCollection results);

        /// <summary>
        /// returns the <see cref="IDeviceParameterCollection"/> object associated with
        /// a given <paramref name="sourcePath"/> and its given <paramref name="seriesTypeId"/>
        /// </summary>
        /// <param name="sourcePath">the path to the sample dataset</param>
        /// <param name="seriesTypeId">the type of the Xy Series that should exist with the <paramref name="sourcePath"/></param>
        /// <returns>IDeviceParameterCollection or null if an exact match for both strings was not found.</returns>
        IDeviceParameterCollection GetResults(string sourcePath, string seriesTypeId);


        /// <summary>
        /// Stores the provided <paramref name="series"/> from the given <paramref name="sourcePath"/> and it's defined
        /// <paramref name="seriesTypeId"/>.
        /// </summary>
        void StoreSeries(string sourcePath, string seriesTypeId, object series);


        /// <summary>
        /// renames an existing source path for a given <see cref="seriesTypeId"/>
        /// </summary>
        bool RenameSeriesSourcePath(string currentSourcePath, string seriesTypeId, string newSourcePath);


        /// <summary>
        /// removes the series associated with the given <paramref name="sourcePath"/> and <paramref name="seriesTypeId"/>.
        /// If <paramref name="seriesTypeId"/> is <see langword="null"/>, removes all associated <paramref name="seriesTypeId"/> for the given <paramref name="sourcePath"/>.
        /// If <paramref name="sourcePath"/> is <see langword="null"/>, removes all source paths for the given <see cref="seriesTypeId"/>
        /// If both parameters are null, removes all entries
        /// </summary>
        /// <param name="sourcePath">the path associated with the series</param>
        /// <param name="seriesTypeId">the type id of series group to remove</param>
        bool RemoveSeries(string sourcePath, string seriesTypeId);


    }
}
