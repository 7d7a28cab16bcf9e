namespace DortaTor.HsxEvalPack.HsxEvalPackCommon
{
    /// <summary>
    /// Receives the progress of a long operation such as a vector download: a start, percentages
    /// with a message, and an end.
    /// </summary>
    public interface IProgressReporter
    {
        void ProgressStart(string msg);
        void ReportProgress(int percentDone, string msg);
        void ProgressEnd(string msg);
    }
}
