/*
 * Describes a change to series items: the source path and series type id it concerns, and the kind
 * of change. The constants give the "All" and "Multi" markers for changes that span every path or
 * type, or several of them.
 */
using DortaTor.Csa.Evaluation.Data.Enumerations;

namespace DortaTor.Csa.Evaluation.Data
{
    public class SeriesItemChangeEventArgs : DataChangeEventArgs
    {
        public const string AllSeriesTypes = "All";
        public const string AllSourcePaths = "All";

        public const string MultiSeriesTypes = "Multi";
        public const string MultiSourcePaths = "Multi";

        public SeriesItemChangeEventArgs(
            string sourcePath,
            string seriesTypeId,
            SeriesItemChangeKind action)
        {
            // Null is rejected, but empty strings pass, so an empty path or type id is allowed.
            sourcePath.AssertNotNull("sourcePath");
            seriesTypeId.AssertNotNull("seriesTypeId");

            SourcePath = sourcePath;
            SeriesTypeId = seriesTypeId;
            Action = action;
        }

        public string SourcePath { get; private set; }

        public string SeriesTypeId { get; private set; }

        public SeriesItemChangeKind Action { get; private set; }
    }
}
