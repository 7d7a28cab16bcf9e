// Stand-in for NationalInstruments.Analysis.AnalysisWarning (Measurement Studio analysis): the
// process-wide event on which the analysis routines report a non-fatal problem with their input.
using System;

namespace NationalInstruments.Analysis
{
    public static class AnalysisWarning
    {
        public static event EventHandler<AnalysisWarningEventArgs> Warning;

        internal static void Raise(string message)
        {
            EventHandler<AnalysisWarningEventArgs> handler = Warning;
            if (handler != null)
                handler(null, new AnalysisWarningEventArgs(message));
        }
    }

    public class AnalysisWarningEventArgs : EventArgs
    {
        public AnalysisWarningEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
