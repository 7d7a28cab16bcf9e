/*
 * Holds the DataVectorX wrappers built from the latest data vectors: one wrapper per vector, or in
 * complex mode one per DisplayIndex group. SetDataVectors stores the input and rebuilds the list
 * under a lock. SetComplexMode rebuilds from the stored input, so SetDataVectors must have been
 * called before it.
 */
using System.Collections.Generic;

namespace DortaTor.Vector.Common.DataVectorExtension
{
    public class DataVectorXCollection : IDataVectorXCollection
    {
        private List<DataVectorX> dataVectorXs = new List<DataVectorX>();

        public IEnumerable<DataVectorX> DataVectorXs
        {
            get
            {
                lock (lockObj)
                {
                    // Copies the list under the lock, so readers get a snapshot they can enumerate
                    // while another thread rebuilds the list.
                    return dataVectorXs.ToArray();
                }
            }
        }

        private object lockObj = new object();


        private IDataVector[] _dataVectors;
        public void SetDataVectors(IDataVector[] dataVectors, bool isComplex)
        {
            lock (lockObj)
            {
                _dataVectors = dataVectors;
                if (isComplex)
                {
                    SetDataVectorsComplexMode(dataVectors);
                }
                else
                {
                    SetDataVectorsRealMode(dataVectors);
                }
            }
        }

        public void SetComplexMode(bool isComplex)
        {
            SetDataVectors(_dataVectors, isComplex);
        }

        private void SetDataVectorsComplexMode(IDataVector[] dataVectors)
        {
            dataVectorXs.Clear();

            // A new condenser on each call, so no grouping state carries over between rebuilds.
            DataVectorCondenser condenser = new DataVectorCondenser();
            var condensedVectors = condenser.Condense(dataVectors);
            foreach (var cv in condensedVectors)
            {
                dataVectorXs.Add(cv);
            }
        }

        private void SetDataVectorsRealMode(IDataVector[] dataVectors)
        {
           
            dataVectorXs.Clear();
            foreach (var dv in dataVectors)
            {
                dataVectorXs.Add(new DataVectorX(dv));
            }
        }
    }
}
