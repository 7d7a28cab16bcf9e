/*
 * Contract for a collection that rebuilds DataVectorX wrappers from data vectors and switches
 * between real and complex grouping.
 */
using System.Collections.Generic;

namespace DortaTor.Vector.Common.DataVectorExtension
{
    public interface IDataVectorXCollection
    {
        IEnumerable<DataVectorX> DataVectorXs
        {
            get;
        }

        void SetDataVectors(IDataVector[] dataVectors, bool isComplex);

        void SetComplexMode(bool isComplex);
    }
}
