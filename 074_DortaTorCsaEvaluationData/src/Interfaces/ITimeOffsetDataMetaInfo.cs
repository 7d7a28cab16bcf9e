namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    /// <summary>
    /// Defines a <see cref="IDataMetaInformation"/> used for timing offsets of a given sample.
    /// </summary>
    public interface ITimeOffsetDataMetaInfo : IDataMetaInformation
    {
        /// <summary>
        /// Gets the time offset from a given sample. The <see cref="TimeOffset"/> is latched at the 
        /// first sample of a capture, unless defined to store at the end of the capture.  The <see cref="TimeOffset"/>
        /// can be negative to indicate a time offset relative to an uncorrected data set published during the same capture.
        /// </summary>
        double TimeOffset { get; }
    }
}
