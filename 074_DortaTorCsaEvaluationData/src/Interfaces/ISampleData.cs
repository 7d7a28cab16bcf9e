/*
 * Sample series exposed as double XY data, with a sample frequency, a change event and a history
 * of meta information. It is cloneable and XElement-serializable, can be appended to another
 * ISampleData, can be cut down by trimming or range extraction, and can be copied into arrays.
 * Conversions take a target meta info and a SampleConverter delegate, in eager and lazy variants.
 */
using DortaTor.Csa.Interfaces;
using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    public interface ISampleData : IXElementSerializable, ICloneable, IXyData<double, double>, IAppendable<ISampleData>
    {
        event EventHandler DataChanged;
        IEnumerable<IDataMetaInformation> DataHistory { get; }
        bool IsComplex { get; }
        bool IsReadOnly { get; }
        decimal SampleFrequencyHz { get; }

        int SampleCount { get; }

        [Obsolete("Use IXyData interface for preference and avoid indexing!", false)]
        double this[int index] { get; }

        [Obsolete("Use IXyData interface for preference and avoid indexing!", false)]
        double GetData(int index);

        ISampleData GetRange(int startIndex, int lastIndex);

        void TrimStart(int count);

        void TrimEnd(int count);

        void CopyTo(int sourceIndex, double[] destinationArray, int destinationIndex, int length);

        void ApplyConversion(IDataMetaInformation convertToInfo, SampleConverter converter);

        void ApplyLazyConversion(IDataMetaInformation convertToInfo, SampleConverter converter);

    }
}
