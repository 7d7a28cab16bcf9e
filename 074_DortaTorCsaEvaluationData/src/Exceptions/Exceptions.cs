/*
 * Serializable argument types carried by the generic Exception<T> for importer, sample-conversion
 * and data-source failures; only the conversion type adds data of its own, the index of the
 * failing sample.
 */
using System;
using DortaTor.Csa.Exceptions;
// ReSharper disable CheckNamespace

namespace DortaTor.Csa.Evaluation.Data.Exceptions
{
    [Serializable]
    public class ImporterExceptionArgs : ExceptionArgs
    {
        public ImporterExceptionArgs()
            : base()
        {
        }
    }

    [Serializable]
    public class ConvertSamplesExceptionArgs : ExceptionArgs
    {
        public ConvertSamplesExceptionArgs(int index)
        {
            this.SampleIndex = index;
            this.LongSampleIndex = index;
        }

        /// <summary>
        /// An index above int.MaxValue leaves SampleIndex at -1 while LongSampleIndex keeps the
        /// full value, so 3,000,000,000 gives -1 and 3,000,000,000.
        /// </summary>
        public ConvertSamplesExceptionArgs(long longIndex)
        {
            this.SampleIndex = longIndex <= int.MaxValue ? (int)longIndex : -1;
            this.LongSampleIndex = longIndex;
        }

        public int SampleIndex
        {
            get;
            private set;
        }

        public long LongSampleIndex
        {
            get;
            private set;
        }
    }

    [Serializable]
    public class DataSourceExceptionArgs : ExceptionArgs
    {
        public DataSourceExceptionArgs()
            : base()
        {
        }
    }
}
