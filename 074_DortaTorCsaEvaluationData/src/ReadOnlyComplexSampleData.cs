/*
 * Presents complex sample data through a read-only view. The base wrapper serves the shared sample
 * members from the same object, and this class forwards the complex reads (Q samples, typed
 * values, copies, ranges) to it. Every conversion method throws NotSupportedException. Appending
 * produces a new read-only view instead of changing the wrapped data.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Interfaces;

namespace DortaTor.Csa.Evaluation.Data
{
    // ReSharper disable once RedundantExtendsListEntry
    public class ReadOnlyComplexSampleData : ReadOnlySampleData, IComplexSampleData
    {
        private readonly IComplexSampleData wrappedComplex;

        public ReadOnlyComplexSampleData(IComplexSampleData toWrap) : base(toWrap)
        {
            toWrap.AssertNotNull("complexData");
            wrappedComplex = toWrap;
        }

        /// <summary>
        /// Reports the wrapped data's own flag rather than the base's fixed false.
        /// </summary>
        public override bool IsComplex => wrappedComplex.IsComplex;

        public IXyData<double, double> ISamples => this;

        public IXyData<double, double> QSamples => wrappedComplex.QSamples;

        public IEnumerable<double> ComplexSamples => wrappedComplex.ComplexSamples;

        IEnumerable<ComplexDataPoint> IXyData<double, ComplexDataPoint>.YData => ((IXyData<double, ComplexDataPoint>)wrappedComplex).YData;

        public double this[int index, ComplexSample valueType] => GetData(index, valueType);

        public double GetData(int index, ComplexSample valueType)
        {
           return wrappedComplex.GetData(index, valueType);
        }

        /// <summary>
        /// The range comes back exactly as the wrapped data returns it, without a read-only
        /// wrapper.
        /// </summary>
        public IComplexSampleData GetComplexRange(int start, int end)
        {
           return wrappedComplex.GetComplexRange(start, end);
        }

        public void CopyTo(int sourceIndex, double[] destinationArray, int destinationIndex, int length, ComplexSample valueType)
        {
            wrappedComplex.CopyTo(sourceIndex, destinationArray, destinationIndex, length, valueType);
        }

        public void CopyToInterleaved(int sourceIndex, double[] destinationArray, int destinationIndex, int length)
        {
            wrappedComplex.CopyToInterleaved(sourceIndex, destinationArray, destinationIndex, length);
        }

        public void ApplyConversion(IDataMetaInformation convertToInfo, SampleConverter converter, ComplexSample valueType)
        {
            throw new NotSupportedException("Modification of ReadOnly Data is not allowed");
        }

        public void ApplyComplexConversion(IDataMetaInformation convertToInfo, SampleConverter converter)
        {
            throw new NotSupportedException("Modification of ReadOnly Data is not allowed");
        }

        public void ApplyLazyConversion(IDataMetaInformation convertToInfo, SampleConverter converter, ComplexSample valueType)
        {
            throw new NotSupportedException("Modification of ReadOnly Data is not allowed");
        }

        public void ApplyLazyComplexConversion(IDataMetaInformation convertToInfo, SampleConverter converter)
        {
            throw new NotSupportedException("Modification of ReadOnly Data is not allowed");
        }

        /// <summary>
        /// Appends to the object returned by the wrapped data's Clone, not to the wrapped instance,
        /// then wraps the result. The casts need Clone to yield ISampleData and the append to yield
        /// IComplexSampleData; otherwise they throw InvalidCastException.
        /// </summary>
        public override ISampleData AppendFrom(ISampleData other)
        {
            return new ReadOnlyComplexSampleData((IComplexSampleData) ((ISampleData)wrappedComplex.Clone()).AppendFrom(other));
        }
    }
}
