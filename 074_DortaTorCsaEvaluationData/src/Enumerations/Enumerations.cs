// ReSharper disable once CheckNamespace
namespace DortaTor.Csa.Evaluation.Data.Enumerations
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, StraightBinary 0 through Histogram
    /// 12, so inserting a member renumbers every later one and changes the meaning of any stored
    /// integer value.
    /// </summary>
    public enum BinaryNumberFormat
    {
        StraightBinary,
        SignMagnitude,
        TwosComplement,
        OnesComplement,
        GrayCode,
        FloatingPoint,
        OffsetBinary,
        Unsigned,
        Signed,
        ExcessN,
        /// <summary>Digital (logic-level) samples, drawn as a digital line.</summary>
        Binary,
        UnknownFormat,
        /// <summary>Histogram counts, shown over the -1 to 1 amplitude range.</summary>
        Histogram,
    }

    public enum ComparisonEventType
    {
        Remove,
        Clear,
        Add,
        Refresh,
    }

    public enum ComplexSample
    {
        InPhase,
        Quadrature,
    }

    public enum CompressionMode
    {
        None,
        GZip,
    }

    public enum ExportMode
    {
        Overwrite,
        Append,
        Create,
        Iterate,
    }

    public enum MergeOption
    {
        Overwrite,
        AppendOnly,
        AppendOrOverwrite,
        Rename,
        AppendOrRename,
        None
    }

    public enum SeriesItemChangeKind
    {
        Added,
        Removed,
        FilterUpdate,
        SeriesDataUpdate,
        ResultsUpdate,
        SeriesDataAppend,
        Multiple
    }

    public enum SourcePathType
    {
        File,
        Context,
        None,
        /// <summary>
        /// FileName is an alias that shares File's value 0, so the two compare equal and formatting
        /// that value may print either name; None keeps the value 2.
        /// </summary>
        FileName = File,
    }
}
