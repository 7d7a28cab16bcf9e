namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    /// <summary>
    /// Adds a convenient <see cref="ISampleData"/> capture parameter specifically useful for storing time offset within a dataset.
    /// The <see cref="TimeOffset"/> is specified in microseconds and is recommended to be used together with <see cref="ITimeOffsetDataMetaInfo"/>.
    /// </summary>
    public interface ITimeOffsetCaptureParameter : ISampleData
    {


        /// <summary>
        /// Value in microseconds.
        /// </summary>
        double TimeOffset { get; }

    } 

}
