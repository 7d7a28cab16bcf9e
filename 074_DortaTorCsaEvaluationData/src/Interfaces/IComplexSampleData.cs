using DortaTor.Csa.Evaluation.Data.Enumerations;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    public interface IComplexSampleData : ISampleData, IXyData<double, ComplexDataPoint>
    {
        IXyData<double, double> ISamples { get; }

        IXyData<double, double> QSamples { get; }

        IEnumerable<double> ComplexSamples { get; }

        [System.Obsolete("Use IXyData interface for preference and avoid indexing!", false)]
        double this[int index, ComplexSample valueType] { get; }

        [System.Obsolete("Use IXyData interface for preference and avoid indexing!", false)]
        double GetData(int index, ComplexSample valueType);

        /// <summary>
        /// Range extraction that keeps the complex type, whereas the inherited GetRange returns a
        /// plain ISampleData.
        /// </summary>
        IComplexSampleData GetComplexRange(int start, int end);

        void CopyTo(int sourceIndex, double[] destinationArray, int destinationIndex, int length, ComplexSample valueType);

        void CopyToInterleaved(int sourceIndex, double[] destinationArray, int destinationIndex, int length);

        void ApplyConversion(IDataMetaInformation convertToInfo, SampleConverter converter, ComplexSample valueType);

        void ApplyComplexConversion(IDataMetaInformation convertToInfo, SampleConverter converter);

        void ApplyLazyConversion(IDataMetaInformation convertToInfo, SampleConverter converter, ComplexSample valueType);

        void ApplyLazyComplexConversion(IDataMetaInformation convertToInfo, SampleConverter converter);
    }
}
