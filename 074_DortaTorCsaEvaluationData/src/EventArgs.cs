/*
 * Two event-argument types: one carries an append's start and count, set once in the constructor,
 * and the other carries no payload and serves as the bases' change notification.
 */
using System;

namespace DortaTor.Csa.Evaluation.Data
{
    public class SampleDataAppendEventArgs : EventArgs
    {
        public int AppendStart { get; private set; }

        public int AppendCount { get; private set; }

        public SampleDataAppendEventArgs(int appendStart, int appendCount)
        {
            AppendStart = appendStart;
            AppendCount = appendCount;
        }
    }

    public class DataChangeEventArgs : EventArgs
    {
        public DataChangeEventArgs()
        {
        }
    }
}
